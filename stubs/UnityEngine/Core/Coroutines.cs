// Stand-in for UnityEngine's coroutines and yield instructions (the Unity engine can't be had here):
// Coroutine, WaitForSeconds(Realtime), WaitUntil/WaitWhile, WaitForEndOfFrame, AsyncOperation, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A yield instruction that holds its coroutine while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    /// <summary>A running operation; coroutines can yield it and resume when it is done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        Action<AsyncOperation> onCompleted;

        public virtual bool isDone => done;

        /// <summary>Stand-in only: marks the operation done and raises completed.</summary>
        public void SetDone()
        {
            if (done) return;
            done = true;
            var handlers = onCompleted;
            onCompleted = null;
            try { handlers?.Invoke(this); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>A started coroutine: a stack of enumerators (nested IEnumerators run inside it).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator Root;
        internal string MethodName;
        internal bool done;
        internal object waitingFor;
        internal double wakeTime;
        internal int wakeFrame;
        internal bool atEndOfFrame;

        internal Coroutine() { }
    }

    internal static class CoroutineRunner
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double time;
            public float repeat;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner == null || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner?.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, Root = routine, MethodName = MethodOf(routine) };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        // The compiler names an iterator class "<Method>d__N".
        static string MethodOf(IEnumerator e)
        {
            var n = e.GetType().Name;
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a == 0 && b > 1 ? n.Substring(1, b - 1) : null;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in running.Where(c => c.owner == (object)owner && !c.done && which(c)).ToList()) Finish(co);
        }

        internal static void Forget(MonoBehaviour owner)
        {
            Stop(owner, c => true);
            invokes.RemoveAll(i => i.owner == (object)owner);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            running.Remove(co);
        }

        /// <summary>Runs the coroutine until its next yield and records what it waits for.</summary>
        static void Step(Coroutine co)
        {
            co.waitingFor = null;
            co.atEndOfFrame = false;
            while (!co.done)
            {
                if (co.owner.destroyed) { Finish(co); return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.owner); Finish(co); return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) Finish(co);
                    continue;
                }
                var y = top.Current;
                switch (y)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case WaitForSeconds w: co.wakeTime = Time.timeAsDouble + w.seconds; co.waitingFor = w; return;
                    case WaitForEndOfFrame _: co.atEndOfFrame = true; return;
                    case Coroutine other when !other.done: co.waitingFor = other; return;
                    case AsyncOperation op when !op.isDone: co.waitingFor = op; return;
                    default: co.wakeFrame = Time.frameCount + 1; return;
                }
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingFor)
            {
                case WaitForSeconds _: return Time.timeAsDouble + 1e-6 >= co.wakeTime;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return !co.atEndOfFrame && Time.frameCount >= co.wakeFrame;
            }
        }

        /// <summary>Resumes coroutines whose wait is over (after Update), then due invokes.</summary>
        internal static void ResumeWaiting()
        {
            foreach (var co in running.ToArray())
                if (!co.done && Ready(co)) Step(co);
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.timeAsDouble + 1e-6 < inv.time) continue;
                if (inv.repeat > 0f) inv.time += inv.repeat; else invokes.Remove(inv);
                var m = inv.owner.FindMethod(inv.method);
                if (m == null) { Debug.LogError($"Trying to Invoke method: {inv.owner.GetType().Name}.{inv.method} couldn't be called."); continue; }
                try { m.Invoke(inv.owner, m.GetParameters().Length == 0 ? null : new object[1]); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, inv.owner); }
            }
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (var co in running.Where(c => c.atEndOfFrame).ToArray())
                if (!co.done) Step(co);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.timeAsDouble + time, repeat = repeat });

        internal static void Clear() { running.Clear(); invokes.Clear(); }
    }
}
