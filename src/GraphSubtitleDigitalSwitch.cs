using UnityEngine;

public class GraphSubtitleDigitalSwitch : MonoBehaviour
{
    public GameObject foundHMI;
    public GameObject leftHMI;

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
        // HMI columns are shown while LoopCheck is on.
        foundHMI.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);
        leftHMI.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);
    }
}
