// Check sheets (J26-J29): hazardous-area, loop and generic sheets built from their templates, filled,
// saved on the instrument and reopened; signed into a PDF that is recorded and uploaded.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CheckSheetTests : SceneTest
{
    CreateCheckSheetPanel panel;

    readonly HostScreen host = new HostScreen();

    /// <summary>Runs typed commands as a person at the host does.</summary>
    void Do(params string[] commands)
    {
        // Five frames per command let the UI that the command opens be built before the next
        // command looks for it.
        foreach (var c in commands) { host.Run(c); EngineLoop.RunFrames(5); }
    }

    /// <summary>J1, a plant's instruments imported (J12), the browser down to the tag (J7, J9), then the
    /// inspection tag's check-sheet button.</summary>
    InstrumentObject Open(string sheetButton, string tag = "PT-101")
    {
        StartToSearch();
        // The clicks below walk the client, site and plant named in this import down to the tag,
        // so both must use the same names.
        InspecRealm.instance.transactions.ImportZALVIZO(new TextAsset("Tagname,Description\nPT-101,Pressure Transmitter\nTT-102,Temperature"), "ACME", "North", "Boiler");
        Do("click Home", "click ACME", "click North", "click PlantSelector(Clone)", "click " + tag, "click expandChecksheetView", "click " + sheetButton);
        panel = Scenes.Get<CreateCheckSheetPanel>();
        return InspecRealm.instance.GetSelectedInstrument();
    }

    /// <summary>Opens a saved sheet from the instrument's previous activities.</summary>
    void Reopen(ICheckSheetCommonObject sheet)
    {
        // Single makes the test fail if a save left the sheet listed twice, or not at all, under
        // previous activities.
        var row = Scenes.Get<SearchPanel>().assetInspectionTag.previousCalibrations.GetComponentsInChildren<UIActionMenuCalibration>()
            .Single(r => r.checkSheetCommonObject?.ID == sheet.ID);
        Click(row, "checksheetButton");
        EngineLoop.RunFrames(3);
    }

    /// <summary>
    /// This is read again on every use, so it finds the signee block of whichever sheet the panel
    /// is showing now.
    /// </summary>
    ChecksheetConductee Signees => panel.buildPoint.GetComponentInChildren<ChecksheetConductee>();

    /// <summary>
    /// When several buttons share the name, the last one in hierarchy order is clicked. The click
    /// carries no pointer data.
    /// </summary>
    static void Click(Component root, string name) =>
        root.GetComponentsInChildren<Button>().Last(b => b.name == name).OnPointerClick(null);

    /// <summary>
    /// The field is matched on the element's human-readable title, not its placeholder. It throws
    /// if no element has that title.
    /// </summary>
    TMP_InputField Field(string title) =>
        panel.buildPoint.GetComponentsInChildren<UIBuildableElement>().First(e => e.property.HumanReadableName == title).inputField;

    [Fact]
    public void HazardousAreaSheetIsFilledSavedAndReopened()
    {
        var instrument = Open("addHACheckSheet");
        Assert.Equal("PT-101", Field("Tag").text);
        Field("Location").text = "Pump house";
        Do("click ex_iD");
        var columns = panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>();
        // The ex_iD protection type gives nine checklist rows.
        Assert.Equal(9, columns.Length);
        // One click on the result gives Pass and two give Fail. The third column is left alone, so
        // it stays N/A.
        Click(columns[0], "resultButton");
        Click(columns[1], "resultButton");
        Click(columns[1], "resultButton");
        Do("click SaveChanges");

        var sheet = Assert.Single(instrument.performedCheckSheetHA);
        // The button is named ex_iD but the stored value is ex_ID, so the switch stores its own
        // value rather than the button name.
        Assert.Equal(("ex_ID", "Pump house", 9), (sheet.checkSheetSwitchValue, sheet.baseData.location, sheet.columnValues.Count));
        Assert.Equal(new[] { "Pass", "Fail", "N/A" }, sheet.columnValues.Take(3).Select(c => c.resultToggle));

        Reopen(sheet);
        Assert.Equal("Pump house", Field("Location").text);
        Assert.Equal("ex_ID", panel.buildPoint.GetComponentInChildren<BuilderHASwitch>().currentValue);
        Assert.Equal(new[] { "Pass", "Fail", "N/A" }, panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>().Take(3).Select(c => c.resultToggle.GetValue()));
    }

    [Fact]
    public void LoopSheetIsFilledSavedAndReopened()
    {
        var instrument = Open("addLoopCheckSheet");
        // The type command finds the field by its placeholder text. Reading it back uses the
        // field's title, Cable Number.
        Do("type \"Enter Cable Number\" C-17");
        var columns = panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>();
        // The loop template has 34 rows, so index 33 is the last row.
        Assert.Equal(34, columns.Length);
        Click(columns[0], "resultButton");
        Click(columns[33], "resultButton");
        Click(columns[33], "resultButton");
        columns[33].commentInputField.SetValue("Housing wet");
        Do("click SaveChanges");

        var sheet = Assert.Single(instrument.performedCheckSheetLoop);
        Assert.Equal(("C-17", 34), (sheet.baseData.cableNumber, sheet.columnValues.Count));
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
        // Only the first kind is opened through the browser. The later kinds are added from the
        // panel already open, so the first is not clicked twice.
        var instrument = Open("add" + kinds[0].Item1 + "CheckSheet");
        foreach (var (button, kind) in kinds)
        {
            if (kind != kinds[0].Item2) Do("click add" + button + "CheckSheet");
            var rows = panel.buildPoint.GetComponentsInChildren<ChecksheetColumnContent>();
            // The expected row count comes from the template: the elements of all its inspection
            // groups are summed, and other row sets are not counted.
            Assert.Equal(panel.genericScriptablesByName[kind].rowSets.OfType<CheckSheetInspectionGroup>().Sum(g => g.inspectionGroupElements.Count), rows.Length);
            // Row 0 gets one click and becomes Pass. Row 1 is left alone, so it stays N/A, and its
            // text is saved as row2.
            Click(rows[0], "resultButton");
            rows[1].GetComponentInChildren<TMP_InputField>().text = kind + " checked";
            Signees.witness.text = "Wendy " + kind;
            Do("click SaveChanges");
        }

        // There is one sheet per kind, in the order they were saved. sheetType holds the display
        // name, not the button's name.
        Assert.Equal(kinds.Select(k => k.Item2), instrument.performedGenericChecksheets.Select(g => g.sheetType));
        var valve = instrument.performedGenericChecksheets.Last();
        Assert.Equal(("Pass", "N/A", "Control Valve checked", "Wendy Control Valve"), (valve.columnValues[0].row3, valve.columnValues[1].row3, valve.columnValues[1].row2, valve.signeeWitness.user));

        Reopen(valve);
        var shown = panel.buildPoint.GetComponentsInChildren<ChecksheetColumnContent>();
        Assert.Equal(("Pass", "Control Valve checked", "Wendy Control Valve"), (shown[0].GetComponentInChildren<UIBuildableSwitchButton>().GetValue(), shown[1].GetComponentInChildren<TMP_InputField>().text, Signees.witness.text));
        Assert.Contains("CONTROL VALVE CHECKSHEET", HostScreen.Render());
    }

    [Fact]
    public void SignedSheetWritesItsPdfRecordsItAndUploadsIt()
    {
        var bucket = System.IO.Path.Combine(dataDir, "bucket");
        // This is set before Open so that uploads are written under this folder, inside "inspec".
        System.Environment.SetEnvironmentVariable("INSPEC_S3_DIR", bucket);
        var instrument = Open("addJunctionBoxCheckSheet");
        Do("type \"Enter Location\" Tank farm");
        var rows = panel.buildPoint.GetComponentsInChildren<ChecksheetColumnContent>();
        Click(rows[0], "resultButton");
        rows[0].GetComponentInChildren<TMP_InputField>().text = "Lid replaced";
        var signees = Signees;
        signees.witness.text = "Wendy Witness";
        signees.witnessCompany.text = "Witness Co";
        signees.thirdParty.text = "Ivan Inspector";
        signees.thirdPartyCompany.text = "Inspect Ltd";
        Do("click witnessSign");
        Sign();
        // After the witness signs, their button changes to REDO SIGN.
        Assert.Equal("REDO SIGN", signees.witnessSignature.targetText.text);
        Do("click Finalize", "click DiscardChanges");   // saved, then signing put off: Finalize again saves the same sheet
        Do("click Finalize");
        // This is the sheet's own signature, given after the second Finalize.
        Sign();

        // The upload runs asynchronously, so the test waits for the record to be flagged as
        // uploaded.
        Assert.True(Until(() => instrument.performedPDFCalibrations.FirstOrDefault()?.UploadedToS3 == true), "no uploaded PDF recorded");
        var pdf = Assert.Single(instrument.performedPDFCalibrations);
        // The key in the bucket is the record's path passed through s3FriendlyString.
        var uploaded = System.IO.Path.Combine(bucket, "inspec", Util.s3FriendlyString(pdf.localAndS3Path));
        // Exactly one PDF must have been written anywhere under the client folder.
        var written = System.IO.Directory.GetFiles(System.IO.Path.Combine(dataDir, "client"), "* _*.pdf", System.IO.SearchOption.AllDirectories).Single();
        Assert.Equal(System.IO.Path.GetDirectoryName(written), System.IO.Path.GetDirectoryName(pdf.localPath)); // the record names the sheet's folder
        Assert.Equal(System.IO.File.ReadAllBytes(written), System.IO.File.ReadAllBytes(pdf.localPath)); // and its local file is the sheet
        var sheet = Assert.Single(instrument.performedGenericChecksheets);
        Assert.Equal((sheet.linkingID, PDFCalibrationDataObject.PDFType.Checksheet), (pdf.linkingID, pdf.PDFValueType));
        Assert.NotEmpty(sheet.signeeWitness.signatureData);
        // Text is read from the uploaded copy, so the filled values must survive the upload, not
        // just the local write.
        using var doc = UglyToad.PdfPig.PdfDocument.Open(uploaded);
        var text = string.Join(" ", doc.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        foreach (var expected in new[] { "JUNCTION BOX", "Tank farm", "Lid replaced", "Wendy Witness", "Witness Co", "Ivan Inspector", "Inspect Ltd" })
            Assert.Contains(expected, text);

        Reopen(sheet);
        Do("click SaveChanges");   // saved again without signing again: the witness's signature stays
        Assert.NotEmpty(Assert.Single(instrument.performedGenericChecksheets).signeeWitness.signatureData);
    }

    /// <summary>Draws a stroke on the signature pad, then signs with the toolbar's Finalize.</summary>
    void Sign()
    {
        var pad = Scenes.Get<SignaturePad>();
        var centre = (Vector2)pad.drawingArea.position;
        var e = new UnityEngine.EventSystems.PointerEventData(null) { position = centre + new Vector2(-100, 0) };
        pad.OnPointerDown(e);
        // The stroke runs from x = -100 to x = 100 in 10-pixel steps. y = x/5, so it goes from -18
        // to 20. That makes 20 drag events, one frame each.
        for (int x = -90; x <= 100; x += 10) { e.position = centre + new Vector2(x, x / 5f); pad.OnDrag(e); EngineLoop.Frame(); }
        pad.OnPointerUp(e);
        Do("click Finalize");
    }

    [Theory]
    [InlineData("ex_I", "ex_I", true, true, true)]
    [InlineData("ex_iD", "ex_ID", false, true, false)]
    [InlineData("ex_nL", "ex_NL", false, false, true)]
    public void TheProtectionTypeRebuildsTheChecklistWithItsInspectionGrades(string button, string value, bool detailed, bool close, bool visual)
    {
        var instrument = Open("addHACheckSheet");
        // A result is set before the protection type is chosen. The rebuild must reset it to N/A,
        // as asserted below.
        Click(panel.buildPoint.GetComponentInChildren<BuilderHAColumn>(), "resultButton");
        Do("click " + button);
        var rows = panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>();
        Assert.Equal(9, rows.Length);
        Assert.Equal((detailed, close, visual, "N/A"), (rows[0].detailedCross.GetValue().Item1, rows[0].closeCross.GetValue().Item1, rows[0].visualCross.GetValue().Item1, rows[0].resultToggle.GetValue()));
        Do("click SaveChanges");

        var sheet = Assert.Single(instrument.performedCheckSheetHA);
        Assert.Equal((value, 9), (sheet.checkSheetSwitchValue, sheet.columnValues.Count));
        Assert.Equal((detailed, close, visual), (sheet.columnValues[0].detailedCross, sheet.columnValues[0].closeCross, sheet.columnValues[0].visualCross));
    }

    [Theory]
    [InlineData("addHACheckSheet")]
    [InlineData("addLoopCheckSheet")]
    [InlineData("addJunctionBoxCheckSheet")]
    public void SavingAReopenedSheetOverwritesItInPlace(string button)
    {
        var instrument = Open(button);
        Field("Location").text = "Bay 1";
        Do("click SaveChanges");
        var first = Assert.Single(instrument.performedCheckSheets);
        // The id, row count and links are captured before reopening so the second save can be
        // compared with the first.
        var (id, rows, links) = (first.ID, Results(first).Length, (first.linkingID, first.baseData.linkingIdentifier));

        Reopen(first);
        Assert.Equal("Bay 1", Field("Location").text);
        Field("Location").text = "Bay 2";
        // The first switch button is clicked once, which sets the first row's result to Pass.
        panel.buildPoint.GetComponentInChildren<UIBuildableSwitchButton>().OnButtonClick();
        Do("click SaveChanges");

        var saved = Assert.Single(instrument.performedCheckSheets);
        Assert.Equal((id, "Bay 2", rows, "Pass"), (saved.ID, saved.baseData.location, Results(saved).Length, Results(saved)[0]));
        Assert.Equal(links, (saved.linkingID, saved.baseData.linkingIdentifier));   // its attachments and report stay linked
        var realm = InspecRealm.instance.CurrentRealm;
        // Exactly one stored object of the sheet's own type shows that the second save replaced
        // the first instead of adding a copy.
        Assert.Equal(1, saved switch { CheckSheetHazardousArea => realm.All<CheckSheetHazardousArea>().Count(), CheckSheetLoop => realm.All<CheckSheetLoop>().Count(), _ => realm.All<CheckSheetWindowPair>().Count() });
    }

    /// <summary>
    /// Hazardous-area and loop sheets keep results in resultToggle, window-pair sheets in row3. Any
    /// other type gives null.
    /// </summary>
    static string[] Results(ICheckSheetCommonObject sheet) => sheet switch
    {
        CheckSheetHazardousArea h => h.columnValues.Select(c => c.resultToggle).ToArray(),
        CheckSheetLoop l => l.columnValues.Select(c => c.resultToggle).ToArray(),
        CheckSheetWindowPair w => w.columnValues.Select(c => c.row3).ToArray(),
        _ => null,
    };
}
