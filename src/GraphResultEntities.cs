using System;

/// <summary>
/// Each row holds one calibration point. A sync always overwrites the float and bool fields,
/// because they are never null.
/// </summary>
[Serializable]
public class GraphRowTransmitterEntity : TrackedEntity
{
    public float inputPercentage{ get; set;}
    public float inputBar{ get; set;}
    public float idealMa{ get; set;}
    public float foundMa{ get; set;}
    public float foundUnits{ get; set;}
    public float foundHMI{ get; set;}
    public float leftMA{ get; set;}
    public float leftUnits{ get; set;}
    public float leftHMI{ get; set;}
    public float foundError{ get; set;}
    public float leftError{ get; set;}
    public bool leftPass{ get; set;}
    public bool foundPass{ get; set;}
    public string inputUnits{ get; set;}
    public string outputUnits{ get; set;}

}

/// <summary>
/// Valve counterpart of the transmitter row. Found and left values are kept side by side for each
/// point.
/// </summary>
[Serializable]
public class GraphRowControlValveEntity : TrackedEntity
{
    public float inputPercentage{ get; set;}
    public float inputValue{ get; set;}
    public float idealPercentage{ get; set;}
    public float foundPercentage{ get; set;}
    public float leftPercentage{ get; set;}
    public float foundError{ get; set;}
    public float leftError{ get; set;}
    public bool foundPass{ get; set;}
    public bool leftPass{ get; set;}
    public float leftLoopMA{ get; set;}
    public float foundLoopMA{ get; set;}
    public float leftSCADA{ get; set;}
    public float foundSCADA{ get; set;}
}

/// <summary>
/// Unlike the other rows, the pass results here are strings rather than bools, so a null result
/// keeps the stored value.
/// </summary>
[Serializable]
public class GraphRowDigitalSwitchEntity : TrackedEntity
{
    public bool foundLocal{ get; set;}
    public bool foundHMI{ get; set;}
    public bool leftLocal{ get; set;}
    public bool leftHMI{ get; set;}
    public string simulatedValue{ get; set;}
    public string foundPass{ get; set;}
    public string leftPass{ get; set;}
}
