using System;
using System.Collections.Generic;
using System.Linq;
using Realms;
using UnityEngine;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Bson.Serialization.Options;
using System.Reflection;

[Serializable]
[RealmTracked(true)]
public class InstrumentObject : RealmObject, IExportableData, ITracked, IEntityMapper<InstrumentEntity>
{    
    /// <summary>
    /// A new id is generated for every instance, including ones Realm builds when reading, before
    /// the stored value is loaded.
    /// </summary>
    [MapTo("_id")]
    [PrimaryKey]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();

    /// <summary>
    /// New instruments start active; MapFromEntity later overwrites this with the transfer record's
    /// value.
    /// </summary>
    public InstrumentObject()
    {
        isActive = true;
    }

    /// <summary>
    /// The tracking id is derived from the primary key; the setter discards assignments so the key
    /// cannot be changed through ITracked.
    /// </summary>
    string ITracked.id { 
        get => ID.ToString(); 
        set {} 
    }
    
//"originator"
    [MapTo("originator")]
    public string orginator { get; set; }

//"isSynced"
    [MapTo("isSynced")]
    public bool isSynced { get; set; }


    [MapTo("lastModifiedOffset")]
    public DateTimeOffset lastModifiedOffset { get; set; }

    /// <summary>
    /// Not persisted; reads and writes go through lastModifiedOffset. The setter converts a
    /// local-kind DateTime to UTC and treats any other Kind as UTC.
    /// </summary>
    [Ignored]
    public DateTime lastModified
    {
        get => lastModifiedOffset.UtcDateTime;
        // new DateTimeOffset with a zero offset throws if value has DateTimeKind.Local and the
        // machine is not on UTC, so a local value is converted to UTC first.
        set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
    }

 //"clientIdentifier"
 [MapTo("clientIdentifier")]
    public string clientIdentifier { get; set; }

    [MapTo("plantIdentifier")]
    public string plantIdentifier { get; set; }

    [MapTo("siteIdentifier")]
    public string siteIdentifier { get; set; }

    [MapTo("tagIdentifier")]
    public string tagIdentifier { get; set; }

    [MapTo("tagDescription")]
    public string tagDescription { get; set; }

    [MapTo("manufacturer")]
    public string manufacturer { get; set; }

    [MapTo("model")]
    public string model { get; set; }

    [MapTo("serialNumber")]
    public string serialNumber { get; set; }

    [MapTo("rangeX")]
    public float rangeX { get; set; }

    [MapTo("rangeY")]
    public float rangeY { get; set; }

    /// <summary>
    /// Not persisted; a view over rangeX and rangeY, which are the stored columns.
    /// </summary>
    [Ignored]
    public UnityEngine.Vector2 range
    { 
        get {return new Vector2(rangeX, rangeY);}
        set
        {
            rangeX = value.x;
            rangeY = value.y;
        }
    }

    [MapTo("rangeValue")]
    public string rangeValue { get; set; }

    [MapTo("size")]
    public string size { get; set; }

    [MapTo("fluid")]
    public string fluid { get; set; }

    [MapTo("mechanicalConnection")]
    public string mechanicalConnection { get; set; }

    [MapTo("calibrationDueEveryXMonthes")]
    public int calibrationDueEveryXMonthes { get; set; }

    [MapTo("calibrationPoints")]
    public int calibrationPoints { get; set; }

    [MapTo("genericDescription")]
    public string genericDescription { get; set; }

    [MapTo("description")]
    public string description { get; set; }

    [MapTo("location")]
    public string location { get; set; }

    [MapTo("subArea")]
    public string subArea { get; set; }

    [MapTo("additonalComments")]
    public string additonalComments { get; set; }

    [MapTo("servicesNotes")]
    public string servicesNotes { get; set; }

    [MapTo("inputSourceNotes")]
    public string inputSourceNotes { get; set; }

    [MapTo("outputSourceNotes")]
    public string outputSourceNotes { get; set; }

    [MapTo("equipmentCode")]
    public string equipmentCode { get; set; }

    [MapTo("assetNumber")]
    public string assetNumber { get; set; }

    [MapTo("drawingReference")]
    public string drawingReference { get; set; }

    [MapTo("function")]
    public string function { get; set; }

    [MapTo("failOutputState")]
    public string failOutputState { get; set; }

    [MapTo("productContact")]
    public string productContact { get; set; }

    [MapTo("supplier")]
    public string supplier { get; set; }

