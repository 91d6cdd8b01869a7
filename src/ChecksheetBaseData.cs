using MongoDB.Bson;
using Realms;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Model class for checksheet base data.
/// </summary>
[RealmTracked(false)]
[Preserve(AllMembers = true)]
[AddINotifyPropertyChangedInterface]
public class ChecksheetBaseData : RealmObject, ITracked, IEntityMapper<ChecksheetBaseDataEntity>, IHasAttachedFiles
{
    [MapTo("_id")]
    [PrimaryKey]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
    /// <summary>
    /// The tracking id is derived from the primary key, so the setter ignores assignments.
    /// </summary>
    string ITracked.id { get => ID.ToString(); set {} }

    [MapTo("originator")]
    [DoNotNotify]
    public string orginator { get; set; }
    
    [MapTo("isSynced")]
    [DoNotNotify]
    public bool isSynced { get; set; }

    [MapTo("lastModifiedOffset")]
    [DoNotNotify]
    public DateTimeOffset lastModifiedOffset { get; set; }
    /// <summary>
    /// Not persisted; reads as UTC and stores any assigned DateTime with a zero offset, converting
    /// a local time to UTC first.
    /// </summary>
    [Ignored]
    public DateTime lastModified { get => lastModifiedOffset.UtcDateTime; set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }

    [MapTo("calibrationBy")]
    [DoNotNotify]
    public UserObject calibrationConductedBy { get; set; }
    
    [MapTo("date")]
    [DoNotNotify]
    public DateTimeOffset date { get; set; }
    
    [MapTo("clientIdentifier")]
    [DoNotNotify]
    public string clientIdentifier { get; set; }
    
    [MapTo("plantIdentifier")]
    [DoNotNotify]
    public string plantIdentifier { get; set; }
    
    [MapTo("siteIdentifier")]
    [DoNotNotify]
    public string siteIdentifier { get; set; }
    
    [MapTo("instrumentIdentifier")]
    [DoNotNotify]
    public string tagIdentifier { get; set; }
    
    [MapTo("location")]
    [DoNotNotify]
    public string location { get; set; }
    
    [MapTo("areaClassification")]
    [DoNotNotify]
    public string areaClassification { get; set; }
    
    [MapTo("apparatusType")]
    [DoNotNotify]
    public string apparatusType { get; set; }
    
    [MapTo("manufacturer")]
    [DoNotNotify]
    public string manufacturer { get; set; }
    
    [MapTo("model")]
    [DoNotNotify]
    public string model { get; set; }
    
    [MapTo("serialNumber")]
    [DoNotNotify]
    public string serialNumber { get; set; }
    
    [MapTo("ipRating")]
    [DoNotNotify]
    public string ipRating { get; set; }
    
    [MapTo("cableNumber")]
    [DoNotNotify]
    public string cableNumber { get; set; }
    
    [MapTo("certificateNumber")]
    [DoNotNotify]
    public string certificateNumber { get; set; }
    
    [MapTo("typeOfProtection")]
    [DoNotNotify]
    public string typeOfProtection { get; set; }
    
    [MapTo("dustGasGroup")]
    [DoNotNotify]
    public string dustGasGroup { get; set; }
    
    [MapTo("temperatureClass")]
    [DoNotNotify]
    public string temperatureClass { get; set; }
    
    [MapTo("associatedCerts")]
    [DoNotNotify]
    public string associatedCerts { get; set; }
    
    [MapTo("typeOfInspection")]
    [DoNotNotify]
    public string typeOfInspection { get; set; }
    
    [MapTo("jobNumber")]
    [DoNotNotify]
    public string jobNumber { get; set; }
    
    [MapTo("jobName")]
    [DoNotNotify]
    public string jobName { get; set; }
    
    // An auto-property, as Realm persists only those.
    [MapTo("linkID")]
    public ObjectId linkingIdentifier { get; set; }
    
    /// <summary>
    /// Getter only: the collection is supplied by Realm and changed in place, never replaced.
    /// </summary>
    [MapTo("attachedFileObjects")]
    public IList<AttachedFileObject> attachedFileObjects { get; }

