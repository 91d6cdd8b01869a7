using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using PropertyChanged;
using Realms;
using UnityEngine;

[Preserve(AllMembers = true)]
public class CheckSheetHazardousArea 
	: RealmObject, ICheckSheetCommonObject, IDataObject, ITracked, IEntityMapper<ChecksheetHazardousAreaEntity>
{
    [MapTo("_id")]
    [PrimaryKey]
    [DoNotNotify]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();

    string ITracked.id
    {
        get => ID.ToString();
        // The tracked id always derives from ID, so assignments through this interface are
        // ignored.
        set { /* no‐op */ }
    }
    /// <summary>
    /// Date, originator, isSynced and lastModified live in baseData, so they fail if baseData is
    /// null.
    /// </summary>
    public DateTimeOffset Date { get => baseData.date; set => baseData.date = value; }
    public string HumanReadableName()
    {
        return "Hazardous Area";
    }
    [MapTo("originator")]
    public string orginator
    {
        get => baseData.orginator;
        set => baseData.orginator = value;
    }
    [MapTo("isSynced")]
    public bool isSynced
    {
        get => baseData.isSynced;
        set => baseData.isSynced = value;
    }
    [Ignored]
    public System.DateTime lastModified
    {
        get => baseData.lastModified;
        set => baseData.lastModified = value;
    }
    [Preserve]
    public CheckSheetHazardousArea() { }

    /// <summary>
    /// Overwrites this object from a transfer record. A malformed id throws before any field
    /// changes, so a failed call leaves the object untouched.
    /// </summary>
    public void MapFromEntity(ChecksheetHazardousAreaEntity e)
    {
        // 1) ID
        if (!ObjectId.TryParse(e.id, out var oid))
            throw new Exception("Invalid ID");
        ID = oid;

        // 2) linkingID
        linkingID = e.linkingID;

        // 3) checkSheetSwitchValue
        checkSheetSwitchValue = e.checkSheetSwitchValue;

        // 4) baseData
        if (e.baseData != null)
            baseData = Util.ResolveOrCreate<ChecksheetBaseData, ChecksheetBaseDataEntity>(e.baseData);

        // 5) columnValues
        columnValues.Clear();
        // An incoming null list leaves the local columns empty, since they were already cleared
        // above.
        if (e.columnValues != null)
        {
            foreach (var c in e.columnValues)
                columnValues.Add(
                    Util.ResolveOrCreate<BuilderColumnObject, BuilderColumnEntity>(c)
                );
        }
    }
    /// <summary>
    /// Converts to a transfer record for syncing. baseData must be non-null here, since its
    /// ToEntity is called directly.
    /// </summary>
    public ChecksheetHazardousAreaEntity ToEntity()
    {
        UnityEngine.Debug.Log("===== ChecksheetHazardousArea.ToEntity() =====");
        UnityEngine.Debug.Log($"ID                      : {ID}");
        UnityEngine.Debug.Log($"linkingID               : {linkingID}");
        UnityEngine.Debug.Log($"checkSheetSwitchValue   : {checkSheetSwitchValue}");
        UnityEngine.Debug.Log($"baseData == null        : {baseData == null}");
        UnityEngine.Debug.Log($"columnValues count      : {columnValues?.Count ?? 0}");
        if (columnValues != null)
            for (int i = 0; i < columnValues.Count; i++)
                UnityEngine.Debug.Log($"  • columnValues[{i}] == null ? {columnValues[i] == null}");

        var e = new ChecksheetHazardousAreaEntity
        {
            id = ID.ToString(),
            linkingID = this.linkingID,
            checkSheetSwitchValue = this.checkSheetSwitchValue,
            baseData = baseData.ToEntity()
        };

        // Only allocate if nonempty:
        if (columnValues?.Count > 0)
        {
            e.columnValues = new List<BuilderColumnEntity>(
                columnValues.Select(c => c.ToEntity())
            );
        }

        return e;
    }

    [MapTo("setLink")]
    [DoNotNotify]
    public string linkingID { get; set; }

    [MapTo("baseData")]
    [DoNotNotify]
    public ChecksheetBaseData baseData { get; set; } = new ChecksheetBaseData();

    [MapTo("checkSheetSwitchValue")]
    [DoNotNotify]
    public string checkSheetSwitchValue { get; set; }

    /// <summary>
    /// Getter-only list; callers change its contents, never replace it.
    /// </summary>
    public IList<BuilderColumnObject> columnValues { get; }
}
