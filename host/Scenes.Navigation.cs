// Main scene data for the toolbar, the panels and the client › site › plant › asset browser (J6-J10):
// the search panel's layouts by position and the selector prefabs it builds.
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    /// <summary>A prefab (outside the scene) with component T and its serialized references filled.</summary>
    public static T Prefab<T>(string name = null, Action<T> set = null) where T : Component
    {
        T c = null;
        var root = SceneManager.CreatePrefab(name ?? typeof(T).Name, go => { c = go.AddComponent<T>(); set?.Invoke(c); SceneManager.FillSerializedReferences(go); });
        return c;
    }

    static readonly Dictionary<ContextOptions.ContextOption, Type> toolbarItems = new()
    {
        [ContextOptions.ContextOption.SearchContext] = typeof(ContextSearch), [ContextOptions.ContextOption.SaveChanges] = typeof(ContextSave),
        [ContextOptions.ContextOption.Finalize] = typeof(ContextSignCalibrationButton), [ContextOptions.ContextOption.User] = typeof(ContextUserButton),
        [ContextOptions.ContextOption.EditContext] = typeof(ContextButtonEdit), [ContextOptions.ContextOption.Attach] = typeof(ContextAttach),
    };

    static partial void Navigation()
    {
        // The toolbar: one item per option (the search field is the SearchContext item).
        var options = Get<ContextOptions>();
        options.gameObject.AddComponent<CanvasGroup>();
        foreach (ContextOptions.ContextOption o in Enum.GetValues(typeof(ContextOptions.ContextOption)))
        {
            if (o == ContextOptions.ContextOption._defunct) continue;
            var item = (ContextBase)Child(options, toolbarItems.TryGetValue(o, out var t) ? t : typeof(ContextButton), o.ToString());
            item.OptionType = o;
            if (item is ContextButton b) b.button = Child<Button>(item, o.ToString());
        }
        var search = Get<SearchPanel>();
        var contextSearch = search.contextSearch = Get<ContextSearch>();
        var open = contextSearch.searchPanel = Child<ContextSearchOpen>(contextSearch);
        open.panelsByFormatType = new();
        foreach (PanelLayout.Format f in Enum.GetValues(typeof(PanelLayout.Format)))
        {
            var parent = Child<RectTransform>(open, f + "Layout");
            open.panelsByFormatType[f] = new PanelLayoutStructure { onOffParent = parent.gameObject, buildPoint = Child<RectTransform>(parent, f == PanelLayout.Format.Split ? "AssetBuildPoint" : "BuildPoint").gameObject };
        }
        foreach (SystemState.Position p in Enum.GetValues(typeof(SystemState.Position)))
            open.formatBySystemPosition[p] = new PanelLayout { starterFormat = PanelLayout.Format.Grid, onResultsFormat = p >= SystemState.Position.Asset ? PanelLayout.Format.Split : PanelLayout.Format.HorizontalLayout };
        var plant = Prefab<UIPlantSelector>("PlantSelector");
        open.positionObjects = new PositionObjects
        {
            createNewClientObject = Prefab<UIClientSelector>("CreateNewClient"),
            clientSplashObject = Prefab<UIClientSelector>("ClientSelector"), clientResultsObject = Prefab<UIClientSelector>("ClientSelector"),
            siteSplashObject = Prefab<UISiteSelector>("SiteSelector", s => s.plantSelectorPrefab = plant), siteResultsObject = Prefab<UISiteSelector>("SiteSelector", s => s.plantSelectorPrefab = plant),
            plantSplashObject = plant, plantResultsObject = plant,
            instrumentSplashObject = Prefab<UIAssetSelector>("AssetSelector"), instrumentResultsObject = Prefab<UIAssetSelector>("AssetSelector"),
        };
    }
}
