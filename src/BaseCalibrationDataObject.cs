using MongoDB.Bson;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RealmTracked(false)]
public class BaseCalibrationDataObject : RealmObject, IHasAttachedFiles, ITracked, IEntityMapper<BaseCalibrationDataEntity>
{
    [MapTo("originator")]
    public string orginator { get; set; }

    [MapTo("isSynced")]
    public bool isSynced { get; set; }

    [MapTo("lastModifiedOffset")]
    public DateTimeOffset lastModifiedOffset { get; set; }

    /// <summary>
    /// Stored as an offset with zero shift, so the getter always returns UTC. The setter pins the
    /// value to offset zero, converting a DateTime whose Kind is Local to UTC first.
    /// </summary>
    [Ignored]
    public DateTime lastModified
    {
        get { return lastModifiedOffset.UtcDateTime; }
        set { lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }
    }

    [PrimaryKey]
    [MapTo("_id")]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();

    /// <summary>
    /// The setter ignores its value: ID is the primary key and is assigned only from the entity in
    /// MapFromEntity.
    /// </summary>
    string ITracked.id
    {
        get { return ID.ToString(); }
        set { }
    }

    [MapTo("calibrationBy")]
    public UserObject calibrationConductedBy { get; set; }

    [MapTo("calibrationType")]
    public int calibrationType { get; set; }

    [MapTo("testGearData")]
    public TestGearDataObject testGearData { get; set; }

    [MapTo("inspectionData")]
    public CalibrationInspectionDataObject inspectionData { get; set; }

    [MapTo("date")]
    public DateTimeOffset date { get; set; }

    [MapTo("nextCalibrationDue")]
    public int nextCalibrationDue { get; set; }

    [MapTo("calibrationPoints")]
    public int calibratoinPoints { get; set; } = 5;

    [MapTo("inputUnit")]
    public string inputUnit { get; set; }

    [MapTo("outputUnit")]
    public string outputUnit { get; set; }

    [MapTo("notes")]
    public string notes { get; set; }

    [MapTo("maxError")]
    public float maxError { get; set; }

    [MapTo("instrumentAdjusted")]
    public bool instrumentAdjusted { get; set; }

    [MapTo("failOutput")]
    public string failOutput { get; set; }

    [MapTo("inputMin")]
    public string inputMin { get; set; }

    [MapTo("inputMax")]
    public string inputMax { get; set; }

    [MapTo("outputMin")]
    public string outputMin { get; set; }

    [MapTo("outputMax")]
    public string outputMax { get; set; }

    [MapTo("linkedID")]
    public ObjectId linkedID { get; set; }

    [MapTo("attachedFileObjects")]
    public IList<AttachedFileObject> attachedFileObjects { get; }

    /// <summary>
    /// Example: inputMin "4", inputMax "20", inputUnit "mA" gives "4-20 mA". Null parts become
    /// empty text.
    /// </summary>
    public string InputSignal()
    {
        return inputMin + "-" + inputMax + " " + inputUnit;
    }
    public string OutputSignal()
    {
        return outputMin + "-" + outputMax + " " + outputUnit;
    }

    public void Set(TransmitterView ui)
    {
        this.date = Util.ParseDate(ui.date.text);
        this.calibrationType = (int)Constants.currentCalibrationMode;
        this.instrumentAdjusted = ui.instrumentAdjusted.isOn;

        this.failOutput = Util.GetDropdownValue(ui.failoutputValue);
        this.inputMin = ui.inputRangeMin.text;
        this.inputMax = ui.inputRangeMax.text;
        this.inputUnit = ui.inputValue.UnitValue;
        this.outputMin = ui.outputRangeMin.text;
        this.outputMax = ui.outputRangeMax.text;
        this.outputUnit = ui.outputValue.UnitValue;

        // The cast picks the EquipmentView overload; without it this call would resolve back to
        // this method and recurse. The base overload runs last, so its values for date, units,
        // ranges and the adjusted flag are the ones kept.
        Set(ui as EquipmentView);
    }
    public void Set(ControlValveView ui)
    {
        this.instrumentAdjusted = ui.instrumentAdjusted.isOn;
        this.date = Util.ParseDate(ui.date.text);
        this.calibrationType = (int)Constants.currentCalibrationMode;
        this.instrumentAdjusted = ui.instrumentAdjusted.isOn;

        this.inputMin = ui.inputRangeMin.text;
        this.inputMax = ui.inputRangeMax.text;
        this.inputUnit = ui.inputUnitValue.UnitValue;
        this.outputMin = ui.outputRangeMin.text;
        this.outputMax = ui.outputRangeMax.text;
        this.outputUnit = ui.outputUnitValue.UnitValue;

        // Same as the transmitter overload: the shared overload runs last and its values win.
        Set(ui as EquipmentView);
    }

    public void Set(DigitalSwitchView ui)
    {
        this.date = Util.ParseDate(ui.date.text);
        this.calibrationType = (int)Constants.currentCalibrationMode;
        this.instrumentAdjusted = ui.instrumentAdjusted.isOn;

        Set(ui as EquipmentView);
    }

