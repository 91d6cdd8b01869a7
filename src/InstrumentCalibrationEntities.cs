using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Groups test-gear and inspection data. The explicit parameterless constructor keeps the type
/// creatable by serializers.
/// </summary>
public class CalibrationSubObjectEntity : TrackedEntity
{
    public  TestGearDataEntity testGearData{ get; set;}
    public  CalibrationInspectionDataEntity inspectionData{ get; set;}
    public CalibrationSubObjectEntity(){}
}

/// <summary>
/// These checks are bools, so every sync overwrites them, including with false.
/// </summary>
public class CalibrationInspectionDataEntity : TrackedEntity
{
    public bool inspectionPhysicalCondition{ get; set;}
    public bool inspectionOperationRangeCorrect{ get; set;}
    public bool supplySettingsCorrect{ get; set;}
    public bool hazardousAreaDossierUpdated{ get; set;}
    public bool airElectricalConnectionsOK{ get; set;}
    public bool tagCorrectAndReadable{ get; set;}
    public bool indicatorRangeCorrect{ get; set;}
}

public class TestGearDataEntity : TrackedEntity
{
    /// <summary>
    /// Strings-like items, not tracked by id: a merge adds missing ones by equality and never
    /// removes any.
    /// </summary>
    public List<StringUnisaveObject> usedTestGear { get; set; } = new List<StringUnisaveObject>();
}
