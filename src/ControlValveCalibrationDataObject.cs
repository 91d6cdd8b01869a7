using MongoDB.Bson;
using Newtonsoft.Json;
using Realms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Realm-backed calibration record for a control valve, with screen, report and transfer mappings.
/// </summary>
[Serializable]
[RealmTracked(false)]
public class ControlValveCalibrationDataObject : RealmObject, ICalibrationDataObject, IDataObject, IExportableData, ITracked, IEntityMapper<ControlValveCalibrationDataEntity>
{
    /// <summary>
    /// The C# name differs from the stored key; the MapTo name is what is persisted and synced.
    /// </summary>
    [MapTo("originator"), PreserveAttribute(AllMembers = false)]
    public string orginator { get; set; }
    [MapTo("isSynced"), PreserveAttribute(AllMembers = false)]
    public bool isSynced { get; set; }
    [MapTo("lastModifiedOffset"), PreserveAttribute, PropertyChanged.DoNotNotify]
    public DateTimeOffset lastModifiedOffset { get; set; }

    /// <summary>
    /// Realm stores only the offset form; this wrapper is ignored by Realm and exists for code that
    /// works in DateTime.
    /// </summary>
    [Ignored]
    public DateTime lastModified
    {
        get { return lastModifiedOffset.UtcDateTime; }
        // The value is taken as UTC with a zero offset, a DateTime of Kind Local converted first.
        // For example, 10:00 Utc is stored as 10:00 +00:00.
        set { lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }
    }

    public string GetHumanReadableCalibrationType
    {
        get
        {
            return "Control Valve";
        }
    }
    public CalibrationModesTypes GetCalibrationType
    {
        get
        {
            return CalibrationModesTypes.controlValve;
        }
    }


    #region General
    [MapTo("baseObject"), PreserveAttribute(AllMembers = true)]
    public BaseCalibrationDataObject baseObject { get;  set; } = new BaseCalibrationDataObject();


    public DateTimeOffset Date
    {
        get { return baseObject.date; }
    }
    #endregion General

    #region ControlValveCalibrationData

    /// <summary>
    /// A new id is generated per instance; MapFromEntity replaces it when the entity id parses.
    /// </summary>
    [MapTo("_id"), PrimaryKey]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
    /// <summary>
    /// The tracking id is always derived from the primary key, so the setter deliberately ignores
    /// assignments.
    /// </summary>
    string ITracked.id
    {
        get { return ID.ToString(); }
        set { }
    }


    [MapTo("setLink"), PreserveAttribute(AllMembers = false)]
    public string linkingID { get; set; }
    [MapTo("zeroAdjusted"), PreserveAttribute(AllMembers = false)]
    public bool zeroAdjusted { get; set; }
    [MapTo("spanAdjusted"), PreserveAttribute(AllMembers = false)]
    public bool spanAdjusted { get; set; }        
    [MapTo("upAndDown"), PreserveAttribute(AllMembers = false)]
    public bool upAndDown { get; set; }
    [MapTo("instrumentAdjusted"), PreserveAttribute(AllMembers = false)]
    public bool instrumentAdjusted { get; set; }
    [MapTo("reverseActing"), PreserveAttribute(AllMembers = false)]
    public bool reverseActing { get; set; }
    [MapTo("valveStokedFromControl"), PreserveAttribute(AllMembers = false)]
    public bool valveStokedFromControl { get; set; }
    [MapTo("valveTravelNonLinear"), PreserveAttribute(AllMembers = false)]
    public bool valveTravelNonLinear { get; set; }
    [MapTo("scada"), PreserveAttribute(AllMembers = false)]
    public bool scada { get; set; }
    [MapTo("cvLoop"), PreserveAttribute(AllMembers = false)]
    public bool cvLoop { get; set; }
    [MapTo("timing"), PreserveAttribute(AllMembers = false)]
    public bool timing { get; set; }
    [MapTo("timingValveOpen"), PreserveAttribute(AllMembers = false)]
    public float valveStrokeTimingOpen { get; set; }
    [MapTo("timingValveClosed"), PreserveAttribute(AllMembers = false)]
    public float valveStrokeTimingClose { get; set; }
    [MapTo("offsetAtFound"), PreserveAttribute(AllMembers = false)]
    public float offsetAtFound { get; set; }
    [MapTo("offsetAtLeft"), PreserveAttribute(AllMembers = false)]
    public float offsetAtLeft { get; set; }
    [MapTo("closeAtFound"), PreserveAttribute(AllMembers = false)]
    public float closeAtFound { get; set; }
    [MapTo("closeAtLeft"), PreserveAttribute(AllMembers = false)]
    public float closeAtLeft { get; set; }
    [MapTo("supplyAirPressureFound"), PreserveAttribute(AllMembers = false)]
    public float supplyAirPressureFound { get; set; }
    [MapTo("supplyAirPressureLeft"), PreserveAttribute(AllMembers = false)]
    public float supplyAirPressureLeft { get; set; }
    [MapTo("airPresureUnitIndex"), PreserveAttribute(AllMembers = false)]
    public int airPresureUnitIndex { get; set; }
    [MapTo("failSafe"), PreserveAttribute(AllMembers = false)]
    public int failSafe { get; set; }
    [MapTo("parentInstrument"), PreserveAttribute(AllMembers = true)]
    public InstrumentObject parentInstrument { get; set; }
    /// <summary>
    /// The list has no setter because Realm owns it; callers change its contents with Clear and
    /// Add.
    /// </summary>
    [PreserveAttribute]
    public IList<GraphRowControlValveDataObject> values { get; }

