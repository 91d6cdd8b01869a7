// Main scene data for the clients (J11-J15): the create/edit client panel with its two pages (client
// setup with site and plant rows, instrument import with the spreadsheet preview), the row prefabs,
// the preview's column mapping, the edit override of the toolbar, the toasts and the bucket's id.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using static ContextOptions;

public static partial class Scenes
{
    /// <summary>
    /// Fills the create/edit client panel in a fixed order. It sets the toolbar routing first, then
    /// the overview and its two pages, then the widgets of each page, then the toasts and the
    /// bucket. The pages get their back-reference to the overview before any page widget is set.
    /// </summary>
    static partial void Clients()
    {
        var panel = Get<UICreateClientPanel>();
        panel.ModalTitle = "CREATE CLIENT";
        panel.contextOptions = Options(ContextOption.DiscardChanges);
        panel.modifyClient = new UIPanel.OverrideContext
        {
            overrideTitle = "EDIT CLIENT",
            availableOptions = Options(ContextOption.SaveChanges, ContextOption.DiscardChanges, ContextOption.Delete),
        };
        // The toolbar's edit option opens this panel in edit mode (ContextTarget.ContextSelect); it is
        // offered once a client is open (the search panel's nested options, set in Scenes.Navigation).
        var search = Get<SearchPanel>();
        // The list is created only if it is still null. The Any check keeps EditContext from being
        // listed twice when it is already among the nested options.
        search.nestedContext ??= new List<ContextOptionAvailablility>();
        if (!search.nestedContext.Any(o => o.contextOption == ContextOption.EditContext))
            search.nestedContext.AddRange(Options(ContextOption.EditContext));
        var target = Get<ContextTarget>();
        // Assigning by key replaces any panel already routed to EditContext instead of throwing on
        // a duplicate key.
        target.panelByButtons ??= new Dictionary<ContextOption, UIPanel>();
        target.panelByButtons[ContextOption.EditContext] = panel;

        var overview = Child<UICreateClient_PageOverview>(panel, "overview");
        Set(panel, "overview", overview);
        overview.panel = panel;
        var setup = overview.setup = Child<UICreateClient_Setup>(overview, "clientSetup");
        var instrument = overview.instrument = Child<UICreateClient_Instrument>(overview, "instrumentImport");
        // The overview's page list holds setup first and instrument second, in the order the two
        // pages are described below.
        Set(overview, "pages", new List<UICreateClient_Page> { setup, instrument });
        // Both pages are handled through their shared base type, so each gets the same two things:
        // a link back to the overview and a new CanvasGroup of its own.
        foreach (UICreateClient_Page page in new UICreateClient_Page[] { setup, instrument })
        {
            page.overview = overview;
            Set(page, "canvasGroup", page.gameObject.AddComponent<CanvasGroup>());
        }
        // The step buttons start with empty labels. The TMP_Text found under each button is kept
        // so the overview can rewrite the step text later.
        overview.prevStepButton = Button(overview, "prevStep", "");
        overview.prevStepText = overview.prevStepButton.GetComponentInChildren<TMP_Text>();
        overview.nextStepButton = Button(overview, "nextStep", "");
        overview.nextStepText = overview.nextStepButton.GetComponentInChildren<TMP_Text>();

        // Page 1: client name, logo, new site name, the site rows.
        setup.clientNameInput = Child<TMP_InputField>(setup, "clientName");
        // The warning's whole GameObject is stored, so it is shown and hidden as one object rather
        // than by changing its text.
        setup.clientAlreadyExists = Text(setup, "clientAlreadyExists", "A client with this name already exists").gameObject;
        var logo = Child<CanvasGroup>(setup, "logo");
        var insertLogo = Child<CanvasGroup>(logo, "insertLogoCanvas");
        setup.insertLogo = Button(insertLogo, "insertLogo", "Insert logo");
        var modifyLogo = Child<CanvasGroup>(logo, "modifyLogoCanvas");
        setup.uploadedLogoImage = Child<Image>(modifyLogo, "uploadedLogo");
        var siteName = Child<CanvasGroup>(setup, "siteNameCanvas");
        setup.siteNameInput = Child<TMP_InputField>(siteName, "newSiteName");
        setup.siteAlreadyExists = Text(siteName, "siteAlreadyExists", "This site already exists").gameObject;
        var addSite = Child<CanvasGroup>(setup, "addSiteCanvas");
        setup.addSiteButton = Button(addSite, "addSite", "Add site");
        Set(setup, "logoCanvas", logo);
        Set(setup, "insertLogoCanvas", insertLogo);
        Set(setup, "modifyLogoCanvas", modifyLogo);
        Set(setup, "siteNameCanvas", siteName);
        Set(setup, "addSiteCanvas", addSite);
        // Site rows are built under the "sites" child; its Transform is stored, not the
        // RectTransform component itself.
        Set(setup, "siteShardBuildPoint", Child<RectTransform>(setup, "sites").transform);
        // The site row prefab carries its own plant row prefab, so each site row can add plant
        // rows under it.
        Set(setup, "siteShard", ClientParts.SiteShardPrefab());

        // Page 2: one plant after the other, a spreadsheet or a placeholder for each.
        instrument.currentTargetText = Text(instrument, "currentTarget", "");
        var noDoc = Child<CanvasGroup>(instrument, "noDocAttachedToPlant");
        Text(noDoc, "note", "No spreadsheet attached: a placeholder instrument is added for this plant");
        Set(instrument, "noDocAttachedToPlant", noDoc);
        instrument.attachDocumentButton = Button(instrument, "attachDocument", "Attach spreadsheet");
        instrument.importedFilePath = Text(instrument, "importedFilePath", "");
        instrument.importNumber = Text(instrument, "importNumber", "");
        var scroll = Child<ScrollRect>(instrument, "previewScroll");
        Set(instrument, "rect", scroll);
        var preview = instrument.preview = Child<UIClientImportPreview>(scroll, "preview");
        instrument.nextTarget = Button(instrument, "nextTarget", "Next plant");
        ClientParts.Preview(preview, instrument);

        var toasts = Get<ToastPanel>();
        toasts.toastContentByType[ToastPanel.ToastType.ClientCreated] = new ToastContent { content = "Client created" };
        toasts.toastContentByType[ToastPanel.ToastType.ClientLogoUploaded] = new ToastContent { content = "Client logo uploaded" };

        // The bucket the logos (and the other uploads) go to; the stand-in keeps it under INSPEC_S3_DIR.
        var aws = Get<AWSBucket>();
        // Reads the config already on the bucket, if there is one. If that field is null, a fresh
        // AWSConfig is used instead.
        var config = (AWSConfig)Get(aws, "config") ?? new AWSConfig();
        // The bucket id is defaulted only when it is empty. An existing id "x" stays "x", while a
        // null or "" id becomes "inspec".
        if (string.IsNullOrEmpty(config.bucketID)) config.bucketID = "inspec";
        Set(aws, "config", config);
    }

