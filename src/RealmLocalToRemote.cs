using UnityEngine;
using Realms;
using Unisave.Facets;
using System;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;




/// <summary>
/// A named pull step that takes the last sync time and returns the task doing the fetch and merge.
/// </summary>
public class SyncOp
{
    public string Name { get; }
    public Func<DateTime, Task> Execute { get; }

    public SyncOp(string name, Func<DateTime, Task> exec)
    {
        Name = name;
        Execute = exec;
    }
}



public class RealmLocalObject : RealmObject
{
    [PrimaryKey]
    [MapTo("_id")]
    [PropertyChanged.DoNotNotify] // disable INotifyProperyChanged
    public int Id { get; set; }

    [PropertyChanged.DoNotNotify] // disable INotifyProperyChanged
    public DateTimeOffset LastSyncTimeInUTC { get; set; }
}

public static class DateTimeExtensions
{
    public static DateTime ToUtcDateTime(this DateTimeOffset dto) => dto.UtcDateTime;

    public static DateTimeOffset ToDateTimeOffset(this DateTime dt)
    {
        // Local and Unspecified kinds are both converted as local time. A value that is already
        // UTC is kept unchanged, so the offset is always zero.
        if (dt.Kind != DateTimeKind.Utc)
            dt = dt.ToUniversalTime();
        return new DateTimeOffset(dt, TimeSpan.Zero);
    }
}

public class RealmLocalRemoteConnection : MonoBehaviour
{
    /// <summary>
    /// Maps the Realm local type -> sync function (call *without* generics).
    /// </summary>
    Dictionary<Type, Func<ITracked, Task>> _syncMapping;

    [SerializeField]
    private RealmLocal realmLocal;

    public static bool firstSync;

    void Start()
    {
        InitializeSyncMapping();
    }