    [MapTo("alternativePart")]
    public string alternativePart { get; set; }

    [MapTo("spareRequired")]
    public string spareRequired { get; set; }

    [MapTo("plcFailState")]
    public string plcFailState { get; set; }

    [MapTo("analogConnection")]
    public bool analogConnection { get; set; }

    [MapTo("lastModificationDate")]
    public DateTimeOffset lastModificationDate { get; set; }

    [MapTo("shut")]
    public bool shut { get; set; }

    [MapTo("isActive")]
    public bool isActive { get; set; }

    /// <summary>
    /// Getter-only lists are created and owned by Realm; they are only usable once the object is
    /// managed.
    /// </summary>
    public IList<TransmitterCalibrationDataObject> performedTransmitterCalibrations { get; }

    public IList<ControlValveCalibrationDataObject> performedControlValveCalibrations { get; }

    public IList<DigitalSwitchCalibrationDataObject> performedDigitalSwitchCalibrations { get; }

    public IList<PDFCalibrationDataObject> performedPDFCalibrations { get; }

    public IList<CheckSheetHazardousArea> performedCheckSheetHA { get; }

    public IList<CheckSheetLoop> performedCheckSheetLoop { get; }

    public IList<CheckSheetWindowPair> performedGenericChecksheets { get; }

    public IList<JobPDFObject> pdfJobs { get; }

    /// <summary>
    /// Combines the four calibration lists in a fixed order: transmitter, control valve, digital
    /// switch, then PDF. It is evaluated lazily on every enumeration.
    /// </summary>
    [Ignored]
    public IEnumerable<ICalibrationDataObject> performedCalibrations => performedTransmitterCalibrations
    .Cast<ICalibrationDataObject>()
    .Concat(
        performedControlValveCalibrations.Cast<ICalibrationDataObject>())
    .Concat(
        performedDigitalSwitchCalibrations.Cast<ICalibrationDataObject>())
    .Concat(
        performedPDFCalibrations.Cast<ICalibrationDataObject>());

    [Ignored]
    public IEnumerable<ICalibrationDataObject> performedCalibrationsExclPDF => performedTransmitterCalibrations
    .Cast<ICalibrationDataObject>()
    .Concat(
        performedControlValveCalibrations.Cast<ICalibrationDataObject>())
    .Concat(
        performedDigitalSwitchCalibrations.Cast<ICalibrationDataObject>());
        
    [Ignored]
    public IEnumerable<ICheckSheetCommonObject> performedCheckSheets => performedCheckSheetHA.Cast<ICheckSheetCommonObject>().Concat(performedCheckSheetLoop.Cast<ICheckSheetCommonObject>()).Concat(performedGenericChecksheets.Cast<ICheckSheetCommonObject>());
    /// <summary>
    /// Covers every activity list, including pdfJobs and generic check sheets, so it can be
    /// non-empty while performedCalibrations is empty.
    /// </summary>
    [Ignored]
    public IEnumerable<IDataObject> AllPerformedActivities => performedTransmitterCalibrations
    .Cast<IDataObject>()
    .Concat(performedControlValveCalibrations.Cast<IDataObject>())
    .Concat(performedDigitalSwitchCalibrations.Cast<IDataObject>())
    .Concat(performedPDFCalibrations.Cast<IDataObject>())
    .Concat(performedCheckSheetHA.Cast<IDataObject>())
    .Concat(performedCheckSheetLoop.Cast<IDataObject>())
    .Concat(pdfJobs.Cast<IDataObject>())
    .Concat(performedGenericChecksheets.Cast<IDataObject>());
    
    public bool AnyActivityPerformed()
    {
        return AllPerformedActivities.Any();
    }

    public bool CalibrationsPerformed()
    {
        // Count walks all four lists; Any would stop at the first item.
        return (performedCalibrations.Count() > 0); 
    }
    
 //additional stuff for managing all instrument types
    public virtual string GetFieldValue(string fieldName)
    {
        Debug.Log("looking for field" + fieldName);
        if(fieldName.Equals("inputSignal"))
        {
            // inputSignal is synthesised rather than read, e.g. a range of 4 to 20 with rangeValue
            // "mA" gives "4-20mA".
            return (range.x + "-" + range.y + rangeValue);
        } else
        {
             // Any other name is looked up by reflection as a public instance property; names are
             // case-sensitive, and unknown names or null values return null.
             PropertyInfo propInfo = GetType().GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance);    
            //property value. 
        if(propInfo != null)
        {
        var propValue = propInfo.GetValue(this);  
            if(propValue != null)
            {
            var result = propValue.ToString();
             return result;
            }    
        }
        }
        return null;
    }

