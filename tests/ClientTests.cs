// Clients (J11-J15): create a client with sites, plants, logo and imported instruments; edit; delete; logos.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SFB;
using Xunit;

public class ClientTests : SceneTest
{
    /// <summary>
    /// Folder under dataDir where the helpers below write every generated input file before it is
    /// queued to the file browser.
    /// </summary>
    readonly string files;

    public ClientTests()
    {
        files = Path.Combine(dataDir, "in");
        Directory.CreateDirectory(files);
        // Points INSPEC_S3_DIR at a local folder; the tests later look for uploaded logos under
        // bucket/inspec/logos inside it and break that folder on purpose to make an upload fail.
        Environment.SetEnvironmentVariable("INSPEC_S3_DIR", Path.Combine(dataDir, "bucket"));
    }

    string Png(string name, int w, int h)
    {
        // The image is never drawn on, so only its size matters: tests tell logos apart by texture
        // width (8, 5, 3 and 6).
        var tex = new Texture2D(w, h);
        var path = Path.Combine(files, name);
        File.WriteAllBytes(path, tex.EncodeToPNG());
        return path;
    }

    string Csv(string name, params string[] lines)
    {
        var path = Path.Combine(files, name);
        // Rows are joined with "\n" and the file ends with a newline, so the last row is
        // terminated like the others.
        File.WriteAllText(path, string.Join("\n", lines) + "\n");
        return path;
    }

