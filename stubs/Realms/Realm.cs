// Replacement for the Realm .NET SDK: Realm, its configurations, migrations and write transactions.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Bson;
using Realms.Exceptions;
using Realms.Sync;

namespace Realms
{
    public delegate void MigrationCallbackDelegate(Migration migration, ulong oldSchemaVersion);

    public delegate bool ShouldCompactDelegate(ulong totalBytes, ulong bytesUsed);

    public abstract class RealmConfigurationBase
    {
        private readonly string _path;

        protected RealmConfigurationBase(string path) { _path = path; }

        /// <summary>Full path of the realm file; a relative path lies in Application.persistentDataPath.</summary>
        public string DatabasePath => System.IO.Path.GetFullPath(System.IO.Path.IsPathRooted(_path)
            ? _path : System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, _path));

        public ulong SchemaVersion { get; set; }

        internal virtual bool IsSynced => false;
    }

    public class RealmConfiguration : RealmConfigurationBase
    {
        public static RealmConfiguration DefaultConfiguration { get; set; } = new RealmConfiguration();

        public RealmConfiguration(string optionalPath = null) : base(optionalPath ?? "default.realm") { }

        /// <summary>Called when a file written with a lower schema version is opened.</summary>
        public MigrationCallbackDelegate MigrationCallback { get; set; }

        /// <summary>Accepted for compatibility; a JSON file has nothing to compact.</summary>
        public ShouldCompactDelegate ShouldCompactOnLaunch { get; set; }
    }

    public class Migration
    {
        internal Migration(Realm realm) { NewRealm = realm; }

        public Realm NewRealm { get; }
    }

    /// <summary>A write transaction; disposing it without Commit rolls the changes back.</summary>
    public class Transaction : IDisposable
    {
        private Store _store;

        internal Transaction(Store store) { _store = store; }

        public void Commit() => Finish().Commit();

        public void Rollback() => Finish().Rollback();

        public void Dispose()
        {
            if (_store != null) Rollback();
        }

        private Store Finish()
        {
            var store = _store ?? throw new RealmInvalidTransactionException("The transaction has already been committed or rolled back.");
            _store = null;
            return store;
        }
    }

    public class Realm : IDisposable
    {
        internal readonly Store Store;
        private SubscriptionSet _subscriptions;

        private Realm(Store store, RealmConfigurationBase config)
        {
            Store = store;
            Config = config;
        }

        public RealmConfigurationBase Config { get; }

        public bool IsInTransaction => Store.Transaction != null;

        /// <summary>
        /// Stand-in only: forgets every open store and signed-in app, so the next GetInstance reads the
        /// files again (for tests that switch data folders).
        /// </summary>
        public static void ResetStandInStateForTests()
        {
            Store.ForgetAll();
            App.ForgetAll();
        }

        public static Realm GetInstance(RealmConfigurationBase config = null)
        {
            config = config ?? RealmConfiguration.DefaultConfiguration;
            var store = Store.Get(config.DatabasePath, out bool opened);
            var realm = new Realm(store, config);
            store.Realm = realm;
            if (opened) realm.Migrate();
            return realm;
        }

        /// <summary>
        /// The cancellation token is ignored and the task is already complete when returned, unlike
        /// Realm, whose asynchronous open can be cancelled before it finishes.
        /// </summary>
        public static Task<Realm> GetInstanceAsync(RealmConfigurationBase config = null, CancellationToken cancellationToken = default) =>
            Task.FromResult(GetInstance(config));

        private void Migrate()
        {
            ulong old = Store.SchemaVersion;
            // A file with a higher schema version than the configuration opens without error here,
            // while Realm refuses to open it.
            if (old >= Config.SchemaVersion) return;
            if (Store.Existed && Config is RealmConfiguration { MigrationCallback: not null } local)
                Write(() => local.MigrationCallback(new Migration(this), old));
            Store.SchemaVersion = Config.SchemaVersion;
            Store.Save(Config.DatabasePath);
        }

        public IQueryable<T> All<T>() where T : IRealmObject =>
            new RealmResults<T>(Store, () => Store.Rows(typeof(T)).Cast<T>());

        public T Find<T>(string primaryKey) where T : IRealmObject => (T)(object)Store.Find(typeof(T), primaryKey);

        public T Find<T>(long? primaryKey) where T : IRealmObject => (T)(object)Store.Find(typeof(T), primaryKey);

        public T Find<T>(ObjectId? primaryKey) where T : IRealmObject => (T)(object)Store.Find(typeof(T), primaryKey);

        public T Find<T>(Guid? primaryKey) where T : IRealmObject => (T)(object)Store.Find(typeof(T), primaryKey);

        /// <summary>Adds obj and the objects it links to; with update, an object with the same key takes its values.</summary>
        public T Add<T>(T obj, bool update = false) where T : IRealmObject => (T)(object)Store.Add((RealmObjectBase)(object)obj, update);

        public void Remove(IRealmObjectBase obj) => Store.Remove((RealmObjectBase)obj);

        public Transaction BeginWrite()
        {
            if (IsInTransaction) throw new RealmInvalidTransactionException("The Realm is already in a write transaction.");
            return Store.Transaction = new Transaction(Store);
        }

        public void Write(Action action)
        {
            using (var transaction = BeginWrite())
            {
                action();
                transaction.Commit();
            }
        }

        /// <summary>Writes the committed contents to another file.</summary>
        public void WriteCopy(RealmConfigurationBase config) => Store.Save(config.DatabasePath);

        public Dynamic DynamicApi => new Dynamic(Store);

        public SubscriptionSet Subscriptions => Config.IsSynced
            ? _subscriptions ?? (_subscriptions = new SubscriptionSet())
            : throw new NotSupportedException("Subscriptions are only available on a synchronized realm.");

        public Session SyncSession => Config.IsSynced
            ? new Session()
            : throw new NotSupportedException("SyncSession is only available on a synchronized realm.");

        /// <summary>
        /// Nothing is released here, and the instance stays usable after Dispose, unlike Realm,
        /// which closes the instance.
        /// </summary>
        public void Dispose() { }

        /// <summary>Access to objects by class name.</summary>
        public class Dynamic
        {
            private readonly Store _store;

            internal Dynamic(Store store) { _store = store; }

            public IQueryable<IRealmObject> All(string className) =>
                new RealmResults<IRealmObject>(_store, () => _store.Rows(className).Cast<IRealmObject>());
        }
    }
}

namespace Realms.Exceptions
{
    public class RealmException : Exception
    {
        public RealmException(string message) : base(message) { }
    }

    public class RealmInvalidTransactionException : RealmException
    {
        public RealmInvalidTransactionException(string message) : base(message) { }
    }

    public class RealmDuplicatePrimaryKeyValueException : RealmException
    {
        public RealmDuplicatePrimaryKeyValueException(string message) : base(message) { }
    }
}
