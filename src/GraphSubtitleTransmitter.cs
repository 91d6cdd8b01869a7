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

    private void OnDestroy()
    {
        Constants.controlUIUpdate -= UIUpdate;
    }

    private void UIUpdate()
    {
        // As in the rows, SightGauge hides the HMI and units columns.
        foundHMI.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);
        leftHMI.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);

        foundUnits.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);
        leftUnits.gameObject.SetActive(!Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);

        // Outside sight gauge mode the HMI columns follow LoopCheck.
        if (Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge] == false)
        {
            foundHMI.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);
            leftHMI.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);
        }
    }
}
