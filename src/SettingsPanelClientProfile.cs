using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanelClientProfile : SubPanel
{
    [SerializeField] private Button addNewItem;
    [SerializeField]
    private TestGearElement testGearElement;

    [SerializeField]
    private Transform buildPoint;

    [SerializeField] private CreateTestAssetDialog createDialog;

    /// <summary>
    /// Listener is added once in Start, so opening the panel again does not add duplicate handlers.
    /// </summary>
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

    /// <summary>
    /// Does nothing in edit mode. Otherwise it closes the dialog and rebuilds one row for each test
    /// gear set, in sorted order.
    /// </summary>
    public void RefreshList()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        createDialog.gameObject.SetActive(false);

        buildPoint.DestroyChildren();

        var gearItems = InstrumentUtil.LoadTestGearListObject();

        for (int i = 0; i < gearItems.SortedTestGearSetDetails.Count; i++)
        {
            var t = Instantiate(testGearElement, buildPoint);
            t.Set(gearItems.SortedTestGearSetDetails[i]);
            // Copies the loop index so each modify button keeps its own row instead of the final
            // value of i.
            var i1 = i;
            t.modifyButton.onClick.AddListener(() => { createDialog.Set(gearItems.SortedTestGearSetDetails[i1], i1); });
        }
    }
}
