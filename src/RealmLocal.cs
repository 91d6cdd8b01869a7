using Realms;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections;
using UnityEngine;
using System.Linq;
using System.Reflection;
using MongoDB.Bson;
using UnityEngine.Networking;
using System.Threading.Tasks;
using Unisave.Facets;
using Unisave;
using Unisave.Entities;
using System.Linq.Expressions;
using System.Text;
using System.Net.Http;
using System.Threading;

public class RealmLocal : MonoBehaviour
{
    private Realm _localRealm;
    private Dictionary<Type, IDisposable> _notificationTokens = new Dictionary<Type, IDisposable>();
    private List<SyncOp> _syncOps = new List<SyncOp>();
    [SerializeField] private RealmLocalRemoteConnection remoteConnection;

    private List<IServerValues> incoming = new List<IServerValues>();
    static int remoteCounter = 0;
    public static bool remoteSyncInProgress = false;

    static int lastRemoteSyncFinishedFrame = -1;
    static int lastBroadcastFrame = -1;
    [SerializeField] static int remoteFinishedGraceFrames = 1;

    public static RealmLocal instance;

    public void AddSyncOp(SyncOp op)
        => _syncOps.Add(op);

    private void Start()
    {
        instance = this;

        var trackedTypes = Assembly.GetExecutingAssembly().GetTypes()
            .Where(t => t.IsSubclassOf(typeof(RealmObject))
                     && t.GetCustomAttribute<RealmTrackedAttribute>() is not null);
        Debug.Log("tracked types count " + trackedTypes.Count().ToString());

        InspecRealm.OnLocalRealmCreated += HandleLocalRealmCreated;
        Internet.OnInternetAvailabilityChanged += OnInternetChanged;
        
    }
    public async void Query()
    {
        await FacetClient.CallFacet(this, (FacetSync f) => f.Query());
    }


    void OnInternetChanged(bool internet)
    {
        if (internet)
        {
            // A sync is started only when regaining connectivity and some local record is still
            // unsynced.
            if (QueryUnsent())
            {
                SyncWithServer();
            }
        }
    }


