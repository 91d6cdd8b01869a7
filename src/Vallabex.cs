using System;
using System.Collections.Generic;
using Unisave.Entities;
using Unisave.Facets;

using Unisave.Facades;
using Unisave.Broadcasting;
using Unisave;
using System.Linq;
using UnityEngine;
using System.Reflection;

/// <summary>
/// The channel used by both BroadcastUpdate and SubscribeToBroadcast. It takes no parameters, so
/// every subscriber receives every message.
/// </summary>
public class VallabexBroadcast : BroadcastingChannel
{
    public SpecificChannel WithoutParameters()
    {
        return SpecificChannel.From<VallabexBroadcast>();
    }
}

public class EntityUpdatedMessage : BroadcastingMessage
{
    public DateTime dateTime;
    public string orginator;
}

public class EntityUpdatesChannel : BroadcastingChannel
{
    public SpecificChannel WithoutParameters()
    {
        return SpecificChannel.From<EntityUpdatesChannel>();
    }
}

public class FacetSync: Facet {
    
    /// <summary>
    /// Carries originatingID so that receivers can tell which client caused the update.
    /// </summary>
    public void BroadcastUpdate(string originatingID, DateTime time)
    {
       
        Broadcast.Channel<VallabexBroadcast>()
            .WithoutParameters()
            .Send(new EntityUpdatedMessage {
                dateTime = time,
                orginator = originatingID
            });
    }

    /// <summary>
    /// Only logs the instrument count and environment settings twice; it changes no data.
    /// </summary>
    public void Query(){

        Debug.Log("pre --- instrument object count  " + DB.TakeAll<InstrumentEntity>().Get().Count.ToString());
        Debug.Log(Env.GetString("ENV_TYPE"));
        Debug.Log(Env.GetString("ARANGO_DATABASE"));
        Debug.Log(Env.GetString("UNISAVE_DATABASE"));

        Debug.Log("post --- ");
        Debug.Log(Env.GetString("ENV_TYPE"));
        Debug.Log("instrument object count  " + DB.TakeAll<InstrumentEntity>().Get().Count.ToString());
        Debug.Log(Env.GetString("UNISAVE_DATABASE"));

    }
    public ChannelSubscription SubscribeToBroadcast()
    {
        return Broadcast.Channel<VallabexBroadcast>()
            .WithoutParameters()
            .CreateSubscription();
    }
    /// <summary>
    /// Copies public writable properties from source to target by name, merging List properties
    /// instead of assigning them.
    /// </summary>
    private void SyncItem<TSource, TTarget> (TSource source, TTarget target) {
        var sourceProperties = typeof(TSource).GetProperties(BindingFlags.Public | BindingFlags.Instance);
        var targetProperties = typeof(TTarget).GetProperties(BindingFlags.Public | BindingFlags.Instance);

        foreach (var sourceProp in sourceProperties) {
            var targetProp = targetProperties.FirstOrDefault(x => x.Name == sourceProp.Name && x.CanWrite);

            if (targetProp == null) continue;

            var targetValue = targetProp.GetValue(target, null);
            var sourceValue = sourceProp.GetValue(source, null);

            // A null source value never clears the target. Value types are never null, so they
            // always overwrite, regardless of lastModified: an incoming 0 replaces a stored 5.
            if (sourceValue == null) continue;
            if (targetProp.PropertyType.IsAssignableFrom(sourceProp.PropertyType)) {
                // Only List<T> is merged. Arrays and other collections are assigned whole.
                if (targetProp.PropertyType.IsGenericType && targetProp.PropertyType.GetGenericTypeDefinition() == typeof(List<>)) {
                    var sourceList = (System.Collections.IList)sourceValue;
                    // The attribute is read from the source type's property, including inherited
                    // declarations.
                    bool replaceAll = sourceProp.IsDefined(typeof(ReplaceEntireListAttribute), true);
                    // Ensure that the existing list is initialized
                    var currentList = targetProp.GetValue(target, null) as System.Collections.IList;
                    if (currentList == null) {
                        currentList = (System.Collections.IList)Activator.CreateInstance(targetProp.PropertyType);
                        targetProp.SetValue(target, currentList, null);
                    }

                    // Replace mode also drops stored items that are newer than the incoming ones.
                    if (replaceAll)
                    {
                        Debug.Log("Hit replace all");
                        currentList.Clear();
                        foreach (var item in sourceList)
                        {
                            var entity = item as TrackedEntity;
                            if (entity != null)
                            {
                                entity.isSynced = true; // Mark as synced
                            }
                            currentList.Add(item);
                        }
                        // This skips the synced mark on target for this property.
                        continue;
                    }
                    else
                    {

                    // Optimize by pre-indexing the currentList items by their id for quick lookups
                    var indexedCurrentList = new Dictionary<string, int>();
                    // If stored items share an id, the last index wins.
                    for (int i = 0; i < currentList.Count; i++) {
                        var existingItem = currentList[i] as ITracked;
                        if (existingItem != null) {
                            indexedCurrentList[existingItem.id] = i;
                        }
                    }

                    foreach (var sourceItem in sourceList) {
                        var sourceTrackedItem = sourceItem as ITracked;
                        if (sourceTrackedItem != null) {
                            sourceTrackedItem.isSynced = true; // Mark as synced
                        }

                        var item = sourceItem as ITracked;
                        if (item == null) {
                            // Untracked items are deduplicated by Equals only.
                            if (!currentList.Contains(sourceItem)) {
                                currentList.Add(sourceItem);
                            }
                            continue;
                        }

                        int index;
                        // Items appended during this loop are not indexed, so two source items
                        // with the same new id are both added.
                        if (!indexedCurrentList.TryGetValue(item.id, out index)) {
                            currentList.Add(sourceItem);
                        } else {
                            var existingItem = currentList[index];
                            var existingTrackedItem = existingItem as ITracked;
                            if (sourceTrackedItem != null && existingTrackedItem != null) {
                                // Ties go to the source: an equal lastModified still overwrites.
                                if (sourceTrackedItem.lastModified < existingTrackedItem.lastModified) {
                                    continue; // Skip updating if existing item is newer
                                }
                            }
                            currentList[index] = sourceItem;
                        }
                    }
                    }
                } else {
                    targetProp.SetValue(target, sourceValue, null);
                }
            } else {
                // A property whose type is not assignable is left unchanged and only logged.
                Debug.Log("CASE NOT MEET!");
            }

            var trackedTarget = target as ITracked;
            if (trackedTarget != null) {
                trackedTarget.isSynced = true; // Mark as synced
            }
        }

    }
 
