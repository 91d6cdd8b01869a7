using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanelEquipmentCodes : SubPanel
{
    [SerializeField] private Button addNewItem;
    [SerializeField] private EquipmentCodeElement equipmentCodeElement;

    [SerializeField] private Transform buildPoint;

    [SerializeField]
    private CreateEquipmentDialog createDialog;
    
    private void Start()
    {
        addNewItem.onClick.AddListener(CreateItem);
    }

    private void CreateItem()
    {
        createDialog.Set();
    }

    public override void OnOpen()
    {
        base.OnOpen();
        RefreshList();
        Debug.Log("Has internet:" + Util.IsInternetAvailable());
    }

    [Button]
    void DeleteList()
    {
        InstrumentUtil.DeleteEquipmentObjects();
    }

    /// <summary>
    /// Does nothing in edit mode. Otherwise it closes the dialog and rebuilds one row for each
    /// equipment code.
    /// </summary>
    public void RefreshList()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        createDialog.gameObject.SetActive(false);

        buildPoint.DestroyChildren();

        var equipmentItems = InstrumentUtil.LoadEquipmentObject();

        for (int i = 0; i < equipmentItems.sortedByEquipmentCode.Count; i++)
        {
            var t = Instantiate(equipmentCodeElement, buildPoint);
            t.Set(equipmentItems.sortedByEquipmentCode[i]);
            // Copies the loop index so each button edits its own entry.
            var i1 = i;
            t.modifyButton.onClick.AddListener(() =>
            {
                createDialog.Set(equipmentItems.sortedByEquipmentCode[i1], i1);
            });
        }
    }
}
