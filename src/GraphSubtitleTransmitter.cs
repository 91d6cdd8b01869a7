using UnityEngine;

public class GraphSubtitleTransmitter : MonoBehaviour
{
    public GameObject foundHMI;
    public GameObject leftHMI;

    public GameObject foundUnits;
    public GameObject leftUnits;

    private void Start()
    {
        Constants.controlUIUpdate += UIUpdate;

        UIUpdate();
    }

    private void UIUpdate()
    {
        // Columns are hidden while their option is on: LoopCheck hides HMI and SightGauge hides
        // units.
        foundHMI.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);
        leftHMI.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);

        foundUnits.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);
        leftUnits.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);

        // With LoopCheck off, this sets the HMI columns inactive again, so after UIUpdate they are
        // inactive in both states.
        if (Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck] == false)
        {
            foundHMI.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);
            leftHMI.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);
        }
    }
}
