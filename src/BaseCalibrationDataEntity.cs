using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

/// <summary>
/// This class represents that data that we expect all calibrations to have, even those that we haven't written objects for
/// </summary>
[Serializable]
public class BaseCalibrationDataEntity : TrackedEntity
{
    public string calibrationBy { get; set; }
    public int calibrationType { get; set; }
    public TestGearDataEntity testGearData { get; set; }
    public CalibrationInspectionDataEntity inspectionData { get; set; }
    public DateTimeOffset date { get; set; }
    /// <summary>
    /// Stored as an int, not as a date.
    /// </summary>
    public int nextCalibrationDue {get;set;}
    public int calibratoinPoints {get;set;}
    public string inputUnit { get; set; } 
    public string outputUnit { get; set; }
    public string notes { get; set; }
    
    public float maxError { get; set; }
    public bool instrumentAdjusted { get; set; }
    public string failOutput {get;set;}
    public string inputMin { get; set; }
    public string inputMax { get; set; }
    public string outputMin { get; set; }
    public string outputMax { get; set; }

    /// <summary>
    /// Links this base record to a type-specific record with the same linking ID.
    /// </summary>
    public string linkedID { get; set; }


    /// <summary>
    /// Starts as an empty list, so new records never hold a null list.
    /// </summary>
    public List<AttachedFileEntity> attachedFileObjects { get; set; } = new List<AttachedFileEntity>();
}
