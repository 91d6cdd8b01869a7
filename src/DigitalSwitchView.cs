using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Digital switch calibration screen; the calibration point count is held between 2 and 4.
/// </summary>
public class DigitalSwitchView : EquipmentView
{
    [SerializeField] Button addCalibrationPoint, removeCalibrationPoint, autofill;
    public Toggle instrumentAdjusted, hmi;
    [SerializeField] public RadioMenu normalRadio, failRadio;

    public override void OnEnable()
    {
        base.OnEnable();
        // Listeners are added on every enable and cleared on disable, so the two methods must stay
        // paired or clicks will fire twice.
        hmi.onValueChanged.AddListener(e => { OnHMIClicked(e); });
        addCalibrationPoint.onClick.AddListener(() => { AddAdditionalCalibrationPoint(); });
        removeCalibrationPoint.onClick.AddListener(() => { RemoveCalibrationPoint(); });
        autofill.onClick.AddListener(() => { graphCreation.Autofill(); });
    }

    public override void OnDisable()
    {
        base.OnDisable();
        // RemoveAllListeners also drops any listeners wired in the Inspector or by other scripts.
        hmi.onValueChanged.RemoveAllListeners();
        addCalibrationPoint.onClick.RemoveAllListeners();
        removeCalibrationPoint.onClick.RemoveAllListeners();
        autofill.onClick.RemoveAllListeners();
    }

    void OnHMIClicked(bool e)
    {
        Debug.Log("HMI " + e);
        // The HMI toggle drives the LoopCheck UI state; every listener of controlUIUpdate then
        // redraws from that flag.
        Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck] = e;
        Constants.controlUIUpdate.Invoke();
    }

    /// <summary>
    /// Clamps the count into 2..4 before the base view and graph see it; for example 7 becomes 4
    /// and 1 becomes 2.
    /// </summary>
    public override void PointsUpdated()
    {
        if (Constants.readWrite.CalibrationPoints > 4)
            Constants.readWrite.CalibrationPoints = 4;
        if (Constants.readWrite.CalibrationPoints < 2)
            Constants.readWrite.CalibrationPoints = 2;
        base.PointsUpdated();
        UpdateButtonState();
        graphCreation.UpdateCount();
    }

    public override void AddAdditionalCalibrationPoint()
    {
        // Past 4 the click does nothing, but button state and graph count still refresh.
        if (Constants.readWrite.CalibrationPoints < 4)
            base.AddAdditionalCalibrationPoint();
        UpdateButtonState();
        graphCreation.UpdateCount();
    }

    public void RemoveCalibrationPoint()
    {
        // Removal stops at 2 points, matching the lower bound in PointsUpdated.
        if (Constants.readWrite.CalibrationPoints > 2)
            graphCreation.RemoveSet();
        UpdateButtonState();
        graphCreation.UpdateCount();
    }

    public void UpdateButtonState()
    {
        addCalibrationPoint.interactable = Constants.readWrite.CalibrationPoints < 4;
        removeCalibrationPoint.interactable = Constants.readWrite.CalibrationPoints > 2;
    }

    /// <summary>
    /// Resets the form for a new instrument; the point count comes from the instrument lookup, or 4
    /// for codes of two characters or fewer.
    /// </summary>
    public override void SetFresh(InstrumentObject i)
    {
        base.SetFresh(i);
        Debug.Log(i.equipmentCode);
        // Value assumes the fuzzy lookup returns a result for any code longer than two characters;
        // a null result would throw here.
        calibrationPoints.text = (i.equipmentCode.Length > 2 ? InstrumentUtil.FuzzyGetInstrument(i.equipmentCode).Value.Item2 : 4).ToString();
        hmi.isOn = true;
        instrumentAdjusted.isOn = false;
        notes.text = "";
        testGear.SetupDefault();
        normalRadio.DeselectAll();
        failRadio.DeselectAll();
        UpdateButtonState();
        // Runs after the text is set so the clamp in PointsUpdated applies to the looked-up count.
        PointsUpdated();
        Debug.Log("updating points from " + calibrationPoints.text);
    }

    /// <summary>
    /// Fills the form from a saved record; the point count is taken from the number of stored
    /// values.
    /// </summary>
    internal void Set(DigitalSwitchCalibrationDataObject t)
    {
        Util.Set(calibrationConductor, InspecRealm.instance.GetUsersBelongingToUserGroup(), t.baseObject.calibrationConductedBy);
        // Shown in local time and short date form, so the text depends on device settings.
        date.text = t.baseObject.date.LocalDateTime.ToShortDateString();
        calibrationPoints.text = t.values.Count.ToString();
        instrumentAdjusted.isOn = t.instrumentAdjusted;
        hmi.isOn = t.loopCheck;
        testGear.Set(t.baseObject.testGearData, t.baseObject.inspectionData);
        normalRadio.Set(t.normalState);
        failRadio.Set(t.failState);
        notes.text = t.baseObject.notes;
    }

}
