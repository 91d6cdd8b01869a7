// Replacement for the Realm .NET SDK: the in-memory store shared by every Realm opened on one file, saved to that file as JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Realms.Exceptions;

namespace Realms
{
    /// <summary>
    /// All objects of one realm file, one managed instance per stored object. Each commit compares every
    /// object with its last committed snapshot, saves the file (one JSON row per object, links written as
    /// the linked object's row id) and sends change notifications; a rollback puts the snapshots back.
    /// </summary>
    internal sealed class Store
    {
        private static readonly Dictionary<string, Store> Open = new Dictionary<string, Store>();
        private static Dictionary<string, Type> _typesByName;
        private static readonly object NullKey = new object();

        public readonly string Path;
        public readonly bool Existed;            // the file was there when the store was loaded
        public ulong SchemaVersion;
        public Realm Realm;                      // the instance objects report as their Realm
        public Transaction Transaction;
        private int _loading;                    // > 0 while values are put back from a snapshot

        private readonly Dictionary<Type, List<RealmObjectBase>> _tables = new Dictionary<Type, List<RealmObjectBase>>();
        private readonly Dictionary<long, RealmObjectBase> _rows = new Dictionary<long, RealmObjectBase>();
        private readonly Dictionary<Type, Dictionary<object, RealmObjectBase>> _keys = new Dictionary<Type, Dictionary<object, RealmObjectBase>>();
        private readonly JObject _unknownTables = new JObject();   // rows of classes this program doesn't have
        private long _nextId = 1;
        private readonly List<RealmObjectBase> _added = new List<RealmObjectBase>();
        private readonly List<(RealmObjectBase Obj, int Index)> _removed = new List<(RealmObjectBase, int)>();
        private readonly List<Watch> _watches = new List<Watch>();
        private readonly Queue<Action> _deliveries = new Queue<Action>();
        private bool _delivering;

        private Store(string path)
        {
            Path = path;
            Existed = File.Exists(path);
            if (Existed) Load();
            else Save(path);
        }

        public static Store Get(string path, out bool opened)
        {
            lock (Open)
            {
                opened = !Open.TryGetValue(path, out var store);
                if (opened) Open[path] = store = new Store(path);
                return store;
            }
        }

        public static void ForgetAll()
        {
            lock (Open) Open.Clear();
        }

        public void CheckWritable()
        {
            if (Transaction == null && _loading == 0)
                throw new RealmInvalidTransactionException("Cannot modify managed objects outside of a write transaction.");
        }

        public IEnumerable<RealmObjectBase> Rows(Type type) =>
            _tables.TryGetValue(type, out var table) ? table.ToArray() : Array.Empty<RealmObjectBase>();

        public IEnumerable<RealmObjectBase> Rows(string className) =>
            _tables.Where(t => t.Key.Name == className).SelectMany(t => t.Value).ToArray();

        private IEnumerable<RealmObjectBase> AllRows() => _tables.Values.SelectMany(t => t).ToArray();

        /// <summary>The object with this primary key, looked up in the key index (rebuilt after each commit).</summary>
        public RealmObjectBase Find(Type type, object key)
        {
            var info = ClassInfo.Of(type);
            var pk = info.PrimaryKey ?? throw new RealmException(type.Name + " has no primary key.");
            if (!Keys(type).TryGetValue(KeyOf(info, key), out var obj)) return null;
            // A key changed since it was indexed: look through the table instead.
            return Values.KeyEquals(pk.Get(obj), key) ? obj : Table(type).Find(o => Values.KeyEquals(pk.Get(o), key));
        }

        private Dictionary<object, RealmObjectBase> Keys(Type type)
        {
            if (!_keys.TryGetValue(type, out var keys)) _keys[type] = keys = new Dictionary<object, RealmObjectBase>();
            return keys;
        }

        private static object KeyOf(ClassInfo info, object key)
        {
            if (key is string s && info.PrimaryKey.Property.PropertyType == typeof(ObjectId) && ObjectId.TryParse(s, out var id)) return id;
            return Values.IsInteger(key) ? Convert.ToInt64(key) : key ?? NullKey;
        }

        private void Register(RealmObjectBase obj)
        {
            Table(obj.GetType()).Add(obj);
            _rows[obj.RowId] = obj;
            Index(obj);
        }