    public void Set(EquipmentView ui)
    {
        this.calibrationConductedBy = Util.Get(ui.calibrationConductor);
        this.date = Util.ParseDate(ui.date.text);
        var subData = new CalibrationSubObject(ui.testGear.DataObject);
        this.testGearData = subData.testGearData;
        this.inspectionData = subData.inspectionData;

        // Empty or non-numeric text keeps the previous value.
        if (int.TryParse(ui.nextCalibration.text, out var nextDue))
            this.nextCalibrationDue = nextDue;

        // Unity's object truth test skips a missing or destroyed field, so maxError keeps its
        // previous value.
        if (ui.maxPermissableError)
        {
            this.maxError = float.Parse(ui.maxPermissableError.text);
        }

        // TryParse yields 0 on failure, so bad or empty text replaces the default of 5 with 0.
        calibratoinPoints = 0;
        int.TryParse(ui.calibrationPoints.text, out var points);
        calibratoinPoints = points;

        notes = ui.notes.text;

        // Type-specific fields are read here too, so callers passing an EquipmentView reference
        // still fill them.
        if (ui is TransmitterView transmitter)
        {
            failOutput = Util.GetStringValue(transmitter.failoutputValue);
            instrumentAdjusted = transmitter.instrumentAdjusted && transmitter.instrumentAdjusted.isOn;
            outputUnit = transmitter.outputValue.UnitValue;
            inputUnit = transmitter.inputValue.UnitValue;
            inputMin = ui.inputRangeMin.text;
            inputMax = ui.inputRangeMax.text;
            outputMin = ui.outputRangeMin.text;
            outputMax = ui.outputRangeMax.text;
        }
        else if (ui is DigitalSwitchView switchView)
        {
            instrumentAdjusted = switchView.instrumentAdjusted.isOn;
        }
        else if (ui is ControlValveView valveView)
        {
            outputUnit = valveView.outputUnitValue.UnitValue;
            inputUnit = valveView.inputUnitValue.UnitValue;
            instrumentAdjusted = valveView.instrumentAdjusted.isOn;
            inputMin = ui.inputRangeMin.text;
            inputMax = ui.inputRangeMax.text;
            outputMin = ui.outputRangeMin.text;
            outputMax = ui.outputRangeMax.text;
        }
    }

    public void MapFromEntity(BaseCalibrationDataEntity e)
    {
        // Tracking
        orginator = e.orginator;
        isSynced = e.isSynced;
        lastModified = e.lastModified;

        // Throws before ID is set, but the tracking fields above are already overwritten.
        if (!ObjectId.TryParse(e.id, out var parsedId))
            throw new System.InvalidOperationException($"MapFromEntity: source entity has no valid ID (value was '{e.id ?? "null"}').");
        ID = parsedId;
        // Looks up the user in the current realm by primary key; the relation is left to what
        // FindByPk returns for an unknown key.
        calibrationConductedBy = Util.FindByPk<UserObject>(InspecRealm.instance.CurrentRealm, e.calibrationBy);

        // scalars
        calibrationType = e.calibrationType;
        date = e.date;
        nextCalibrationDue = e.nextCalibrationDue;
        calibratoinPoints = e.calibratoinPoints;
        inputUnit = e.inputUnit;
        outputUnit = e.outputUnit;
        notes = e.notes;
        maxError = e.maxError;
        instrumentAdjusted = e.instrumentAdjusted;
        failOutput = e.failOutput;
        inputMin = e.inputMin;
        inputMax = e.inputMax;
        outputMin = e.outputMin;
        outputMax = e.outputMax;
        // An unparsable or null link maps to ObjectId.Empty rather than throwing.
        linkedID = ObjectId.TryParse(e.linkedID, out var linked) ? linked : ObjectId.Empty;

        // subentities
        testGearData = Util.ResolveOrCreate<TestGearDataObject, TestGearDataEntity>(e.testGearData);

        // inspection
        inspectionData = Util.ResolveOrCreate<CalibrationInspectionDataObject, CalibrationInspectionDataEntity>(e.inspectionData);

        // attachedFileObjects
        attachedFileObjects.Clear();
        if (e.attachedFileObjects != null)
        {
            foreach (var childEntity in e.attachedFileObjects)
            {
                attachedFileObjects.Add(Util.ResolveOrCreate<AttachedFileObject, AttachedFileEntity>(childEntity));
            }
        }
    }

    public BaseCalibrationDataEntity ToEntity()
    {
        var e = new BaseCalibrationDataEntity();

        // tracking
        e.id = ID.ToString();
        e.orginator = orginator;
        e.isSynced = isSynced;
        e.lastModified = lastModified;

        // relation -> ref entity
        e.calibrationBy = calibrationConductedBy?.ID.ToString();
        e.testGearData = testGearData?.ToEntity();

        // scalars
        e.calibrationType = calibrationType;
        e.date = date;
        e.nextCalibrationDue = nextCalibrationDue;
        e.calibratoinPoints = calibratoinPoints;
        e.inputUnit = inputUnit;
        e.outputUnit = outputUnit;
        // Notes pass through JsonSanitizer with a space as the replacement before leaving the
        // device.
        e.notes = JsonSanitizer.Clean(notes, " ");
        e.maxError = maxError;
        e.instrumentAdjusted = instrumentAdjusted;
        e.failOutput = failOutput;
        e.inputMin = inputMin;
        e.inputMax = inputMax;
        e.outputMin = outputMin;
        e.outputMax = outputMax;
        e.linkedID = linkedID.ToString();

        // inspection
        e.inspectionData = inspectionData?.ToEntity();

        // attachedFileObjects relation -> children entity
        e.attachedFileObjects = attachedFileObjects
            ?.Select(f => f?.ToEntity())
            .Where(x => x != null)
            .ToList() ?? new List<AttachedFileEntity>();

        return e;
    }

    /// <summary>
    /// Realm builds objects through this parameterless constructor; Preserve keeps Unity's code
    /// stripping from removing it.
    /// </summary>
    [Preserve]
    public BaseCalibrationDataObject() { }
}
