// Check sheets (J26-J29): hazardous-area, loop and generic sheets built from their templates, filled,
// saved on the instrument and reopened; signed into a PDF that is recorded and uploaded.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Option = ContextOptions.ContextOption;

public class CheckSheetTests : SceneTest
{
    CreateCheckSheetPanel panel;

    readonly HostScreen host = new HostScreen();

    /// <summary>Runs typed commands as a person at the host does.</summary>
    void Do(params string[] commands)
    {
        foreach (var c in commands) { host.Run(c); EngineLoop.RunFrames(5); System.IO.File.AppendAllText("/tmp/cs-screens.txt", "> " + c + "\n" + string.Join("\n", HostScreen.Render().Split('\n').Where(l => !l.Contains("AssetRow")))); }
    }

    /// <summary>J1, a plant's instruments imported (J12), the browser down to the tag (J7, J9), then the
    /// inspection tag's check-sheet button.</summary>
    InstrumentObject Open(string sheetButton, string tag = "PT-101")
    {
        SystemStateDerived.currentPosition = SystemState.Position.Open; // TEMP until the harness resets it
        Debug.Logged += (t, m) => { if (t == LogType.Exception || t == LogType.Error) System.IO.File.AppendAllText("/tmp/cs-log.txt", m + "\n"); };
        StartToSearch();
        InspecRealm.instance.transactions.ImportZALVIZO(new TextAsset("Tagname,Description\nPT-101,Pressure Transmitter\nTT-102,Temperature"), "ACME", "North", "Boiler");
        Do("click Home", "click ACME", "click North", "click PlantSelector(Clone)", "click " + tag, "click expandChecksheetView", "click " + sheetButton);
        panel = Scenes.Get<CreateCheckSheetPanel>();
        return InspecRealm.instance.GetSelectedInstrument();
    }

    /// <summary>Opens a saved sheet from the instrument's previous activities.</summary>
    void Reopen(ICheckSheetCommonObject sheet)
    {
        var row = Scenes.Get<SearchPanel>().assetInspectionTag.previousCalibrations.GetComponentsInChildren<UIActionMenuCalibration>()
            .Single(r => r.checkSheetCommonObject?.ID == sheet.ID);
        Click(row, "checksheetButton");
        EngineLoop.RunFrames(3);
    }

    static void Click(Component root, string name) =>
        root.GetComponentsInChildren<Button>().Last(b => b.name == name).OnPointerClick(null);

    TMP_InputField Field(string title) =>
        panel.buildPoint.GetComponentsInChildren<UIBuildableElement>().First(e => e.property.HumanReadableName == title).inputField;

    [Fact]
    public void HazardousAreaSheetIsFilledSavedAndReopened()
    {
        var instrument = Open("addHACheckSheet");
        Assert.Equal("PT-101", Field("Tag").text);
        Field("Location").text = "Pump house";
        Click(panel, "ex_iD");
        EngineLoop.RunFrames(1);
        var columns = panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>();
        Assert.Equal(9, columns.Length);
        Click(columns[0], "resultButton");
        Click(columns[1], "resultButton");
        Click(columns[1], "resultButton");
        panel.SendAction(Option.SaveChanges);
        EngineLoop.RunFrames(2);

        var sheet = Assert.Single(instrument.performedCheckSheetHA);
        Assert.Equal("ex_ID", sheet.checkSheetSwitchValue);
        Assert.Equal("Pump house", sheet.baseData.location);
        Assert.Equal(new[] { "Pass", "Fail", "N/A" }, sheet.columnValues.Take(3).Select(c => c.resultToggle));
        Assert.True(sheet.columnValues[0].Close.Item1);
        Assert.False(sheet.columnValues[0].Detailed.Item1);

        Reopen(sheet);
        Assert.Equal("Pump house", Field("Location").text);
        Assert.Equal("ex_ID", panel.buildPoint.GetComponentInChildren<BuilderHASwitch>().currentValue);
        Assert.Equal(new[] { "Pass", "Fail", "N/A" }, panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>().Take(3).Select(c => c.resultToggle.GetValue()));
    }

    [Fact]
    public void LoopSheetIsFilledSavedAndReopened()
    {
        var instrument = Open("addLoopCheckSheet");
        Do("type \"Enter Cable Number\" C-17");
        var columns = panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>();
        Assert.Equal(34, columns.Length);
        Click(columns[0], "resultButton");
        Click(columns[33], "resultButton");
        Click(columns[33], "resultButton");
        columns[33].commentInputField.SetValue("Housing wet");
        panel.SendAction(Option.SaveChanges);
        EngineLoop.RunFrames(2);

        var sheet = Assert.Single(instrument.performedCheckSheetLoop);
        Assert.Equal("C-17", sheet.baseData.cableNumber);
        Assert.Equal(34, sheet.columnValues.Count);
        Assert.Equal(("Pass", "Fail", "Housing wet"), (sheet.columnValues[0].resultToggle, sheet.columnValues[33].resultToggle, sheet.columnValues[33].commentInputField));

        Reopen(sheet);
        Assert.Equal("C-17", Field("Cable Number").text);
        columns = panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>();
        Assert.Equal(("Pass", "Fail", "Housing wet"), (columns[0].resultToggle.GetValue(), columns[33].resultToggle.GetValue(), columns[33].commentInputField.GetValue()));
    }

