using System;
using UnityEngine;
using Realms;
using System.Reflection;
using System.Collections.Generic;
using MongoDB.Bson;

[Serializable]
[RealmTrackedAttribute(false)]
[PreserveAttribute(true, false)]
public class TransmitterCalibrationDataObject:
    RealmObject,
    ICalibrationDataObject,
    IDataObject,
    IExportableData,
    ITracked,
    IEntityMapper<TransmitterCalibrationDataEntity>
{
    [MapTo("originator")]
    public string orginator { get; set; }
    public bool isSynced { get; set; }
    public DateTimeOffset lastModifiedOffset { get; set; }

    /// <summary>
    /// This is not persisted. It is a UTC view over lastModifiedOffset, which is the stored field.
    /// </summary>
    [Ignored]
    public DateTime lastModified
    {
        get => lastModifiedOffset.UtcDateTime;
        // Any stored value is read as UTC with a zero offset. A DateTime whose Kind is Local is
        // converted to UTC first.
        set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
    }

    [MapTo("setLink")]
    public string linkingID { get; set; }

    [PrimaryKey]
    [MapTo("_id")]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();

    string ITracked.id
    {
        get => ID.ToString();
        // Writes are ignored. The id always comes from the ObjectId primary key.
        set { }
    }

    //BaseCalibrationDataObject
    public BaseCalibrationDataObject baseObject { get; set; }

    public bool zeroAdjusted { get; set; }
    public bool spanAdjusted { get; set; }
    public string failState { get; set; }
    public bool instrumentAdjusted { get; set; }
    public bool loopCheck { get; set; }
    public bool sightGauge { get; set; }
    public bool useTemperatureReading { get; set; }
    public float temperatureCalibrationFound { get; set; }
    public float temperatureCalibrationLeft { get; set; }
    public string temperatureCalibrationUnit { get; set; }
    /// <summary>
    /// This throws when baseObject is null, for example before ApplyView or MapFromEntity has run.
    /// </summary>
    public DateTimeOffset Date => baseObject.date;
    
    //ICalibrationDataObject Stuff:
    [PreserveAttribute]
    public TransmitterCalibrationDataObject() : base() { }

    public TransmitterCalibrationDataObject(TransmitterView u)
    {
        ApplyView(u);
    }
    
    internal void ApplyView(TransmitterView u)
    {
        // An existing base object is reused and updated in place, so its identity survives
        // re-applying the form.
        if (baseObject == null)
            baseObject = new BaseCalibrationDataObject();
        baseObject.Set(u);

        // Clearing first keeps re-applying the form (a revisit) from duplicating the rows.
        values.Clear();
        foreach (GraphRowTransmitterDataObject v in u.graphCreation.ReadAsTransmitterObject())
        {
            values.Add(v);
        }

        this.failState = Util.GetStringValue(u.failoutputValue);
        this.zeroAdjusted = u.zeroAdjusted.isOn;
        this.spanAdjusted = u.spanAdjusted.isOn;
        this.instrumentAdjusted = u.instrumentAdjusted.isOn;
        this.loopCheck = u.loopCheck.isOn;
        this.sightGauge = u.sightGauge.isOn;
        this.useTemperatureReading = u.useTemperatureReading.isOn;
        // Text that fails to parse, including empty text, is stored as 0.
        this.temperatureCalibrationFound = float.TryParse(u.temperatureCalibrationFound.text, out float temperatureCalibrationFoundValue) ? temperatureCalibrationFoundValue : 0;
        this.temperatureCalibrationLeft = float.TryParse(u.temperatureCalibrationLeft.text, out float temperatureCalibrationLeftValue) ? temperatureCalibrationLeftValue : 0f;
        this.temperatureCalibrationUnit = Util.GetStringValue(u.temperatureCalibrationUnit);
    }

    public void Set(EquipmentView ui)
    {
    }

    public string GetFieldValue(string fieldName)
    {
        Debug.Log($"looking for field {fieldName}");
        // Only public instance properties are matched. The named fallbacks below are reached only
        // when no such property exists. A property that exists but holds null returns null.
        PropertyInfo curr = GetType().GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance);
        if (curr != null)
        {
            object tmp = curr.GetValue(this);
            if (tmp != null)
            {
                return tmp.ToString();
            }
        }
        else
        {
            Debug.Log("No property name found");
            if (fieldName.Equals("inputSignal"))
            {
                // The fallbacks dereference baseObject and throw if it is null.
                Debug.Log($"{baseObject.inputMin} {baseObject.inputMax} {baseObject.inputUnit} {baseObject.InputSignal()}");
                return baseObject.InputSignal();
            }
            else if (fieldName.Equals("outputSignal"))
            {
                return baseObject.OutputSignal();
            }
            else if (fieldName.Equals("failCalibration"))
            {
                return baseObject.failOutput;
            }
        }

        return null;
    }

    

    //ICalibrationCalculations stuff

    public bool failCalibration
    {
        // The check fails when any row's left value did not pass. With no rows it reports false,
        // not failed.
        get
        {
            foreach (var v in values)
            {
                if (v.leftPass == false)
                    return true;
            }

            return false;
        }
    }
    
    /// <summary>
    /// The list is getter-only, so it is always filled in place through Add and Clear, never
    /// reassigned.
    /// </summary>
    [PreserveAttribute]
    public IList<GraphRowTransmitterDataObject> values { get; }
    
    public string GetHumanReadableCalibrationType => "Transmitter";
    public CalibrationModesTypes GetCalibrationType => CalibrationModesTypes.transmitter;
    
    public InstrumentObject parentInstrument { get; set; }

    // --- Cloud sync ---

    public void MapFromEntity(TransmitterCalibrationDataEntity e)
    {
        orginator              = e.orginator;
        isSynced               = e.isSynced;
        lastModified           = e.lastModified;
        // This check runs after originator, isSynced and lastModified have already been assigned.
        // A bad id therefore leaves the object partly updated before the exception.
        if (!ObjectId.TryParse(e.id, out ObjectId parsedId))
            throw new System.InvalidOperationException(
                "MapFromEntity: source entity has no valid ID " +
                $"(value was '{e.id ?? "null"}').");
        ID                     = parsedId;
        linkingID              = e.linkingID;
        zeroAdjusted           = e.zeroAdjusted;
        spanAdjusted           = e.spanAdjusted;
        failState              = e.failState;
        instrumentAdjusted     = e.instrumentAdjusted;
        loopCheck              = e.loopCheck;
        sightGauge             = e.sightGauge;
        useTemperatureReading  = e.useTemperatureReading;
        temperatureCalibrationFound = e.temperatureCalibrationFound;
        temperatureCalibrationLeft  = e.temperatureCalibrationLeft;
        temperatureCalibrationUnit  = e.temperatureCalibrationUnit;

        // The base object is resolved by the entity's identity or created, so it is not a fresh
        // copy on every sync.
        baseObject = Util.ResolveOrCreate<BaseCalibrationDataObject, BaseCalibrationDataEntity>(e.baseObject);

        // The rows are replaced, not merged. When the entity has no values list, the result is an
        // empty list.
        values.Clear();
        if (e.values != null)
        {
            foreach (var ve in e.values)
            {
                values.Add(Util.ResolveOrCreate<GraphRowTransmitterDataObject, GraphRowTransmitterEntity>(ve));
            }
        }
    }

    public TransmitterCalibrationDataEntity ToEntity()
    {
        // This only logs and keeps going. The entity is then built with a null baseObject.
        if (baseObject == null)
        {
            Debug.LogError($"[TransmitterCalibrationData] baseObject is null – source ID: {ID}");
        }

        return new TransmitterCalibrationDataEntity
        {
            id              = ID.ToString(),
            orginator       = orginator,
            isSynced        = isSynced,
            lastModified    = lastModified,
            linkingID       = linkingID,
            zeroAdjusted    = zeroAdjusted,
            spanAdjusted    = spanAdjusted,
            failState       = failState,
            instrumentAdjusted = instrumentAdjusted,
            loopCheck       = loopCheck,
            sightGauge      = sightGauge,
            useTemperatureReading = useTemperatureReading,
            temperatureCalibrationFound = temperatureCalibrationFound,
            temperatureCalibrationLeft  = temperatureCalibrationLeft,
            temperatureCalibrationUnit  = temperatureCalibrationUnit,
            baseObject      = baseObject?.ToEntity(),
            values          = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(values, v => v.ToEntity()))
        };
    }
}