    // A one-sheet workbook with inline strings (what ExcelDataReader reads for the Excel stand-in).
    string Xlsx(string name, params string[][] rows)
    {
        var path = Path.Combine(files, name);
        // The archive is disposed when the method exits, before the caller gets the path, so the
        // workbook is complete by the time the importer opens it.
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        // Each part gets its own writer, disposed at once, so its entry stream is flushed and
        // closed before the next entry is created.
        void Part(string p, string xml) { using var w = new StreamWriter(zip.CreateEntry(p).Open()); w.Write(xml); }
        const string pk = "http://schemas.openxmlformats.org/";
        Part("[Content_Types].xml", "<Types xmlns=\"" + pk + "package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
            + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
        Part("_rels/.rels", "<Relationships xmlns=\"" + pk + "package/2006/relationships\"><Relationship Id=\"r1\" Type=\"" + pk + "officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
        Part("xl/workbook.xml", "<workbook xmlns=\"" + pk + "spreadsheetml/2006/main\" xmlns:r=\"" + pk + "officeDocument/2006/relationships\"><sheets><sheet name=\"S\" sheetId=\"1\" r:id=\"r1\"/></sheets></workbook>");
        Part("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + pk + "package/2006/relationships\"><Relationship Id=\"r1\" Type=\"" + pk + "officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
        // Cell references are built as a column letter plus row number: the second cell of the
        // first row becomes "B1". A single letter from 'A' covers at most 26 columns per row.
        Part("xl/worksheets/sheet1.xml", "<worksheet xmlns=\"" + pk + "spreadsheetml/2006/main\"><sheetData>" + string.Concat(rows.Select((r, i) => $"<row r=\"{i + 1}\">"
            + string.Concat(r.Select((c, j) => $"<c r=\"{(char)('A' + j)}{i + 1}\" t=\"inlineStr\"><is><t>{c}</t></is></c>")) + "</row>")) + "</sheetData></worksheet>");
        return path;
    }

    static UICreateClientPanel Panel => ContextTarget.GetPanel<UICreateClientPanel>();
    static UICreateClient_Setup Setup => Scenes.Get<UICreateClient_Setup>();
    static UICreateClient_Instrument Import => Scenes.Get<UICreateClient_Instrument>();
    /// <summary>
    /// Materialises the realm's whole InstrumentObject set and filters it by client in memory;
    /// inactive instruments are still returned, which the delete and edit tests rely on.
    /// </summary>
    static InstrumentObject[] Instruments(string client) =>
        InspecRealm.instance.CurrentRealm.All<InstrumentObject>().ToList().Where(i => i.clientIdentifier == client).ToArray();

    /// <summary>
    /// Invokes the click handler with null event data, then runs three frames so listeners and
    /// layout settle before the next assertion.
    /// </summary>
    static void Click(Button b) { b.OnPointerClick(null); EngineLoop.RunFrames(3); }
    /// <summary>
    /// Assigns the text directly, which raises the field's value-changed listeners, then runs two
    /// frames for the panel to react.
    /// </summary>
    static void Type(TMP_InputField f, string text) { f.text = text; EngineLoop.RunFrames(2); }

    static void OpenCreateClient()
    {
        // The selector whose identifier is null or empty is the tile that opens the create flow;
        // First throws if the search view shows no such tile.
        var tile = UnityEngine.Object.FindObjectsOfType<UIClientSelector>().First(t => string.IsNullOrEmpty(t.identifier));
        Click(tile.GetComponentInChildren<Button>());
        Assert.True(Panel.Showing);
    }

    static UICPSiteShard AddSite(string name)
    {
        Type(Setup.siteNameInput, name);
        Click(Setup.addSiteButton);
        // Finds the new site row by its displayed name; if two rows share the name, the first one
        // wins.
        return Setup.GetComponentsInChildren<UICPSiteShard>().First(s => s.siteName.text == name);
    }


    // Instruments of one client as "site/plant" pairs, seeded as an earlier import would have left them.
    static void Seed(string client, params string[] sitePlants)
    {
        // Tags are numbered by position within one call, so "North/P1" given twice yields T-0 and
        // T-1; an entry without a '/' throws when it is split.
        foreach (var (sp, n) in sitePlants.Select((sp, n) => (sp, n)))
            InspecRealm.instance.AddInstrumentToRealm(new InstrumentObject { clientIdentifier = client, siteIdentifier = sp.Split('/')[0], plantIdentifier = sp.Split('/')[1], tagIdentifier = "T-" + n });
        // Shows the search view and waits until the seeded client's tile appears, then runs ten
        // more frames so the tile is usable before a test clicks it.
        ContextTarget.ShowPanel<SearchPanel>();
        Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<UIClientSelector>().Any(t => t.identifier == client)));
        EngineLoop.RunFrames(10);
    }

    static void OpenClient(string client)
    {
        Click(UnityEngine.Object.FindObjectsOfType<UIClientSelector>().First(t => t.identifier == client).GetComponentInChildren<Button>());
    }

    /// <summary>
    /// Searching with inactive objects included lets tests assert that the dialog is hidden, not
    /// just absent.
    /// </summary>
    static UIModalDialog Dialog => UnityEngine.Object.FindObjectOfType<UIModalDialog>(true);
    static string DialogText => Dialog.GetComponentsInChildren<TMP_Text>(true).First(t => t.name == "confirmationDialog").text;
    /// <summary>
    /// Buttons are found by object name among inactive children too, so a missing name throws
    /// instead of silently clicking nothing.
    /// </summary>
    static void Answer(Component dialog, string button) => Click(dialog.GetComponentsInChildren<Button>(true).First(b => b.name == button));

    /// <summary>
    /// Single throws on zero or several matches, so every lookup also checks that the site name is
    /// unique on the page.
    /// </summary>
    static UICPSiteShard SiteRow(string name) => Setup.GetComponentsInChildren<UICPSiteShard>().Single(s => s.siteName.text == name);
    static UICPPlantShard PlantRow(UICPSiteShard site, string name) => site.plantShards.Single(p => p.plantName.text == name);

    [Fact]
    public void CreateAClientWithTwoSitesALogoAndImportedInstruments()
    {
        StartToSearch();
        OpenCreateClient();
        Type(Setup.clientNameInput, "Acme Water");
        var north = AddSite("North");
        Type(north.plantShards.Last().plantName, "Pumps");
        AddSite("South");
        StandaloneFileBrowser.Enqueue(Png("acme.png", 8, 4));
        Click(Setup.insertLogo);
        Assert.True(Until(() => Setup.clientSprite != null));

        var overview = Scenes.Get<UICreateClient_PageOverview>();
        Click(overview.nextStepButton);
        // The import walks one site/plant target at a time, and the first target offered is
        // South's Plant 1.
        Assert.Equal("<b>Plant 1</b>\nSouth", Import.currentTargetText.text);

        // South / Plant 1: a CSV file; the preview matches its columns to instrument properties.
        StandaloneFileBrowser.Enqueue(Csv("south.csv", "Tag Identifier,Description,Manufacturer,Serial Number", "PT-101,Inlet pressure,Endress,S100",
            "TT-102,Outlet temperature,Wika,S101", "FT-103,Flow to tank,Krohne,S102"));
        Click(Import.attachDocumentButton);
        var headers = Import.preview.GetComponentsInChildren<UIImportRowColumnHeader>();
        Assert.Equal(new[] { "Tag Identifier", "Description", "Manufacturer", "Serial Number" }, headers.Select(h => h.dropdown.GetStringValue()));
        // Three data rows of four columns give 12 cells; the item count includes the header cells,
        // so those are subtracted.
        Assert.Equal(3 * 4, Import.preview.GetComponentsInChildren<UIImportRowColumnItem>().Length - headers.Length);
        Click(Import.nextTarget);
        // North / Plant 1: no file, a placeholder.
        Assert.Equal("<b>Plant 1</b>\nNorth", Import.currentTargetText.text);
        Click(Import.nextTarget);
        // North / Pumps: an XLSX file.
        StandaloneFileBrowser.Enqueue(Xlsx("pumps.xlsx", new[] { "TAG_IDENTIFIER", "Model" }, new[] { "P-1", "KSB 50" }, new[] { "P-2", "KSB 65" }));
        Click(Import.attachDocumentButton);
        Click(Import.nextTarget);
        // Six instruments: three CSV rows, two XLSX rows and one placeholder for North/Plant 1,
        // which got no file.
        Assert.True(Until(() => Instruments("Acme Water").Length == 6));
        var all = Instruments("Acme Water");
        // Manufacturer and model are concatenated, so CSV rows show their manufacturer and XLSX
        // rows their model; the placeholder has neither and ends in a space. An ordinal sort keeps
        // the order independent of culture.
        Assert.Equal(new[] { "FT-103 South Plant 1 Krohne", "P-1 North Pumps KSB 50", "P-2 North Pumps KSB 65", "PT-101 South Plant 1 Endress", "TT-102 South Plant 1 Wika", "placeholder North Plant 1 " },
            all.Select(i => $"{i.tagIdentifier} {i.siteIdentifier} {i.plantIdentifier} {i.manufacturer}{i.model}").OrderBy(s => s, StringComparer.Ordinal));
        Assert.Equal("Inlet pressure", all.Single(i => i.tagIdentifier == "PT-101").description);

        // The logo goes to logos/ and the bucket, with its version; the client's tile shows.
        Assert.True(Until(() => File.Exists(Path.Combine(dataDir, "bucket", "inspec", "logos", "AcmeWater.png"))));
        Assert.Equal(File.ReadAllBytes(Path.Combine(files, "acme.png")), File.ReadAllBytes(ClientEx.GetLocalLogoPath("Acme Water")));
        Assert.Equal(0, InspecRealm.instance.CurrentRealm.Find<ClientDetailObject>("Acme Water").logoVersion);
        Click(overview.nextStepButton);
        Assert.False(Panel.Showing);
        Assert.True(ContextTarget.GetPanel<SearchPanel>().Showing);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<UIClientSelector>(), t => t.identifier == "Acme Water");

        // A second client without a logo: one placeholder, and no logo of the first one.
        OpenCreateClient();
        Type(Setup.clientNameInput, "Beta");
        AddSite("East");
        // The new client's data carries no logo, so the first client's picked image does not leak
        // into the next create flow.
        Assert.Null(Setup.CollectClientData().Logo);
        // One page forward, skip East's only target (which leaves a placeholder), then finish.
        Click(overview.nextStepButton);
        Click(Import.nextTarget);
        Click(overview.nextStepButton);
        Assert.Equal("placeholder East Plant 1", Instruments("Beta").Select(i => $"{i.tagIdentifier} {i.siteIdentifier} {i.plantIdentifier}").Single());
        Assert.False(File.Exists(ClientEx.GetLocalLogoPath("Beta")));
    }

