using Com.TheFallenGames.OSA.CustomParams;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.DataHelpers;
using frame8.Logic.Misc.Other.Extensions;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

public class SearchPaneListAdapter : OSA<BaseParamsWithPrefab, UIAssetSelectorViewsHolder>
{
    public SimpleDataHelper<UIAssetSelectorModel> Data { get; private set; }

    protected override void Start()
    {
        this.Data = new SimpleDataHelper<UIAssetSelectorModel>(this, debugLogs: true);

        base.Start();

        // Fills the list with 500 empty models; rows whose model has no instrument are left with
        // their previous text.
        this.RetrieveDataAndUpdate(500);
    }

    /// <summary>
    /// Matches on the tag exactly, case-sensitive. If the row is not yet built after scrolling,
    /// selection is retried one frame later.
    /// </summary>
    public bool ScrollToAsset(string tagIdentifier)
    {
        for (int i = 0; i < this.Data.Count; i++)
        {
            if (this.Data[i].instrumentObject != null && this.Data[i].instrumentObject.tagIdentifier.Equals(tagIdentifier))
            {
                this.ScrollTo(i, 0f, 0f);
                var holder = this.GetItemViewsHolderIfVisible(i);
                if (holder != null)
                {
                    holder.assetSelector.HardSet(true);
                    SystemState.selectedAssetID = this.Data[i].instrumentObject.ID;
                }
                else
                {
                    this.StartCoroutine(SelectAfterFrame(i));
                }
                return true;
            }
        }
        Debug.LogError("No item found to jump to <>" + this.Data.Count);
        return false;
    }

    private IEnumerator SelectAfterFrame(int index)
    {
        yield return null; // Wait for one frame
        var holder = this.GetItemViewsHolderIfVisible(index);
        if (holder != null)
        {
            holder.assetSelector.HardSet(true);
            Debug.LogError(" see");
            SystemState.selectedAssetID = this.Data[index].instrumentObject.ID;
        }
        else
        {
            Debug.LogError("No see");
        }
    }

    protected override UIAssetSelectorViewsHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new UIAssetSelectorViewsHolder();

        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex, instantiateNow: true, activateNow: true);

        return instance;
    }

    protected override void UpdateViewsHolder(UIAssetSelectorViewsHolder newOrRecycled)
    {
        var model = this.Data[newOrRecycled.ItemIndex];
        // Views holders are recycled, so click state and selection are reset from the model every
        // time a row is bound.
        newOrRecycled.assetSelector.ResetClickedState();

        newOrRecycled.assetSelector.boundInstrumentObject = model.instrumentObject;

        if (model.instrumentObject != null)
        {
            newOrRecycled.titleText.text = model.instrumentObject.tagIdentifier;
            newOrRecycled.shutText.text = model.instrumentObject.shut ? "S" : "";

            newOrRecycled.assetSelector.HardSet(SystemState.selectedAssetID == model.instrumentObject.ID);
        }
    }

    public void AddItemsAt(int index, IList<UIAssetSelectorModel> items)
    {
        Data.InsertItems(index, items);
    }

    public void RemoveItemsFrom(int index, int count)
    {
        Data.RemoveItems(index, count);
    }

    public void SetItems(IList<UIAssetSelectorModel> items)
    {
        Data.ResetItems(items);
    }

    private void RetrieveDataAndUpdate(int count)
    {
        this.StartCoroutine(this.FetchMoreItemsFromDataSourceAndUpdate(count));
    }

    private IEnumerator FetchMoreItemsFromDataSourceAndUpdate(int count)
    {
        // Waits until the end of the frame so the adapter has finished initializing before items
        // are inserted.
        yield return new WaitForEndOfFrame();

        var newItems = new UIAssetSelectorModel[count];

        for (int i = 0; i < count; ++i)
        {
            var newModel = new UIAssetSelectorModel();

            newItems[i] = newModel;
        }

        this.OnDataRetrieved(newItems);
    }

    private void OnDataRetrieved(UIAssetSelectorModel[] newItems)
    {
        this.Data.InsertItemsAtEnd(newItems);
    }

    public void ScrollToZero()
    {
        // Scrolling with no items would fail, so an empty list is skipped.
        if(_ItemsDesc.itemsCount == 0)
        {
            Debug.LogWarning("no items, skipping scroll to zero");
            return;
        }
        ScrollTo(0);
    }

}

public class UIAssetSelectorViewsHolder : BaseItemViewsHolder
{
    public TMP_Text titleText;
    public TMP_Text shutText;
    public Image selectedImage;
    public UIAssetSelector assetSelector;

    public override void CollectViews()
    {
        base.CollectViews();

        // An empty path finds the selector on the root object itself.
        root.GetComponentAtPath("", out assetSelector);
        root.GetComponentAtPath("Title", out titleText);
        root.GetComponentAtPath("Selected", out selectedImage);
        root.GetComponentAtPath("shutindicator", out shutText);
    }
}
