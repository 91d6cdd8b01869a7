using System;
using MongoDB.Bson;
using Realms;
using PropertyChanged;

[RealmTracked(false)]
public class DataColumn : RealmObject, ITracked, IEntityMapper<DataColumnEntity>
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

    [MapTo("row1"), DoNotNotify]
    public string row1 { get; set; }

    [MapTo("row2"), DoNotNotify]
    public string row2 { get; set; }

    [MapTo("row3"), DoNotNotify]
    public string row3 { get; set; }


    #region Constructor
    public DataColumn() : base() { }
    public DataColumn(DataColumnEntity e) : base()
    {
        MapFromEntity(e);
    }
    #endregion

    #region Entity Mapping
    public void MapFromEntity(DataColumnEntity e)
    {
        ObjectId id;
        // A null or unparsable id gets a fresh one, so the row's id is not kept across a round
        // trip.
        ID = (ObjectId.TryParse(e.id, out id)) ? id : ObjectId.GenerateNewId();
        orginator = e.orginator;
        isSynced = e.isSynced;
        lastModified = e.lastModified;
        row1 = e.row1;
        row2 = e.row2;
        row3 = e.row3;
    }

    public DataColumnEntity ToEntity()
        => new DataColumnEntity()
        {
            id = ID.ToString(),
            orginator = orginator,
            isSynced = isSynced,
            lastModified = lastModified,
            row1 = row1,
            row2 = row2,
            row3 = row3
        };
    #endregion
}
