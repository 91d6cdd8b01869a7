// Replacement for the Realm .NET SDK: RealmObject, its lists, and the weaving API the woven model classes call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Realms
{
    public interface IRealmObjectBase
    {
        bool IsManaged { get; }
        Realm Realm { get; }
    }

    public interface IRealmObject : IRealmObjectBase { }

    /// <summary>
    /// A model object. Unmanaged, it is a plain object; once added to a realm it is managed: the store keeps
    /// this very instance, woven properties read and write its accessor values through GetValue/SetValue.
    /// </summary>
    public abstract class RealmObjectBase : IRealmObjectBase, INotifyPropertyChanged
    {
        internal Store Store;                 // null while unmanaged
        internal long RowId;                  // id of the object in its store, used for links in the file
        internal bool Removed;
        internal object[] Snapshot;           // values as of the last commit, one per stored property
        internal string RowJson;              // the snapshot as a row of the file, made when first saved
        internal readonly Dictionary<string, object> Accessor = new Dictionary<string, object>();

        protected RealmObjectBase()
        {
            ClassInfo.Of(GetType()).InitLists(this);
        }

        public bool IsManaged => Store != null;
        public Realm Realm => Store?.Realm;

        public event PropertyChangedEventHandler PropertyChanged;
        internal bool HasListeners => PropertyChanged != null;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            OnPropertyChanged(propertyName);
        }

        internal void RaiseChanged(string propertyName) => RaisePropertyChanged(propertyName);

        /// <summary>Called after a property of this object changed.</summary>
        protected virtual void OnPropertyChanged(string propertyName) { }

        protected RealmValue GetValue(string propertyName) =>
            RealmValue.From(Accessor.TryGetValue(propertyName, out var value) ? value : ClassInfo.Of(GetType()).DefaultFor(propertyName));

        protected void SetValue(string propertyName, RealmValue value)
        {
            Store?.CheckWritable();
            Accessor[propertyName] = value.AsAny();
        }

        /// <summary>Sets the primary key; once set it can't change.</summary>
        protected void SetValueUnique(string propertyName, RealmValue value)
        {
            Store?.CheckWritable();
            if (Accessor.TryGetValue(propertyName, out var old) && !Values.KeyEquals(old, value.AsAny()))
                throw new InvalidOperationException("Once set, the primary key of " + GetType().Name + " can't be changed.");
            Accessor[propertyName] = value.AsAny();
        }

        protected IList<T> GetListValue<T>(string propertyName)
        {
            if (Store == null) return new RealmList<T>(null, null);
            if (!Accessor.TryGetValue(propertyName, out var list)) Accessor[propertyName] = list = new RealmList<T>(this, null);
            return (IList<T>)list;
        }
    }

    public abstract class RealmObject : RealmObjectBase, IRealmObject { }

    /// <summary>Type-free access to a list property, for the store.</summary>
    internal interface IRealmList : IEnumerable
    {
        object this[int index] { get; }
        int Count { get; }
        void SetAt(int index, object item);
        void Load(IEnumerable items);
        void RemoveObject(RealmObjectBase obj);
    }

    /// <summary>
    /// A list property. While its owner is managed, changes need a write transaction and objects put in it
    /// are added to the owner's realm.
    /// </summary>
    internal sealed class RealmList<T> : IList<T>, IRealmList
    {
        private readonly List<T> _items = new List<T>();
        private readonly RealmObjectBase _owner;

        public RealmList(RealmObjectBase owner, IEnumerable items)
        {
            _owner = owner;
            if (items != null) foreach (T item in items) _items.Add(item);
        }

        private T Prepare(T item)
        {
            var store = Changing();
            return store != null && item is RealmObjectBase o ? (T)(object)store.Add(o, true) : item;
        }

        private Store Changing()
        {
            var store = _owner?.Store;
            store?.CheckWritable();
            return store;
        }

        public T this[int index] { get => _items[index]; set => _items[index] = Prepare(value); }
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => _items.Add(Prepare(item));
        public void Insert(int index, T item) => _items.Insert(index, Prepare(item));
        public bool Remove(T item) { Changing(); return _items.Remove(item); }
        public void RemoveAt(int index) { Changing(); _items.RemoveAt(index); }
        public void Clear() { Changing(); _items.Clear(); }
        public bool Contains(T item) => _items.Contains(item);
        public int IndexOf(T item) => _items.IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        object IRealmList.this[int index] => _items[index];
        void IRealmList.SetAt(int index, object item) => _items[index] = (T)item;
        void IRealmList.RemoveObject(RealmObjectBase obj) => _items.RemoveAll(x => ReferenceEquals(x, obj));

        void IRealmList.Load(IEnumerable items)
        {
            _items.Clear();
            foreach (var item in items) _items.Add((T)item);
        }
    }
}

namespace Realms.Weaving
{
    /// <summary>The helper a woven class names in [Woven]; Add calls CopyToRealm once the object is managed.</summary>
    public interface IRealmObjectHelper
    {
        void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults);
        IRealmObjectBase CreateInstance();
        ManagedAccessor CreateAccessor();
        bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value);
    }

    /// <summary>Accessor type a helper may return; this replacement keeps managed values on the object itself.</summary>
    public abstract class ManagedAccessor { }
}
