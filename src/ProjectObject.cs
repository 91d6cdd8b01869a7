using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;
using Realms;
using UnityEngine;

[Serializable]
[RealmTracked(true)]
public class ProjectObject: RealmObject, ITracked, IEntityMapper<ProjectEntity>
{
    [MapTo("originator"), PreserveAttribute]
    public string orginator { get; set; }

    [MapTo("isSynced"), PreserveAttribute]
    public bool isSynced { get; set; }

    [MapTo("lastModifiedOffset"), PreserveAttribute]
    public DateTimeOffset lastModifiedOffset { get; set; }

    [Ignored]
    public DateTime lastModified
    {
        get => lastModifiedOffset.UtcDateTime;
        // A Local DateTime is converted to UTC; UTC or Unspecified times are kept as UTC.
        set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
    }

    [PrimaryKey]
    [MapTo("_id"), PreserveAttribute]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();

    /// <summary>
    /// The setter ignores its value, so the tracked id always comes from ID.
    /// </summary>
    string ITracked.id { get => ID.ToString(); set { } }

    [MapTo("projectName"), PreserveAttribute]
    public string projectName { get; set; }

    [PreserveAttribute]
    public IList<ProjectDefinitionObject> definitionObjects { get; }
    [PreserveAttribute]
    public IList<ObjectId> includedInstruments { get; }

    [PreserveAttribute]
    public ProjectObject() { }

    public ProjectObject(ProjectEntity remote) : this()
    {
        MapFromEntity(remote);
    }

    public void MapFromEntity(ProjectEntity remote)
    {
        // New definitions are written outside the transaction only when none is open, so this runs
        // either way; the definition and item mapping further down opens its own write when none
        // is open.
        var realm = InspecRealm.instance.CurrentRealm;

        // When the remote id does not parse, the object keeps its current or newly generated ID
        // and mapping continues.
        if (ObjectId.TryParse(remote.id, out ObjectId id)) ID = id;
        else Debug.LogError($"Invalid Project ID '{remote.id}'");

        orginator = remote.orginator;
        isSynced = remote.isSynced;
        lastModified = remote.lastModified;

        projectName = remote.projectName;

        // Both lists are cleared before refilling, so mapping the same entity again replaces the
        // entries instead of duplicating them.
        includedInstruments.Clear();
        if (remote.includedInstruments != null)
        {
            foreach (string includedID in remote.includedInstruments)
            {
                // Instrument ids that do not parse are dropped without a log entry.
                if (ObjectId.TryParse(includedID, out ObjectId includeID))
                    includedInstruments.Add(includeID);
            }
        }

        definitionObjects.Clear();
        if (remote.definitionObjects != null)
        {
            foreach (var definition in remote.definitionObjects)
            {
                if (!ObjectId.TryParse(definition.id, out ObjectId id2))
                {
                    Debug.LogError($"Bad definition ID '{definition.id}'");
                    continue;
                }
                // An existing definition is looked up and updated in place, because adding a
                // second object with the same primary key would fail.
                var existing = realm.Find<ProjectDefinitionObject>(id2);
                if (existing != null)
                    RealmLocalRemoteConnection.WriteOrAct(() => existing.MapFromEntity(definition));
                else
                {
                    existing = new ProjectDefinitionObject(definition);
                    // Inside an open transaction the new definition is not added here. Appending
                    // it to definitionObjects stores it when this project is already managed.
                    if (!realm.IsInTransaction)
                        realm.Write(() => realm.Add(existing, false));
                }
                // The list keeps the remote order. Definitions with unparseable ids are left out.
                definitionObjects.Add(existing);
            }
        }
    }



    public ProjectEntity ToEntity()
    {
        Debug.Log("Project entity out");

        // Ids go out as their string form, which ObjectId.TryParse in MapFromEntity reads back.
        return new ProjectEntity
        {
            id = ID.ToString(),
            orginator = orginator,
            isSynced = isSynced,
            lastModified = lastModified,

            projectName = projectName,
            includedInstruments = includedInstruments.Select(o => o.ToString()).ToList(),
            definitionObjects = definitionObjects.Select(d => d.ToEntity()).ToList()
        };
    }
    public ProjectDefinitionObject GetDefinitionObject(string definitionType)
    {
        // The match ignores case and returns the first hit, or null when none matches. A
        // definition with a null definitionType throws here.
        return definitionObjects.FirstOrDefault(def => def.definitionType.Equals(definitionType, StringComparison.OrdinalIgnoreCase));
    }


    /// <summary>
    /// Returns null after logging an error when no project has this id, so callers must check for
    /// null.
    /// </summary>
    public static ProjectObject GetProjectObject(ObjectId projectID)
    {
        Debug.Log("calling get project object");

        var projectObj = InspecRealm.instance.CurrentRealm.Find<ProjectObject>(projectID);

        if (projectObj == null)
        {
            Debug.LogError($"ProjectObject with ID {projectID} not found.");
            return null;
        }
        return projectObj;
    }
}

[RealmTracked(false)]
public class ProjectDefinitionObject : RealmObject, ITracked, IEntityMapper<ProjectDefinitionEntity>
{
    [MapTo("originator"), PreserveAttribute]
    public string orginator { get; set; }