        private void Index(RealmObjectBase obj)
        {
            var info = ClassInfo.Of(obj.GetType());
            if (info.PrimaryKey != null) Keys(info.Type)[KeyOf(info, info.PrimaryKey.Get(obj))] = obj;
        }

        private void Reindex()
        {
            _keys.Clear();
            foreach (var obj in AllRows()) Index(obj);
        }

        // ---- adding and removing ----

        public RealmObjectBase Add(RealmObjectBase obj, bool update)
        {
            CheckWritable();
            if (obj.Store == this)
                return obj.Removed ? throw new RealmException("This object has been removed from the realm.") : obj;
            if (obj.Store != null) throw new RealmException("This object is managed by another realm.");

            var info = ClassInfo.Of(obj.GetType());
            if (info.PrimaryKey != null)
            {
                var key = info.PrimaryKey.Get(obj);
                var existing = Find(info.Type, key);
                if (existing != null)
                {
                    if (!update)
                        throw new RealmDuplicatePrimaryKeyValueException($"An object of type {info.Type.Name} with primary key {key} already exists.");
                    CopyInto(existing, obj, info);
                    return existing;
                }
            }

            // Read the unmanaged values first: once managed, woven properties read the accessor.
            var values = info.Props.Where(p => !p.IsList).ToDictionary(p => p, p => p.Get(obj));
            obj.Store = this;
            obj.RowId = _nextId++;
            Register(obj);
            _added.Add(obj);
            if (info.Helper != null)
            {
                if (info.PrimaryKey != null) obj.Accessor[info.PrimaryKey.Column] = values[info.PrimaryKey];
                info.Helper.CopyToRealm(obj, update, !update);
            }
            else
            {
                foreach (var pair in values) pair.Key.Set(obj, pair.Value);
            }
            AdoptLinks(obj, info, update);
            return obj;
        }