/// <summary>
/// Maps instrument entity properties to the Realm object  
/// </summary>
/// <param name="e"></param>
public void MapFromEntity(InstrumentEntity e) {
    orginator               = e.orginator;
    isSynced                = e.isSynced;
    lastModified           = e.lastModified;

    // An id that does not parse as an ObjectId gets a fresh one, so a malformed id from a transfer
    // record yields a new record instead of matching an existing one.
    ID = ObjectId.TryParse(e.id, out var oid) ? oid : ObjectId.GenerateNewId();
    clientIdentifier        = e.clientIdentifier;
    plantIdentifier         = e.plantIdentifier;
    siteIdentifier          = e.siteIdentifier;
    tagIdentifier           = e.tagIdentifier;
    tagDescription          = e.tagDescription;
    manufacturer            = e.manufacturer;
    model                   = e.model;
    serialNumber            = e.serialNumber;
    rangeX                  = e.rangeX;
    rangeY                  = e.rangeY;
    rangeValue              = e.rangeValue;
    size                    = e.size;
    fluid                   = e.fluid;
    mechanicalConnection    = e.mechanicalConnection;
    calibrationDueEveryXMonthes = e.calibrationDueEveryXMonthes;
    calibrationPoints       = e.calibrationPoints;
    genericDescription      = e.genericDescription;
    description             = e.description;
    location                = e.location;
    subArea                 = e.subArea;
    additonalComments       = e.additonalComments;
    servicesNotes           = e.servicesNotes;
    inputSourceNotes        = e.inputSourceNotes;
    outputSourceNotes       = e.outputSourceNotes;
    equipmentCode           = e.equipmentCode;
    assetNumber             = e.assetNumber;
    drawingReference        = e.drawingReference;
    function                = e.function;
    failOutputState         = e.failOutputState;
    productContact          = e.productContact;
    supplier                = e.supplier;
    alternativePart         = e.alternativePart;
    spareRequired           = e.spareRequired;
    plcFailState            = e.plcFailState;
    analogConnection        = e.analogConnection;
    lastModificationDate    = e.lastModificationDate;
    shut                    = e.shut;
    isActive                = e.isActive;

    // pdfJobs is neither mapped here nor written in ToEntity, so PDF jobs never pass through the
    // transfer record.
    MapList(performedTransmitterCalibrations, e.performedTransmitterCalibrations);
    MapList(performedControlValveCalibrations, e.performedControlValveCalibrations);
    MapList(performedDigitalSwitchCalibrations, e.performedDigitalSwitchCalibrations);
    MapList(performedPDFCalibrations, e.performedPDFCalibrations);
    MapList(performedCheckSheetHA, e.performedCheckSheetHA);
    MapList(performedCheckSheetLoop, e.performedCheckSheetLoop);
    MapList(performedGenericChecksheets, e.performedGenericChecksheets);
}