    void HandleLocalRealmCreated()
    {
        _localRealm = InspecRealm.instance.CurrentRealm;

        CheckLocal();
        SyncWithServer();

        //subscribe to collections
        var types = System.Reflection.Assembly.GetExecutingAssembly().GetTypes()
      .Where(t => t.IsSubclassOf(typeof(RealmObject))
               && t.GetCustomAttribute<RealmTrackedAttribute>() is not null).OrderByDescending(t => t.GetCustomAttribute<RealmTrackedAttribute>().highLevel == true);
        foreach (var type in types)
        {
            // High-level types get the full handler that enqueues uploads; nested types only get
            // their timestamp and originator stamped, and they travel with their parent record.
            string methodName = type.GetCustomAttribute<RealmTrackedAttribute>().highLevel ? nameof(SubscribeForType) : nameof(SubscribeForNestedItem);

            var method = typeof(RealmLocal)
                .GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic)
                .MakeGenericMethod(type);
            // The subscribe methods are private generics, so they are found with NonPublic binding
            // and closed over each type before being invoked.
            method.Invoke(this, null);
        }


    }

    bool QueryUnsent()
    {
        var realm = InspecRealm.instance.CurrentRealm;
        var types = Assembly.GetExecutingAssembly()
                    .GetTypes()
                    .Where(t => t.IsSubclassOf(typeof(RealmObject)) &&
                                    (t.GetCustomAttribute<RealmTrackedAttribute>()?.highLevel ?? false));

        foreach (var type in types)
        {
            var anyMethod = typeof(Realm).GetMethod(nameof(Realm.All))!
                                     .MakeGenericMethod(type);

            dynamic all = anyMethod.Invoke(realm, null)!;      // IQueryable<T>

            // Every high-level tracked type is assumed to implement ITracked; the cast throws
            // otherwise.
            foreach (ITracked r in all)                        // cast to interface
            {
                if (!r.isSynced)
                {
                    // It returns as soon as one unsynced record is found, so the whole store is
                    // scanned only when everything is synced.
                    return true;                               // quick exit
                }
            }
        }

        return false; // nothing queued
    }

    bool QueryUnsentDetailed()
    {
        var realm = InspecRealm.instance.CurrentRealm;
        var sb = new StringBuilder();
        bool anyQueued = false;

        var types = Assembly.GetExecutingAssembly()
                            .GetTypes()
                            .Where(t => t.IsSubclassOf(typeof(RealmObject)) &&
                                        (t.GetCustomAttribute<RealmTrackedAttribute>()?.highLevel ?? false));

        foreach (var type in types)
        {
            // get IQueryable<T> with One->Many->… hydrated
            var allMethod = typeof(Realm).GetMethod(nameof(Realm.All), BindingFlags.Instance | BindingFlags.Public)!
                                         .MakeGenericMethod(type);
            dynamic query = allMethod.Invoke(realm, null)!;   // IQueryable<T>

            // project to List<ITracked> and filter
            List<ITracked> unsent =
                ((IEnumerable<object>)query)           // box into object
                .OfType<ITracked>()                    // IRealmObject → ITracked
                .Where(r => !r.isSynced)
                .ToList();

            if (unsent.Count == 0) continue;           // nothing queued for this type

            anyQueued = true;
            sb.AppendLine($"▼ {type.Name} : {unsent.Count}");

            foreach (var r in unsent)
            {
                var key = r?.id ?? r.GetHashCode().ToString();
                string line = $"    • {key}  (lastModified {r.lastModified:u})";

                // bonus debug: tag extra foreign-key IDs if this is an InstrumentObject
                if (r is InstrumentObject md)
                    line += $"  [client={md.clientIdentifier}, plant={md.plantIdentifier}, " +
                            $"site={md.siteIdentifier}, tag={md.tagIdentifier}]";

                if (r is ClientDetailObject m)
                    line += $"  [ClientID={m.ID}]";


                sb.AppendLine(line);
            }
        }

        // Also show pending-but-unsent batches memorized in the dictionary
        if (_pending.Count > 0)
        {
            sb.AppendLine("-- pending queues ---------------------------");
            foreach (var kvp in _pending)
                sb.AppendLine($"  {kvp.Key.Name} : {kvp.Value.Count} still queued");
        }

        if (!anyQueued && _pending.Count == 0)
            sb.AppendLine("✔\uFE0E All clear – nothing unsynced.");

        Debug.Log(sb.ToString());
        // Only unsynced records in the store count toward the result; pending in-memory buckets
        // are logged but do not set it.
        return anyQueued;
    }

    public async void SyncWithServer()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("No Internet – sync postponed.");
            return;
        }

        // CheckLocal must have created the settings row with Id 0 first; before
        // HandleLocalRealmCreated has run, _localRealm is null here.
        var localSettings = _localRealm.Find<RealmLocalObject>(0);
        DateTime lastSyncUtc = localSettings.LastSyncTimeInUTC.ToUtcDateTime();

        List<string> failures = new List<string>();

        // The ops are awaited one after another, so each finishes before the next starts; ops call
        // GatherRemote to queue pulled data into incoming.
        remoteSyncInProgress = true;
        // 2. IClientApi calls
        foreach (var op in _syncOps)
        {
            try
            {
                Debug.Log(op.Name + " starts ");
                await op.Execute(lastSyncUtc);
            }
            catch (Exception ex)
            {
                Debug.LogError($"Sync '{op.Name}' failed: {ex.Message} - {ex.InnerException} {ex.StackTrace}");
                failures.Add(op.Name);
            }
            finally
            {
                Debug.Log(op.Name + " finishes ");
            }
        }
        // All queued server data is applied in one transaction after every op has finished, and
        // the queue is then cleared so the next sync starts empty.
        _localRealm.Write(() =>
        {
            foreach (var fan in incoming)
            {
                fan.Sync();
            }
        });
        incoming.Clear();
        remoteSyncInProgress = false;
        // 3. Only when everything succeeded – advance LastSyncTime
        if (failures.Count == 0)
        {
            // On a first sync, where the stored time is still the minimum value, the stamp is
            // delayed by 10 seconds through Invoke.
            if (localSettings.LastSyncTimeInUTC == DateTimeOffset.MinValue)
            {
                Invoke(nameof(UpdateLastWrite), 10f);
            }
            else
            {
                UpdateWrite();
            }
            Debug.Log($"Sync complete. Advanced lastSync to {DateTimeOffset.UtcNow}.");
        }
        else
        {
            Debug.LogWarning("Sync incomplete. " + "Failed ops: " + string.Join(", ", failures) + ". Retaining lastSync.");
        }
        // Records left unsynced, for example from an earlier offline session, are re-queued after
        // the pull, whether or not the sync succeeded.
        PushAllUnsent();
    }

    private void UpdateWrite()
    {
        UpdateLastWrite();
    }

    void PushAllUnsent()
    {
        var toPush = new List<ITracked>();

        var types = Assembly.GetExecutingAssembly()
            .GetTypes()
            .Where(t => t.IsSubclassOf(typeof(RealmObject))
                     && (t.GetCustomAttribute<RealmTrackedAttribute>()?.highLevel ?? false));

        foreach (var type in types)
        {
            var allMethod = typeof(Realm).GetMethod("All")!.MakeGenericMethod(type);
            dynamic query = allMethod.Invoke(_localRealm, null);

            foreach (ITracked r in query)
            {
                if (!r.isSynced)
                    toPush.Add(r);
            }
        }

        if (toPush.Count == 0)
            return;

        var items = toPush.Select(r => $"{r.GetType().Name}(ID={r.id})");
        Debug.Log($"Items unsent ({toPush.Count}):\n" + string.Join("\n", items));

        foreach (ITracked item in toPush)
        {
            EnqueueForBatch(item);
        }
        WaitForSyncAndBroadcast();
    }


    void UpdateLastWrite()
    {
        var localSettings = _localRealm.Find<RealmLocalObject>(0);
        // The stamp runs directly when a transaction is already open, since a nested Write is not
        // allowed.
        if (_localRealm.IsInTransaction)
        {
            localSettings.LastSyncTimeInUTC = DateTimeOffset.UtcNow;
        }
        else
        {
            _localRealm.Write(() =>
            {
                localSettings.LastSyncTimeInUTC = DateTimeOffset.UtcNow;
            });
        }
    }

    public void GatherRemote<TRemote, TLocal>(List<TRemote> remoteEntities)
        where TRemote : Entity, ITracked, new()
        where TLocal : RealmObject, ITracked, IEntityMapper<TRemote>, new()
    {
        Action action = () => SyncLocalEntities<TRemote, TLocal>(remoteEntities);
        incoming.Add(new ServerValues< TRemote, TLocal>(remoteEntities, action));
    }

    public void SyncLocalEntities<TRemote, TLocal>(List<TRemote> remoteEntities)
