// J6-J10: the toolbar and panels, browsing client › site › plant › asset, the toolbar search, selecting an
// asset and scanning an instrument's QR code, on instruments of two clients imported by the program's own
// import (InspecRealmTransaction.ImportZALVIZO).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static ContextOptions.ContextOption;
using static SystemState.Position;

public class NavigationTests : SceneTest
{
    void Seed()
    {
        StartToSearch();
        Import("ACME", "North", "Boiler", "PT-101", "PT-102", "PT-199", "placeholder");
        Import("ACME", "North", "Drier", "FT-301");
        Import("ACME", "South", "Kiln", "LT-401");
        Import("BETA", "East", "Press", "PT-501");
        Import("BETA", "West", "Pump", "TT-601");
        // PT-199 is imported like the rest and only then deactivated, so it stays in the realm but
        // must not show in lists or search results.
        InspecRealm.instance.DeactivateInstrument(Tag("PT-199").ID);
        Option(Home); // the client tiles are built again from the imported instruments
    }

    /// <summary>
    /// Builds a CSV with a "Tagname,Description" header and one row per tag, for example
    /// "PT-101,about PT-101".
    /// </summary>
    static void Import(string client, string site, string plant, params string[] tags) =>
        InspecRealm.instance.transactions.ImportZALVIZO(new TextAsset(string.Join(Environment.NewLine,
            new[] { "Tagname,Description" }.Concat(tags.Select(t => t + ",about " + t)))), client, site, plant);

    /// <summary>
    /// Throws if no instrument has that tag.
    /// </summary>
    static InstrumentObject Tag(string tag) => InspecRealm.instance.CurrentRealm.All<InstrumentObject>().ToList().First(i => i.tagIdentifier == tag);

    // Runs past the search panel's 0.3 s rebuild debounce, as a person's next click would come.
    static void Frames() => EngineLoop.RunFrames(30);

    static void Option(ContextOptions.ContextOption o) => Toolbar(o, 30);

