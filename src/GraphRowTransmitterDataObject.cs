using MongoDB.Bson;
using PropertyChanged;
using Realms;
using System;
using UnityEngine;

/// <summary>
/// Realm-stored calibration row that can be built from an on-screen row and copied to or from a
/// GraphRowTransmitterEntity.
/// </summary>
[Serializable]
public class GraphRowTransmitterDataObject  : RealmObject,ITracked,IEntityMapper<GraphRowTransmitterEntity>
{
    [PrimaryKey]
    [MapTo("_id")]
    [DoNotNotify]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
    /// <summary>
    /// The id is always derived from ID, so the setter ignores any value written through ITracked.
    /// </summary>
    string ITracked.id { get => ID.ToString(); set { } }
    [MapTo("originator"), DoNotNotify] public string orginator { get; set; }

    // ---------- sync metadata ----------
    [MapTo("isSynced"), DoNotNotify] public bool isSynced { get; set; }

    [MapTo("lastModifiedOffset"), DoNotNotify] public DateTimeOffset lastModifiedOffset { get; set; }

    /// <summary>
    /// Realm stores only the offset form. The setter treats the input as UTC; a DateTime with Local
    /// kind is converted first.
    /// </summary>
    [Ignored] public DateTime lastModified { get => lastModifiedOffset.UtcDateTime; set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }

    [MapTo("inputPercentage"),DoNotNotify] public float inputPercentage {get;set;} 
    [MapTo("inputBar"),DoNotNotify] public float inputBar    {get;set;}  
    [MapTo("idealMa"),DoNotNotify] public float idealMa    {get;set;}  
    [MapTo("foundMa"),DoNotNotify] public float foundMa    {get;set;}  
    [MapTo("foundUnits"),DoNotNotify] public float foundUnits    {get;set;}  
    [MapTo("foundHMI"),DoNotNotify]  public float foundHMI   {get;set;} 
    [MapTo("leftMA"),DoNotNotify] public float leftMA    {get;set;}  
    [MapTo("leftUnits"),DoNotNotify]  public float leftUnits    {get;set; }
    [MapTo("leftHMI"),DoNotNotify]  public float leftHMI    {get;set; }
    [MapTo("foundError"),DoNotNotify] public float foundError    {get;set;} 
    [MapTo("leftError"),DoNotNotify] public float leftError  {get;set;}  
    [MapTo("leftPass"),DoNotNotify]  public bool leftPass   {get;set;} 
    [MapTo("foundPass"),DoNotNotify]  public bool foundPass   {get;set;} 
    [MapTo("inputUnits"),DoNotNotify] public string inputUnits  {get;set;}
    [MapTo("outputUnits"),DoNotNotify]  public string outputUnits {get;set;}   
    public GraphRowTransmitterDataObject() {}
    public GraphRowTransmitterDataObject(GraphRowTransmitter t)
    {
      // Each value takes the cell's parsed number, not its displayed text.
      inputPercentage = t.inputPercentage.parsed;
      inputBar = t.inputBar.parsed; 
      idealMa = t.idealMa.parsed;  
      foundUnits = t.foundUnits.parsed;
      foundMa = t.foundMa.parsed;
      foundHMI = t.foundHMI.parsed;
      leftMA = t.leftMA.parsed;
      leftUnits = t.leftUnits.parsed;
      leftHMI = t.leftHMI.parsed;
      foundError = t.foundError.parsed;
      leftError = t.leftError.parsed;
      // Only the exact text "Pass" counts as passing; "pass", an empty cell or any other text
      // gives false.
      leftPass = t.leftPass.value.text == "Pass" ? true : false;
      foundPass = t.foundPass.value.text == "Pass" ? true:false;
      // Units come from the current Constants values at construction, not from the row, so every
      // row built now shares them.
      inputUnits = Constants.inputValue;
      outputUnits = Constants.outputValue;
    }
    public void MapFromEntity(GraphRowTransmitterEntity e)
    {
        // The check covers both text that is not an ObjectId and the all-zero id.
        if (!ObjectId.TryParse(e.id, out var oid) || oid == ObjectId.Empty)
        {
            Debug.LogError($"GraphRowTransmitterEntity has an invalid ID: “{e.id ?? "<null>"}”. " +
                           "Mapping aborted so we don’t silently create a phantom row.");
            return;
        }
        ID = oid;
        inputPercentage = e.inputPercentage;
        inputBar = e.inputBar;
        idealMa = e.idealMa;
        foundMa = e.foundMa;
        foundUnits = e.foundUnits; 
        foundHMI = e.foundHMI;
        leftMA = e.leftMA;
        leftUnits = e.leftUnits;
        leftHMI = e.leftHMI;
        foundError = e.foundError;
        leftError = e.leftError;
        leftPass = e.leftPass;
        foundPass = e.foundPass;
        inputUnits = e.inputUnits;
        outputUnits = e.outputUnits;
    }
    public GraphRowTransmitterEntity ToEntity()
    {
        return new GraphRowTransmitterEntity
        {
            id = ID.ToString(),
            inputPercentage = inputPercentage,
            inputBar = inputBar,
            idealMa = idealMa,
            foundMa = foundMa,
            foundUnits = foundUnits,
            foundHMI = foundHMI,
            leftMA = leftMA,
            leftUnits = leftUnits,
            leftHMI = leftHMI,
            foundError = foundError,
            leftError = leftError,
            leftPass = leftPass,
            foundPass = foundPass,
            inputUnits = inputUnits,
            outputUnits = outputUnits
        };
    }
}
