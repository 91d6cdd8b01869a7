using PropertyChanged;
using UnityEngine ;

using Newtonsoft.Json;
using System;
using MongoDB.Bson;
using Realms;

/// <summary>
/// Represents a single data row for a  Control Valve
/// </summary>
/// 
[Serializable]
[Realms.Preserve(true, false)]
public class GraphRowControlValveDataObject : RealmObject ,ITracked,IEntityMapper<GraphRowControlValveEntity> {

    #region Properties

    #region Managed Properties
    /// <summary>
    /// The originator device of this data message
    /// </summary>
    [MapTo("originator")]
    public string orginator { get; set; }
    /// <summary>
    /// Weather this object has been synced with the database or not
    /// </summary>
    public bool isSynced { get; set; }
    /// <summary>
    /// The non utc time of when this object was stored locally 
    /// </summary>
    public DateTimeOffset lastModifiedOffset { get; set; }
    /// <summary>
    /// The time of when this object was last modified in utc time 
    /// </summary>
    [Ignored]
    public DateTime lastModified { get => lastModifiedOffset.UtcDateTime; set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }
    /// <summary>
    /// The unique Realm ID / database primary key
    /// </summary>
    [PrimaryKey]
    [MapTo("_id")]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
    /// <summary>
    /// The tracking id is always derived from the Realm primary key, so assigning through ITracked
    /// has no effect; change ID instead.
    /// </summary>
    string ITracked.id { 
        get {
            return ID.ToString();
        } 
        set {
        }
    }
    #endregion

    /// <summary>
    /// The input percentage.
    /// </summary>
    public float inputPercentage { get; set; }

    /// <summary>
    /// The input value.
    /// </summary>
    public float inputValue { get; set; }
    /// <summary>
    /// Gets or sets the ideal.
    /// </summary>
    public float idealPercentage { get; set; }

    /// <summary>
    /// Gets or sets the found.
    /// </summary>
    public float foundPercentage { get; set; }

    /// <summary>
    /// Gets or sets the left.
    /// </summary>
    public float leftPercentage { get; set; }

    /// <summary>
    /// Gets or sets the found error.
    /// </summary>
    public float foundError { get; set; }

    /// <summary>
    /// Gets or sets the left error.
    /// </summary>
    public float leftError { get; set; }

    /// <summary>
    /// Gets or sets the found pass.
    /// </summary>
    public bool foundPass { get; set; }

    /// <summary>
    /// Gets or sets the left pass.
    /// </summary>
    public bool leftPass { get; set; }

    /// <summary>
    /// Gets or sets the left loop.
    /// </summary>
    public float leftLoopMA { get; set; }

    /// <summary>
    /// Gets or sets the found loop.
    /// </summary>
    public float foundLoopMA { get; set; }

    /// <summary>
    /// Gets or sets the left SCADA.
    /// </summary>
    [MapTo("leftScada")]
    public float leftSCADA { get; set; }

    /// <summary>
    /// Gets or sets the found SCADA.
    /// </summary>
    [MapTo("foundScada")]
    public float foundSCADA { get; set; }
    #endregion

    /// <summary>
    /// Realm needs this parameterless constructor to create managed instances.
    /// </summary>
    public GraphRowControlValveDataObject() {
    }

    /// <summary>
    /// Builds a row from the on-screen values. ID comes from the field initializer, so each row
    /// built here gets a freshly generated ObjectId. orginator, isSynced and lastModifiedOffset
    /// keep their defaults.
    /// </summary>
    public GraphRowControlValveDataObject(GraphRowControlValve v) {
        this.inputPercentage = v.inputPercentage.parsed;
        this.inputValue = v.inputValue.parsed;
        this.idealPercentage = v.idealPercentage.parsed;
        this.foundPercentage = v.foundPercentage.parsed;
        this.leftPercentage = v.leftPercentage.parsed;
        this.foundError = v.foundError.parsed;
        this.leftError = v.leftError.parsed;
        // Only the exact, case-sensitive text "Pass" counts as passing. Any other text, such as
        // "pass", "PASS" or an empty string, is stored as false.
        this.foundPass = v.foundPass.value.text == "Pass" ? true : false;
        this.leftPass = v.leftPass.value.text == "Pass" ? true : false;
        this.leftSCADA = v.leftScada.parsed;
        this.foundSCADA = v.foundScada.parsed;
        this.foundLoopMA  = v.foundLoop.parsed;
        this.leftLoopMA = v.leftLoop.parsed;
    }

    /// <summary>
    /// Copies the primary key and the measurement values from a synced entity. orginator, isSynced
    /// and lastModifiedOffset are not touched here, so local sync bookkeeping is left as it was.
    /// </summary>
    public void MapFromEntity(GraphRowControlValveEntity e)
    {
        // A non-ObjectId id stops the mapping before anything is assigned, so the object keeps its
        // previous ID and every measurement value; none of the entity's fields are copied.
        if (!ObjectId.TryParse(e.id, out var pkObject))
        {
            UnityEngine.Debug.LogError($"Invalid PK '{e.id}' for {GetType().Name} – abort mapping.");
            return;
        }
        this.ID                 = pkObject;
        this.inputPercentage    = e.inputPercentage;
        this.inputValue         = e.inputValue;
        this.idealPercentage    = e.idealPercentage;
        this.foundPercentage    = e.foundPercentage;
        this.leftPercentage     = e.leftPercentage;
        this.foundError         = e.foundError;
        this.leftError          = e.leftError;
        this.foundPass          = e.foundPass;
        this.leftPass           = e.leftPass;
        this.leftLoopMA         = e.leftLoopMA;
        this.foundLoopMA        = e.foundLoopMA;
        this. leftSCADA         = e.leftSCADA;
        this.foundSCADA         = e.foundSCADA;
    }
    /// <summary>
    /// The id is written as the ObjectId's hex string, which is the form MapFromEntity parses back,
    /// so a row survives the round trip under the same primary key.
    /// </summary>
    public GraphRowControlValveEntity ToEntity()
    {
        return new GraphRowControlValveEntity
        {
            id               = ID.ToString(),
            inputPercentage  = this.inputPercentage,
            inputValue       = this.inputValue,
            idealPercentage  = this.idealPercentage,
            foundPercentage  = this.foundPercentage,
            leftPercentage   = this.leftPercentage,
            foundError       = this.foundError,
            leftError        = this.leftError,
            foundPass        = this.foundPass,
            leftPass         = this.leftPass,
            leftLoopMA       = this.leftLoopMA,
            foundLoopMA       = this.foundLoopMA,
            leftSCADA        = this.leftSCADA,
            foundSCADA       = this.foundSCADA
        };
    }
}
