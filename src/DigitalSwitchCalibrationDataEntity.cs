using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

/// <summary>
/// This class represents that data that we expect on every single digital switch calibration
/// </summary>
[Serializable]
public class DigitalSwitchCalibrationDataEntity : TrackedEntity
{
    /// <summary>
    /// Matches the base record's linkedID.
    /// </summary>
    public string linkingID {get;set;}
    
    public BaseCalibrationDataEntity baseObject { get; set; }
    public bool loopCheck { get; set; }
    public string normalState{get;set;}
    public string failState{get;set;}
    public bool instrumentAdjusted { get; set; }


    /// <summary>
    /// Updates replace the whole row list instead of merging entries.
    /// </summary>
    [ReplaceEntireList]
    public List<GraphRowDigitalSwitchEntity> values { get; set; } = new List<GraphRowDigitalSwitchEntity>();
    
    
}