    public void MapFromEntity(ChecksheetBaseDataEntity e)
    {
        // An id that does not parse as an ObjectId throws before any field is assigned, so a
        // rejected record leaves this object unchanged.
        if (!ObjectId.TryParse(e.id, out ObjectId idObjId))
        {
            throw new Exception("Invalid ID");
        }
        
        ID = idObjId;
        orginator = e.orginator;
        isSynced = e.isSynced;
        lastModified = e.lastModified;

        // Looks up the user by primary key in the current realm; the reference is only as good as
        // that lookup, and ToEntity sends no calibrationByID when it is null.
        calibrationConductedBy = Util.FindByPk<UserObject>(InspecRealm.instance.CurrentRealm, e.calibrationByID);

        date = e.date;
        clientIdentifier = e.clientIdentifier;
        plantIdentifier = e.plantIdentifier;
        siteIdentifier = e.siteIdentifier;
        tagIdentifier = e.tagIdentifier;
        location = e.location;
        areaClassification = e.areaClassification;
        apparatusType = e.apparatusType;
        manufacturer = e.manufacturer;
        model = e.model;
        serialNumber = e.serialNumber;
        ipRating = e.ipRating;
        cableNumber = e.cableNumber;
        certificateNumber = e.certificateNumber;
        typeOfProtection = e.typeOfProtection;
        dustGasGroup = e.dustGasGroup;
        temperatureClass = e.temperatureClass;
        associatedCerts = e.associatedCerts;
        typeOfInspection = e.typeOfInspection;
        jobNumber = e.jobNumber;
        jobName = e.jobName;
        // A missing or unparsable linkID becomes ObjectId.Empty rather than failing, so ToEntity
        // later writes it back as the empty id's string, not as null.
        linkingIdentifier = ObjectId.TryParse(e.linkID, out var linkId) ? linkId : ObjectId.Empty;

        // The list is cleared before refilling, so mapping replaces attachments instead of
        // appending; a null attachedFiles list leaves it empty.
        attachedFileObjects.Clear();
        if (e.attachedFiles != null)
        {
            foreach (var f in e.attachedFiles)
            {
                // Each file entity is resolved to an existing object or created, so repeated
                // mapping does not duplicate stored attachments with the same identity.
                attachedFileObjects.Add(Util.ResolveOrCreate<AttachedFileObject, AttachedFileEntity>(f));
            }
        }
    }

    public ChecksheetBaseDataEntity ToEntity()
    {
        // date goes out as local wall-clock time via LocalDateTime, while lastModified goes out as
        // UTC, so the two timestamps in the record are not in the same zone.
        var entity = new ChecksheetBaseDataEntity
        {
            id = ID.ToString(),
            orginator = orginator,
            isSynced = isSynced,
            lastModified = lastModified,
            date = date.LocalDateTime,
            clientIdentifier = clientIdentifier,
            plantIdentifier = plantIdentifier,
            siteIdentifier = siteIdentifier,
            tagIdentifier = tagIdentifier,
            location = location,
            areaClassification = areaClassification,
            apparatusType = apparatusType,
            manufacturer = manufacturer,
            model = model,
            serialNumber = serialNumber,
            ipRating = ipRating,
            cableNumber = cableNumber,
            certificateNumber = JsonSanitizer.Clean(certificateNumber, " "),
            typeOfProtection = typeOfProtection,
            dustGasGroup = dustGasGroup,
            temperatureClass = temperatureClass,
            associatedCerts = JsonSanitizer.Clean(associatedCerts, " "),
            typeOfInspection = typeOfInspection,
            jobNumber = jobNumber,
            jobName = JsonSanitizer.Clean(jobName, " "),
            linkID = linkingIdentifier.ToString()
        };

        if (calibrationConductedBy != null)
        {
            entity.calibrationByID = calibrationConductedBy.ID.ToString();
        }

        // An empty attachment list leaves attachedFiles unset on the entity rather than sending an
        // empty list.
        if (attachedFileObjects?.Count > 0)
        {
            entity.attachedFiles = new List<AttachedFileEntity>(
                attachedFileObjects.Select(a => a.ToEntity())
            );
        }

        return entity;
    }
}