    #endregion ControlValveCalibrationData

    public ControlValveCalibrationDataObject() { }

    /// <summary>
    /// Fills the new record from the entry screen at construction.
    /// </summary>
    public ControlValveCalibrationDataObject(ControlValveView ui)
    {
        ApplyView(ui);
    }

    /// <summary>
    /// Every field is overwritten from the screen, and the row list is rebuilt from the graph, so
    /// stale rows never survive a reapply.
    /// </summary>
    public void ApplyView(ControlValveView ui)
    {
        baseObject.Set(ui);
        instrumentAdjusted = ui.instrumentAdjusted.isOn;
        zeroAdjusted = ui.zeroAdjusted.isOn;
        spanAdjusted = ui.spanAdjusted.isOn;

        upAndDown = ui.onUpDownToggle.isOn;

        reverseActing = ui.reverseActing.isOn;
        valveStokedFromControl = ui.valveStokedFromControl.isOn;
        valveTravelNonLinear = ui.valveTravelNonLinear.isOn;
        scada = ui.scada.isOn;
        cvLoop = ui.loop.isOn;
        timing = ui.timing.isOn;
        // Text fields go through ParseFloat so that the number typed on screen is stored as a
        // float.
        valveStrokeTimingOpen = Util.ParseFloat(ui.valveStrokeOpen);
        valveStrokeTimingClose = Util.ParseFloat(ui.valveStrokeClose);
        offsetAtFound = Util.ParseFloat(ui.offsetAtFound);
        offsetAtLeft = Util.ParseFloat(ui.offsetAtLeft);
        closeAtFound = Util.ParseFloat(ui.closeAtFound);
        closeAtLeft = Util.ParseFloat(ui.closeAtLeft);
        supplyAirPressureFound = Util.ParseFloat(ui.supplyAirPressureFound);
        supplyAirPressureLeft = Util.ParseFloat(ui.supplyAirPressureLeft);
        // Stored as the dropdown's index, so the order of unit options on screen must stay stable
        // for saved records to keep their meaning.
        airPresureUnitIndex = ui.airPresureUnit.value;

        var graph = ui.graphCreation.ReadAsControlValveObject();
        values.Clear();
        foreach (GraphRowControlValveDataObject row in graph)
        {
            values.Add(row);
        }
    }

    /// <summary>
    /// Reflection lookup by name comes first, so a real property always wins over the special names
    /// below. A property that exists but holds null falls through to them as well.
    /// </summary>
    public string GetFieldValue(string fieldName)
    {
        PropertyInfo p = Util.FindProperty(GetType(), fieldName);
        if (p != null)
        {
            object value = p.GetValue(this);

            if (value != null)
                return value.ToString();
        }
        Debug.Log("No property name found");

        // These names are derived values that are not properties of this class, so they are built
        // from the base record; any other unknown name yields "-".
        if (fieldName.Equals("inputSignal"))
        {
            Debug.Log(baseObject.inputMin +" "+ baseObject.inputMax +" "+ baseObject.inputUnit +" "+ baseObject.InputSignal());
            return baseObject.InputSignal();
        }
        else if (fieldName.Equals("outputSignal"))
            return baseObject.OutputSignal();
        else if (fieldName.Equals("failCalibration"))
            return baseObject.failOutput;
        return "-";
    }