    void InitializeSyncMapping()
    {
        _syncMapping = new Dictionary<Type, Func<ITracked, Task>>();

        // ---- user group ------------------
        var facet = Expression.Parameter(typeof(FacetSync), "f");
        var local = Expression.Parameter(typeof(UserGroupEntity), "e");
        // The GetMethod call selects the overload that takes the entity type. If no such method
        // exists it returns null, and Expression.Call then throws during Start.
        var twoParamUserGroup = Expression.Lambda<Func<FacetSync, UserGroupEntity, UserGroupEntity>>(
            Expression.Call(facet, typeof(FacetSync).GetMethod(nameof(FacetSync.SyncUserGroup), new[] { typeof(UserGroupEntity) }), local),facet, local);

        MapEntityType<UserGroup, UserGroupEntity>(twoParamUserGroup);
        // The operation is registered under a name and receives the last sync time. It pulls the
        // remote changes since then and merges them into the local store.
        realmLocal.AddSyncOp(new SyncOp("UserGroups", async (lastSync) =>
        {
            var remote = await FacetClient.CallFacet(this, (FacetSync f) => f.GetChangedUserGroups(lastSync));
            realmLocal.GatherRemote<UserGroupEntity, UserGroup>(remote);
        }));

        // ---- test gear set> 
        var facetTestGearSet = Expression.Parameter(typeof(FacetSync), "f");
        var localTestGearSet = Expression.Parameter(typeof(ClientTestGearSetEntity), "e");
        var twoParamTestGearSet = Expression.Lambda<Func<FacetSync, ClientTestGearSetEntity, ClientTestGearSetEntity>>(
            Expression.Call(facetTestGearSet, typeof(FacetSync).GetMethod(nameof(FacetSync.SyncTestGearSet), new[] { typeof(ClientTestGearSetEntity) }), localTestGearSet),facetTestGearSet, localTestGearSet);

        MapEntityType<ClientTestGearSetObject, ClientTestGearSetEntity>(twoParamTestGearSet);
        realmLocal.AddSyncOp(new SyncOp("TestGearSets", async (lastSync) =>
        {
            var remote = await FacetClient.CallFacet(this, (FacetSync f) => f.GetChangedTestGearSets(lastSync));
            realmLocal.GatherRemote<ClientTestGearSetEntity, ClientTestGearSetObject>(remote);
        }));

        // ---- equipment code ----------------------
        facet = Expression.Parameter(typeof(FacetSync), "f");
        local = Expression.Parameter(typeof(EquipmentCodeEntity), "e");
        var twoParamEquipmentCode = Expression.Lambda<Func<FacetSync, EquipmentCodeEntity, EquipmentCodeEntity>>(
            Expression.Call(facet, typeof(FacetSync).GetMethod(nameof(FacetSync.SyncEquipmentCode), new[] { typeof(EquipmentCodeEntity) }), local),facet, local);

        MapEntityType<EquipmentCodeObjects, EquipmentCodeEntity>(twoParamEquipmentCode);
        realmLocal.AddSyncOp(new SyncOp("EquipmentCodeObjects", async (lastSync) =>
        {
            var remote = await FacetClient.CallFacet(this, (FacetSync f) => f.GetChangedEquipmentCodeObjects(lastSync));
            realmLocal.GatherRemote<EquipmentCodeEntity, EquipmentCodeObjects>(remote);
        }));

        // --- Project code --------------------
        facet = Expression.Parameter(typeof(FacetSync), "f");
        local = Expression.Parameter(typeof(ProjectEntity), "e");
        var twoParamProjectObject = Expression.Lambda<Func<FacetSync, ProjectEntity, ProjectEntity>>(
            Expression.Call(facet, typeof(FacetSync).GetMethod(nameof(FacetSync.SyncProject), new[] { typeof(ProjectEntity) }), local),facet, local);

        MapEntityType<ProjectObject, ProjectEntity>(twoParamProjectObject);
        realmLocal.AddSyncOp(new SyncOp("ProjectObject", async (lastSync) =>
        {
            var remote = await FacetClient.CallFacet(this, (FacetSync f) => f.GetChangedProjects(lastSync));
            realmLocal.GatherRemote<ProjectEntity, ProjectObject>(remote);
        }));

        // --- client details ---------------

        facet = Expression.Parameter(typeof(FacetSync), "f");
        local = Expression.Parameter(typeof(ClientDetailEntity), "e");
        var twoParamclientDetails = Expression.Lambda<Func<FacetSync, ClientDetailEntity, ClientDetailEntity>>(
            Expression.Call(facet, typeof(FacetSync).GetMethod(nameof(FacetSync.SyncClientDetail), new[] { typeof(ClientDetailEntity) }), local),facet, local);

        MapEntityType<ClientDetailObject, ClientDetailEntity>(twoParamclientDetails);
        realmLocal.AddSyncOp(new SyncOp("ClientDetailObject", async (lastSync) =>
        {
            var remote = await FacetClient.CallFacet(this, (FacetSync f) => f.GetChangedClientDetails(lastSync));
            realmLocal.GatherRemote<ClientDetailEntity, ClientDetailObject>(remote);
        }));


        // --- instruments, using batch operations ------

        facet = Expression.Parameter(typeof(FacetSync), "f");
        local = Expression.Parameter(typeof(InstrumentEntity), "e");
        var twoParamInstrumentDetails = Expression.Lambda<Func<FacetSync, InstrumentEntity, InstrumentEntity>>(
            Expression.Call(facet, typeof(FacetSync).GetMethod(nameof(FacetSync.SyncInstrumentObjects), new[] { typeof(InstrumentEntity) }), local),facet, local);

        MapEntityType<InstrumentObject, InstrumentEntity>(twoParamInstrumentDetails);
        realmLocal.AddSyncOp(new SyncOp("InstrumentObject", async (lastSync) =>
        {
            
            // The window end is fixed once, before the first page, so records modified while
            // paging fall outside the range and cannot shift later offsets or make rows repeat
            // between pages.
            var windowEnd = DateTime.UtcNow; // pin the window for consistent paging

            int offset = 0;
  
            int total = 0;
            int pages = 0;

            while (true)
            {
                var remote = await FacetClient.CallFacet(this, (FacetSync f) =>
                f.GetBatchInstrumentObjects(lastSync, windowEnd, offset));


                // A null or empty page ends paging without touching the local store.
                if (remote == null || remote.Count == 0) break;

                realmLocal.GatherRemote<InstrumentEntity, InstrumentObject>(remote);
                total += remote.Count;
                pages++;
                // The offset advances by the rows actually received, not by a fixed 400.
                offset += remote.Count;
                // A page shorter than 400 is taken as the last one. With 900 changed rows the
                // pages are 400, 400 and 100: three calls, and the final offset is 800. With
                // exactly 800 rows, a third call returns an empty page and the loop stops at line
                // 167.
                if (remote.Count < 400) break; 
                // This logs only for full pages. The short final page is reported in the summary
                // line instead.
                Debug.Log($"[Sync/Instrument] page {pages} (+{remote.Count}) total={total}");
            }

            Debug.Log($"[Sync/Instrument] DONE: {total} items in {pages} pages (size 400).");
        }));
    }



    IEnumerable<ITracked> GetPendingPushes()
    {
        var realm = InspecRealm.instance.CurrentRealm;
        // Realm.All<T> is generic, but the types are known only as Type keys, so the closed method
        // is built through reflection for each key.
        var allMethod = typeof(Realm).GetMethod(nameof(Realm.All), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)!;

        // This is a lazy iterator. Queries run, type by type, only as the caller enumerates.
        foreach (var t in _syncMapping.Keys)
        {
            var genericAll = allMethod.MakeGenericMethod(t);
            var queryable = (IQueryable)genericAll.Invoke(realm, null)!;

            foreach (ITracked obj in queryable.Cast<ITracked>())
            {
                if (!obj.isSynced)
                    yield return obj;
            }
        }
    }