    static class ClientParts
    {
        /// <summary>A site row with its plant rows (UICPSiteShard / UICPPlantShard prefabs).</summary>
        public static UICPSiteShard SiteShardPrefab()
        {
            // The local is filled inside the CreatePrefab callback and is read only after that
            // call has returned.
            UICPPlantShard plant = null;
            SceneManager.CreatePrefab("PlantShard", go =>
            {
                plant = go.AddComponent<UICPPlantShard>();
                plant.plantName = Child<TMP_InputField>(plant, "plantName");
                plant.deleteButton = Button(plant, "removePlant", "Remove plant");
                var invalid = Text(plant, "plantExists", "This plant already exists").gameObject;
                // The duplicate-plant warning starts hidden on the prefab, so every plant row
                // built from it starts hidden too.
                invalid.SetActive(false);
                Set(plant, "invalidIcon", invalid);
            });
            UICPSiteShard site = null;
            // The site prefab is made after the plant prefab, because its plantShardPrefab field
            // takes the plant component captured above.
            SceneManager.CreatePrefab("SiteShard", go =>
            {
                site = go.AddComponent<UICPSiteShard>();
                site.siteName = Child<TMP_InputField>(site, "siteName");
                site.DuplicateSiteWarning = Text(site, "siteExists", "This site already exists").gameObject;
                site.DuplicateSiteWarning.SetActive(false);
                site.deleteButton = Button(site, "removeSite", "Remove site");
                Set(site, "plantShardPrefab", plant);
                Set(site, "buildPoint", Child<RectTransform>(site, "plants").transform);
            });
            return site;
        }