    [Fact]
    public void EachGenericSheetTheTagOffersIsSavedUnderItsKindAndReopened()
    {
        var kinds = new[] { ("JunctionBox", "Junction Box"), ("Pressure", "Pressure"), ("Temperature", "Temperature"), ("Level", "Level"), ("FlowMeter", "Flow Meter"), ("ControlValve", "Control Valve") };
        var instrument = Open("add" + kinds[0].Item1 + "CheckSheet");
        foreach (var (button, kind) in kinds)
        {
            if (kind != kinds[0].Item2) Do("click add" + button + "CheckSheet");
            var rows = panel.buildPoint.GetComponentsInChildren<ChecksheetColumnContent>();
            Assert.Equal(panel.genericScriptablesByName[kind].rowSets.OfType<CheckSheetInspectionGroup>().Sum(g => g.inspectionGroupElements.Count), rows.Length);
            Click(rows[0], "resultButton");
            rows[1].GetComponentInChildren<TMP_InputField>().text = kind + " checked";
            panel.ckConductee.witness.text = "Wendy " + kind;
            Do("click SaveChanges");
        }

        Assert.Equal(kinds.Select(k => k.Item2), instrument.performedGenericChecksheets.Select(g => g.sheetType));
        var valve = instrument.performedGenericChecksheets.Last();
        Assert.Equal(("Pass", "N/A", "Control Valve checked", "Wendy Control Valve"), (valve.columnValues[0].row3, valve.columnValues[1].row3, valve.columnValues[1].row2, valve.signeeWitness.user));

        Reopen(valve);
        var shown = panel.buildPoint.GetComponentsInChildren<ChecksheetColumnContent>();
        Assert.Equal(("Pass", "Control Valve checked", "Wendy Control Valve"), (shown[0].GetComponentInChildren<UIBuildableSwitchButton>().GetValue(), shown[1].GetComponentInChildren<TMP_InputField>().text, panel.ckConductee.witness.text));
        Assert.Contains("Control Valve CHECKSHEET", HostScreen.Render());
    }

    [Fact]
    public void SignedSheetWritesItsPdfRecordsItAndUploadsIt()
    {
        var bucket = System.IO.Path.Combine(dataDir, "bucket");
        System.Environment.SetEnvironmentVariable("INSPEC_S3_DIR", bucket);
        var instrument = Open("addJunctionBoxCheckSheet");
        Do("type \"Enter Location\" Tank farm");
        var rows = panel.buildPoint.GetComponentsInChildren<ChecksheetColumnContent>();
        Click(rows[0], "resultButton");
        rows[0].GetComponentInChildren<TMP_InputField>().text = "Lid replaced";
        var signees = panel.ckConductee;
        signees.witness.text = "Wendy Witness";
        signees.witnessCompany.text = "Witness Co";
        signees.thirdParty.text = "Ivan Inspector";
        signees.thirdPartyCompany.text = "Inspect Ltd";
        Do("click witnessSign");
        Sign();
        Assert.Equal("REDO SIGN", signees.witnessSignature.targetText.text);
        Do("click Finalize");
        Sign();

        Assert.True(Until(() => instrument.performedPDFCalibrations.Count == 1 && System.IO.Directory.Exists(bucket)
            && System.IO.Directory.GetFiles(bucket, "*.pdf", System.IO.SearchOption.AllDirectories).Length == 1));
        var sheet = Assert.Single(instrument.performedGenericChecksheets);
        var pdf = instrument.performedPDFCalibrations[0];
        Assert.Equal(sheet.linkingID, pdf.linkingID);
        Assert.True(pdf.UploadedToS3);
        Assert.NotEmpty(sheet.signeeWitness.signatureData);
        using var doc = UglyToad.PdfPig.PdfDocument.Open(pdf.localPath);
        var text = string.Join(" ", doc.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        foreach (var expected in new[] { "JUNCTION BOX", "Tank farm", "Lid replaced", "Wendy Witness", "Witness Co", "Ivan Inspector", "Inspect Ltd" })
            Assert.Contains(expected, text);
    }

    /// <summary>Draws a stroke on the signature pad, then signs with the toolbar's Finalize.</summary>
    void Sign()
    {
        var pad = Scenes.Get<SignaturePad>();
        var centre = (Vector2)pad.drawingArea.position;
        var e = new UnityEngine.EventSystems.PointerEventData(null) { position = centre + new Vector2(-100, 0) };
        pad.OnPointerDown(e);
        for (int x = -90; x <= 100; x += 10) { e.position = centre + new Vector2(x, x / 5f); pad.OnDrag(e); EngineLoop.Frame(); }
        pad.OnPointerUp(e);
        Do("click Finalize");
    }
}