    public Task TrySyncRemoteAsync(ITracked trackable)
    {
        if (trackable == null)
        {
            Debug.LogError("No trackable provided.");
            return Task.CompletedTask;
        }

        var trackableType = trackable.GetType();

        // Lookup uses the exact runtime type. A type that is not registered through MapEntityType
        // is logged and treated as done, with no retry.
        if (_syncMapping.TryGetValue(trackableType, out var syncFunc))
            return syncFunc(trackable); // Invokes the mapped async function

        Debug.LogWarning("RealmLocalToRemote: No sync mapping defined for type: " + trackableType.FullName);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Prepares a TrackedEntity to be sent up to the server: tags origin,
    /// stamps modified time, sets sync flag.
    /// </summary>
    /// <param name="e">The entity being sent to the server.</param>
    internal static void PrepareEntityForUpload(TrackedEntity e)
    {
        e.orginator = Util.GetComputerID();
        // This stamp becomes the lastModified recorded locally on both success and failure.
        e.lastModified = DateTime.UtcNow;
        // The outgoing copy is flagged as synced before the call. The local Realm object is
        // updated separately, by MarkLocalSynced or RevertFailedSync.
        e.isSynced = true;
    }

    /// <summary>
    /// Performs a Realm write; if the Realm is already inside a transaction,
    /// just runs the action directly so callers don't need to care.
    /// </summary>
    /// <param name="a">The data-mutating action to run inside the transaction.</param>
    internal static void WriteOrAct(System.Action a)
    {
        Realm realm = InspecRealm.instance.CurrentRealm;

        // Realm does not allow a nested Write. Inside an open transaction the action runs directly
        // and is committed with the outer write.
        if (realm.IsInTransaction)
            a();
        else
            realm.Write(a);
    }

    /// <summary>
    /// Marks a local object as successfully synced: records the given
    /// timestamp and tags it as stamped by this computer.
    /// </summary>
    /// <param name="local">The local Realm-backed object that synced.</param>
    /// <param name="serverTime">The LastModified timestamp to record.</param>
    internal static void MarkLocalSynced(ITracked local, DateTime serverTime)
    {
        // The caller must already be inside a write transaction, because these properties of the
        // Realm object are set directly.
        local.orginator = Util.GetComputerID();
        local.isSynced = true;
        local.lastModified = serverTime;
    }

    /// <summary>
    /// Marks a sync-failed local object as unsynced so it is pushed again,
    /// tagging it with this computer and the attempted timestamp, and logs
    /// the original error.
    /// </summary>
    /// <param name="local">The local Realm-backed object that failed to sync.</param>
    /// <param name="attemptTime">The LastModified value the entity was stamped with before the failed attempt.</param>
    /// <param name="e">The exception the server call threw.</param>
    internal static void RevertFailedSync(ITracked local, DateTime attemptTime, Exception e)
    {
        Debug.LogError($"{local.GetType().Name} sync failed: {e.Message}");

        // The Realm object is updated inside a write, so this can be called from a callback that
        // has no open transaction.
        WriteOrAct(() =>
        {
            local.orginator = Util.GetComputerID();
            local.isSynced = false;
            local.lastModified = attemptTime;
        });
    }

    /// <summary>
    /// Transforms a two-parameter facet call into a single-parameter one,
    /// closing over a known entity instance.
    /// </summary>
    /// <typeparam name="TEntity">The entity type.</typeparam>
    /// <param name="twoParam">(facet, entity) => Result, with a body that is a call to a facet sync method.</param>
    /// <param name="entityConst">Concrete entity instance to bind as the second parameter.</param>
    /// <returns>A Func expression mapping FacetSync => TEntity.</returns>
    internal static Expression<Func<FacetSync, TEntity>> BindEntityConstant<TEntity>(
        Expression<Func<FacetSync, TEntity, TEntity>> twoParam, TEntity entityConst)
    {
        // A fresh parameter is created because the single-parameter lambda cannot reuse a
        // parameter that belongs to the two-parameter lambda.
        var facet = Expression.Parameter(typeof(FacetSync), "facet");

        // Get the original body: facet.SyncX(entity)
        var bodyCall = (MethodCallExpression)twoParam.Body;

        // Rebuild it with the entity bound as a constant
        return Expression.Lambda<Func<FacetSync, TEntity>>(
            Expression.Call(facet, bodyCall.Method, Expression.Constant(entityConst, typeof(TEntity))),
            facet);
    }

    void MapEntityType<TLocal, TEntity>(Expression<Func<FacetSync, TEntity, TEntity>> facetCall)
        where TLocal : RealmObject, ITracked, IEntityMapper<TEntity>
        where TEntity : TrackedEntity, ITracked, new()
    {
        // The mapping is keyed by the Realm type, not the entity type. GetPendingPushes and
        // TrySyncRemoteAsync both look up by that Realm type.
        _syncMapping[typeof(TLocal)] = async tracked =>
        {
            var local = (TLocal)tracked;
            var entity = local.ToEntity();
            RealmLocalRemoteConnection.PrepareEntityForUpload(entity);

            // The entity becomes a constant in the expression, so the facet call sends this exact
            // instance, including the stamps set by PrepareEntityForUpload.
            Expression<Func<FacetSync, TEntity>> toCall =
                RealmLocalRemoteConnection.BindEntityConstant<TEntity>(facetCall, entity);

            // Only persist the sync result if the server call actually succeeds.
            // If it fails, mark the Realm object unsynced so the next sync
            // attempt picks it back up.
            await FacetClient.CallFacet(this, toCall)
                .Then(remote =>
                {
                    WriteOrAct(() =>
                    {
                        Debug.Log("Post");
                        local.MapFromEntity(remote);
                        // MarkLocalSynced runs after MapFromEntity, so the recorded lastModified
                        // is the upload stamp, not whatever value the server sent back.
                        RealmLocalRemoteConnection.MarkLocalSynced(local, entity.lastModified);
                    });
                })
                .Catch(e =>
                {
                    Debug.Log("Fail");
                    // The failure path reuses the same upload stamp, so a retry keeps the time of
                    // the attempt.
                    RealmLocalRemoteConnection.RevertFailedSync(local, entity.lastModified, e);
                });
        };
    }

    // entity sync endpoints


    private async Task EnsureUserGroupSynced(DateTime lastSync)
    {
        var remoteUserGroup = await FacetClient.CallFacet(this, (FacetSync f) => f.GetChangedUserGroups(lastSync));
        realmLocal.GatherRemote<UserGroupEntity, UserGroup>(remoteUserGroup);
    }

    private async Task EnsureTestGearSetSynced(DateTime lastSync)
    {
        var remoteUserGroup = await FacetClient.CallFacet(this, (FacetSync f) => f.GetChangedTestGearSets(lastSync));
        realmLocal.GatherRemote<ClientTestGearSetEntity, ClientTestGearSetObject>(remoteUserGroup);
    }

    private async Task EnsureEquipmentCodeSynced(DateTime lastSync)
    {
        var remoteUserGroup = await FacetClient.CallFacet(this, (FacetSync f) => f.GetChangedEquipmentCodeObjects(lastSync));
        realmLocal.GatherRemote<EquipmentCodeEntity, EquipmentCodeObjects>(remoteUserGroup);
    }

    private async Task EnsureProjectSynced(DateTime lastSync)
    {
        var remoteUserGroup = await FacetClient.CallFacet(this, (FacetSync f) => f.GetChangedProjects(lastSync));
        realmLocal.GatherRemote<ProjectEntity, ProjectObject>(remoteUserGroup);
    }

    private async Task EnsureClientDetailSynced(DateTime lastSync)
    {
        var remoteClientDetail = await FacetClient.CallFacet(this, (FacetSync f) => f.GetChangedClientDetails(lastSync));
        realmLocal.GatherRemote<ClientDetailEntity, ClientDetailObject>(remoteClientDetail);
    }

    private async Task EnsureInstrumentSynced(DateTime lastSync)
    {
        // The window end is pinned here for the same reason as at line 154. This method repeats
        // that registered instruments operation, with the page size taken from batchsize.
        var windowEnd = DateTime.UtcNow; // pin the window for consistent paging
        int offset = 0;
        const int batchsize = 400;
        int total = 0;
        int pages = 0;

        while (true)
        {
            var remote = await FacetClient.CallFacet(this, (FacetSync f) =>
                f.GetBatchInstrumentObjects(lastSync, windowEnd, offset));

            if (remote == null || remote.Count == 0) break;

            realmLocal.GatherRemote<InstrumentEntity, InstrumentObject>(remote);
            total += remote.Count;
            pages++;
            offset += remote.Count;
            // The page size the server returns must match batchsize, or paging stops after the
            // first page.
            if (remote.Count < batchsize) break; 
            Debug.Log($"[Sync/Instrument] page {pages} (+{remote.Count}) total={total}");
        }

        Debug.Log($"[Sync/Instrument] DONE: {total} items in {pages} pages (size {batchsize}).");
    }
}
