using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Realms;

/// <summary>
/// Each detail is replaced only as part of its parent's whole list.
/// </summary>
public class EquipmentCodeDetailEntity : TrackedEntity
{
    public string calibrationTypeString { get; set; }
    public string description { get; set; }
    public int defaultCalibrationCount { get; set; }
    public string equipmentCode { get; set; }
    
}


public class EquipmentCodeEntity : TrackedEntity
{
    public string clientIdentifier { get; set; }
    /// <summary>
    /// Replaced wholesale on sync; an incoming empty list empties the stored one.
    /// </summary>
    [ReplaceEntireList]
    public List<EquipmentCodeDetailEntity> testGearSetDetails { get; set; } = new List<EquipmentCodeDetailEntity>();
    
}
