/*
 * One row of a digital switch test. Rows alternate by their position among siblings: rows at even
 * positions test the applied or in-medium state, and the others test the no-pressure or
 * out-of-medium state. The captions depend on whether the selected instrument's equipment code
 * marks a pressure switch. The found and left local and HMI toggles are passed to
 * XCalibration.DigitalSwitchState, and the result text goes into the pass labels. The HMI toggles
 * are included only while the LoopCheck option shows them. Evaluate runs on any toggle change, on
 * Constants.onUIRefresh and, through UIUpdate, on Constants.controlUIUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GraphRowDigitalSwitch : GraphRow
{
    /// <summary>
    /// True only for the exact equipment codes "PS" or "Pressure Switch". The selected instrument
    /// is looked up again on every read.
    /// </summary>
    private bool isPressureSwitch
    {
        get
        {
            Debug.Log(InspecRealm.instance.GetSelectedInstrument().equipmentCode);

            return InspecRealm.instance.GetSelectedInstrument().equipmentCode == "PS" || InspecRealm.instance.GetSelectedInstrument().equipmentCode == "Pressure Switch";
        }
    }

    public GraphPieceToggle foundLocal, foundHMI, leftLocal, leftHMI;

    public GraphPieceLabel simulated, foundPass, leftPass;

    private bool listenersSetup;

    public void Set(GraphRowDigitalSwitchDataObject digitalSwitchData)
    {
        foundLocal.Set(digitalSwitchData.foundLocal);
        foundHMI.Set(digitalSwitchData.foundHMI);

        leftLocal.Set(digitalSwitchData.leftLocal);
        leftHMI.Set(digitalSwitchData.leftHMI);

        simulated.Set(digitalSwitchData.simulatedValue);

        foundPass.Set(digitalSwitchData.foundPass);
        leftPass.Set(digitalSwitchData.leftPass);
    }

    /// <summary>
    /// True at sibling positions 0, 2, 4 and so on. The first row, at position 0, counts as oddRow.
    /// </summary>
    public bool oddRow { get { return transform.GetSiblingIndex() % 2 == 0; } }

    public void Set()
    {
        if (!listenersSetup)
        {
            SetupListeners();
        }
        UpdateOnSwitchType();

        Debug.Log(Constants.currentCalibrationMode);
    }

    void UpdateOnSwitchType()
    {
        if (isPressureSwitch)
        {
            // For a pressure switch, position 0 reads "Pressure Applied" and position 1 reads "No
            // Pressure". All four toggle captions become "STATE".
            simulated.value.text = transform.GetSiblingIndex() % 2 == 0 ? "Pressure Applied" : "No Pressure";

            // Passing true finds the text even on inactive objects, so hidden HMI toggles also get
            // the caption.
            TMP_Text first = foundLocal.GetComponentInChildren<TMP_Text>(true);
            TMP_Text second = foundHMI.GetComponentInChildren<TMP_Text>(true);

            TMP_Text third = leftLocal.GetComponentInChildren<TMP_Text>(true);
            TMP_Text fourth = leftHMI.GetComponentInChildren<TMP_Text>(true);

            string final = "STATE";

            first.text = second.text = third.text = fourth.text = final;


            return;
        }

        // For any other switch type, the captions are left unchanged and only the simulated
        // condition alternates.
        simulated.value.text = transform.GetSiblingIndex() % 2 == 0 ? "In Medium" : "Out of Medium";
    }

    void OnEnable()
    {
        Constants.onUIRefresh += Evaluate;
        Constants.controlUIUpdate += UIUpdate;
    }

    void OnDisable()
    {
        Constants.onUIRefresh -= Evaluate;
        Constants.controlUIUpdate -= UIUpdate;
    }

    void SetupListeners()
    {
        listenersSetup = true;
        foundLocal.toggle.onValueChanged.AddListener(e => Evaluate());
        foundHMI.toggle.onValueChanged.AddListener(e => Evaluate());
        leftLocal.toggle.onValueChanged.AddListener(e => Evaluate());
        leftHMI.toggle.onValueChanged.AddListener(e => Evaluate());

        // Sets the starting HMI visibility from LoopCheck. assessingHMI keeps its default of true
        // until UIUpdate runs.
        var state = Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck];
        foundHMI.gameObject.SetActive(state);
        leftHMI.gameObject.SetActive(state);
    }

    /// <summary>
    /// Sets all four toggles to one expected value. With a normally open switch, the oddRow rows
    /// are on and the others off. With a normally closed switch it is the reverse. Any other normal
    /// state leaves every toggle off.
    /// </summary>
    public void SetPassing()
    {
        foundLocal.toggle.isOn = foundHMI.toggle.isOn = 
            leftLocal.toggle.isOn = leftHMI.toggle.isOn = 
                        (oddRow && Constants.readWrite.digitalSwitchNormalState == UIAddCalibrationReadWrite.DigitalSwitchNormalState.NO) ||
                        (!oddRow && Constants.readWrite.digitalSwitchNormalState == UIAddCalibrationReadWrite.DigitalSwitchNormalState.NC);
    }

    public bool assessingHMI = true;

     public void SetBlank()
    {
        if (!listenersSetup)
        {
            SetupListeners();
        }

        UpdateOnSwitchType();
    }


    

    void UIUpdate()
    {
        foundHMI.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);
        leftHMI.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);

        Debug.Log("Loop check" + Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck].ToString());

        // Follows the HMI column's own active flag, so Evaluate uses the HMI toggles only while
        // they are shown.
        assessingHMI = foundHMI.gameObject.activeSelf;

        Evaluate();
    }

    public void Evaluate()
    {
        // With HMI assessed, each result depends on both the local and the HMI toggle. Otherwise
        // it depends on the local toggle alone.
        if (assessingHMI)
        {
            foundPass.value.text = XCalibration.DigitalSwitchState(oddRow, foundLocal.toggle.isOn, foundHMI.toggle.isOn).ToString();
            leftPass.value.text = XCalibration.DigitalSwitchState(oddRow, leftLocal.toggle.isOn, leftHMI.toggle.isOn).ToString();

            return;
        }
        foundPass.value.text = XCalibration.DigitalSwitchState(oddRow, foundLocal.toggle.isOn).ToString();
        leftPass.value.text = XCalibration.DigitalSwitchState(oddRow, leftLocal.toggle.isOn).ToString();
    }
}