    static void Click(Component c)
    {
        // The handlers get null event data, so this only drives handlers that don't read it.
        foreach (var h in c.GetComponents<IPointerClickHandler>()) h.OnPointerClick(null);
        Frames();
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects, so this is what is on screen now, in no fixed
    /// order.
    /// </summary>
    static T[] Shown<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>();
    /// <summary>
    /// Empty names are dropped, so rows with no bound instrument don't count. The sort keeps the
    /// assertions independent of scene order.
    /// </summary>
    static string[] Names<T>(Func<T, string> name) where T : Component => Shown<T>().Select(name).Where(n => n != "").OrderBy(n => n).ToArray();
    static string[] Rows() => Names<UIAssetSelector>(a => a.boundInstrumentObject?.tagIdentifier ?? "");
    static string Crumb => Constants.instance.systemState.text.text;
    static SearchPanel Search => ContextTarget.GetPanel<SearchPanel>();

    static void BrowseTo(string client, string site, string plant)
    {
        Click(Shown<UIClientSelector>().First(c => c.identifier == client));
        Click(Shown<UISiteSelector>().First(s => s.identifier == site));
        Click(Shown<UIPlantSelector>().First(p => p.identifier == plant));
    }

    /// <summary>
    /// The input field is private, so it is set by reflection. The frames after it let the
    /// debounced search run.
    /// </summary>
    static void Type(string text)
    {
        ((TMP_InputField)typeof(ContextSearch).GetField("searchInputField", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(Search.contextSearch)).text = text;
        Frames();
    }

    /// <summary>Clicks the breadcrumb where the stand-in text places the link's first character.</summary>
    static void ClickCrumbLink(string id)
    {
        var text = Constants.instance.systemState.text;
        var link = text.textInfo.linkInfo.First(l => l.GetLinkID() == id);
        var corners = new Vector3[4];
        text.rectTransform.GetWorldCorners(corners);
        // Each character is taken as half the font size wide, and corners[1] is the text's
        // top-left corner. With font size 20 and the link starting at character 4, x is the left
        // edge plus 4.5 × 10 = 45, and y is one unit below the top edge.
        Input.SetMousePosition(new Vector2(corners[1].x + (link.linkTextfirstCharacterIndex + 0.5f) * text.fontSize * 0.5f, corners[1].y - 1));
        Click(text);
    }

    [Fact]
    public void ToolbarOptionsOpenRouteAndClosePanelsHomeReturnsToClientsAndHelpTypesOut()
    {
        Seed();
        var bar = Constants.instance.contextOptions.ContextsOptionsByBase;
        Assert.True(bar[ScanQRCode].gameObject.activeSelf && bar[Home].gameObject.activeSelf);
        Assert.False(bar[SaveChanges].gameObject.activeSelf || bar[Back].gameObject.activeSelf);

        BrowseTo("ACME", "North", "Boiler");
        Option(ScanQRCode);
        var scan = ContextTarget.GetPanel<ScanQRPanel>();
        Assert.True(scan.Showing);
        Assert.Same(scan, ContextTarget.instance.UppermostOpenedPanel);
        Assert.True(bar[Back].gameObject.activeSelf && !bar[ScanQRCode].gameObject.activeSelf);

        Option(ShowPopupHelp);
        var popup = Constants.instance.contextOptions.popupPanel;
        var content = popup.GetComponentsInChildren<TMP_Text>().First(t => t.name == "content");
        // Waits until the help text has fully typed out, with every character visible.
        Assert.True(Until(() => content.maxVisibleCharacters > content.textInfo.characterCount && content.text.Contains("once the code is read")));
        Assert.StartsWith("Hold the instrument's QR code label", content.text);
        popup.closeWindowButton.onClick.Invoke();
        // Closing hides the popup at once, with no frames run.
        Assert.Equal(0, popup.GetComponent<CanvasGroup>().alpha);

        Option(Back);
        Assert.False(scan.Showing);
        Assert.Same(Search, ContextTarget.instance.UppermostOpenedPanel);
        Assert.Equal(Asset, SystemStateDerived.currentPosition);
        Option(Home);
        Assert.Equal(Open, SystemStateDerived.currentPosition);
        Assert.Equal(new[] { "ACME", "BETA" }, Names<UIClientSelector>(c => c.identifier));
    }

    [Fact]
    public void ToastShowsThenHidesAndConfirmDialogsRunTheirActions()
    {
        StartToSearch();
        // Includes inactive children, since the toast group may be hidden.
        var toast = Get<CanvasGroup>(ToastPanel.instance, "toastGroup");
        ToastPanel.Toast(ToastPanel.ToastType.NewAssetCreated);
        // After 30 frames the toast is fully shown, and 240 frames later it is fully hidden.
        EngineLoop.RunFrames(30);
        Assert.Equal(1, toast.alpha);
        EngineLoop.RunFrames(240);
        Assert.Equal(0, toast.alpha);

        string ran = "";
        ModalPanel.instance.ShowModal("Delete it?", "Delete", () => ran += "delete", "Cancel", () => ran += "cancel");
        var modal = ModalPanel.instance.GetComponent<CanvasGroup>();
        Assert.Equal(1, modal.alpha);
        // The right button runs the second action and closes the modal. The left button runs the
        // first.
        Get<UnityEngine.UI.Button>(ModalPanel.instance, "rightButton").onClick.Invoke();
        Assert.Equal(("cancel", 0f), (ran, modal.alpha));
        ModalPanel.instance.ShowModal("Delete it?", "Delete", () => ran += "delete", "Cancel", () => ran += "cancel");
        Get<UnityEngine.UI.Button>(ModalPanel.instance, "leftButton").onClick.Invoke();
        // The actions append, so this shows each one ran exactly once.
        Assert.Equal("canceldelete", ran);

        UIModalDialog.Show("Save the changes?", () => ran = "confirmed", () => ran = "cancelled");
        // The dialog becomes active only after frames have run.
        EngineLoop.RunFrames(2);
        Assert.True(UIModalDialog.Instance.gameObject.activeSelf);
        Get<UnityEngine.UI.Button>(UIModalDialog.Instance, "buttonCancel").onClick.Invoke();
        Assert.Equal("cancelled", ran);
        Assert.False(UIModalDialog.Instance.gameObject.activeSelf);
        UIModalDialog.Show("Save the changes?", () => ran = "confirmed", () => ran = "cancelled");
        Get<UnityEngine.UI.Button>(UIModalDialog.Instance, "buttonConfirm").onClick.Invoke();
        Assert.Equal("confirmed", ran);
    }

    /// <summary>
    /// Searches inactive children too, and throws when no child has that name.
    /// </summary>
    static T Get<T>(Component c, string name) where T : Component => c.GetComponentsInChildren<T>(true).First(x => x.name == name);

    [Fact]
    public void BrowseClientSitePlantListsItsActiveAssetsAndTheBreadcrumbGoesBack()
    {
        Seed();
        Click(Shown<UIClientSelector>().First(c => c.identifier == "ACME"));
        Assert.Equal(new[] { "North", "South" }, Names<UISiteSelector>(s => s.identifier));
        Assert.Equal(new[] { "Boiler", "Drier", "Kiln" }, Names<UIPlantSelector>(p => p.identifier));
        Assert.Contains("ACME", Crumb);
        Assert.Contains("SITE SELECT", Crumb);

        Click(Shown<UISiteSelector>().First(s => s.identifier == "North"));
        Assert.Equal(new[] { "Boiler", "Drier" }, Names<UIPlantSelector>(p => p.identifier));
        Click(Shown<UIPlantSelector>().First(p => p.identifier == "Boiler"));
        Assert.Equal(new[] { "PT-101", "PT-102" }, Rows());
        Assert.Matches("ACME.*NORTH.*BOILER.*ASSET SEARCH", Crumb);

        ClickCrumbLink(SystemStateDerived.LinkSite);
        Assert.Equal(Site, SystemStateDerived.currentPosition);
        Assert.Matches("ACME.*SITE SELECT", Crumb);
        Assert.DoesNotContain("NORTH", Crumb);
        Assert.Equal(new[] { "North", "South" }, Names<UISiteSelector>(s => s.identifier));
    }

    [Fact]
    public void SearchListsMatchingActiveTagsOfTheBoundClientAndJumpsToTheOnePicked()
    {
        Seed();
        Click(Shown<UIClientSelector>().First(c => c.identifier == "ACME"));
        Type("pt");
        // The first word of a result label is the tag.
        Assert.Equal(new[] { "PT-101", "PT-102" }, Names<ContextSearchMiniResultsValue>(v => v.GetComponentInChildren<TMP_Text>().GetParsedText().Split(' ')[0]));
        Type("zz");
        Assert.Empty(Shown<ContextSearchMiniResultsValue>());
        // No match still shows a results line, with a count of 0.
        Assert.Contains(Shown<TMP_Text>(), t => t.text == "0 Results");

        Type("LT-4");
        // Single also asserts that "LT-4" matches exactly one tag.
        Click(Shown<ContextSearchMiniResultsValue>().Single());
        Assert.Equal(Asset, SystemStateDerived.currentPosition);
        Assert.Equal("LT-401", InspecRealm.instance.GetSelectedInstrument().tagIdentifier);
        Assert.Equal(new[] { "LT-401" }, Rows());
        Assert.Matches("ACME.*SOUTH.*KILN.*LT-401", Crumb);
    }

    [Fact]
    public void ClickingAnAssetRowSelectsItShowsItsIdentityAndLoadsItsActivities()
    {
        Seed();
        BrowseTo("ACME", "North", "Boiler");
        Click(Shown<UIAssetSelector>().First(a => a.boundInstrumentObject.tagIdentifier == "PT-102"));
        Assert.Equal("PT-102", InspecRealm.instance.GetSelectedInstrument().tagIdentifier);
        Assert.Equal("PT-102", Get<TMP_Text>(Search, "tagID").text);
        Assert.Contains("PT-102", Get<TMP_Text>(Search, "assetID").text);
        Assert.Equal(1, Search.assetInspectionTag.canvasGroup.alpha);
        Assert.Equal("PT-102", Search.assetInspectionTag.previousCalibrations.selectedInstrument.tagIdentifier);
        Assert.Contains("PT-102", Crumb);
    }

    [Fact]
    public void ScanningAnInstrumentsQRCodeJumpsToItAndAnUnknownCodeLeavesTheView()
    {
        Seed();
        // The scanner reads the image named by this variable. An unknown tag leaves the scan panel
        // open and the position at Open.
        Environment.SetEnvironmentVariable("INSPEC_CAMERA_IMAGE", QrImage("ACME>South>Kiln>NOPE-1"));
        Option(ScanQRCode);
        var scan = ContextTarget.GetPanel<ScanQRPanel>();
        EngineLoop.RunFrames(20);
        Assert.True(scan.Showing);
        Assert.Equal(Open, SystemStateDerived.currentPosition);

        // Switching the variable changes what the next read returns.
        Environment.SetEnvironmentVariable("INSPEC_CAMERA_IMAGE", QrImage("ACME>South>Kiln>LT-401"));
        Assert.True(Until(() => Search.Showing && InspecRealm.instance.GetSelectedInstrument()?.tagIdentifier == "LT-401", 10));
        Frames();
        Assert.False(scan.Showing);
        Assert.Equal(Asset, SystemStateDerived.currentPosition);
        Assert.Equal(new[] { "LT-401" }, Rows());
        Assert.Equal("LT-401", Get<TMP_Text>(Search, "tagID").text);
    }

    string QrImage(string code)
    {
        // The matrix is at least 240 × 240. A set module becomes a black pixel and every other
        // module a white one, all fully opaque.
        var m = new ZXing.QrCode.QRCodeWriter().encode(code, ZXing.BarcodeFormat.QR_CODE, 240, 240);
        var rgba = new byte[m.Width * m.Height * 4];
        for (int y = 0; y < m.Height; y++)
            for (int x = 0; x < m.Width; x++)
            {
                // The buffer is four bytes per pixel, row by row. On a 240-wide image, pixel (2,
                // 1) starts at (240 + 2) × 4 = 968.
                int i = (y * m.Width + x) * 4;
                rgba[i] = rgba[i + 1] = rgba[i + 2] = (byte)(m[x, y] ? 0 : 255);
                rgba[i + 3] = 255;
            }
        // A fresh name for each image, so a second code never overwrites the file the camera may
        // still be reading.
        var path = Path.Combine(dataDir, Guid.NewGuid().ToString("N") + ".png");
        using (var f = File.Create(path))
            new StbImageWriteSharp.ImageWriter().WritePng(rgba, m.Width, m.Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, f);
        return path;
    }

    [Fact]
    public void SearchFiltersBuildWildcardsWithinTheBoundScope()
    {
        Seed();
        // Bound values are set directly rather than by clicking, so each case picks its own scope
        // and position.
        void Check(SystemState.Position p, string client, string site, string plant, string text, string expected)
        {
            SystemState.boundValues[Open] = client;
            SystemState.boundValues[Site] = site;
            SystemState.boundValues[Plant] = plant;
            var found = Search.contextSearch.SearchForMatchingElements(text, p).matchingEquipmentObjects.Select(i => i.tagIdentifier).OrderBy(t => t);
            Assert.Equal(expected, string.Join(" ", found));
        }
        Check(Site, "ACME", null, null, "pt", "PT-101 PT-102");     // case-insensitive, in the client only, the inactive PT-199 left out
        Check(Site, "ACME", null, null, "-", "FT-301 LT-401 PT-101 PT-102"); // a dash is a plain character
        Check(Plant, "ACME", "North", null, "ho", "");             // the placeholder instrument never lists
        Check(Open, null, null, null, "T-6", "TT-601");            // nothing bound: every client
        Check(Asset, "ACME", "North", "Boiler", "p2", "PT-102");   // the typed characters in order, anything between
        Check(Asset, "ACME", "North", "Drier", "pt", "");          // only the bound plant
    }

    [Fact]
    public void QRLookupSplitsClientSitePlantTag()
    {
        Seed();
        Assert.Equal("LT-401", InstrumentObjectQRLookup.GetInstrumentFromQR("ACME>South>Kiln>LT-401")?.tagIdentifier);
        Assert.Equal("PT-101", InstrumentObjectQRLookup.GetInstrumentFromQR("ACME>North>Boiler>PT-101")?.tagIdentifier);
        Assert.Null(InstrumentObjectQRLookup.GetInstrumentFromQR("BETA>South>Kiln>LT-401")); // another client's site
        Assert.Null(InstrumentObjectQRLookup.GetInstrumentFromQR("ACME>South>LT-401"));      // three fields
        // Five fields.
        Assert.Null(InstrumentObjectQRLookup.GetInstrumentFromQR("ACME>South>Kiln>LT-401>2"));
    }

    public override void Dispose()
    {
        // Environment variables are process-wide, so the image path is cleared before the next
        // test.
        Environment.SetEnvironmentVariable("INSPEC_CAMERA_IMAGE", null);
        base.Dispose();
    }
}
