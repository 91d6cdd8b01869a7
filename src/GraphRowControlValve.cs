/*
 * One row of a control-valve calibration table. The input percentage is converted to a value in
 * the output signal and copied as the ideal percentage. The found and left percentages are
 * measured against that ideal to give an error and a Pass/Fail result. A row is filled from saved
 * data, from a fresh percentage, or left blank, and each path wires the field listeners once. When
 * Constants.AutofillOutputAsLeft is on, typed found readings are copied into the left cells. The
 * SCADA and loop columns follow Constants.uiStateByKey and are refreshed on
 * Constants.controlUIUpdate.
 */
using UnityEngine;
using TMPro;

public class GraphRowControlValve : GraphRow
{
    public GraphPiece inputPercentage, inputValue, idealPercentage, foundPercentage, foundLoop, foundScada, leftPercentage, leftLoop, leftScada;
    public GraphPieceLabel foundError, foundPass, leftError, leftPass;

    /// <summary>
    /// Guards SetupListeners so it runs once per row. Running it again would stack duplicate
    /// listeners, and each edit would then run every calculation several times.
    /// </summary>
    private bool listenersSetup;
    private string N2 = "N2";
    internal void Set(GraphRowControlValveDataObject item)
    {
        inputPercentage.Set(item.inputPercentage);
        inputValue.Set(item.inputValue);

        idealPercentage.Set(item.idealPercentage);
        foundPercentage.Set(item.foundPercentage);
        leftPercentage.Set(item.leftPercentage);

        foundError.Set(item.foundError);
        foundPass.Set(item.foundPass);

        foundLoop.Set(item.foundLoopMA);
        foundScada.Set(item.foundSCADA);

        leftError.Set(item.leftError);
        leftPass.Set(item.leftPass);

        leftLoop.Set(item.leftLoopMA);
        leftScada.Set(item.leftSCADA);

        // On the first load the saved values are written before any listener exists. Listeners are
        // only attached afterwards.
        if (!listenersSetup)
        {
            SetupListeners();
        }       
    }

    void OnEnable()
    {
        UIRefresh();
        Constants.controlUIUpdate += UIRefresh;
    }

    void OnDisable()
    {
        Constants.controlUIUpdate -= UIRefresh;
    }

    /// <summary>
    /// True once the input value parses above zero. An empty, zero or negative value counts as not
    /// yet filled.
    /// </summary>
    public bool AlreadyUpdated { get { return inputValue.parsed > 0; } }

    public void Set(float percentage)
    {
        // Listeners are attached before the text is written, so setting the input percentage also
        // runs its listeners.
        if (!listenersSetup)
        {
            SetupListeners();
        }

        inputPercentage.value.text = percentage.ToString(N2);
        inputValue.value.text = XCalibration.CalibrationValue(percentage, Constants.readWrite.outputSignal).ToString(N2);
        idealPercentage.value.text = percentage.ToString(N2);
    }


    void UIRefresh()
    {
        // For the first five seconds of play time, the column visibility is left as the prefab has
        // it. OnEnable still subscribes, so a later controlUIUpdate applies it.
        if (Time.time < 5)
        {
            Debug.LogWarning("UI REFRESH Skipped - scene still warming");
            return;
        }
        foundScada.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.SCADA]);
        leftScada.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.SCADA]);
        foundLoop.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.ControlValveLoop]);
        leftLoop.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.ControlValveLoop]);
    }

    void SetupListeners()
    {
        listenersSetup = true;
        // A typed percentage gives the same cells as Set: the input in the output signal and the
        // percentage as the ideal. Empty or non-numeric text counts as 0.
        inputPercentage.value.onValueChanged.AddListener(e => inputValue.value.text = XCalibration.CalibrationValue(inputPercentage.parsed, Constants.readWrite.outputSignal).ToString(N2));

        inputPercentage.value.onValueChanged.AddListener(e => idealPercentage.value.text = inputPercentage.parsed.ToString(N2));

        // A found percentage change runs three listeners in the order they were added. First it
        // recomputes the error, then QueryMaxError sets Pass/Fail, and then autofill may copy the
        // text to the left column.
        foundPercentage.value.onValueChanged.AddListener(
            e => foundError.value.text = XCalibration.CalculateError(foundPercentage.parsed, idealPercentage.parsed, Constants.readWrite.outputSignalRange, true).ToString(N2)
        );

        foundPercentage.value.onValueChanged.AddListener(e => QueryMaxError());

        // The raw typed text is copied to the left column, so the left percentage listeners then
        // recompute the left error and result.
        foundPercentage.value.onValueChanged.AddListener(e => UpdateOutputAsLeftOutput(e));
        foundScada.value.onValueChanged.AddListener(e => UpdateScadaAsLeft(e));
        foundLoop.value.onValueChanged.AddListener(e => UpdateLoopAsLeft(e));

        leftPercentage.value.onValueChanged.AddListener(
            e => leftError.value.text = XCalibration.CalculateError(leftPercentage.parsed, idealPercentage.parsed, Constants.readWrite.outputSignalRange, true).ToString(N2)
        );

        leftPercentage.value.onValueChanged.AddListener(e => QueryMaxError());
    }

    void UpdateOutputAsLeftOutput(string e)
    {
        if (Constants.AutofillOutputAsLeft)
        {
            leftPercentage.value.text = e;
        }
    }

    void UpdateScadaAsLeft(string e)
    {
        if (Constants.AutofillOutputAsLeft)
        {
            leftScada.value.text = e;
        }
    }

    void UpdateLoopAsLeft(string e)
    {
        if (Constants.AutofillOutputAsLeft)
        {
            leftLoop.value.text = e;
        }
    }

    public void SetBlank()
    {
        if (!listenersSetup)
        {
            SetupListeners();
        }

        
        inputPercentage.value.text = inputValue.value.text = "";
        Debug.LogError(Constants.readWrite.inputSignal);
    }

    /// <summary>
    /// Each side is judged only when its percentage text is non-empty, so a blank column keeps its
    /// previous labels. The row passes when |error| is at most maxPermissableError. For example,
    /// error -0.80 with a maximum of 1.0 gives 0.80 - 1.0 = -0.20 ≤ 0, so Pass; error 1.20 gives
    /// Fail.
    /// </summary>
    public override void QueryMaxError()
    {
        if (foundPercentage.value.text.Length > 0)
        {
            foundError.value.text = XCalibration.CalculateError(foundPercentage.parsed, idealPercentage.parsed, Constants.readWrite.outputSignalRange, true).ToString(N2);
            foundPass.value.text = (Mathf.Abs(foundError.parsed) - Constants.readWrite.maxPermissableError <= 0) ? "Pass" : "Fail";
        }

        if (leftPercentage.value.text.Length > 0)
        {
            leftError.value.text = XCalibration.CalculateError(leftPercentage.parsed, idealPercentage.parsed, Constants.readWrite.outputSignalRange, true).ToString(N2);
            leftPass.value.text = (Mathf.Abs(leftError.parsed) - Constants.readWrite.maxPermissableError <= 0) ? "Pass" : "Fail";
        }
    }
}