    /// <summary>
    /// Upserts by id. Throws on a null or empty id before touching the database.
    /// </summary>
    protected TEntity SyncEntity<TEntity>(TEntity entity) where TEntity : TrackedEntity, new()
    {
        // Set before either save, so the stored copy carries the flag.
        entity.isSynced = true; // Mark as synced
        string idValue = entity.id; // use this instead of e.id in the lambda
        if (string.IsNullOrEmpty(idValue)) throw new Exception("Entity ID cannot be null or empty.");
        // Query the entity with the same ID
        var existingEntity = DB.TakeAll<TEntity>()
                            .Filter(e => e.id == idValue)
                            .First();

        // If an entity with the same ID exists, merge into it
        if (existingEntity != null)
        {
            // Merging into the stored copy keeps its values wherever the incoming field is null.
            // The stored object is returned, not the argument.
            SyncItem(entity, existingEntity);
            existingEntity.Save(false);
            Debug.Log("Entity saved on server"  + entity.GetType() + " " + entity.EntityId+" last modified time set to >- "+ entity.lastModified+" -- "+ existingEntity.lastModified);
            return existingEntity;
        }

        // With no stored match, the incoming object is saved as new.
        entity.Save(false);
        Debug.Log("Entity saved on server"  + entity.GetType() + " " + entity.EntityId+" last modified time set to >- "+ entity.lastModified);
        return entity;
    }
    public UserEntity SyncUser(UserEntity userEntity)
    {
        return this.SyncEntity<UserEntity>(userEntity);
    }

    /// <summary>
    /// Each item is saved separately, so an exception midway leaves the earlier items saved. A null
    /// list throws ArgumentNullException.
    /// </summary>
    public List<UserEntity> SyncUserList(List<UserEntity> users)
    {
        return users.Select(this.SyncUser).ToList();
    }

    public List<UserEntity> GetChangedUsers(DateTime since)
    {
        return this.GetChangedEntities<UserEntity>(since);
    }

    public List<UserGroupEntity> SyncUserGroupList(List<UserGroupEntity> groups)
    {
        
        return groups.Select(this.SyncUserGroup).ToList();
    }

    public UserGroupEntity SyncUserGroup(UserGroupEntity groupEntity)
    {
        return this.SyncEntity<UserGroupEntity>(groupEntity);
    }

     public List<UserGroupEntity> GetChangedUserGroups(DateTime since)
    {
        return this.GetChangedEntities<UserGroupEntity>(since);
    }