public InstrumentEntity ToEntity() {
    // Free-text fields pass through JsonSanitizer.Clean with a space replacement before export;
    // identifier-like fields such as tag, model and serial number are copied unchanged.
    return new InstrumentEntity {
        id                      = ID.ToString(),
        orginator               = orginator,
        isSynced                = isSynced,
        lastModified           = lastModified, clientIdentifier = clientIdentifier, plantIdentifier = plantIdentifier, siteIdentifier = siteIdentifier, tagIdentifier = tagIdentifier, tagDescription = tagDescription, manufacturer = manufacturer, model = model, serialNumber = serialNumber, rangeX = rangeX, rangeY = rangeY, rangeValue = rangeValue, size = size, fluid = fluid, mechanicalConnection = JsonSanitizer.Clean(mechanicalConnection, " "), calibrationDueEveryXMonthes = calibrationDueEveryXMonthes, calibrationPoints = calibrationPoints, genericDescription = JsonSanitizer.Clean(genericDescription, " "), description = JsonSanitizer.Clean(description, " "), location = JsonSanitizer.Clean(location, " "), subArea = JsonSanitizer.Clean(subArea, " "), additonalComments = JsonSanitizer.Clean(additonalComments, " "), servicesNotes = JsonSanitizer.Clean(servicesNotes, " "), inputSourceNotes = JsonSanitizer.Clean(inputSourceNotes, " "), outputSourceNotes = JsonSanitizer.Clean(outputSourceNotes, " "), equipmentCode = equipmentCode, assetNumber = assetNumber, drawingReference = JsonSanitizer.Clean(drawingReference, " "), function = function, failOutputState = failOutputState, productContact = productContact, supplier = supplier, alternativePart = alternativePart, spareRequired = spareRequired, plcFailState = plcFailState, analogConnection = analogConnection, lastModificationDate = lastModificationDate, shut = shut, isActive = isActive, performedTransmitterCalibrations = MapList<TransmitterCalibrationDataObject, TransmitterCalibrationDataEntity>(performedTransmitterCalibrations), performedControlValveCalibrations = MapList<ControlValveCalibrationDataObject, ControlValveCalibrationDataEntity>(performedControlValveCalibrations), performedDigitalSwitchCalibrations = MapList<DigitalSwitchCalibrationDataObject, DigitalSwitchCalibrationDataEntity>(performedDigitalSwitchCalibrations), performedPDFCalibrations = MapList<PDFCalibrationDataObject, PDFCalibrationDataEntity>(performedPDFCalibrations), performedCheckSheetHA = MapList<CheckSheetHazardousArea, ChecksheetHazardousAreaEntity>(performedCheckSheetHA), performedCheckSheetLoop = MapList<CheckSheetLoop, CheckSheetLoopEntity>(performedCheckSheetLoop), performedGenericChecksheets = MapList<CheckSheetWindowPair, CheckSheetWindowPairEntity>(performedGenericChecksheets)
    };
}
    /// <summary>
    /// Aligns a managed child list with incoming records by id: each record is resolved or created
    /// and appended only if not already present. Managed items whose id is absent from the incoming
    /// list are not removed; they are marked unsynced, stamped with the current UTC time, and the
    /// owning instrument is queued for batch sync.
    /// </summary>
    void MapList<TRealm, TDto>(IList<TRealm> managed, List<TDto> dtos)
    where TRealm : RealmObject, ITracked, IEntityMapper<TDto>, new()
    where TDto: TrackedEntity
    {
        // resolve/align by id
        var keep = new HashSet<string>(dtos.Select(d => d.id));
        // Duplicate ids in the incoming list resolve to the same object, so the Contains check
        // keeps each item in the list only once.
        foreach (var d in dtos) {
            var r = Util.ResolveOrCreate<TRealm, TDto>(d);
            if (!managed.Contains(r)) managed.Add(r);
        }
        foreach (var r in managed)
        {
            // The cast assumes every tracked child type also implements IDataObject; a type that
            // does not will throw here.
            ObjectId myObjectId = ((IDataObject)r).ID;
            // Ids are compared as ObjectId strings, so incoming ids must use the same 24-character
            // hex form that ObjectId.ToString produces.
            if (!keep.Contains(myObjectId.ToString()))
            {
                Debug.Log("Firing uncaptured item");
                var t = (ITracked)r;
                t.isSynced = false;
                t.lastModified = DateTime.UtcNow;
                // This runs once for every item missing from the incoming list, so the same
                // instrument can be enqueued and the sync wait triggered several times in one
                // call.
                RealmLocal.instance.EnqueueForBatch(this);
                RealmLocal.instance.WaitForSyncAndBroadcast();
            } 
        }
    }
    internal static List<TDto> MapListUnchecked<TRealm, TDto>(IEnumerable<TRealm> src)
    where TRealm : IEntityMapper<TDto>
    where TDto   : TrackedEntity
    {
            // Unlike MapList, this variant does not filter nulls or catch exceptions, so a null
            // item or a failing ToEntity propagates to the caller.
            if (src == null) return new List<TDto>();
            return src.Select(r => r.ToEntity()).ToList();
    }
    internal static List<TDto> MapList<TRealm, TDto>(IEnumerable<TRealm> src)
    where TRealm : IEntityMapper<TDto>
    where TDto   : TrackedEntity
    {
        try {
            if (src == null) return new List<TDto>();
            // Null items are dropped and the list is materialised before conversion; any exception
            // while mapping is logged and yields an empty list, so one failing child empties that
            // whole collection in the export.
            return src.Where(r => (r != null)).OfType<IEntityMapper<TDto>>().ToList().Select(r => r.ToEntity()).ToList();
        } catch (Exception ex) {
            Debug.LogError($"Failed to map {src.GetType()}: {ex} - {ex.InnerException}");
            return new List<TDto>();
        }
    }
}
