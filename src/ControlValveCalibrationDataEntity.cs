using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

/// <summary>
/// This class represents that data that we expect on every single control valve calibration
/// </summary>
[Serializable]
public class ControlValveCalibrationDataEntity : TrackedEntity
{
    /// <summary>
    /// Matches the base record's linkedID.
    /// </summary>
    public string linkingID {get;set;}
    
    public BaseCalibrationDataEntity baseObject { get; set; }
    public bool zeroAdjusted { get; set; }
    public bool spanAdjusted { get; set; }
    public bool upAndDown { get; set; }
    public bool instrumentAdjusted { get; set; }
    public bool reverseActing { get; set; }
    public bool valveStokedFromControl { get; set; }
    public bool valveTravelNonLinear { get; set; }
    
    public bool scada { get; set; }
    public bool cvLoop { get; set; }
    public bool timing { get; set; }
    /// <summary>
    /// Stroke timings are stored as plain floats with no unit field of their own.
    /// </summary>
    public float valveStrokeTimingOpen { get; set; }
    public float valveStrokeTimingClose { get; set; }
    /// <summary>
    /// Each found and left pair holds the reading before and after adjustment.
    /// </summary>
    public float offsetAtFound { get; set; }
    public float offsetAtLeft { get; set; }
    public float closeAtFound { get; set; }
    public float closeAtLeft { get; set; }
    public float supplyAirPressureFound { get; set; }
    public float supplyAirPressureLeft { get; set; }
    
    /// <summary>
    /// An index into a list of pressure units, not the pressure itself.
    /// </summary>
    public int airPresureUnitIndex { get; set; }
    public int failSafe { get; set; }
    
    [ReplaceEntireList]
    public List<GraphRowControlValveEntity> values { get; set; } = new List<GraphRowControlValveEntity>();
     
}
