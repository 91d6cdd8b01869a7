// Replacement for the Realm .NET SDK: live query results, change sets and the collection extension methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Realms
{
    public delegate void NotificationCallbackDelegate<in T>(IRealmCollection<T> sender, ChangeSet changes);

    public interface IRealmCollection<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        IDisposable SubscribeForNotifications(NotificationCallbackDelegate<T> callback);
    }

    /// <summary>What changed in a collection between two commits; indices are in the old or new collection as named.</summary>
    public class ChangeSet
    {
        public int[] InsertedIndices { get; private set; }
        public int[] DeletedIndices { get; private set; }
        public int[] ModifiedIndices { get; private set; }
        public int[] NewModifiedIndices { get; private set; }
        public bool IsCleared { get; private set; }

        /// <summary>The changes from old to now, given the objects modified by the commit; null if nothing changed.</summary>
        internal static ChangeSet Compare(List<object> old, List<object> now, HashSet<object> modified)
        {
            var oldIndex = IndexOf(old);
            var newIndex = IndexOf(now);
            var kept = Enumerable.Range(0, old.Count).Where(i => newIndex.ContainsKey(old[i]) && modified.Contains(old[i])).ToArray();
            var changes = new ChangeSet
            {
                DeletedIndices = Enumerable.Range(0, old.Count).Where(i => !newIndex.ContainsKey(old[i])).ToArray(),
                InsertedIndices = Enumerable.Range(0, now.Count).Where(i => !oldIndex.ContainsKey(now[i])).ToArray(),
                ModifiedIndices = kept,
                NewModifiedIndices = kept.Select(i => newIndex[old[i]]).ToArray(),
                IsCleared = old.Count > 0 && now.Count == 0,
            };
            bool any = changes.DeletedIndices.Length + changes.InsertedIndices.Length + kept.Length > 0;
            return any ? changes : null;
        }

        private static Dictionary<object, int> IndexOf(List<object> items)
        {
            var index = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
            for (int i = 0; i < items.Count; i++) index.TryAdd(items[i], i);
            return index;
        }
    }

    /// <summary>
    /// A live query: every enumeration evaluates its source again, so it always shows the store as it is.
    /// As an EnumerableQuery over that live source, it runs LINQ operators too.
    /// </summary>
    internal sealed class RealmResults<T> : EnumerableQuery<T>, IRealmCollection<T>, IStoreQuery
    {
        private readonly Func<IEnumerable<T>> _source;
        private NotifyCollectionChangedEventHandler _collectionChanged;
        private IDisposable _collectionToken;

        public RealmResults(Store store, Func<IEnumerable<T>> source) : base(Live(source))
        {
            Store = store;
            _source = source;
        }

        public Store Store { get; }

        private static IEnumerable<T> Live(Func<IEnumerable<T>> source)
        {
            foreach (var item in source().ToList()) yield return item;
        }

        private List<T> Evaluate() => _source().ToList();

        public int Count => Evaluate().Count;
        public T this[int index] => Evaluate()[index];

        public IDisposable SubscribeForNotifications(NotificationCallbackDelegate<T> callback)
        {
            var token = Store.Subscribe(() => Evaluate().Cast<object>().ToList(), changes => callback(this, changes));
            callback(this, null);   // the first call carries no changes, as in Realm
            return token;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises Remove, Add and Replace events for the changes of each commit.</summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                _collectionChanged += value;
                if (_collectionToken != null) return;
                var last = Evaluate();
                _collectionToken = Store.Subscribe(() => Evaluate().Cast<object>().ToList(), changes =>
                {
                    var now = Evaluate();
                    foreach (int i in changes.DeletedIndices.Reverse())
                        Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, last[i], i));
                    foreach (int i in changes.InsertedIndices)
                        Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, now[i], i));
                    foreach (int i in changes.NewModifiedIndices)
                        Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, now[i], now[i], i));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
                    last = now;
                });
            }
            remove
            {
                _collectionChanged -= value;
                if (_collectionChanged != null || _collectionToken == null) return;
                _collectionToken.Dispose();
                _collectionToken = null;
            }
        }

        private void Raise(NotifyCollectionChangedEventArgs args) => _collectionChanged?.Invoke(this, args);
    }

    public static class CollectionExtensions
    {
        /// <summary>Filters with a Realm query language predicate; $0, $1 ... stand for the arguments.</summary>
        public static IQueryable<T> Filter<T>(this IQueryable<T> query, string predicate, params RealmValue[] arguments)
        {
            var test = QueryParser.Parse(predicate, arguments.Select(a => a.AsAny()).ToArray());
            return new RealmResults<T>(StoreOf(query), () => query.AsEnumerable().Where(o => test(o)));
        }

        public static IRealmCollection<T> AsRealmCollection<T>(this IQueryable<T> query) =>
            query as RealmResults<T> ?? new RealmResults<T>(StoreOf(query), () => query);

        public static IDisposable SubscribeForNotifications<T>(this IQueryable<T> query, NotificationCallbackDelegate<T> callback) =>
            query.AsRealmCollection().SubscribeForNotifications(callback);

        /// <summary>Weaving API: copies the items of an unmanaged list into the managed one.</summary>
        public static void PopulateCollection<T>(this ICollection<T> source, ICollection<T> target, bool update, bool skipDefaults)
        {
            if (source == null) return;
            foreach (var item in source) target.Add(item);
        }

        /// <summary>The store a query reads, found at the root of its LINQ expression.</summary>
        private static Store StoreOf(IQueryable query)
        {
            var expression = query.Expression;
            while (expression is MethodCallExpression call) expression = call.Arguments[0];
            return ((expression as ConstantExpression)?.Value as IStoreQuery)?.Store
                   ?? throw new NotSupportedException("This query does not come from a realm.");
        }
    }

    internal interface IStoreQuery
    {
        Store Store { get; }
    }
}