    [Fact]
    public void EditAClientRenamesASiteRemovesAndAddsPlantsAndChangesTheLogo()
    {
        // The back end holds the client's first logo version, which the start pulls.
        Unisave.Facets.FacetClient.CallFacet(this, (FacetSync f) => f.SyncClientDetail(new ClientDetailEntity { id = "Acme" }));
        StartToSearch();
        WaitForFirstSync();
        // North/P1 is seeded twice, so the rename must move both of its instruments.
        Seed("Acme", "North/P1", "North/P1", "North/P2", "South/P3");
        OpenClient("Acme");
        Toolbar(ContextOptions.ContextOption.EditContext);
        Assert.True(Panel.Showing);
        Assert.Equal("Acme", Setup.clientNameInput.text);
        Type(SiteRow("North").siteName, "North Bank");
        // The plant is looked up under the new site name because the rename has already been
        // applied to the row.
        Click(PlantRow(SiteRow("North Bank"), "P2").deleteButton);
        // Typing into South's last plant row adds a new plant, P4.
        Type(SiteRow("South").plantShards.Last().plantName, "P4");
        StandaloneFileBrowser.Enqueue(Png("new.png", 5, 5));
        Click(Setup.insertLogo);
        Assert.True(Until(() => Setup.clientSprite != null));

        Toolbar(ContextOptions.ContextOption.SaveChanges);
        Assert.True(Dialog.gameObject.activeSelf);
        // The summary lists one line per change in this order, and the removed plant is reported
        // under the site's old name, North.
        Assert.Equal(new[] { "Renamed site from 'North' to 'North Bank'", "Removed plant 'P2' from site 'North'", "Added plant 'P4' to site 'South'", "Logo has been updated." },
            DialogText.Split('\n'));
        Answer(Dialog, "buttonConfirm");

        Assert.True(Until(() => File.Exists(Path.Combine(dataDir, "bucket", "inspec", "logos", "Acme.png"))));
        var all = Instruments("Acme");
        // A removed plant's instrument is kept but marked inactive and keeps its old site name,
        // while both North/P1 instruments move to North Bank; the added plant P4 gets a
        // placeholder instrument.
        Assert.Equal(new[] { "North Bank/P1 True", "North Bank/P1 True", "North/P2 False", "South/P3 True", "South/P4 True" },
            all.Select(i => $"{i.siteIdentifier}/{i.plantIdentifier} {i.isActive}").OrderBy(s => s, StringComparer.Ordinal));
        Assert.Equal("placeholder", all.Single(i => i.plantIdentifier == "P4").tagIdentifier);
        Assert.False(Panel.Showing);
        // The new version reaches the back end (what another machine pulls) and stays in the client record.
        var client = InspecRealm.instance.CurrentRealm.Find<ClientDetailObject>("Acme");
        Assert.True(Until(() => client.isSynced));
        // A replaced logo raises the version from 0 to 1 both in the local client record and in
        // the back-end entity.
        Assert.Equal((1, 1), (client.logoVersion, Unisave.Facades.DB.TakeAll<ClientDetailEntity>().Get().Single().logoVersion));

        // A logo whose upload fails keeps the version the bucket holds, and no upload toast shows.
        var log = Area.Log();
        var toast = SettingsTests.Field<TMP_Text>(ToastPanel.instance, "toast");
        // The toast is cleared first, so any upload message shown later would be caught by the
        // last assertion.
        toast.text = "";
        var logos = Path.Combine(dataDir, "bucket", "inspec", "logos");
        Directory.Delete(logos, true);
        // A plain file now sits where the logos folder was, so writing the next logo into the
        // bucket fails.
        File.WriteAllText(logos, "");
        Toolbar(ContextOptions.ContextOption.EditContext);
        StandaloneFileBrowser.Enqueue(Png("third.png", 3, 3));
        Click(Setup.insertLogo);
        // Waiting for width 3 makes sure the new picture, not the 5-pixel one from the earlier
        // save, is loaded before saving.
        Assert.True(Until(() => Setup.clientSprite != null && Setup.clientSprite.texture.width == 3));
        Toolbar(ContextOptions.ContextOption.SaveChanges);
        Answer(Dialog, "buttonConfirm");
        Assert.True(Until(() => log.Contains("Failed to upload logo to S3.")));
        EngineLoop.RunFrames(5);
        // After the failed upload the version stays at 1 and the toast stays empty.
        Assert.Equal((1, ""), (client.logoVersion, toast.text));
    }

