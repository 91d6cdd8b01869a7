// Stand-in for Unisave's facets (server methods the client calls; the back end can't be had here):
// the project's own facet runs in-process at once, with arguments and result JSON round-tripped.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Unisave.Facets;

namespace Unisave.Facets
{
    /// <summary>Base of a class whose public methods the client may call on the server.</summary>
    public abstract class Facet { }

    public static class FacetClient
    {
        /// <summary>caller is the calling component; the stand-in settles the promise before returning.</summary>
        public static UnisavePromise CallFacet<TFacet>(object caller, Expression<Action<TFacet>> call) where TFacet : Facet
        {
            var (method, args) = Dissect(call.Body, call.Parameters[0]);
            return new UnisavePromise(Capture(() => FacetRunner.Run(typeof(TFacet), method, args)));
        }

        public static UnisavePromise<TReturn> CallFacet<TFacet, TReturn>(object caller, Expression<Func<TFacet, TReturn>> call) where TFacet : Facet
        {
            var (method, args) = Dissect(call.Body, call.Parameters[0]);
            TReturn value = default;
            Exception error = Capture(() => value = (TReturn)EntityStore.RoundTrip(FacetRunner.Run(typeof(TFacet), method, args), typeof(TReturn)));
            return new UnisavePromise<TReturn>(value, error);
        }

        /// <summary>The call must be facet.Method(arg, ...); each argument expression is evaluated on the client.</summary>
        static (MethodInfo, object[]) Dissect(Expression body, ParameterExpression facet)
        {
            while (body is UnaryExpression u && u.NodeType == ExpressionType.Convert) body = u.Operand;
            if (!(body is MethodCallExpression mc) || mc.Object != facet)
                throw new ArgumentException("A facet call must be a call of a method on the facet parameter.");
            object[] args = mc.Arguments
                .Select(a => Expression.Lambda<Func<object>>(Expression.Convert(a, typeof(object))).Compile(true)())
                .ToArray();
            return (mc.Method, args);
        }

        static Exception Capture(Action action)
        {
            try { action(); return null; }
            catch (Exception e) { return e; }
        }
    }

    /// <summary>Runs a facet method as the server would: fresh facet, arguments rebuilt from JSON.</summary>
    static class FacetRunner
    {
        public static object Run(Type facetType, MethodInfo method, object[] args)
        {
            var parameters = method.GetParameters();
            object[] received = parameters.Select((p, i) => EntityStore.RoundTrip(args[i], p.ParameterType)).ToArray();
            object facet = Activator.CreateInstance(facetType);
            try
            {
                return method.Invoke(facet, received);
            }
            catch (TargetInvocationException e)
            {
                UnityEngine.Debug.LogWarning("Facet " + facetType.Name + "." + method.Name + " threw: " + e.InnerException);
                ExceptionDispatchInfo.Throw(e.InnerException); // the facet's own exception, not the reflection wrapper
                throw;
            }
        }

        public static object Run(Type facetType, string methodName, object[] args)
        {
            var method = facetType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && !m.IsGenericMethodDefinition && m.GetParameters().Length == args.Length);
            if (method == null) throw new MissingMethodException(facetType.Name, methodName);
            return Run(facetType, method, args);
        }
    }

    /// <summary>The result of a facet call: awaitable, or followed with Then / Catch.</summary>
    public class UnisavePromise
    {
        protected readonly Exception error;

        internal UnisavePromise(Exception error) { this.error = error; }

        /// <summary>Runs the callback if the call failed; the promise it returns is then settled fine.</summary>
        public UnisavePromise Catch(Action<Exception> callback)
        {
            if (error == null) return this;
            try { callback(error); return new UnisavePromise(null); }
            catch (Exception e) { return new UnisavePromise(e); }
        }

        public TaskAwaiter GetAwaiter() => (error == null ? Task.CompletedTask : Task.FromException(error)).GetAwaiter();
    }

    public class UnisavePromise<T> : UnisavePromise
    {
        readonly T value;

        internal UnisavePromise(T value, Exception error) : base(error) { this.value = value; }

        /// <summary>Runs the callback with the result if the call succeeded; an exception it throws fails the next promise.</summary>
        public UnisavePromise Then(Action<T> callback)
        {
            if (error != null) return new UnisavePromise(error);
            try { callback(value); return new UnisavePromise(null); }
            catch (Exception e) { return new UnisavePromise(e); }
        }

        public new TaskAwaiter<T> GetAwaiter() => (error == null ? Task.FromResult(value) : Task.FromException<T>(error)).GetAwaiter();
    }
}

namespace Unisave.Facades
{
    public static class OnFacet<TFacet> where TFacet : Facet
    {
        /// <summary>Calls the public method of that name and argument count; a facet exception faults the task.</summary>
        public static Task<TReturn> CallAsync<TReturn>(string methodName, params object[] arguments)
        {
            try
            {
                object result = FacetRunner.Run(typeof(TFacet), methodName, arguments ?? new object[0]);
                return Task.FromResult((TReturn)EntityStore.RoundTrip(result, typeof(TReturn)));
            }
            catch (Exception e)
            {
                return Task.FromException<TReturn>(e);
            }
        }
    }
}
