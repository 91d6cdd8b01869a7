using MongoDB.Bson;
using PropertyChanged;
using Realms;
using System;

/// <summary>
/// Realm-persisted client record; ID is the primary key and the logo version is compared elsewhere
/// against a locally stored version.
/// </summary>
[Serializable]
[RealmTracked(true)]
public class ClientDetailObject : RealmObject,ITracked, IEntityMapper<ClientDetailEntity>
{
    /// <summary>
    /// Stored under "originator" in the database even though the property keeps the shorter
    /// spelling.
    /// </summary>
    [MapTo("originator")] [DoNotNotify] [Preserve] [WovenProperty] public string orginator { get; set; }
    [MapTo(nameof(isSynced))] [DoNotNotify] [Preserve] [WovenProperty] public bool isSynced { get; set; }
    [MapTo(nameof(lastModifiedOffset))] [DoNotNotify] [Preserve] [WovenProperty] public DateTimeOffset lastModifiedOffset { get; set; }
    /// <summary>
    /// Not persisted; a view over lastModifiedOffset, which is the stored value.
    /// </summary>
    [Ignored]
    public DateTime lastModified
    {
        get { return lastModifiedOffset.UtcDateTime; }
        // The incoming DateTime is taken as UTC with zero offset; a Local-kind value is converted
        // first.
        set { lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }
    }
    [PrimaryKey][MapTo("_id")][DoNotNotify] [Preserve, WovenProperty] public string ID { get; set; }
    /// <summary>
    /// The setter ignores writes so the tracked id always follows the primary key.
    /// </summary>
    string ITracked.id { get { return ID.ToString(); } set { } }

    [MapTo(nameof(logoVersion))][DoNotNotify][Preserve][WovenProperty] public int logoVersion{ get; set; }

    public void MapFromEntity(ClientDetailEntity e)
    {
        ID = e.id;
        orginator = e.orginator;
        isSynced = e.isSynced;
        lastModified = e.lastModified;
        logoVersion = e.logoVersion;
    }

    public ClientDetailEntity ToEntity()
    {
        return new ClientDetailEntity
        {
            id = this.ID,
            orginator = this.orginator,
            isSynced = this.isSynced,
            lastModified = this.lastModified,
            logoVersion = this.logoVersion
        };
    }
}
