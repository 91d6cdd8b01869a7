/*
 * One row of a transmitter calibration table. The input percentage is converted to an input value
 * in the input signal, and to an ideal reading in the output signal, or in the input signal in
 * sight gauge mode. Editing the input value converts it back to a percentage. Found and left
 * readings give units through FoundUnits and errors through CalculateError. QueryMaxError then
 * sets Pass/Fail against maxPermissableError; in sight gauge mode it compares against the input
 * value over inputSignalRange. UIUpdate runs at Start and on every Constants.controlUIUpdate; it
 * sets column visibility and placeholders and then re-judges the row.
 */
using UnityEngine;
using TMPro;

public class GraphRowTransmitter : GraphRow
{
    /// <summary>
    /// Replaced in Start by the first TransmitterView found in the scene, and null if there is
    /// none. It is used only for the placeholder unit text.
    /// </summary>
    [SerializeField]
    private TransmitterView view;

    public GraphPiece inputPercentage, inputBar, idealMa, foundMa, foundUnits, foundHMI, leftMA, leftUnits, 
                        leftHMI;

    public GraphPieceLabel foundError, foundPass, leftError, leftPass;

    private bool listenersSetup;
    private string N2 = "N2";

    internal void Set(GraphRowTransmitterDataObject item)
    {
        inputPercentage.Set(item.inputPercentage);
        inputBar.Set(item.inputBar);

        idealMa.Set(item.idealMa);
        foundMa.Set(item.foundMa);
        foundUnits.Set(item.foundUnits);
        foundHMI.Set(item.foundHMI);

        leftMA.Set(item.leftMA);
        leftUnits.Set(item.leftUnits);
        leftHMI.Set(item.leftHMI);

        foundError.Set(item.foundError);
        foundPass.Set(item.foundPass);

        leftError.Set(item.leftError);
        leftPass.Set(item.leftPass);

        if (!listenersSetup)
        {
            SetupListeners();
        }
    }

    /// <summary>
    /// UIUpdate runs before the view is looked up, so the first placeholders use the serialized
    /// view reference. The subscription lasts from Start until OnDestroy rather than following
    /// enable and disable.
    /// </summary>
    void Start()
    {
        Constants.controlUIUpdate += UIUpdate;
        UIUpdate();
        view = FindObjectOfType<TransmitterView>();
    }

    void OnDestroy()
    {
        Constants.controlUIUpdate -= UIUpdate;
    }

