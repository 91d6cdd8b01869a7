/*
 * Realm-stored record of one piece of test gear (readable name, serial, calibration expiry) that
 * converts to and from a TestGearSetDetailEntity. Both directions carry the id as the string form
 * of a Mongo ObjectId, so a round trip keeps the same primary key; the sync and timestamp fields
 * are stored but left out of the mapping.
 */
using System;
using Realms;

[RealmTracked(false)]
[Realms.Preserve(AllMembers = true)]
public class TestGearSetDetail : RealmObject, ITracked, IEntityMapper<TestGearSetDetailEntity>
{
    [PrimaryKey]
    [MapTo("_id")]
    [Realms.Preserve]
    public MongoDB.Bson.ObjectId ID { get; set; } = MongoDB.Bson.ObjectId.GenerateNewId();

    /// <summary>
    /// In effect read-only: it reports the ObjectId as text and the setter discards what it is
    /// given.
    /// </summary>
    string ITracked.id { get => ID.ToString(); set { } }

    [MapTo("humanReadable")]
    [Realms.Preserve]
    public string humanReadable { get; set; }

    [MapTo("serial")]
    [Realms.Preserve]
    public string serial { get; set; }

    [MapTo("calibrationExpiry")]
    [Realms.Preserve]
    public string calibrationExpiry { get; set; }

    [Realms.Preserve]
    public TestGearSetDetail(){}

    /// <summary>
    /// The chained this() lets the ID initializer run first, then MapFromEntity replaces that fresh
    /// id with the parsed one.
    /// </summary>
    public TestGearSetDetail(TestGearSetDetailEntity remoteEntity):this()
    {
        MapFromEntity(remoteEntity);
    }

    [MapTo("originator")]
    [Realms.Preserve]
    public string orginator { get; set; }
    
    [MapTo("isSynced")]
    [Realms.Preserve]
    public bool isSynced { get; set; }

    [MapTo("lastModifiedOffset")]
    [Realms.Preserve]
    public DateTimeOffset lastModifiedOffset { get; set; }

    [Ignored]
    public DateTime lastModified
    {
        get { return this.lastModifiedOffset.UtcDateTime; }
        // The offset is fixed at zero, so a Local-kind value is converted to UTC first.
        set { this.lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, new TimeSpan(0L));}
    }
    
    /// <summary>
    /// Without a this() chain the ID property initializer still runs, so each object made this way
    /// gets a newly generated ObjectId.
    /// </summary>
    public TestGearSetDetail(string humanReadable, string serial, string calibrationExpiry)
    {
        this.humanReadable = humanReadable;
        this.serial = serial;
        this.calibrationExpiry = calibrationExpiry;
    }

    public void MapFromEntity(TestGearSetDetailEntity remoteEntity)
    {
        MongoDB.Bson.ObjectId mongoId;
        // The throw comes before any field is copied, so an entity with an unparsable id leaves
        // this object unchanged.
        if (MongoDB.Bson.ObjectId.TryParse(remoteEntity.id, out mongoId))
        {
            this.ID = mongoId;
        }
        else
        {
            throw new Exception("Invalid TestGearSetDetailEntity ID.");
        }
        this.humanReadable = remoteEntity.humanReadable;
        this.serial = remoteEntity.serial;
        this.calibrationExpiry = remoteEntity.calibrationExpiry;
    }

    public TestGearSetDetailEntity ToEntity()
    {
        return new TestGearSetDetailEntity()
        {
            id = this.ID.ToString(),
            humanReadable = this.humanReadable,
            serial = this.serial,
            calibrationExpiry = this.calibrationExpiry
        };
    }
}