where TRemote : Entity, ITracked, new()
where TLocal : RealmObject, ITracked, IEntityMapper<TRemote>, new()
    {
        Action action = () =>
        {
            // This flag is raised around the server writes and lowered afterwards; it is static,
            // so it is visible to code outside this instance while the writes run.
            serverWrite = true;
            foreach (var remoteEntity in remoteEntities)
            {
                remoteEntity.orginator = "";
                remoteEntity.isSynced = true;
                string remoteId = remoteEntity.id;

                // Every server id, including ids of items in tracked lists, is reported to the
                // Ledger as server-sourced before the write. The resulting change notifications
                // can then be told apart from local edits and are not uploaded back.
                Ledger.Decide(remoteId, Ledger.Source.Server);


                var listProps = TrackedListCache.GetTrackedLists(typeof(TRemote));

                foreach (var prop in listProps)
                {
                    var val = prop.GetValue(remoteEntity) as System.Collections.IEnumerable;
                    if (val != null)
                    {
                        foreach (ITracked item in val)
                        {
                            if (!string.IsNullOrEmpty(item.id))
                                Ledger.Decide(item.id, Ledger.Source.Server);
                        }
                    }
                }



                TLocal local = default(TLocal);
                // Primary keys are either ObjectIds or plain strings; an id that parses as an
                // ObjectId is looked up by that type, otherwise by the string.
                if (ObjectId.TryParse(remoteId, out var objectId))
                {
                    local = _localRealm.Find<TLocal>(objectId);
                }
                else
                {
                    local = _localRealm.Find<TLocal>(remoteId);
                }



                // The record is created when it is missing and overwritten in place when it holds
                // no unsent local edit, so applying the same server data twice leaves one local record.
                if (local == null)
                {
                    local = new TLocal();
                    local.MapFromEntity(remoteEntity);
                    _localRealm.Add(local);
                }
                else if (local.isSynced)
                {
                    local.MapFromEntity(remoteEntity);
                }
            }
            serverWrite = false;
        };
        // Realm does not allow a Write inside an open transaction, so the action runs directly
        // when a transaction is already open, as it is when called from SyncWithServer.
        if (_localRealm.IsInTransaction)
        {
            action.Invoke();
        }
        else
        {
            _localRealm.Write(action);
        }
    }
    void CheckLocal()
    {
        var localSettings = _localRealm.Find<RealmLocalObject>(0);
        if (localSettings == null)
        {
            _localRealm.Write(() =>
            {
                // A single settings row with Id 0 holds the last-sync time; its minimum value
                // marks that no sync has completed yet.
                localSettings = _localRealm.Add(new RealmLocalObject { Id = 0, LastSyncTimeInUTC = DateTimeOffset.MinValue });
            });
            Debug.Log("LocalSettings created with default LastSyncTime.");
        }
        else
        {
            Debug.Log($"LocalSettings found. LastSyncTime: {localSettings.LastSyncTimeInUTC}");
        }
    }

    void SubscribeForType<T>() where T : RealmObject
    {
        var results = _localRealm.All<T>();
        var token = results.SubscribeForNotifications((sender, changes) =>
        {
            if (changes is not null)
            {
                Debug.Log($"{typeof(T).Name} changes - Inserted: {changes.InsertedIndices.Length}, " +
                          $"Modified: {changes.ModifiedIndices.Length}, Deleted: {changes.DeletedIndices.Length} at {DateTime.UtcNow}");

                bool localModified = false;
                var batch = new List<Task>();
                Action<int[]> updateAction = (indices) =>
                {
                    // Only inserted and modified indices are handled; deletions are counted in the
                    // log but never enqueued.
                    foreach (int i in indices)
                    {
                        if (sender[i] is ITracked trItem)
                        {
                            string line = $"{trItem.GetType().Name}";
                            if (trItem is ITracked tr)
                            {
                                line += $"  (ID={tr.id})";
                            }
                            line += $"  (hash={trItem.GetHashCode()}" + $" {trItem.lastModified}" + $" SYNC Status;// {trItem.isSynced}" + $" {trItem.orginator}";


                            // Only an EnqueueAndSend decision queues an upload; changes the Ledger
                            // attributes to the server are skipped here, which stops echo loops.
                            var decision = Ledger.Decide(KeyFor(trItem), Ledger.Source.Local);


                            if (decision == Ledger.Decision.EnqueueAndSend)
                            {
                                Debug.Log("## DECISION with " + decision.ToString() + " ->  " + line);
                                localModified = true;
                                EnqueueForBatch(trItem);
                            }
                        }
                    }
                };
                // MarkDirty writes to the record, so the work runs inside one transaction, either
                // the one already open or a new Write.
                if (_localRealm.IsInTransaction)
                {
                    updateAction.Invoke(changes.InsertedIndices);
                    updateAction.Invoke(changes.NewModifiedIndices);
                }
                else
                {
                    _localRealm.Write(() =>
                    {
                        updateAction.Invoke(changes.InsertedIndices);
                        updateAction.Invoke(changes.NewModifiedIndices);
                    });
                }
                if (localModified)
                {
                    WaitForSyncAndBroadcast();
                }
            }
        });

        _notificationTokens[typeof(T)] = token;
    }

    private static string KeyFor(ITracked t)
    {
        return t.id.ToString();
    }

    readonly TimeSpan DebounceDelay = TimeSpan.FromMilliseconds(1000);
    CancellationTokenSource _debounceCts;
    readonly Dictionary<Type, Dictionary<string, ITracked>> _pending = new();

    public void EnqueueForBatch(ITracked t)
    {
        var bucketType = t.GetType();
        if (!_pending.TryGetValue(bucketType, out var bucket))
            _pending[bucketType] = bucket = new Dictionary<string, ITracked>();

        // Keyed by id within a per-type bucket, so repeated edits to one record before the
        // debounce fires collapse into one upload of the latest object.
        bucket[KeyFor(t)] = t;          // overwrite older version if present
        MarkDirty(t);                  // set timestamps once
    }

    /// <summary>
    /// The originator, timestamp and unsynced flag are stamped together, so a record stays unsynced
    /// until an upload or a server pull sets isSynced again.
    /// </summary>
    static void MarkDirty(ITracked t)
    {
        var realm = InspecRealm.instance.CurrentRealm;
        Action stamp = () =>
        {
            t.orginator = Util.GetComputerID();
            t.lastModified = DateTime.UtcNow;
            t.isSynced = false;
        };
        if (realm.IsInTransaction)
        {
            stamp.Invoke();
        }
        else
        {
            realm.Write(stamp);
        }
    }


    readonly SemaphoreSlim _gate = new(22);        // max 22 in-flight calls
    int _inFlight;

    void SubscribeForNestedItem<T>() where T : RealmObject
    {
        var results = _localRealm.All<T>();

        var token = results.SubscribeForNotifications((sender, changes) =>
        {
            if (changes is not null)
            {
                Debug.Log($"{typeof(T).Name} changes - Inserted: {changes.InsertedIndices.Length}, " +
                          $"Modified: {changes.ModifiedIndices.Length}, Deleted: {changes.DeletedIndices.Length} at {DateTime.UtcNow}");

                Action<int[]> updateAction = (indices) =>
                {
                    var ts = DateTime.UtcNow;
                    var computerID = Util.GetComputerID();
                    foreach (int i in indices)
                    {
                        if (sender[i] is ITracked trItem)
                        {
                            var decision = Ledger.Decide(KeyFor(trItem), Ledger.Source.Local);
                            if (decision == Ledger.Decision.EnqueueAndSend)
                            {
                                trItem.lastModified = ts;
                                trItem.orginator = computerID;
                            } 
                        }
                        else
                        {
                            Debug.LogError("Item not trackable");
                        }
                    }
                };
                if (_localRealm.IsInTransaction)
                {
                    updateAction.Invoke(changes.InsertedIndices);
                    updateAction.Invoke(changes.NewModifiedIndices);
                }
                else
                {
                    _localRealm.Write(() =>
                    {
                        updateAction.Invoke(changes.InsertedIndices);
                        updateAction.Invoke(changes.NewModifiedIndices);
                    });
                }
            }
        });

        _notificationTokens[typeof(T)] = token;
    }

    public void WaitForSyncAndBroadcast()
    {
        // Each call cancels the pending delay and starts a new one, so a burst of changes sends
        // only once, one DebounceDelay after the last change.
        _debounceCts?.Cancel();
        _debounceCts = new CancellationTokenSource();
        _ = DebouncedSendAsync(_debounceCts.Token);
    }

    async Task DebouncedSendAsync(CancellationToken token)
    {
        try
        {
            await Task.Delay(DebounceDelay, token);
        }
        catch (TaskCanceledException)
        {
            return;
        }

        // The token that was just awaited has completed, so a fresh source is installed; a later
        // WaitForSyncAndBroadcast then cancels this one instead of the spent one.
        _debounceCts = new();

        // snapshot → instant queue next round
        var batchTasks = new List<Task>();
        // Each bucket is copied and cleared before the uploads start, so records enqueued while
        // uploads run wait for the next round instead of being lost or sent twice.
        foreach (var (type, bucket) in _pending)
        {
            var items = bucket.Values.ToList();
            bucket.Clear();
            foreach (var item in items) batchTasks.Add(SyncWithLimitAsync(item));
        }
        Debug.Log($"[DebouncedSend] tasks now waiting: {batchTasks.Count}");
        // wait for ALL tasks to finish
        try
        {
            // If any upload throws, WhenAll rethrows after all tasks end; the finally block still
            // runs, but the broadcast below is then skipped.
            await Task.WhenAll(batchTasks);
        }
        finally
        {
            // A push leaves the pull's last-sync time alone, so remote changes since the last pull
            // still come in on the next one.
            Debug.Log($"[DebouncedSend] completed batch of {batchTasks.Count} tasks—clearing list.");
            batchTasks.Clear();
        }

        var computerID = Util.GetComputerID();
        DateTime ts = DateTime.UtcNow;
        // Other devices are told that this computer changed data at ts; the call is not awaited,
        // so its failure does not affect this method.
        FacetClient.CallFacet(this, (FacetSync f) => f.BroadcastUpdate(computerID, ts));
    }


    async Task SyncWithLimitAsync(ITracked item)
    {
        // At most 22 uploads run at once; the rest wait here. For example, 30 queued items start
        // as 22, and the other 8 start as slots free up.
        await _gate.WaitAsync();
        int c = Interlocked.Increment(ref _inFlight);
        Debug.Log($"[Sync] inflight = {c}");
        // The slot and counter are released in finally, so a failed upload cannot leak a gate slot
        // and stall later batches.
        try { await remoteConnection.TrySyncRemoteAsync(item); }
        finally
        {
            c = Interlocked.Decrement(ref _inFlight);
            Debug.Log($"[Sync] inflight = {c}");
            _gate.Release();
        }
    }

    public static bool serverWrite = false;

    static Coroutine broadcastCoroutine = null;

    public interface IServerValues
    {
        void Sync();
    }

    public class ServerValues<TRemote, TLocal> : IServerValues
    where TRemote : Entity, ITracked, new()
    where TLocal : RealmObject, ITracked, IEntityMapper<TRemote>, new()
    {
        public List<TRemote> Remotes { get; }
        private readonly Action _syncAction;

        public ServerValues(List<TRemote> remotes, Action syncAction)
        {
            Remotes = remotes;
            _syncAction = syncAction;
        }

        public void Sync()
        {
            _syncAction();
        }
    }


    void OnDestroy()
    {
        // Disposing the tokens stops change callbacks after this component is gone.
        foreach (IDisposable token in _notificationTokens.Values)
            token?.Dispose();
        _notificationTokens.Clear();

        InspecRealm.OnLocalRealmCreated -= HandleLocalRealmCreated;
        Internet.OnInternetAvailabilityChanged -= OnInternetChanged;
    }
}
