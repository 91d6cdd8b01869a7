using Sirenix.OdinInspector;
using UnityEngine;

public class SettingsPanel : UIPanel
{
    [SerializeField] private SettingsPanelUserProfile userProfile;
    [SerializeField] private GameObject createTestAsset;
    [SerializeField] private GameObject createUserDialog;
    [SerializeField] private GameObject createWorkgroupDialog;
    [SerializeField] private GameObject createEquipmentDialog;
    /// <summary>
    /// Every create dialog starts closed each time the panel opens.
    /// </summary>
    public override void OnOpen()
    {
        base.OnOpen();
        createTestAsset.SetActive(false);
        createUserDialog.SetActive(false);
        createWorkgroupDialog.SetActive(false);
        createEquipmentDialog.SetActive(false);
    }

    [Button("Set Active in Editor")]
    public override void SetActiveInEditor()
    {
        base.SetActiveInEditor();
        var firstSub = true;
        foreach (SubpanelGroupSet item in Subpanels)
        {
            item.Subpanel.canvasGroup.EnableCanvasGroup(firstSub);
            firstSub = false;
        }
        

        createTestAsset.gameObject.SetActive(false);
        createUserDialog.gameObject.SetActive(false);
        createWorkgroupDialog.gameObject.SetActive(false);
        createEquipmentDialog.gameObject.SetActive(false);

    }
}