        /// <summary>The spreadsheet preview: its row and cell prefabs, progress overlay and column mapping.</summary>
        public static void Preview(UIClientImportPreview preview, Component progressParent)
        {
            Set(preview, "rowBuildPoint", Child<RectTransform>(preview, "rows").transform);
            // The row prefab's setup is only adding the component. The component is then looked up
            // on the returned GameObject.
            Set(preview, "row", SceneManager.CreatePrefab("ImportRow", go => go.AddComponent<UIClientImportRow>()).GetComponent<UIClientImportRow>());
            UIImportRowColumnItem cell = null;
            // Each cell gets its title, backing and border through the shared Cell helper.
            SceneManager.CreatePrefab("Cell", go => { cell = go.AddComponent<UIImportRowColumnItem>(); Cell(cell); });
            Set(preview, "columnItemPrefab", cell);
            UIImportRowColumnHeader header = null;
            SceneManager.CreatePrefab("ColumnHeader", go =>
            {
                header = go.AddComponent<UIImportRowColumnHeader>();
                // Cell takes a UIImportRowColumnItem, so the header (which must derive from it)
                // gets the same title, backing and border as a cell. It then adds its own column
                // dropdown.
                Cell(header);
                // The dropdown sits two levels below its header (UIClientImportPreview.RowheaderUpdated).
                header.dropdown = Child<TMP_Dropdown>(Child<RectTransform>(header, "frame"), "column");
            });
            Set(preview, "columnHeader", header);

            // The progress overlay is placed under the given parent (here the instrument page),
            // not under the preview. The preview reaches it only through the field set below.
            var progress = Child<ClientImportProgress>(progressParent, "importProgress");
            // The overlay's CanvasGroup is added here and stored as its "entire" field. Its
            // percentage text starts empty.
            Set(progress, "entire", progress.gameObject.AddComponent<CanvasGroup>());
            Set(progress, "progress", Text(progress, "progress", ""));
            Set(progress, "image", Child<ProceduralImage>(progress, "bar"));
            Set(preview, "importProgress", progress);

            // The mapping the inspector held: every [MapTo] property of InstrumentObject (as the
            // preview's Map() lists them) under a readable name, and last the omit choice.
            var map = Util.GetMapToPropertyNames<InstrumentObject>()
                .Select(n => new UIClientImportPreview.MapProperties(n) { humanReadable = Util.ConvertToHumanReadable(n) }).ToList();
            // The omit choice is appended after all the property entries, so it is always the last
            // mapping in the list.
            map.Add(new UIClientImportPreview.MapProperties("omit") { humanReadable = "Omit", propertyType = UIClientImportPreview.MapProperties.PropertyType.omit });
            Set(preview, "mapToProperties", map);
        }

        /// <summary>
        /// The title starts as empty text. The two ProceduralImage children hold the cell's fill
        /// and its border.
        /// </summary>
        static void Cell(UIImportRowColumnItem item)
        {
            item.title = Text(item, "title", "");
            item.backing = Child<ProceduralImage>(item, "backing");
            item.borderBacking = Child<ProceduralImage>(item, "border");
        }
    }
}