    void UIUpdate()
    {
        // In sight gauge mode the HMI and unit columns are hidden. Otherwise the HMI columns
        // follow the LoopCheck option.
        foundHMI.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);
        leftHMI.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);

        foundUnits.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);
        

        leftUnits.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);

        if (!Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]) {
            foundHMI.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);
            leftHMI.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);
        } else
        {
            // In sight gauge mode the ideal reading is recomputed from the current input
            // percentage in the input signal.
            float inputRaw = Util.ParseFloat(inputPercentage.value);
            idealMa.value.text = Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge] ?
                XCalibration.CalibrationValue(inputRaw, Constants.readWrite.inputSignal).ToString(N2) :
                XCalibration.CalibrationValue(inputRaw, Constants.readWrite.outputSignal).ToString(N2);
        }

        // Placeholder unit: "Unit" with no view, the input unit in sight gauge mode, and the
        // output unit otherwise. Hidden rows get this update too, so their placeholders are found
        // while inactive.
        foundMa.value.placeholder.GetComponentInChildren<TMP_Text>(true).text = 
            leftMA.value.placeholder.GetComponentInChildren<TMP_Text>(true).text = 
                view == null ? "Unit" : Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge] ?
                view.inputValue.UnitValue : view.outputValue.UnitValue;

        // Re-judges both readings, because switching modes changes what they are compared against.
        QueryMaxError();
    }

    public void Set(float inputPercentage)
    {
        // Listeners are attached first, so writing the percentage also runs its listener, which
        // recomputes the same cells.
        if (!listenersSetup)
        {
            SetupListeners();
        }

        this.inputPercentage.value.text = inputPercentage.ToString(N2);
        inputBar.value.text = XCalibration.CalibrationValue(inputPercentage, Constants.readWrite.inputSignal).ToString(N2);
        idealMa.value.text = Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge] ? 
            XCalibration.CalibrationValue(inputPercentage, Constants.readWrite.inputSignal).ToString(N2) : 
                XCalibration.CalibrationValue(inputPercentage, Constants.readWrite.outputSignal).ToString(N2);
    }

    void SetupListeners()
    {
        listenersSetup = true;
        // Converts back only when editing ends, not on every change. This avoids a loop with the
        // percentage listener, which rewrites this field on each change.
        inputBar.value.onEndEdit.AddListener(e => OnUpdateInputValue());

        inputPercentage.value.onValueChanged.AddListener(
            e => {
                // Empty or non-numeric text counts as 0.
                float output = TryParseOrDefault(e);
                inputBar.value.text = XCalibration.CalibrationValue(output, Constants.readWrite.inputSignal).ToString("N2");
                idealMa.value.text = Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge] ?
                XCalibration.CalibrationValue(output, Constants.readWrite.inputSignal).ToString(N2) :
                XCalibration.CalibrationValue(output, Constants.readWrite.outputSignal).ToString(N2);
            }
        );

        // This listener is added before QueryMaxError, so its error is written first and then
        // replaced by the mode-aware error and Pass/Fail. When autofill is on, the raw text is
        // copied to leftMA, which runs the left listeners.
        foundMa.value.onValueChanged.AddListener(e => { 
            float output = TryParseOrDefault(e);
            
            foundUnits.value.text = XCalibration.FoundUnits(Constants.readWrite.inputSignal, output, Constants.readWrite.outputSignal.x, Constants.readWrite.outputSignalRange).ToString("N2");
            foundError.value.text = XCalibration.CalculateError(foundMa.parsed, idealMa.parsed, Constants.readWrite.outputSignalRange, false).ToString("N2");
            leftMA.value.text = Constants.AutofillOutputAsLeft ? e : leftMA.value.text;
        });
        foundMa.value.onValueChanged.AddListener(e => QueryMaxError());

        leftMA.value.onValueChanged.AddListener(e => {
            float output = TryParseOrDefault(e);
            leftUnits.value.text = XCalibration.FoundUnits(Constants.readWrite.inputSignal, output, Constants.readWrite.outputSignal.x, Constants.readWrite.outputSignalRange).ToString("N2");
            leftError.value.text = XCalibration.CalculateError(leftUnits.parsed, idealMa.parsed, Constants.readWrite.outputSignalRange, false).ToString("N2"); });
         leftMA.value.onValueChanged.AddListener(e => QueryMaxError());
    }

    float TryParseOrDefault(string value, float defaultValue = 0)
    {
        float result;
        return float.TryParse(value, out result) ? result : defaultValue;

    }

    public void SetBlank()
    {
        // Listeners are attached before the fields are cleared, so clearing runs them.
        if (!listenersSetup)
        {
            SetupListeners();
        }

        
        inputPercentage.value.text =  inputBar.value.text = "";
    }



    /// <summary>
    /// Each side is judged only when its reading text is non-empty. In sight gauge mode the input
    /// value is compared with the reading over inputSignalRange; otherwise the reading is compared
    /// with the ideal over outputSignalRange. For example, an error of 0.25 with a maximum of 0.5
    /// gives 0.25 - 0.5 ≤ 0, so Pass; an error of -0.75 gives Fail.
    /// </summary>
    public override void QueryMaxError()
    {
        if (foundMa.value.text.Length > 0 )
        {
            if (Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge])
            {
                foundError.value.text = XCalibration.CalculateError(inputBar.parsed, foundMa.parsed, Constants.readWrite.inputSignalRange, false).ToString(N2);
                foundPass.value.text = (Mathf.Abs(foundError.parsed) - Constants.readWrite.maxPermissableError <= 0) ? "Pass" : "Fail";
            }
            else
            {
                foundError.value.text = XCalibration.CalculateError(foundMa.parsed, idealMa.parsed, Constants.readWrite.outputSignalRange, false).ToString(N2);
                foundPass.value.text = (Mathf.Abs(foundError.parsed) - Constants.readWrite.maxPermissableError <= 0) ? "Pass" : "Fail";
            }
        }

        if (leftMA.value.text.Length > 0 )
        {
            if (Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge])
            {
                leftError.value.text = XCalibration.CalculateError(inputBar.parsed, leftMA.parsed, Constants.readWrite.inputSignalRange, false).ToString(N2);
                leftPass.value.text = (Mathf.Abs(leftError.parsed) - Constants.readWrite.maxPermissableError <= 0) ? "Pass" : "Fail";

                return;
            }

            leftError.value.text = XCalibration.CalculateError(leftMA.parsed, idealMa.parsed, Constants.readWrite.outputSignalRange, false).ToString(N2);
            leftPass.value.text = (Mathf.Abs(leftError.parsed) - Constants.readWrite.maxPermissableError <= 0) ? "Pass" : "Fail";
        }
    }

    void OnUpdateInputValue()
    {
        // Only runs when the input signal vector is non-zero.
        if (Mathf.Abs(Constants.readWrite.inputSignal.magnitude) > 0)
        {
            float inputValue;
            // A failed parse leaves inputValue at 0, so it converts as a zero input.
            float.TryParse(inputBar.value.text, out inputValue);

            // Writing the percentage runs its listener, which rewrites the input value from the
            // new percentage in N2 format.
            inputPercentage.value.text = XCalibration.CalibrationPercentage(inputValue, Constants.readWrite.inputSignal).ToString("N2");
            idealMa.value.text = Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge] ?
                XCalibration.CalibrationValue(inputPercentage.parsed, Constants.readWrite.inputSignal).ToString(N2) :
                XCalibration.CalibrationValue(inputPercentage.parsed, Constants.readWrite.outputSignal).ToString(N2);
        }
    }
}
