using System;
using MongoDB.Bson;
using Realms;
using PropertyChanged;

[RealmTracked(false)]
public class SigneeDetail : RealmObject, ITracked, IEntityMapper<SigneeDetailEntity>
{
    [PrimaryKey]
    [MapTo("_id"), DoNotNotify]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();

    /// <summary>
    /// The setter ignores its value; through this interface the id is read-only.
    /// </summary>
    string ITracked.id { get => ID.ToString(); set { } }


    [MapTo("originator"), DoNotNotify]
    public string orginator { get; set; }

    [MapTo("isSynced"), DoNotNotify]
    public bool isSynced { get; set; }

    [MapTo("lastModifiedOffset"), DoNotNotify]
    public DateTimeOffset lastModifiedOffset { get; set; }

    [Ignored]
    public DateTime lastModified { get => lastModifiedOffset.UtcDateTime; set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }

    [MapTo("user"), DoNotNotify]
    public string user { get; set; }

    /// <summary>
    /// Stored under the key "name" although the property is company.
    /// </summary>
    [MapTo("name"), DoNotNotify]
    public string company { get; set; }


    [MapTo("dateTime"), DoNotNotify]
    public DateTimeOffset dateTime { get; set; }

    [MapTo("signature"), DoNotNotify]
    public byte[] signatureData { get; set; }

    #region Constructor
    public SigneeDetail() : base() { }
    public SigneeDetail(SigneeDetailEntity e) : base()
    {
        MapFromEntity(e);
    }
    #endregion

    #region Entity Mapping
    public void MapFromEntity(SigneeDetailEntity e)
    {
        ObjectId id;
        // A null or unparsable id gets a fresh one, so the id is not kept across a round trip.
        ID = (ObjectId.TryParse(e.id, out id)) ? id : ObjectId.GenerateNewId();
        orginator = e.orginator;
        isSynced = e.isSynced;
        lastModified = e.lastModified;
        user = e.user;
        company = e.company;
        dateTime = e.dateTime;
        signatureData = e.signatureData;
    }

    public SigneeDetailEntity ToEntity()
        => new SigneeDetailEntity()
        {
            id = ID.ToString(),
            orginator = orginator,
            isSynced = isSynced,
            lastModified = lastModified,
            user = user,
            company = company,
            dateTime = dateTime.UtcDateTime,
            signatureData = signatureData
        };
    #endregion
}