        /// <summary>Adds the objects obj links to, and points the links at the managed instances.</summary>
        private void AdoptLinks(RealmObjectBase obj, ClassInfo info, bool update)
        {
            foreach (var p in info.Props.Where(p => p.HoldsObjects))
            {
                if (p.IsLink)
                {
                    if (p.Get(obj) is RealmObjectBase target && target.Store != this)
                        p.Set(obj, Add(target, update));
                    continue;
                }
                var list = ListOf(obj, p);
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] is RealmObjectBase item && item.Store != this) list.SetAt(i, Add(item, update));
                }
            }
        }

        /// <summary>Add with update of an object whose key exists: the stored object takes the new values.</summary>
        private void CopyInto(RealmObjectBase existing, RealmObjectBase source, ClassInfo info)
        {
            foreach (var p in info.Props)
            {
                if (p == info.PrimaryKey) continue;
                if (p.IsList)
                {
                    var items = ((System.Collections.IEnumerable)p.Get(source))?.Cast<object>()
                        .Select(x => x is RealmObjectBase o ? Add(o, true) : x).ToList();
                    ListOf(existing, p).Load(items ?? new List<object>());
                }
                else
                {
                    var value = p.Get(source);
                    p.Set(existing, value is RealmObjectBase o ? Add(o, true) : value);
                }
            }
        }

        public void Remove(RealmObjectBase obj)
        {
            CheckWritable();
            if (obj.Store != this) throw new ArgumentException("The object is not managed by this realm.");
            if (obj.Removed) throw new RealmException("The object has already been removed.");
            var table = Table(obj.GetType());
            int index = table.IndexOf(obj);
            table.RemoveAt(index);
            _rows.Remove(obj.RowId);
            var info = ClassInfo.Of(obj.GetType());
            if (info.PrimaryKey != null) Keys(info.Type).Remove(KeyOf(info, info.PrimaryKey.Get(obj)));
            obj.Removed = true;
            if (!_added.Remove(obj)) _removed.Add((obj, index));

            // As in Realm, links to a removed object become null and lists drop it.
            foreach (var pair in _tables)
            {
                var holders = ClassInfo.Of(pair.Key).Props
                    .Where(p => p.HoldsObjects && (p.ElementType ?? p.Property.PropertyType).IsInstanceOfType(obj)).ToList();
                if (holders.Count == 0) continue;
                foreach (var other in pair.Value)
                {
                    foreach (var p in holders)
                    {
                        if (p.IsLink && ReferenceEquals(p.Get(other), obj)) p.Set(other, null);
                        else if (p.IsList) ListOf(other, p).RemoveObject(obj);
                    }
                }
            }
        }

        private List<RealmObjectBase> Table(Type type)
        {
            if (!_tables.TryGetValue(type, out var table)) _tables[type] = table = new List<RealmObjectBase>();
            return table;
        }

        private static IRealmList ListOf(RealmObjectBase obj, PropInfo p)
        {
            var value = p.Get(obj);
            if (value is IRealmList list) return list;
            list = ClassInfo.NewList(p.ElementType, obj, (System.Collections.IEnumerable)value);
            p.BackingField?.SetValue(obj, list);
            return list;
        }

        // ---- transactions ----

        public void Commit()
        {
            // Capture every object; objects newly linked from managed ones are added on the way, as Realm
            // adds an unmanaged object assigned to a managed link.
            var changed = new List<(RealmObjectBase Obj, object[] Old)>();
            var seen = new HashSet<RealmObjectBase>(ReferenceEqualityComparer.Instance);
            for (bool more = true; more;)
            {
                more = false;
                foreach (var obj in AllRows())
                {
                    if (!seen.Add(obj)) continue;
                    more = true;
                    var now = Capture(obj, true);
                    if (Same(obj.Snapshot, now)) continue;
                    changed.Add((obj, obj.Snapshot));
                    obj.Snapshot = now;
                    obj.RowJson = null;
                }
            }
            bool dirty = changed.Count > 0 || _removed.Count > 0;
            foreach (var r in _removed) r.Obj.Snapshot = null;
            _added.Clear();
            _removed.Clear();
            Transaction = null;
            if (!dirty) return;
            Reindex();
            Save(Path);
            // Callbacks run before Commit returns, while Realm delivers notifications
            // asynchronously, later on the subscribing thread.
            Notify(changed);
        }

        public void Rollback()
        {
            _loading++;
            try
            {
                foreach (var obj in Enumerable.Reverse(_added))
                {
                    Table(obj.GetType()).Remove(obj);
                    _rows.Remove(obj.RowId);
                    // Objects added in a rolled-back transaction become unmanaged here, with their
                    // values cleared, while in Realm they stay managed and become invalid.
                    obj.Store = null;
                    obj.Accessor.Clear();
                }
                foreach (var (obj, index) in Enumerable.Reverse(_removed))
                {
                    Table(obj.GetType()).Insert(index, obj);
                    _rows[obj.RowId] = obj;
                    obj.Removed = false;
                }
                foreach (var obj in AllRows())
                {
                    if (!Same(obj.Snapshot, Capture(obj, false))) Restore(obj, obj.Snapshot);
                }
            }
            finally
            {
                _loading--;
                _added.Clear();
                _removed.Clear();
                Transaction = null;
                Reindex();
            }
        }

        // ---- snapshots ----

        /// <summary>
        /// The current values of an object, one per stored property (a list gives an array of its items).
        /// Links to objects not in this store are dropped, or with adopt, the objects are added first.
        /// </summary>
        private object[] Capture(RealmObjectBase obj, bool adopt)
        {
            var props = ClassInfo.Of(obj.GetType()).Props;
            var values = new object[props.Count];
            for (int i = 0; i < props.Count; i++)
            {
                var p = props[i];
                if (p.IsList)
                {
                    var list = ListOf(obj, p);
                    var items = new List<object>(list.Count);
                    for (int j = 0; j < list.Count; j++)
                    {
                        var item = list[j];
                        if (item is RealmObjectBase o && o.Store != this && adopt) list.SetAt(j, item = Add(o, true));
                        if (!(item is RealmObjectBase linked) || (linked.Store == this && !linked.Removed)) items.Add(item);
                    }
                    values[i] = items.ToArray();
                }
                else
                {
                    var value = p.Get(obj);
                    if (value is RealmObjectBase o && o.Store != this && adopt) p.Set(obj, value = Add(o, true));
                    values[i] = value is RealmObjectBase linked && (linked.Store != this || linked.Removed) ? null : value;
                }
            }
            return values;
        }

        private static bool Same(object[] a, object[] b) =>
            a != null && b != null && a.Length == b.Length && Enumerable.Range(0, a.Length).All(i => SameValue(a[i], b[i]));

        private static bool SameValue(object x, object y)
        {
            if (x is object[] xs && y is object[] ys) return xs.Length == ys.Length && Enumerable.Range(0, xs.Length).All(i => SameValue(xs[i], ys[i]));
            if (x is byte[] xb && y is byte[] yb) return xb.AsSpan().SequenceEqual(yb);
            return x is RealmObjectBase ? ReferenceEquals(x, y) : Equals(x, y);
        }

        /// <summary>Puts captured values back (rolling back).</summary>
        private void Restore(RealmObjectBase obj, object[] values)
        {
            var props = ClassInfo.Of(obj.GetType()).Props;
            for (int i = 0; i < props.Count; i++)
            {
                if (props[i].IsList) ListOf(obj, props[i]).Load((object[])values[i]);
                else props[i].Set(obj, values[i]);
            }
        }

        // ---- the file ----

        /// <summary>The committed values of an object as a JSON row (cached until the object changes).</summary>
        private string RowJson(RealmObjectBase obj)
        {
            if (obj.RowJson != null) return obj.RowJson;
            var props = ClassInfo.Of(obj.GetType()).Props;
            var row = new JObject { ["$id"] = obj.RowId };
            for (int i = 0; i < props.Count; i++)
            {
                var value = obj.Snapshot[i];
                row[props[i].Column] = value is object[] items ? new JArray(items.Select(Values.ToJson)) : Values.ToJson(value);
            }
            return obj.RowJson = row.ToString(Formatting.None);
        }

        /// <summary>Puts the values of a JSON row into an object (loading the file).</summary>
        private void Apply(RealmObjectBase obj, JObject row)
        {
            _loading++;
            try
            {
                foreach (var p in ClassInfo.Of(obj.GetType()).Props)
                {
                    var token = row[p.Column];
                    if (token == null) continue;
                    if (p.IsList)
                        ListOf(obj, p).Load(token.Select(t => p.HoldsObjects ? Resolve(t) : Values.FromJson(t, p.ElementType)).Where(x => x != null).ToList());
                    else
                        p.Set(obj, p.IsLink ? Resolve(token) : Values.FromJson(token, p.Property.PropertyType));
                }
            }
            finally
            {
                _loading--;
            }
        }

        private RealmObjectBase Resolve(JToken id) =>
            id.Type == JTokenType.Integer && _rows.TryGetValue(id.Value<long>(), out var obj) ? obj : null;

        private void Load()
        {
            JObject root;
            using (var reader = new JsonTextReader(new StreamReader(Path)) { DateParseHandling = DateParseHandling.None })
                root = JObject.Load(reader);
            SchemaVersion = root.Value<ulong?>("schemaVersion") ?? 0;
            _nextId = root.Value<long?>("nextId") ?? 1;
            var loaded = new List<(RealmObjectBase, JObject)>();
            foreach (var table in ((JObject)root["tables"] ?? new JObject()).Properties())
            {
                var type = FindType(table.Name);
                if (type == null)
                {
                    _unknownTables[table.Name] = table.Value;
                    continue;
                }
                var info = ClassInfo.Of(type);
                foreach (JObject row in table.Value)
                {
                    var obj = info.CreateInstance();
                    obj.Store = this;
                    obj.RowId = row.Value<long>("$id");
                    loaded.Add((obj, row));
                }
            }
            foreach (var (obj, _) in loaded) Register(obj);
            foreach (var (obj, row) in loaded) Apply(obj, row);
            Reindex();
            foreach (var (obj, _) in loaded) obj.Snapshot = Capture(obj, false);
        }

        /// <summary>Writes the committed state to a file (the realm's own, or a copy).</summary>
        public void Save(string path)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            var temp = path + ".tmp";
            using (var writer = new StreamWriter(temp))
            {
                writer.Write($"{{\"schemaVersion\":{SchemaVersion},\"nextId\":{_nextId},\"tables\":{{");
                var tables = _tables.Where(t => t.Value.Count > 0)
                    .Select(t => (t.Key.Name, Rows: t.Value.Where(o => o.Snapshot != null).Select(RowJson)))
                    .Concat(_unknownTables.Properties().Select(u => (u.Name, Rows: u.Value.Select(r => r.ToString(Formatting.None)))));
                bool firstTable = true;
                foreach (var (name, rows) in tables)
                {
                    writer.Write((firstTable ? "" : ",") + JsonConvert.ToString(name) + ":[\n");
                    writer.Write(string.Join(",\n", rows));
                    writer.Write("]");
                    firstTable = false;
                }
                writer.Write("}}\n");
            }
            File.Move(temp, path, true);
        }

        private static Type FindType(string name)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                if (_typesByName == null || pass == 1)
                {
                    _typesByName = new Dictionary<string, Type>();
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type[] types;
                        try { types = assembly.GetTypes(); }
                        catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                        foreach (var t in types)
                        {
                            if (!t.IsAbstract && typeof(RealmObjectBase).IsAssignableFrom(t)) _typesByName[t.Name] = t;
                        }
                    }
                }
                if (_typesByName.TryGetValue(name, out var type)) return type;
            }
            return null;
        }

        // ---- notifications ----

        private sealed class Watch
        {
            public Func<List<object>> Evaluate;
            public List<object> Last;
            public Action<ChangeSet> Callback;
        }

        private sealed class Token : IDisposable
        {
            private Action _dispose;
            public Token(Action dispose) { _dispose = dispose; }
            public void Dispose() { _dispose?.Invoke(); _dispose = null; }
        }

        /// <summary>Calls back with the changes of a collection after each commit that changes it.</summary>
        public IDisposable Subscribe(Func<List<object>> evaluate, Action<ChangeSet> callback)
        {
            var watch = new Watch { Evaluate = evaluate, Last = evaluate(), Callback = callback };
            _watches.Add(watch);
            return new Token(() => _watches.Remove(watch));
        }

        private void Notify(List<(RealmObjectBase Obj, object[] Old)> changed)
        {
            // An object counts as modified when it or an object it links to (up to four links away) changed.
            var modified = new HashSet<object>(changed.Where(c => c.Old != null).Select(c => (object)c.Obj), ReferenceEqualityComparer.Instance);
            if (_watches.Count > 0 && modified.Count > 0)
            {
                var parents = new Dictionary<long, List<RealmObjectBase>>();
                foreach (var obj in AllRows())
                {
                    var props = ClassInfo.Of(obj.GetType()).Props;
                    for (int i = 0; i < props.Count; i++)
                    {
                        if (!props[i].HoldsObjects) continue;
                        foreach (var target in obj.Snapshot[i] is object[] items ? items : new[] { obj.Snapshot[i] })
                        {
                            if (!(target is RealmObjectBase t)) continue;
                            if (!parents.TryGetValue(t.RowId, out var owners)) parents[t.RowId] = owners = new List<RealmObjectBase>();
                            owners.Add(obj);
                        }
                    }
                }
                var frontier = modified.Cast<RealmObjectBase>().ToList();
                for (int depth = 0; depth < 4 && frontier.Count > 0; depth++)
                {
                    frontier = frontier.SelectMany(o => parents.TryGetValue(o.RowId, out var owners) ? owners : new List<RealmObjectBase>())
                        .Where(o => modified.Add(o)).ToList();
                }
            }

            foreach (var watch in _watches.ToList())
            {
                List<object> now;
                try { now = watch.Evaluate(); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); continue; }
                var changes = ChangeSet.Compare(watch.Last, now, modified);
                watch.Last = now;
                if (changes != null) _deliveries.Enqueue(() => watch.Callback(changes));
            }
            foreach (var (obj, old) in changed)
            {
                if (old == null || !obj.HasListeners) continue;
                var props = ClassInfo.Of(obj.GetType()).Props;
                for (int i = 0; i < props.Count; i++)
                {
                    var name = props[i].Property.Name;
                    if (!SameValue(old[i], obj.Snapshot[i])) _deliveries.Enqueue(() => obj.RaiseChanged(name));
                }
            }
            Deliver();
        }

        /// <summary>Runs queued callbacks in order; a commit made by a callback queues its own and returns.</summary>
        private void Deliver()
        {
            if (_delivering) return;
            _delivering = true;
            try
            {
                while (_deliveries.Count > 0)
                {
                    var callback = _deliveries.Dequeue();
                    try { callback(); }
                    catch (Exception e) { UnityEngine.Debug.LogException(e); }
                }
            }
            finally
            {
                _delivering = false;
            }
        }
    }
}
