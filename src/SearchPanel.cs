using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SearchPanel : UIPanel
{
    [SerializeField] public UIAssetInspectionTag assetInspectionTag;

    [SerializeField]
    private TMP_Text userID;
    
    
    [SerializeField] private Transform buildPoint;
    [SerializeField] private Button clearButton;

    [SerializeField] public ContextSearch contextSearch;

    public List<ContextOptions.ContextOptionAvailablility> nestedContext;
    


    /// <summary>
    /// Position 0 gets the top-level options and any other position gets nestedContext.
    /// </summary>
    public override void OnOpen()
    {
        base.OnOpen();
        CheckConnectionRefreshView();
        controller.Set((int) SystemStateDerived.currentPosition == 0 ? contextOptions : nestedContext);
    }

    /// <summary>
    /// async void, so exceptions from opening the realm are not returned to OnOpen; the search view
    /// refreshes only after the realm has opened.
    /// </summary>
    private async void CheckConnectionRefreshView()
    {
        await InspecRealm.instance.OpenRealm();
        contextSearch.RefreshView();
    }


    [Button("Set Active In Editor")]
    public override void SetActiveInEditor()
    {
        base.SetActiveInEditor();
        assetInspectionTag.canvasGroup.EnableCanvasGroup(true);
    }

    /// <summary>
    /// Subscribes while enabled and unsubscribes when disabled, so a disabled panel receives no
    /// position updates.
    /// </summary>
    private void OnEnable()
    {
        SystemState.UpdatePosition += UpdatePosition;
    }

    private void OnDisable()
    {
        SystemState.UpdatePosition -= UpdatePosition;
    }

    private void UpdatePosition(SystemState.Position p,bool updateDomain)
    {
        // The inspection tag stays visible only at the Asset and AssetInspect positions.
        if (p != SystemState.Position.Asset && p != SystemState.Position.AssetInspect)
        {
           assetInspectionTag.canvasGroup.EnableCanvasGroup(false);

        }


        controller.Set((int) p == 0 ? contextOptions : nestedContext);
    }
}
