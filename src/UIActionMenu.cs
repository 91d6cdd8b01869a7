using UnityEngine;
using UnityEngine.UI;

public class UIActionMenu : MonoBehaviour
{
    [SerializeField]
    private UIAddCalibrationData addCalibrationData;
    [SerializeField]
    private UIModifyAssetData modifyAssetData;
    [SerializeField]
    private Button instrumentCalibrationOpen, instrumentModifyOpen;
    [SerializeField]
    private CanvasGroup self,instrumentCalibration,instrumentModify;
    [SerializeField]
    private PlantPanel plantPanel;
    [SerializeField]
    private UITagSearchOvertitle overTitle;
    [SerializeField]
    private UIActionMenuPreviousCalibrations previousCalibrations;

    /// <summary>
    /// All three groups start hidden, and the menu closes whenever a plant view is deselected.
    /// </summary>
    void OnEnable()
    {
        Util.EnableCanvasGroup(self, false);
        Util.EnableCanvasGroup(instrumentCalibration, false);
        Util.EnableCanvasGroup(instrumentModify, false);
        // This handler is added each time the menu is enabled and removed in OnDisable.
        PlantPanel.ViewDeselected += CloseInstrumentMenu;
    }

    void OnDisable()
    {
        PlantPanel.ViewDeselected -= CloseInstrumentMenu;
    }

    /// <summary>
    /// Only one of the three groups is shown at a time; a state not listed here changes nothing.
    /// </summary>
    public void FastSet(PlantPanel.ActionMenuState a)
    {
        if (a == PlantPanel.ActionMenuState.hideCompletly)
        {
            Util.EnableCanvasGroup(self, false);
            Util.EnableCanvasGroup(instrumentCalibration, false);
            Util.EnableCanvasGroup(instrumentModify, false);
        }
        else if(a == PlantPanel.ActionMenuState.showSelf)
        {
            Debug.LogError("here");
            Util.EnableCanvasGroup(self, true);
            Util.EnableCanvasGroup(instrumentCalibration, false);
            Util.EnableCanvasGroup(instrumentModify, false);
        }
        else if (a == PlantPanel.ActionMenuState.showModify)
        {
            Util.EnableCanvasGroup(self, false);
            Util.EnableCanvasGroup(instrumentCalibration, false);
            Util.EnableCanvasGroup(instrumentModify, true);
        }
        else if (a == PlantPanel.ActionMenuState.showCal)
        {
            Util.EnableCanvasGroup(self, false);
            Util.EnableCanvasGroup(instrumentCalibration, true);
            Util.EnableCanvasGroup(instrumentModify, false);
        }

    }

    public void InstrumentQueried(InstrumentObject i)
    {
        Util.EnableCanvasGroup(self, true);
        previousCalibrations.UpdateExistingData(i);
    }

    /// <summary>
    /// Returns control to the search menu and, if an asset is still bound, shows its action menu
    /// again.
    /// </summary>
    public void CloseInstrumentMenu()
    {
        plantPanel.EnableInteratabilityOfSearchMenu(true);
        overTitle.Hide();
        if(SystemState.boundAsset != null)
        {
            InstrumentQueried(InspecRealm.instance.GetSelectedInstrument());
        }

    }
}
