using UnityEngine;

public class GraphSubtitleControlValve : MonoBehaviour
{
    [SerializeField] private Transform loopFound;
    [SerializeField] private Transform scadaFound;

    [SerializeField] private Transform loopLeft;
    [SerializeField] private Transform scadaLeft;

    private void Start()
    {
        // Subscribes to the shared update and also applies the current state now, since earlier
        // updates were missed.
        Constants.controlUIUpdate += UIUpdate;

        UIUpdate();
    }

    private void OnDestroy()
    {
        Constants.controlUIUpdate -= UIUpdate;
    }

    private void UIUpdate()
    {
        // Loop columns follow ControlValveLoop and SCADA columns follow SCADA. uiStateByKey must
        // hold both keys, or the indexer throws.
        loopFound.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.ControlValveLoop]);
        loopLeft.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.ControlValveLoop]);

        scadaFound.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.SCADA]);
        scadaLeft.gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.SCADA]);
    }
}
