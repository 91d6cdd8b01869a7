using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

/// <summary>
/// This class represents that data that we expect on every single transmitter calibration
/// </summary>
[Serializable]
public class TransmitterCalibrationDataEntity : TrackedEntity
{
    /// <summary>
    /// Matches the base record's linkedID.
    /// </summary>
    public string linkingID {get;set;}
    
    public BaseCalibrationDataEntity baseObject { get; set; }
    public bool zeroAdjusted { get; set; }
    public bool spanAdjusted { get; set; }
    public string failState { get; set; }
    public bool instrumentAdjusted { get; set; }
    public bool loopCheck { get; set; }
    public bool sightGauge { get; set; }
    public bool useTemperatureReading { get; set; }
    /// <summary>
    /// Found and left readings are used when useTemperatureReading is set, in
    /// temperatureCalibrationUnit.
    /// </summary>
    public float temperatureCalibrationFound { get; set; }
    public float temperatureCalibrationLeft { get; set; }
    public String temperatureCalibrationUnit { get; set; }
    

    /// <summary>
    /// Updates replace the whole row list instead of merging entries.
    /// </summary>
    [ReplaceEntireList]
    public List<GraphRowTransmitterEntity> values { get; set; } = new List<GraphRowTransmitterEntity>();
}
