using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the "found" and "left" heading columns equal in flexible width so they line up with the
/// checks currently switched on.
/// </summary>
public class GraphTitleElement : MonoBehaviour
{
    public enum GraphTitleType
    {
        transmitter,
        digitalSwitch,
        controlValve
    }

    public GraphTitleType graphTitle;

    public LayoutElement found;
    public LayoutElement left;

    void Start()
    {
        // Recomputes whenever the shared UI options change; the direct call sets the initial
        // widths.
        Constants.controlUIUpdate += UIUpdate;
        UIUpdate();
    }

    void OnDestroy()
    {
        Constants.controlUIUpdate -= UIUpdate;
    }

    void UIUpdate()
    {
        if (graphTitle == GraphTitleType.transmitter)
        {
            TransmitterCheck();
            return;
        }
        if (graphTitle == GraphTitleType.digitalSwitch)
        {
            DigitalSwitchCheck();
            return;
        }
        if (graphTitle == GraphTitleType.controlValve)
        {
            ControlValveCheck();
        }
    }

    void TransmitterCheck()
    {
        if (Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck])
        {
            left.flexibleWidth = found.flexibleWidth = 5;
        }
        else
        {
            left.flexibleWidth = found.flexibleWidth = 4;
        }

        // Sight gauge overrides the loop-check width, so with both on the width is 3, not 5.
        if (Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge])
        {
            left.flexibleWidth = found.flexibleWidth = 3;
        }
    }

    void DigitalSwitchCheck()
    {
        if (Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck])
        {
            left.flexibleWidth = found.flexibleWidth = 3;
        }
        else
        {
            left.flexibleWidth = found.flexibleWidth = 2;
        }
    }

    void ControlValveCheck()
    {
        // Base width 3, one more for each enabled option: both on gives 5, neither gives 3.
        float width = 3;
        if (Constants.uiStateByKey[Constants.UIUpdateOptions.ControlValveLoop]) {width ++;}
        if (Constants.uiStateByKey[Constants.UIUpdateOptions.SCADA]) {width ++;}
        left.flexibleWidth = found.flexibleWidth = width;
    }
}
