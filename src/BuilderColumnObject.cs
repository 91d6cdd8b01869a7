using Realms;
using MongoDB.Bson;
using System;
using PropertyChanged;

/// <summary>
/// Realm copy of one check-sheet row; ToEntity and MapFromEntity convert it to and from
/// BuilderColumnEntity.
/// </summary>
[RealmTracked]
[Preserve(AllMembers = true)]
public class BuilderColumnObject : RealmObject, ITracked, IEntityMapper<BuilderColumnEntity>
{
    public BuilderColumnObject()
    {
    }

    public BuilderColumnObject(BuilderColumnEntity e)
    {
        MapFromEntity(e);
    }

    #region Map

    /// <summary>
    /// Map from an import class to this realm class
    /// </summary>
    /// <param name="e"></param>
    public void MapFromEntity(BuilderColumnEntity e)
    {
        orginator = e.orginator;
        isSynced = e.isSynced;
        lastModified = e.lastModified;
        // An id that does not parse, such as an empty string, gets a fresh ObjectId, so that row
        // no longer keeps its original id.
        ID = ObjectId.TryParse(e.id, out var newID) ? newID : ObjectId.GenerateNewId();
        equipmentLabel = e.equipmentLabel;
        detailedCross = e.detailedCross;
        detailedCross_t2 = e.detailedCross_t2;
        closeCross = e.closeCross;
        closeCross_t2 = e.closeCross_t2;
        visualCross = e.visualCross;
        visualCross_t2 = e.visualCross_t2;
        resultToggle = e.resultToggle;
        commentInputField = e.commentInputField;
    }

    /// <summary>
    /// Map to an import class from this realm class
    /// </summary>
    /// <returns></returns>
    public BuilderColumnEntity ToEntity()
    {
        return new BuilderColumnEntity
        {
            id = ID.ToString(),
            orginator = orginator,
            isSynced = isSynced,
            lastModified = lastModified,
            equipmentLabel = equipmentLabel,
            detailedCross = detailedCross,
            detailedCross_t2 = detailedCross_t2,
            closeCross = closeCross,
            closeCross_t2 = closeCross_t2,
            visualCross = visualCross,
            visualCross_t2 = visualCross_t2,
            resultToggle = resultToggle,
            commentInputField = commentInputField
        };
    }

    #endregion

    #region Tracked
    /// <summary>
    /// The stored name is spelled "originator", while the property keeps the spelling "orginator".
    /// </summary>
    [MapTo("originator")] public string orginator { get; set; }
    [MapTo("isSynced")] public bool isSynced { get; set; }
    [MapTo("lastModifiedOffset")] public DateTimeOffset lastModifiedOffset { get; set; }
    /// <summary>
    /// Not stored. Reading gives UTC; writing converts a local time to UTC and treats any other
    /// Kind's clock time as UTC.
    /// </summary>
    [Ignored] public DateTime lastModified
    {
        get => lastModifiedOffset.UtcDateTime;
        set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
    }
    #endregion

    #region Core Components
    [MapTo("_id"), PrimaryKey] public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
    /// <summary>
    /// Always reports the primary key; values written here are ignored, so the id can only be set
    /// through ID.
    /// </summary>
    string ITracked.id
    {
        get => ID.ToString();
        set { }
    }
    #endregion

    #region Custom
    [MapTo("equipmentLabel")] public string equipmentLabel { get; set; }
    [MapTo("detailedCross")] public bool detailedCross { get; set; }
    [MapTo("detailedCross_t2")] public bool detailedCross_t2 { get; set; }
    [MapTo("closeCross")] public bool closeCross { get; set; }
    [MapTo("closeCross_t2")] public bool closeCross_t2 { get; set; }
    [MapTo("visualCross")] public bool visualCross { get; set; }
    [MapTo("visualCross_t2")] public bool visualCross_t2 { get; set; }


    /// <summary>
    /// Pairs the two stored flags as (first, _t2). Setting it with null throws.
    /// </summary>
    public Tuple<bool, bool> Detailed
    {
        get
        {
            return Tuple.Create(detailedCross, detailedCross_t2);
        }
        set
        {
            detailedCross = value.Item1;
            detailedCross_t2 = value.Item2;
        }
    }
    public Tuple<bool, bool> Close
    {
        get
        {
            return Tuple.Create(closeCross, closeCross_t2);
        }
        set
        {
            closeCross = value.Item1;
            closeCross_t2 = value.Item2;
        }
    }

    public Tuple<bool, bool> Visual
    {
        get
        {
            return Tuple.Create(visualCross, visualCross_t2);
        }
        set
        {
            visualCross = value.Item1;
            visualCross_t2 = value.Item2;
        }
    }


    /// <summary>
    /// Holds the switch choice as text, such as "ex_I".
    /// </summary>
    [MapTo("resultToggle")] public string resultToggle { get; set; }
    [MapTo("commentInputField")] public string commentInputField { get; set; }

    #endregion

}