    [Fact]
    public void DeleteAClientAfterConfirmAndCancelKeepsIt()
    {
        StartToSearch();
        // A second client is seeded so the test can check that deleting Acme leaves Other's
        // instrument active and its tile in place.
        Seed("Other", "East/P9");
        Seed("Acme", "North/P1", "South/P2");
        OpenClient("Acme");
        Toolbar(ContextOptions.ContextOption.EditContext);
        var modal = ModalPanel.instance;
        Toolbar(ContextOptions.ContextOption.Delete);
        Assert.Equal("Are you sure you want to delete the client Acme?", modal.GetComponentsInChildren<TMP_Text>().First(t => t.name == "mainContent").text);
        // The right button declines: nothing is deleted and every Acme instrument stays active.
        Answer(modal, "rightButton");
        Assert.All(Instruments("Acme"), i => Assert.True(i.isActive));

        Toolbar(ContextOptions.ContextOption.Delete);
        // The left button confirms. Deletion marks instruments inactive rather than removing them,
        // and the client's tile leaves the search view.
        Answer(modal, "leftButton");
        Assert.All(Instruments("Acme"), i => Assert.False(i.isActive));
        Assert.True(Instruments("Other").Single().isActive);
        Assert.True(ContextTarget.GetPanel<SearchPanel>().Showing);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<UIClientSelector>(), t => t.identifier == "Acme");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<UIClientSelector>(), t => t.identifier == "Other");
    }

    [Fact]
    public void LogoComesFromTheCacheAndIsDownloadedWhenTheStoredVersionIsNewer()
    {
        StartToSearch();
        var realm = InspecRealm.instance.CurrentRealm;
        realm.Write(() => realm.Add(new ClientDetailObject { ID = "Acme", logoVersion = 1 }));
        // The locally stored version (1) equals the record's version, so the cached 8-pixel file
        // is expected to be used.
        PlayerPrefs.SetInt("Acme" + Constants.playerPrefsLogoVersionKey, 1);
        Directory.CreateDirectory(Path.GetDirectoryName(ClientEx.GetLocalLogoPath("Acme")));
        File.Copy(Png("old.png", 8, 4), ClientEx.GetLocalLogoPath("Acme"));
        // Another device uploaded version 2.
        var bucketLogo = Path.Combine(dataDir, "bucket", "inspec", "logos", "Acme.png");
        Directory.CreateDirectory(Path.GetDirectoryName(bucketLogo));
        File.Copy(Png("newer.png", 6, 6), bucketLogo);

        // With equal versions the cached file is loaded; ten frames pass and the local version is
        // still 1, so the 6-pixel bucket copy was not fetched.
        var cached = "Acme".GetClientInfomation();
        EngineLoop.RunFrames(10);
        Assert.Equal(8, cached.companyLogo.texture.width);
        Assert.Equal(1, ClientEx.GetLocalLogoVersion("Acme"));

        // Raising the record to version 2 makes it newer than the local one, so the next lookup
        // downloads the bucket file, replaces the cached copy and stores version 2.
        realm.Write(() => realm.Find<ClientDetailObject>("Acme").logoVersion = 2);
        var info = "Acme".GetClientInfomation();
        Assert.True(Until(() => info.companyLogo != null && info.companyLogo.texture.width == 6));
        Assert.Equal(File.ReadAllBytes(bucketLogo), File.ReadAllBytes(ClientEx.GetLocalLogoPath("Acme")));
        Assert.Equal(2, ClientEx.GetLocalLogoVersion("Acme"));
    }

    [Fact]
    public void ColumnsMatchTheirClosestPropertyAndADuplicateTakesItsNextBest()
    {
        StartToSearch();
        OpenCreateClient();
        Type(Setup.clientNameInput, "Acme");
        AddSite("North");
        Click(Scenes.Get<UICreateClient_PageOverview>().nextStepButton);
        // Model is empty in every row, and the last row has a fifth cell beyond the four headers.
        StandaloneFileBrowser.Enqueue(Csv("cols.csv", "Serial Number,Serial,#,Model", "S1,A,x,", "S2,B,y,", "S3,C,z,,w"));
        Click(Import.attachDocumentButton);
        // "Serial" is closest to Serial Number, already taken, then to Size; "#" matches nothing; Model's column is empty.
        Assert.Equal(new[] { "Serial Number", "Size", "Omit", "Omit" },
            Import.preview.GetComponentsInChildren<UIImportRowColumnHeader>().Select(h => h.dropdown.GetStringValue()));
        Click(Import.nextTarget);
        // A row wider than the header: its extra cells are left out.
        Assert.True(Until(() => Instruments("Acme").Length == 3));
        // Only serialNumber and size get values; model is empty because its column was omitted,
        // and the fifth cell "w" appears nowhere.
        Assert.Equal(new[] { "S1 A", "S2 B", "S3 C" }, Instruments("Acme").Select(i => $"{i.serialNumber} {i.size}{i.model}").OrderBy(x => x));
    }

    [Fact]
    public void NamesAlreadyStoredAreFlaggedForClientsSitesAndPlants()
    {
        StartToSearch();
        Seed("Acme", "North/P1");
        OpenCreateClient();
        // Matching is case-insensitive: "ACME" collides with the seeded "Acme".
        Type(Setup.clientNameInput, "ACME");
        Assert.True(Setup.clientAlreadyExists.activeSelf);
        // While the name is taken, neither adding a site nor moving to the next page is allowed.
        Assert.False(Setup.addSiteButton.interactable || Scenes.Get<UICreateClient_PageOverview>().nextStepButton.interactable);
        Type(Setup.clientNameInput, "Beta");
        Assert.False(Setup.clientAlreadyExists.activeSelf);
        // Discarding leaves the create flow, so the stored client can be opened next.
        Toolbar(ContextOptions.ContextOption.DiscardChanges);

        OpenClient("Acme");
        Toolbar(ContextOptions.ContextOption.EditContext);
        // Site names are also compared case-insensitively against stored ones, before the site is
        // added.
        Type(Setup.siteNameInput, "north");
        Assert.True(Setup.siteAlreadyExists.activeSelf);
        Assert.False(Setup.addSiteButton.interactable);
        var south = AddSite("South");
        // Renaming a newly added row to an existing name flags that row with its own warning.
        Type(south.siteName, "NORTH");
        Assert.True(south.DuplicateSiteWarning.activeSelf);
        var north = SiteRow("North");
        Type(north.plantShards.Last().plantName, "p1");
        // The duplicate plant name is flagged on the row it was typed into, while North holds two
        // plant rows.
        Assert.True(north.plantShards.Last().transform.Find("plantExists").gameObject.activeSelf);
        Assert.Equal(2, north.plantShards.Count);
    }

    [Fact]
    public void AnEditListsAddedRemovedAndRenamedPartsAndCancelChangesNothing()
    {
        StartToSearch();
        Seed("Acme", "North/P1", "South/P2");
        OpenClient("Acme");
        Toolbar(ContextOptions.ContextOption.EditContext);
        // Saving with no changes shows no summary dialog and closes the panel straight away.
        Toolbar(ContextOptions.ContextOption.SaveChanges);
        Assert.False(Dialog.gameObject.activeSelf);
        Assert.False(Panel.Showing);

        Toolbar(ContextOptions.ContextOption.EditContext);
        Type(PlantRow(SiteRow("North"), "P1").plantName, "P1a");
        Click(SiteRow("South").deleteButton);
        AddSite("East");
        Toolbar(ContextOptions.ContextOption.SaveChanges);
        // The summary lists added sites, then removed sites, then renamed plants.
        Assert.Equal(new[] { "Added site: East", "Removed site: South", "Renamed plant from 'P1' to 'P1a' in site 'North'" }, DialogText.Split('\n'));
        Answer(Dialog, "buttonCancel");
        Assert.False(Panel.Showing);
        // Cancelling closes the panel without applying anything: no site is renamed, removed or
        // added, and both instruments stay active.
        Assert.Equal(new[] { "North/P1 True", "South/P2 True" }, Instruments("Acme").Select(i => $"{i.siteIdentifier}/{i.plantIdentifier} {i.isActive}").OrderBy(x => x));
    }
}
