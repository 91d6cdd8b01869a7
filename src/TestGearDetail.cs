using MongoDB.Bson;
using Realms;
using PropertyChanged;
using System;

[RealmTracked(false)]
public class TestGearDetail : RealmObject, ITracked, IEntityMapper<TestGearDetailEntity>
{
    [PrimaryKey]
    [MapTo("_id")]
    [Preserve]
    [DoNotNotify]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();

    /// <summary>
    /// The setter ignores its value, so ID can only change through the ID property or
    /// MapFromEntity.
    /// </summary>
    string ITracked.id { get => ID.ToString(); set { } }

    [MapTo("humanReadable")]
    [Preserve]
    [DoNotNotify]
    public string humanReadable { get; set; }

    [MapTo("serial")]
    [Preserve]
    [DoNotNotify]
    public String serial { get; set; }

    [MapTo("calibrationExpiry")]
    [Preserve]
    [DoNotNotify]
    public String calibrationExpiry { get; set; }


    public void MapFromEntity(TestGearDetailEntity e)
    {
        MongoDB.Bson.ObjectId parsedId;
        // On a bad id the method returns before any field is written, leaving the object exactly
        // as it was.
        if (!MongoDB.Bson.ObjectId.TryParse(e.id, out parsedId))
        {
            UnityEngine.Debug.LogError($"Invalid ObjectId '{e.id}' for TestGearDetailEntity – mapping aborted.");
            return;
        }
        ID = parsedId;

        orginator = e.orginator;
        isSynced = e.isSynced;
        lastModified = e.lastModified;
        humanReadable = e.humanReadable;
        serial = e.serial;
        calibrationExpiry = e.calibrationExpiry;
    }

    /// <summary>
    /// ID is written as its string form, which MapFromEntity parses back, so a round trip keeps the
    /// same ObjectId.
    /// </summary>
    public TestGearDetailEntity ToEntity() => new()
    {
        id = ID.ToString(),
        orginator = this.orginator,
        isSynced = this.isSynced,
        lastModified = this.lastModified,
        humanReadable = this.humanReadable,
        serial = this.serial,
        calibrationExpiry = this.calibrationExpiry
    };

    [MapTo("originator")]
    [Preserve]
    [DoNotNotify]
    public string orginator { get; set; }

    [MapTo("isSynced")]
    [Preserve]
    [DoNotNotify]
    public Boolean isSynced { get; set; }

    [MapTo("lastModifiedOffset")]
    [DoNotNotify]
    [Preserve]
    public DateTimeOffset lastModifiedOffset { get; set; }

    [Ignored]
    public DateTime lastModified
    {
        // Read back as UTC: an offset of +02:00 at 12:00 yields 10:00 UTC.
        get => lastModifiedOffset.UtcDateTime;
        // The value is always given a zero offset; a Local DateTime is converted to UTC first.
        set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
    }

    public TestGearDetail()
    {
    }

    public TestGearDetail(String humanReadable, String serial, string calibrationExpiry)
    {
        this.humanReadable = humanReadable;
        this.serial = serial;
        this.calibrationExpiry = calibrationExpiry;
    }
    
}
