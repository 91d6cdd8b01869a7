// Main scene data for the toolbar, the panels and the client › site › plant › asset browser (J6-J10):
// the toolbar items, the panels' draw order and the toolbar's routing, the breadcrumb, the help popup and
// the confirm dialog, the search panel's layouts by position with the selector prefabs it builds and the
// asset list, the quick results, and the QR camera panel.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Com.TheFallenGames.OSA.CustomParams;
using static ContextOptions.ContextOption;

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
        [SearchContext] = typeof(ContextSearch), [SaveChanges] = typeof(ContextSave),
        [ContextOptions.ContextOption.Finalize] = typeof(ContextSignCalibrationButton), [User] = typeof(ContextUserButton),
        [EditContext] = typeof(ContextButtonEdit), [Attach] = typeof(ContextAttach),
    };

    // Draw order under ContextTarget (its UppermostOpenedPanel is the last drawn that shows): the two
    // pages at the bottom, the forms over them (the task form over the board that opens it), the overlays the forms open on top.
    static readonly string[] bottomPanels = { nameof(LoginPanel), nameof(SearchPanel) };
    static readonly string[] topPanels = { nameof(TaskCreationPanel), nameof(ScanQRPanel), nameof(AttachPanel), nameof(SignaturePanel), nameof(ViewPDFPanel) };

    static partial void Navigation()
    {
        // The toolbar: one item per option (the search field is the SearchContext item).
        var options = Get<ContextOptions>();
        options.gameObject.AddComponent<CanvasGroup>();
        foreach (ContextOptions.ContextOption o in Enum.GetValues(typeof(ContextOptions.ContextOption)))
        {
            if (o == _defunct) continue;
            var item = (ContextBase)Child(options, toolbarItems.TryGetValue(o, out var t) ? t : typeof(ContextButton), o.ToString());
            item.OptionType = o;
            if (item is ContextButton b) b.button = Child<Button>(item, o.ToString());
        }

        // The panels' order and the options that open a panel.
        var target = Get<ContextTarget>();
        for (int i = bottomPanels.Length - 1; i >= 0; i--) target.transform.Find(bottomPanels[i]).SetAsFirstSibling();
        foreach (var name in topPanels) target.transform.Find(name).SetAsLastSibling();
        target.panelByButtons ??= new Dictionary<ContextOptions.ContextOption, UIPanel>();
        target.panelByButtons[ScanQRCode] = Get<ScanQRPanel>();
        target.panelByButtons[Connection] = Get<ConnectionPanel>();
        target.panelByButtons[CreateAccount] = Get<CreateAccountPanel>();

        // The breadcrumb and the panel title (SystemState), each with its clickable links.
        var state = Get<SystemState>();
        state.gameObject.AddComponent<CanvasGroup>();
        state.gameObject.AddComponent<Canvas>();
        var crumb = Child<RectTransform>(state, "breadcrumb");
        crumb.sizeDelta = new Vector2(1600, 40);
        state.text = crumb.gameObject.AddComponent<TextMeshProUGUI>();
        state.text.fontSize = 24;
        crumb.gameObject.AddComponent<SystemStateTextLink>();
        var title = Child<RectTransform>(state, "modalTitle");
        title.sizeDelta = new Vector2(1600, 40);
        Set(state, "modalTitle", title.gameObject.AddComponent<TextMeshProUGUI>());
        title.gameObject.AddComponent<TextLink>(); // its help link opens the panel's help

        // The help popup: its texts and buttons under its own canvas group.
        var popup = Get<PopupPanel>();
        Set(popup, "canvas", popup.gameObject.AddComponent<CanvasGroup>());
        Set(popup, "title", Child<TextMeshProUGUI>(popup, "title"));
        Set(popup, "content", Child<TextMeshProUGUI>(popup, "content"));
        Set(popup, "actionOutcomeColorPositive", "<color=#9CB83B>");
        Set(popup, "actionOutcomeColorNegative", "<color=#E05050>");
        Set(popup, "actionOutcomeColorClose", "</color>");
        popup.closeWindowButton = Button(popup, "closeHelp", "CLOSE");
        popup.breakCaseReplay = Button(popup, "retryHelp", "RETRY");

        // The confirm dialog: shown by activating its object, hidden until then.
        var dialog = Get<UIModalDialog>();
        dialog.gameObject.AddComponent<CanvasGroup>();
        Set(dialog, "layoutElement", dialog.gameObject.AddComponent<LayoutElement>());
        Set(dialog, "confirmationDialog", Child<TextMeshProUGUI>(dialog, "confirmationDialog"));
        foreach (var (field, label) in new[] { ("Confirm", "CONFIRM"), ("Cancel", "CANCEL") })
        {
            var button = Button(dialog, "button" + field, label);
            Set(dialog, "button" + field, button);
            Set(dialog, field.ToLowerInvariant(), button.GetComponentInChildren<TMP_Text>());
        }
        dialog.gameObject.SetActive(false);

        // The search panel: its options at the client level and below, and its help.
        var search = Get<SearchPanel>();
        search.ModalTitle = "CLIENTS";
        search.contextOptions = Options(SearchContext, Home, ScanQRCode, ShowPopupHelp, LogOut);
        search.nestedContext = Options(SearchContext, Home, ScanQRCode, ShowPopupHelp, LogOut);
        search.popupDetail = Help("Pick a client, then a site and a plant to list its instruments.",
            "Type part of a tag in the search field to find an instrument; SCAN QR CODE reads an instrument's label.");

        // The search field's quick results: a list under its own canvas group.
        var contextSearch = search.contextSearch = Get<ContextSearch>();
        var mini = Child<ContextSearchMiniResults>(contextSearch, "miniResults");
        Set(contextSearch, "miniResults", mini);
        Set(mini, "canvasGroup", mini.gameObject.AddComponent<CanvasGroup>());
        Set(mini, "miniResult", Prefab<ContextSearchMiniResultsValue>("MiniResult", v =>
        {
            v.gameObject.AddComponent<Button>();
            Set(v, "baseMini", mini);
            Set(v, "textResultValue", Child<TextMeshProUGUI>(v, "textResultValue"));
        }));

        // The tiles by position: clients, sites (each with its plants), plants, and the asset list.
        var open = contextSearch.searchPanel = Child<ContextSearchOpen>(search, "searchOpen");
        open.panelsByFormatType = new();
        foreach (PanelLayout.Format f in Enum.GetValues(typeof(PanelLayout.Format)))
        {
            var parent = Child<RectTransform>(open, f + "Layout");
            open.panelsByFormatType[f] = new PanelLayoutStructure { onOffParent = parent.gameObject, buildPoint = Child<RectTransform>(parent, f == PanelLayout.Format.Split ? "AssetBuildPoint" : "BuildPoint").gameObject };
        }
        foreach (SystemState.Position p in Enum.GetValues(typeof(SystemState.Position)))
            open.formatBySystemPosition[p] = p >= SystemState.Position.Asset
                ? new PanelLayout { starterFormat = PanelLayout.Format.Split, onResultsFormat = PanelLayout.Format.Split }
                : new PanelLayout { starterFormat = PanelLayout.Format.Grid, onResultsFormat = PanelLayout.Format.HorizontalLayout };
        var plant = Prefab<UIPlantSelector>("PlantSelector", s =>
        {
            s.gameObject.AddComponent<Button>();
            Set(s, "nameLabel", Child<TextMeshProUGUI>(s, "nameLabel")); // first, so the button reads the plant's name where the site tile sets it
        });
        var client = Prefab<UIClientSelector>("ClientSelector", s => Set(s, "button", s.gameObject.AddComponent<Button>()));
        var newClient = Prefab<UIClientSelector>("CreateNewClient", s =>
        {
            Set(s, "button", s.gameObject.AddComponent<Button>());
            Set(s, "title", Child<TextMeshProUGUI>(s, "title"));
            ((TMP_Text)Get(s, "title")).text = "NEW CLIENT";
        });
        var site = Prefab<UISiteSelector>("SiteSelector", s => s.plantSelectorPrefab = plant);
        // An asset row (the list's item): the tag, the shut mark, the selection mark.
        var row = Prefab<RectTransform>("AssetRow", r =>
        {
            var selector = r.gameObject.AddComponent<UIAssetSelector>();
            r.gameObject.AddComponent<Button>();
            Set(selector, "title", Child<TextMeshProUGUI>(r, "Title"));
            Set(selector, "shutIndicator", Child<TextMeshProUGUI>(r, "shutindicator"));
            Set(selector, "selectedIcon", Child<Image>(r, "Selected"));
        });
        var asset = row.GetComponent<UIAssetSelector>();
        open.positionObjects = new PositionObjects
        {
            createNewClientObject = newClient, clientSplashObject = client, clientResultsObject = client,
            siteSplashObject = site, siteResultsObject = site, plantSplashObject = plant, plantResultsObject = plant,
            instrumentSplashObject = asset, instrumentResultsObject = asset,
        };

        // The asset list (the split layout's left side) and the selected instrument's identity beside it.
        var split = open.panelsByFormatType[PanelLayout.Format.Split].onOffParent;
        var list = Child<SearchPaneListAdapter>(split.transform, "assetList");
        Get<Constants>().searchPanelListAdapter = list;
        Set(list, "_Params", new BaseParamsWithPrefab { ItemPrefab = row, Content = Child<RectTransform>(list, "Content") });
        Child<UIInstrumentTagIdentifier>(split.transform, "instrumentIdentity");

        // The QR camera: its picture, the framing target, and its toolbar.
        var scan = Get<ScanQRPanel>();
        scan.ModalTitle = "SCAN QR CODE";
        scan.contextOptions = Options(Back, ShowPopupHelp);
        Set(scan, "rawImage", Child<RectTransform>(scan, "cameraPicture").gameObject.AddComponent<RawImage>());
        Set(scan, "target", Child<RectTransform>(scan, "target").gameObject.AddComponent<Image>());
        scan.popupDetail = Help("Hold the instrument's QR code label up to the camera.", "The view jumps to that instrument once the code is read.");
    }

    /// <summary>A panel's help text, one paragraph an entry.</summary>
    public static PopupMessage Help(params string[] paragraphs) =>
        new PopupMessage { infomation = new List<PopupMessageData>(Array.ConvertAll(paragraphs, p => (PopupMessageData)new PopupMessageDataCopy { copy = p })) };
}
