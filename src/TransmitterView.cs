using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TransmitterView : EquipmentView
{
   
    [SerializeField]
    public Toggle zeroAdjusted, spanAdjusted, instrumentAdjusted, sightGauge, loopCheck,
        useTemperatureReading;

    [SerializeField] private CanvasGroup outputGroup;
    
    [SerializeField]
    public TMP_InputField temperatureCalibrationFound;
    [SerializeField]
    public TMP_InputField temperatureCalibrationLeft;
    
    [SerializeField]
    public TMP_Dropdown failoutputValue;

    [SerializeField] public TMP_Dropdown temperatureCalibrationUnit;
    [SerializeField]
    public UIManualUnitToggle inputValue, outputValue;
    [SerializeField]
    public TMP_Text inputUnit, foundUnit, leftUnit;

    [SerializeField]
    private TMP_Text idealSubtitleValue,
        outputFoundUnitValue,outputFoundInputValue, outputLeftUnitValue;

    [SerializeField]
    private Button addCalibrationPoint;
    internal void Set(TransmitterCalibrationDataObject t)
    {
        Util.Set(calibrationConductor, InspecRealm.instance.GetUsersBelongingToUserGroup(), t.baseObject.calibrationConductedBy);
        
        // Set test gear
        testGear.Set(t.baseObject.testGearData, t.baseObject.inspectionData);

        // Set variables
        maxPermissableError.text = t.baseObject.maxError.ToString();
        date.text = t.baseObject.date.LocalDateTime.ToShortDateString();
        
        zeroAdjusted.isOn = t.zeroAdjusted;
        spanAdjusted.isOn = t.spanAdjusted;
        instrumentAdjusted.isOn = t.instrumentAdjusted;
        sightGauge.isOn = t.sightGauge;
        loopCheck.isOn = t.loopCheck;
        
        useTemperatureReading.isOn = t.useTemperatureReading;
        // Setting isOn alone does not notify when the value is unchanged, so the handler is
        // invoked by hand to make the temperature fields' interactable state match the loaded
        // record.
        useTemperatureReading.onValueChanged.Invoke(useTemperatureReading.isOn);
        temperatureCalibrationFound.text = t.temperatureCalibrationFound.ToString();
        temperatureCalibrationLeft.text = t.temperatureCalibrationLeft.ToString();
        InstrumentUtil.SetDropdownOptions(temperatureCalibrationUnit, t.temperatureCalibrationUnit);
        
        outputValue.Set(t.baseObject.outputUnit);
        inputValue.Set(t.baseObject.inputUnit);
        
        // Range fields are filled without notify so that loading a saved record does not fire
        // their change listeners.
        inputRangeMin.SetTextWithoutNotify(t.baseObject.inputMin);
        inputRangeMax.SetTextWithoutNotify(t.baseObject.inputMax);
        outputRangeMin.SetTextWithoutNotify(t.baseObject.outputMin);
        outputRangeMax.SetTextWithoutNotify(t.baseObject.outputMax);
        notes.text = t.baseObject.notes;
        
        // These calls keep the unit labels and the shared Constants values in step with the loaded
        // units, since the dropdown listeners are not the path taken when loading.
        OnInputChanged(t.baseObject.inputUnit);
        OnOutputChanged(t.baseObject.outputUnit);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        sightGauge.onValueChanged.AddListener(e => OnSightGaugeUpdate(e));
        useTemperatureReading.onValueChanged.AddListener(e => OnTemperatureReadingUpdate(e));
        // The listener looks up the option text by index, so the options list must already hold
        // index e when the dropdown changes.
        inputValue.dropdown.onValueChanged.AddListener(e => OnInputChanged(inputValue.dropdown.options[e].text));
        outputValue.dropdown.onValueChanged.AddListener(e => OnOutputChanged(outputValue.dropdown.options[e].text));
        addCalibrationPoint.onClick.AddListener(() => AddAdditionalCalibrationPoint());
    }

    public override void OnDisable()
    {
        base.OnDisable();
        // RemoveAllListeners also drops any listeners added elsewhere on these controls, not just
        // the ones added in OnEnable.
        sightGauge.onValueChanged.RemoveAllListeners();
        useTemperatureReading.onValueChanged.RemoveAllListeners();
        inputValue.dropdown.onValueChanged.RemoveAllListeners();
        outputValue.dropdown.onValueChanged.RemoveAllListeners();
        addCalibrationPoint.onClick.RemoveAllListeners();
    }

    private void OnInputChanged(string text)
    {
        // Empty or null unit text is ignored, leaving the labels and Constants.inputValue as they
        // were.
        if ((text == null) || (text.Length <= 0))
        {
            return;
        }

        string newText;
        inputUnit.text = foundUnit.text = leftUnit.text = newText = text;
        Constants.inputValue = newText;
    }

    private void OnOutputChanged(string text)
    {
        if ((text == null) || (text.Length <= 0))
        {
            return;
        }

        string newText;
        idealSubtitleValue.text =  outputFoundUnitValue.text = outputLeftUnitValue.text = newText = text;
        Constants.outputValue = newText;
    }

    /// <summary>
    /// With a sight gauge there is no separate output signal, so the output labels take the input
    /// unit and the output group is disabled.
    /// </summary>
    private void OnSightGaugeUpdate(bool e)
    {
        Debug.Log("Sightgauge updated");
        if (sightGauge.isOn)
        {
            inputUnit.text = idealSubtitleValue.text =  outputFoundUnitValue.text =
                outputLeftUnitValue.text = inputValue.UnitValue;
        }
        else
        {
            idealSubtitleValue.text =outputFoundUnitValue.text = outputLeftUnitValue.text = outputValue.UnitValue;
            outputFoundInputValue.text = inputValue.UnitValue ;
        }
        Util.EnableCanvasGroup(outputGroup, !e);
        // Records the sight gauge state, then tells other UI to refresh from it.
        Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge] = e;
        Constants.controlUIUpdate.Invoke();
    }

    private void OnTemperatureReadingUpdate(bool b)
    {
        temperatureCalibrationFound.interactable = temperatureCalibrationLeft.interactable = 
            temperatureCalibrationUnit.interactable = b;
    }
    
    /// <summary>
    /// Defaults for a new calibration: output range 4 to 20 mA, max error 1, all adjustment flags
    /// off, input range and unit taken from the instrument.
    /// </summary>
    public override void SetFresh(InstrumentObject i)
    {
        base.SetFresh(i);
        testGear.SetupDefault();
        maxPermissableError.text = "1";

       
        instrumentAdjusted.isOn = zeroAdjusted.isOn = spanAdjusted.isOn = sightGauge.isOn = loopCheck.isOn = false;
        loopCheck.isOn = false;
        useTemperatureReading.isOn = false;
        // Invoked by hand for the same reason as in Set, since the value may already be false.
        useTemperatureReading.onValueChanged.Invoke(useTemperatureReading.isOn);
        inputRangeMin.text = i.range.x.ToString();
        inputRangeMax.text = i.range.y.ToString();
        inputValue.Set(i.rangeValue);
        temperatureCalibrationFound.text = temperatureCalibrationLeft.text = 0f.ToString();
        Util.ResetDropdownValue(temperatureCalibrationUnit);
        outputRangeMin.text = "4";
        outputRangeMax.text = "20";
        outputValue.Set("mA");
        // Calling OnSightGaugeUpdate directly makes sure the output labels and group reset even if
        // the toggle was already off and raised no event.
        sightGauge.isOn = false;
        OnSightGaugeUpdate(false);
        notes.text = "";
        // Temperature instrument codes get a pre-filled dip-test note template.
        if (i.equipmentCode == "TT" || i.equipmentCode == "TIT")
        {
            notes.text = "Temperature Dip: Reference Reading 0.00degC, Probe Reading 0.00degC";
        }
    }
}