    [MapTo("isSynced"), PreserveAttribute]
    public bool isSynced { get; set; }

    [MapTo("lastModifiedOffset"), PreserveAttribute]
    public DateTimeOffset lastModifiedOffset { get; set; }

    [Ignored]
    public DateTime lastModified
    {
        get => lastModifiedOffset.UtcDateTime;
        // Same rule as the project: a Local DateTime is converted to UTC.
        set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
    }

    [PrimaryKey]
    [MapTo("_id"), PreserveAttribute]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();

    /// <summary>
    /// Read-only in effect: assignments through ITracked are ignored.
    /// </summary>
    string ITracked.id { get => ID.ToString(); set { } }

    [MapTo("name"), PreserveAttribute]
    public string definitionType { get; set; }

    [PreserveAttribute]
    public IList<ProjectDefinitionItem> items { get; }

    [PreserveAttribute]
    public ProjectDefinitionObject() : base() { }

    public ProjectDefinitionObject(ProjectDefinitionEntity remote) : this()
    {
        MapFromEntity(remote);
    }

    public void MapFromEntity(ProjectDefinitionEntity remote)
    {
        var realm = InspecRealm.instance.CurrentRealm;

        // An unparseable id keeps the current ID.
        if (ObjectId.TryParse(remote.id, out ObjectId id)) ID = id;
        else Debug.LogError($"ProjectDefinitionObject: invalid ID '{remote.id}'");

        orginator = remote.orginator;
        isSynced = remote.isSynced;
        lastModified = remote.lastModified;
        definitionType = remote.definitionType;

        // Clearing first keeps repeated syncs from stacking duplicate items.
        items.Clear();
        if (remote.items != null)
        {
            foreach (var itemEntity in remote.items)
            {
                if (!ObjectId.TryParse(itemEntity.id, out ObjectId itemId))
                {
                    Debug.LogError($"ProjectDefinitionObject: bad item ID '{itemEntity.id}'");
                    continue;
                }

                // Reusing a stored item keeps its primary key unique. A write is opened below
                // when no write transaction is active.
                var existingItem = realm.Find<ProjectDefinitionItem>(itemId);
                if (existingItem == null)
                {
                    existingItem = new ProjectDefinitionItem(itemEntity);
                    RealmLocalRemoteConnection.WriteOrAct(() => realm.Add(existingItem, false));
                }
                else
                    RealmLocalRemoteConnection.WriteOrAct(() => existingItem.MapFromEntity(itemEntity));

                items.Add(existingItem);
            }
        }
    }

    public ProjectDefinitionEntity ToEntity()
    {
        return new ProjectDefinitionEntity
        {
            id = ID.ToString(),
            orginator = orginator,
            isSynced = isSynced,
            lastModified = lastModified,
            definitionType = definitionType,
            items = items.Select(i => i.ToEntity()).ToList()
        };
    }
}

[RealmTracked(false)]
public class ProjectDefinitionItem : RealmObject, ITracked, IEntityMapper<ProjectDefinitionItemEntity>
{
    [MapTo("originator"), PreserveAttribute]
    public string orginator { get; set; }

    [MapTo("isSynced"), PreserveAttribute]
    public bool isSynced { get; set; }

    [MapTo("lastModifiedOffset"), PreserveAttribute]
    public DateTimeOffset lastModifiedOffset { get; set; }

    [Ignored]
    public DateTime lastModified
    {
        get => lastModifiedOffset.UtcDateTime;
        // UTC or Unspecified values are kept; Local values are converted to UTC.
        set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
    }

    [PrimaryKey]
    [MapTo("_id"), PreserveAttribute]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();

    string ITracked.id { get => ID.ToString(); set { } }

    [MapTo("name"), PreserveAttribute]
    public string name { get; set; }

    [MapTo("value"), PreserveAttribute]
    public string value { get; set; }

    [PreserveAttribute]
    public ProjectDefinitionItem() : base() { }

    public ProjectDefinitionItem(ProjectDefinitionItemEntity remote) : this()
    {
        MapFromEntity(remote);
    }

    public void MapFromEntity(ProjectDefinitionItemEntity remote)
    {
        var realm = InspecRealm.instance.CurrentRealm;

        // An unparseable id leaves ID as it was.
        if (ObjectId.TryParse(remote.id, out ObjectId id)) ID = id;
        else Debug.LogError($"ProjectDefinitionItem: invalid ID '{remote.id}'");

        orginator = remote.orginator;
        isSynced = remote.isSynced;
        lastModified = remote.lastModified;

        name = remote.name;
        value = remote.value;
    }

    public ProjectDefinitionItemEntity ToEntity()
    {
        ProjectDefinitionItemEntity itemEntity = new ProjectDefinitionItemEntity
        {
            id = ID.ToString(),
            orginator = orginator,
            isSynced = isSynced,
            lastModified = lastModified,
            name = name,
            value = value
        };

        Debug.Log($"[ToEntity] ID:{itemEntity.id}  originator:{itemEntity.orginator}  synced:{itemEntity.isSynced}  " +
                  $"lastModified:{itemEntity.lastModified:O}  name:{itemEntity.name}  value:{itemEntity.value}");

        return itemEntity;
    }



}
