using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PanelLayout
{
    public enum Format
    {
        Grid,
        HorizontalLayout,
        Split
    }
    public Format starterFormat;
    public Format onResultsFormat = Format.HorizontalLayout;
}

/// <summary>
/// Builds the splash and results panes for each position into the layout chosen for that position.
/// </summary>
public class ContextSearchOpen : SerializedMonoBehaviour
{
    public Dictionary<PanelLayout.Format, PanelLayoutStructure> panelsByFormatType;
    public PositionObjects positionObjects;

    [SerializeField]
    private Transform assetInspectTransform;
    public Dictionary<SystemState.Position, PanelLayout> formatBySystemPosition = new Dictionary<SystemState.Position, PanelLayout>() {
        };

    private void Awake()
    {
        Util.DestroyChildren(panelsByFormatType[PanelLayout.Format.Split].buildPoint);
        // Open uses a horizontal layout on mobile builds and a grid otherwise; this throws if Open
        // has no entry in the dictionary.
        formatBySystemPosition[SystemState.Position.Open].starterFormat = Constants.mobileBuild ? PanelLayout.Format.HorizontalLayout : PanelLayout.Format.Grid;
    }

    private void Start()
    {
        Constants.refreshAssetList += ResetAssetList;
    }

    private void OnDestroy()
    {
        Constants.refreshAssetList -= ResetAssetList;
    }



    private void OnValidate()
    {
        formatBySystemPosition[SystemState.Position.Open].starterFormat = Constants.mobileBuild ? PanelLayout.Format.HorizontalLayout : PanelLayout.Format.Grid;
    }

    public void CreateResultsPane(SystemState.Position p, SearchResults currentMatchingResults)
    {
        Transform buildPoint = GetTransformBuildPointFromSystemPositionAndUpdateActiveParent(p, false);


        if (p == SystemState.Position.Asset || p == SystemState.Position.AssetInspect)
        {
            Constants.instance.searchPanelListAdapter.SetItems(InstrumentUtil.CreateUIAssetSelectorModels(currentMatchingResults.matchingEquipmentObjects));
        }

        Debug.Log(p.ToString() + " " + currentMatchingResults.matchingEquipmentObjects.Count.ToString());
    }

    /// <summary>
    /// Only the chosen layout's parent stays active; a splash clears its build point unless that
    /// point is named AssetBuildPoint.
    /// </summary>
    private Transform GetTransformBuildPointFromSystemPositionAndUpdateActiveParent(SystemState.Position p, bool splash = true)
    {
        foreach (var item in panelsByFormatType)
        {
            item.Value.onOffParent.SetActive(false);
        }

        PanelLayout.Format formatType = splash ? formatBySystemPosition[p].starterFormat : formatBySystemPosition[p].onResultsFormat;
        PanelLayoutStructure target = panelsByFormatType[formatType];

        target.onOffParent.gameObject.SetActive(true);

        if (splash)
        {
            if (target.buildPoint.name != "AssetBuildPoint")
            {
                Util.DestroyChildren(target.buildPoint.transform);
            }
            else
            {
                Debug.LogWarning("Tryinig to destory assets");
            }
        }

        return target.buildPoint.transform;
    }

    private void ResetAssetList()
    {
        // A null Plant value is still passed on here.
        if(SystemState.boundValues[SystemState.Position.Open] != null && SystemState.boundValues[SystemState.Position.Site] != null)
        {
            List<InstrumentObject> objects = InspecRealm.instance.GetMatchingInstruments(SystemState.boundValues[SystemState.Position.Open], SystemState.boundValues[SystemState.Position.Site],
            SystemState.boundValues[SystemState.Position.Plant], true);


            Constants.instance.searchPanelListAdapter.SetItems(InstrumentUtil.CreateUIAssetSelectorModels(objects));
        }
        else
        {
            Debug.LogError("Reset Asset list order dropped due to bound value being null");
        }
      
    }

    float lastBuildTime = -1;
    private const float debounceInterval = 0.3f; // 300ms

    public void CreateSplash(ContextSearch e, SystemState.Position p, bool forceUpdate = false)
    {
        // Calls closer than 0.3 s apart are dropped, except during the first 5 s after start or
        // when forced; the time is stamped even when a call is dropped, so steady calls keep being
        // dropped.
        if ((Time.time < 5 || Time.time > lastBuildTime + debounceInterval) || forceUpdate)
        {
            Transform buildPoint = GetTransformBuildPointFromSystemPositionAndUpdateActiveParent(p);
            BuildObjects(e, positionObjects.GetBuildObject(true, p), buildPoint);
        }
        else
        {
            Debug.LogWarning("splash Dropped");
        }

        lastBuildTime = Time.time;
    }

    private void BuildObjects(ContextSearch e, MonoBehaviour buildObject, Transform buildPoint)
    {
        // The type of the prefab returned for the position decides which selector is built.
        if (buildObject is UIClientSelector)
        {
            var createNewClientObject = Instantiate(positionObjects.createNewClientObject, buildPoint);


            createNewClientObject.SetAsCreateNewClientButton();

            foreach (string s in InspecRealm.instance.GetUniqueGroup(InspecRealm.GroupType.client))
            {
                UIClientSelector go = Instantiate(buildObject, buildPoint) as UIClientSelector;
                go.Set(s);
            }
        }
        else if (buildObject is UISiteSelector)
        {
            foreach (string s in InspecRealm.instance.GetUniqueGroup(InspecRealm.GroupType.site, SystemState.boundValues[SystemState.Position.Open]))
            {
                UISiteSelector go = Instantiate(buildObject, buildPoint) as UISiteSelector;
                go.Set(s);
            }
        }
        else if (buildObject is UIPlantSelector )
        {
            // The bound asset is cleared whenever the plant list is built.
            SystemState.boundValues[SystemState.Position.Asset] = null;
            foreach (string s in InspecRealm.instance.GetUniqueGroup(InspecRealm.GroupType.plant, SystemState.boundValues[SystemState.Position.Site]))
            {
                UIPlantSelector go = Instantiate(buildObject, buildPoint) as UIPlantSelector;
                go.Set(s);
            }
        }
        else if (buildObject is UIAssetSelector)
        {
            List<InstrumentObject> objects = InspecRealm.instance.GetMatchingInstruments(SystemState.boundValues[SystemState.Position.Open], SystemState.boundValues[SystemState.Position.Site],
            SystemState.boundValues[SystemState.Position.Plant], true);

            Constants.instance.searchPanelListAdapter.SetItems(InstrumentUtil.CreateUIAssetSelectorModels(objects));
        }
    }
}