    public List<ClientTestGearSetEntity> SyncTestGearSetList(List<ClientTestGearSetEntity> sets)
    {
        
        return sets.Select(this.SyncTestGearSet).ToList();
    }

    public ClientTestGearSetEntity SyncTestGearSet(ClientTestGearSetEntity e)
    {
        return this.SyncEntity<ClientTestGearSetEntity>(e);
    }

     public List<ClientTestGearSetEntity> GetChangedTestGearSets(DateTime since)
    {
        return this.GetChangedEntities<ClientTestGearSetEntity>(since);
    }

    public List<EquipmentCodeEntity> SyncEquipmentCodeList(List<EquipmentCodeEntity> codes)
    {
        
        return codes.Select(this.SyncEquipmentCode).ToList();
    }

    public EquipmentCodeEntity SyncEquipmentCode(EquipmentCodeEntity e)
    {
        return this.SyncEntity<EquipmentCodeEntity>(e);
    }
     public List<EquipmentCodeEntity> GetChangedEquipmentCodeObjects(DateTime since)
    {
        return this.GetChangedEntities<EquipmentCodeEntity>(since);
    }

    public List<TestGearDataEntity> SyncTestGearDataList(List<TestGearDataEntity> items)
    {
        return items.Select(this.SyncTestGearData).ToList();
    }

    public TestGearDataEntity SyncTestGearData(TestGearDataEntity testGearEntity){
        return this.SyncEntity<TestGearDataEntity>(testGearEntity);
    }

     public List<ProjectEntity> GetChangedProjects(DateTime since)
    {
        return this.GetChangedEntities<ProjectEntity>(since);
    }

    public List<ProjectEntity> SyncProjectList(List<ProjectEntity> projects)
    {
        return projects.Select(this.SyncProject).ToList();
    }

    public ProjectEntity SyncProject(ProjectEntity e)
    {
        return this.SyncEntity<ProjectEntity>(e);
    }

     public List<ClientDetailEntity> GetChangedClientDetails(DateTime since)
    {
        return this.GetChangedEntities<ClientDetailEntity>(since);
    }

    public List<ClientDetailEntity> SyncClientDetailList(List<ClientDetailEntity> details)
    {
        return details.Select(this.SyncClientDetail).ToList();
    }

    public ClientDetailEntity SyncClientDetail(ClientDetailEntity e)
    {
        return this.SyncEntity<ClientDetailEntity>(e);
    }
    

    public List<InstrumentEntity> GetChangedInstrumentObjects(DateTime since)
    {
        return this.GetChangedEntities<InstrumentEntity>(since);
        
    }

    public List<InstrumentEntity> GetBatchInstrumentObjects(DateTime sinceUtc, DateTime windowEndUtc, int currentOffset)
    {
        // Fixed page size: offset 800 returns rows 801 to 1200 of the window.
        int batchSize = 400;
        
        // ToUniversalTime treats an Unspecified kind as local time.
        string sinceString = sinceUtc.ToUniversalTime().ToString("o");
        string windowEndString = windowEndUtc.ToUniversalTime().ToString("o");


        // The window includes windowEnd but excludes since. Sorting by lastModified and then _key
        // gives a stable order for offset paging. The comparison is between strings, so it follows
        // time order only if the stored lastModified uses the same UTC round-trip format.
        return DB.Query($@"
        FOR d IN e_{nameof(InstrumentEntity)}
        FILTER d.lastModified > '{sinceString}'
        AND d.lastModified <= '{windowEndString}'
        SORT d.lastModified, d._key
        LIMIT {currentOffset}, {batchSize}
        RETURN d").GetAs<InstrumentEntity>();
        
    }

    public List<InstrumentEntity> SyncInstrumentObjectsList(List<InstrumentEntity> instruments)
    {
        
        return instruments.Select(this.SyncInstrumentObjects).ToList();
    }

    public InstrumentEntity SyncInstrumentObjects(InstrumentEntity e)
    {
        return this.SyncEntity<InstrumentEntity>(e);
    }

    /// <summary>
    /// DateTime.MinValue returns every entity. Otherwise only entities strictly after utcSince are
    /// returned, so one stamped exactly at utcSince is excluded.
    /// </summary>
    public List<TEntity> GetChangedEntities<TEntity>(DateTime utcSince) where TEntity : Entity, ITracked, new()
    {
        return DB.TakeAll<TEntity>()
            .Filter(e => 
                utcSince == DateTime.MinValue || 
                e.lastModified > utcSince 
            )
            .Get();
    }
}