    public void Set(EquipmentView ui)
    {
    }

    /// <summary>
    /// True when any row has a failing left-side result; with no rows at all it returns false.
    /// </summary>
    public bool failCalibration
    {
        get
        {
            foreach (GraphRowControlValveDataObject row in values)
            {
                if (row.leftPass == false)
                {
                    return true;
                }

            }
            return false;
        }
    }


    public void MapFromEntity(ControlValveCalibrationDataEntity e)
    {
        orginator = e.orginator;
        isSynced = e.isSynced;
        lastModified = e.lastModified;
        // Fields copied above this check are already overwritten when the id fails to parse; the
        // early return leaves ID and every field below with their previous values.
        if (!ObjectId.TryParse(e.id, out ObjectId guid))
        {
            Debug.LogError($"Bad ObjectId '{e.id}'");
            return;
        }
        ID = guid;
        linkingID = e.linkingID;
        zeroAdjusted = e.zeroAdjusted;
        spanAdjusted = e.spanAdjusted;
        upAndDown = e.upAndDown;
        instrumentAdjusted = e.instrumentAdjusted;
        reverseActing = e.reverseActing;
        valveStokedFromControl = e.valveStokedFromControl;
        valveTravelNonLinear = e.valveTravelNonLinear;
        scada = e.scada;
        cvLoop = e.cvLoop;
        timing = e.timing;
        valveStrokeTimingOpen = e.valveStrokeTimingOpen;
        valveStrokeTimingClose = e.valveStrokeTimingClose;
        offsetAtFound = e.offsetAtFound;
        offsetAtLeft = e.offsetAtLeft;
        closeAtFound = e.closeAtFound;
        closeAtLeft = e.closeAtLeft;
        supplyAirPressureFound = e.supplyAirPressureFound;
        supplyAirPressureLeft = e.supplyAirPressureLeft;
        airPresureUnitIndex = e.airPresureUnitIndex;
        failSafe= e.failSafe;
        // The base record and each row are resolved through ResolveOrCreate rather than built
        // fresh, so they can be reused if they already exist.
        baseObject = Util.ResolveOrCreate<BaseCalibrationDataObject, BaseCalibrationDataEntity>(e.baseObject);
        // The list is emptied first so a repeated mapping replaces the rows instead of appending
        // to them; a null list on the entity leaves the record with no rows.
        values.Clear();
        if (e.values != null)
        {
            foreach(var o in e.values)
            {
                values.Add(Util.ResolveOrCreate<GraphRowControlValveDataObject, GraphRowControlValveEntity>(o));
            }
        }
    }

    /// <summary>
    /// Builds the transfer form; a null row list becomes an empty list so the entity never carries
    /// null rows.
    /// </summary>
    public ControlValveCalibrationDataEntity ToEntity()
    {
        var entity = new ControlValveCalibrationDataEntity
        {
            id = ID.ToString(),
            orginator = orginator,
            isSynced = isSynced,
            lastModified = lastModified,
            linkingID = linkingID,
            zeroAdjusted = zeroAdjusted,
            spanAdjusted = spanAdjusted,
            upAndDown = upAndDown,
            instrumentAdjusted = instrumentAdjusted,
            reverseActing = reverseActing,
            valveStokedFromControl = valveStokedFromControl,
            valveTravelNonLinear = valveTravelNonLinear,
            scada = scada,
            cvLoop = cvLoop,
            timing = timing,
            valveStrokeTimingOpen = valveStrokeTimingOpen,
            valveStrokeTimingClose = valveStrokeTimingClose,
            offsetAtFound = offsetAtFound,
            offsetAtLeft = offsetAtLeft,
            closeAtFound = closeAtFound,
            closeAtLeft = closeAtLeft,
            supplyAirPressureFound = supplyAirPressureFound,
            supplyAirPressureLeft = supplyAirPressureLeft,
            airPresureUnitIndex = airPresureUnitIndex,
            failSafe = failSafe,
            baseObject = baseObject.ToEntity(),
            values = values?.Select(v => v.ToEntity()).ToList() ?? new List<GraphRowControlValveEntity>(),
        };
        return entity;
    }
}
