/*
 * Copies a calibration inspection record's seven pass/fail flags onto seven toggles, one field per
 * toggle; being serializable, its toggles are wired in the Inspector of whatever component holds
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CalibrationInspectionUI 
{
    public Toggle inspectionPhysicalCondition;   //0
    public Toggle inspectionOperationRangeCorrect;   //1
    public Toggle supplySettingsCorrect;     //2
    public Toggle hazardousAreaDossierUpdated;   //3
    public Toggle airElectricalConnectionsOK;    //4
    public Toggle tagCorrectAndReadable;     //5
    public Toggle indicatorRangeCorrect;     //6

    /// <summary>
    /// Every toggle must be assigned, since each line dereferences it, and setting isOn also raises
    /// that toggle's value-changed event.
    /// </summary>
    internal void Set(CalibrationInspectionDataObject c)
    {
        inspectionPhysicalCondition.isOn = c.inspectionPhysicalCondition;   //0
        inspectionOperationRangeCorrect.isOn = c.inspectionOperationRangeCorrect;   //1
        supplySettingsCorrect.isOn = c.supplySettingsCorrect;     //2
        hazardousAreaDossierUpdated.isOn = c.hazardousAreaDossierUpdated;   //3
        airElectricalConnectionsOK.isOn = c.airElectricalConnectionsOK;    //4
        tagCorrectAndReadable.isOn = c.tagCorrectAndReadable;     //5
        indicatorRangeCorrect.isOn = c.indicatorRangeCorrect;     //6
    }
}
