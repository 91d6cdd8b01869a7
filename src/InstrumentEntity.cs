using System;
using System.Collections.Generic;
using UnityEngine;
using Realms;

using Newtonsoft.Json;


/// <summary>
/// The top-level synced instrument record. Scalar fields take the incoming value when it is
/// non-null. The performed lists are merged item by item by id.
/// </summary>
[Serializable]
public class InstrumentEntity : TrackedEntity
{
    public string clientIdentifier { get; set; }
    public string plantIdentifier { get; set; }
    public string siteIdentifier { get; set; }
    public string tagIdentifier { get; set; }

    public string tagDescription { get; set; }
    public string manufacturer { get; set; }
    public string model { get; set; }
    public string serialNumber { get; set; }
    
    /// <summary>
    /// These are floats, so a sync always overwrites them; a client sending 0 replaces the stored
    /// range.
    /// </summary>
    public Single rangeX { get; set; }
    public Single rangeY { get; set; }
    public string rangeValue{ get; set; }
    public string size { get; set; } // If size is a string.
    public string fluid{ get; set; }
    public string mechanicalConnection { get; set; }
    public int calibrationDueEveryXMonthes { get; set; }
    public int calibrationPoints { get; set; }
    public string genericDescription { get; set; }
    public string description { get; set; }
    public string location { get; set; }
    public string subArea { get; set; }
    public string additonalComments { get; set; }
    public string servicesNotes { get; set; }
    public string inputSourceNotes { get; set; }
    public string outputSourceNotes { get; set; }
    public string equipmentCode { get; set; }
    public string assetNumber { get; set; }
    public string drawingReference { get; set; }
    public string function { get; set; }
    public string failOutputState { get; set; }
    public string productContact { get; set; }
    public string supplier { get; set; }
    public string alternativePart { get; set; }
    public string spareRequired { get; set; }
    public string plcFailState { get; set; }
    public bool analogConnection { get; set; }

    /// <summary>
    /// This date is separate from the tracked lastModified that sync and batching filter on.
    /// </summary>
    public DateTimeOffset lastModificationDate { get; set; }
    
    public bool shut { get; set; }
    public bool isActive { get; set; }

    /// <summary>
    /// Initialised so that new instances never hold null lists. None of these lists carries
    /// ReplaceEntireList, so a merge never deletes a performed calibration. An incoming item
    /// replaces the stored one with its id unless the stored one has a later lastModified.
    /// </summary>
    public List<TransmitterCalibrationDataEntity> performedTransmitterCalibrations { get; set; } = new List<TransmitterCalibrationDataEntity>();
    public List<ControlValveCalibrationDataEntity> performedControlValveCalibrations { get; set; } = new List<ControlValveCalibrationDataEntity>();
    public List<DigitalSwitchCalibrationDataEntity> performedDigitalSwitchCalibrations { get; set; } = new List<DigitalSwitchCalibrationDataEntity>();
    public List<PDFCalibrationDataEntity> performedPDFCalibrations { get; set; } = new List<PDFCalibrationDataEntity>();
    public List<ChecksheetHazardousAreaEntity> performedCheckSheetHA { get; set; } = new List<ChecksheetHazardousAreaEntity>();
    public List<CheckSheetLoopEntity> performedCheckSheetLoop { get; set; } = new List<CheckSheetLoopEntity>();
    public List<CheckSheetWindowPairEntity> performedGenericChecksheets { get; set; } = new List<CheckSheetWindowPairEntity>();
}
