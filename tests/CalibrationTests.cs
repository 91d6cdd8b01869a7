// Calibrations (J19-J25): record a transmitter, control-valve and digital-switch calibration; reopen,
// change or discard it; finalize and sign it into the PDF report; attach photographs; the previous
// activities list. Then the rules they rest on: the row maths by mode, the calibration points, and
// GetFieldValue (the CSV and PDF columns).
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UglyToad.PdfPig;
using Xunit;

/// <summary>
/// Drives the calibration screens end to end through host commands, then checks what reaches the
/// realm, the PDF report and the upload folder, and ends with direct checks of the point generator
/// and the CSV columns. Each screen test starts with OpenNew, which imports three instruments and
/// opens the add-calibration panel for one of them. Do sends commands and lets frames run, while
/// row cells are written straight into the built GraphRow components. Sign and AwaitReport finish a
/// calibration into its report, and Report reads that report back with PdfPig. Uploads land in a
/// bucket folder under dataDir, named by the constructor through an environment variable, so the
/// tests can find uploaded files on disk.
/// </summary>
public class CalibrationTests : SceneTest
{
    /// <summary>
    /// One host screen serves every command a test sends, and HostScreen.Render and Find read the
    /// same UI state.
    /// </summary>
    readonly HostScreen host = new HostScreen();
    readonly string bucket;

    public CalibrationTests()
    {
        bucket = Path.Combine(dataDir, "bucket");
        // The variable is set before any scene work, so every upload in the test is written under
        // this folder, where the tests look for it.
        Environment.SetEnvironmentVariable("INSPEC_S3_DIR", bucket);
    }

    void Do(params string[] commands)
    {
        // Five frames after each command let panels open, rows rebuild and saves finish before the
        // next command or assertion runs.
        foreach (var c in commands) { host.Run(c); EngineLoop.RunFrames(5); }
    }

    /// <summary>The start (J1); three instruments of the program's admin import (J49), one of each mode by
    /// the default equipment codes; the person browses to one and opens "add calibration".</summary>
    void OpenNew(string tag)
    {
        StartToSearch();
        // The first text line is the header row, and the three tags follow under the client, site
        // and plant names that the later clicks use.
        InspecRealm.instance.transactions.ImportZALVIZO(new TextAsset(string.Join(Environment.NewLine,
            "Tagname,Description", "PT-101,Boiler drum pressure", "CV-201,Feed water valve", "PS-301,Low pressure switch")), "ACME", "North", "Boiler");
        // The clicks walk the hierarchy in import order: client, site, plant, then the instrument,
        // and finally the button that opens the empty calibration panel.
        Do("click Home", "click ACME", "click North", "click PlantSelector(Clone)", "click " + tag, "click addNewCalibration");
        Assert.True(ContextTarget.GetPanel<CreateCalibrationPanel>().Showing);
    }

    static InstrumentObject Instrument(string tag) => InspecRealm.instance.CurrentRealm.All<InstrumentObject>().ToList().Single(i => i.tagIdentifier == tag);
    /// <summary>
    /// Only active and enabled rows are counted, so the array length matches the point count the
    /// panel shows.
    /// </summary>
    static T[] Rows<T>() where T : GraphRow => Scenes.Get<GraphCreation>().builtRows.OfType<T>().Where(r => r.isActiveAndEnabled).ToArray();

    /// <summary>A transmitter calibration of PT-101 over 0-1000 kPa, filled in as J19 does (row 4 out of tolerance).</summary>
    void FillTransmitter(params string[] found)
    {
        // The point count comes from the number of readings, so each reading gets one row. Only
        // the range maximum is typed; later asserts show the minimum stays at 0.
        Do("type calibrationPoints " + found.Length, "type inputRangeMax 1000", "toggle inputValueManual", "pick inputValueList kPa", "toggle BEAMEX MC6", "type notes Zero trimmed");
        var rows = Rows<GraphRowTransmitter>();
        Assert.Equal(found.Length, rows.Length);
        // Readings go straight into each row's found-mA cell, and the row works out its error and
        // pass/fail from that text.
        for (int i = 0; i < rows.Length; i++) rows[i].foundMa.value.text = found[i];
        EngineLoop.RunFrames(2);
    }

    /// <summary>Finalize: the conductor has no stored signature, so the signature panel opens; a stroke on the pad, then Finalize.</summary>
    void Sign()
    {
        Do("click Finalize");
        Assert.True(ContextTarget.GetPanel<SignaturePanel>().Showing);
        var pad = Scenes.Get<SignaturePad>();
        var centre = (Vector2)pad.drawingArea.position;
        var e = new PointerEventData(EventSystem.current) { position = centre + new Vector2(-100, 0) };
        pad.OnPointerDown(e);
        // The stroke runs from x = -100 to +100 across the pad's centre with a small rise, and a
        // frame is run after each drag step so that every point is drawn.
        for (int x = -90; x <= 100; x += 10) { e.position = centre + new Vector2(x, x / 5f); pad.OnDrag(e); EngineLoop.Frame(); }
        pad.OnPointerUp(e);
        Assert.True(pad.HasSignature);
        // The second Finalize click, now with a stroke on the pad, produces the report, which
        // AwaitReport then waits for.
        Do("click Finalize");
        AwaitReport();
    }

    void AwaitReport() =>
        Assert.True(Until(() => Instrument("PT-101").performedPDFCalibrations.Count == 1 && Directory.Exists(bucket) && Directory.GetFiles(bucket, "*.pdf", SearchOption.AllDirectories).Length == 1));

    /// <summary>The report's words and how many images it holds: the one PDF written under the instrument's client folder.</summary>
    string Report(out int images, out string path)
    {
        // The pattern "* _*.pdf" matches the report's "tag _ day" file name, and Single fails if
        // the folder holds more or fewer reports.
        path = Directory.GetFiles(Path.Combine(dataDir, "client", "ACME", "North", "Boiler", "PT-101"), "* _*.pdf", SearchOption.AllDirectories).Single();
        using var doc = PdfDocument.Open(path);
        // Images are counted over every page, so a signature or photographs on a later page still
        // count.
        images = doc.GetPages().Sum(p => p.GetImages().Count());
        return string.Join(" ", doc.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
    }

    [Fact]
    public void TransmitterCalibrationIsSavedWithItsRowsErrorsAndPassFail()
    {
        OpenNew("PT-101");
        Assert.Contains("(x) autofillOutputAsLeft", HostScreen.Render()); // the found readings fill the left ones below
        FillTransmitter("4.0", "8.1", "12.0", "16.3", "20.0");
        var row = Rows<GraphRowTransmitter>()[3];
        // Row 4 is the 75 % point: 750 of 0-1000 kPa, ideal 4 + 0.75 × 16 = 16 mA. The found 16.3
        // mA gives (16.3 − 4) / 16 × 1000 = 768.75 kPa and an error of 0.3 / 16 = 1.875 % of span,
        // shown as 1.87, which fails.
        Assert.Equal(("75.00", "750.00", "16.00", "768.75", "1.87", "Fail"),
            (row.inputPercentage.value.text, row.inputBar.value.text, row.idealMa.value.text, row.foundUnits.value.text, row.foundError.value.text, row.foundPass.value.text));
        Do("click SaveChanges");

        Assert.Contains("New calibration added", HostScreen.Render());
        Assert.False(ContextTarget.GetPanel<CreateCalibrationPanel>().Showing);
        var c = Assert.Single(Instrument("PT-101").performedTransmitterCalibrations);
        Assert.Equal(new[] { 4f, 8f, 12f, 16f, 20f }, c.values.Select(v => v.idealMa));
        Assert.Equal(new[] { true, true, true, false, true }, c.values.Select(v => v.foundPass));
        // The as-left reading copies the found 8.1 mA, so its error is 0.1 / 16 = 0.625 %, stored
        // as 0.63. Row 4's as-left also fails, like its found value.
        Assert.Equal((8.1f, 0.63f, false), (c.values[1].leftMA, c.values[1].leftError, c.values[3].leftPass));
        Assert.Equal(("0", "1000", "kPa", "mA", "Zero trimmed"), (c.baseObject.inputMin, c.baseObject.inputMax, c.baseObject.inputUnit, c.baseObject.outputUnit, c.baseObject.notes));
        Assert.Equal(new[] { "BEAMEX MC6" }, c.baseObject.testGearData.usedTestGear.Select(g => g.value));
        // One failing row is enough to mark the whole calibration failed.
        Assert.True(c.failCalibration);
    }

    [Fact]
    public void ControlValveCalibrationIsSavedWithPositionsAndStrokeTiming()
    {
        OpenNew("CV-201");
        // With up/down on, 4 points become 0, 50, 100, 50 %. Stroke timing records the typed open
        // and close times.
        Do("type calibrationPoints 4", "toggle onUpDownToggle", "toggle timing", "type valveStrokeOpen 12.5", "type valveStrokeClose 14");
        var rows = Rows<GraphRowControlValve>();
        var found = new[] { "0.2", "50.4", "100", "52" };
        for (int i = 0; i < rows.Length; i++) rows[i].foundPercentage.value.text = found[i];
        // Row 4 goes back down to 50 %: its input is 4 + 0.5 × 16 = 12 mA, and the found 52 % is 2
        // % of travel away, which fails.
        Assert.Equal(("50.00", "12.00", "2.00", "Fail"), (rows[3].idealPercentage.value.text, rows[3].inputValue.value.text, rows[3].foundError.value.text, rows[3].foundPass.value.text));
        Do("toggle loop", "click SaveChanges");

        var c = Assert.Single(Instrument("CV-201").performedControlValveCalibrations);
        Assert.Equal(new[] { 0f, 50f, 100f, 50f }, c.values.Select(v => v.inputPercentage));
        Assert.Equal(new[] { 0.2f, 50.4f, 100f, 52f }, c.values.Select(v => v.leftPercentage));
        Assert.Equal(new[] { true, true, true, false }, c.values.Select(v => v.foundPass));
        Assert.Equal((true, true, 12.5f, 14f, true, true), (c.upAndDown, c.timing, c.valveStrokeTimingOpen, c.valveStrokeTimingClose, c.failCalibration, c.cvLoop));
        Do("click addNewCalibration");   // the next calibration starts without this one's loop readings
        Assert.False(HostScreen.Find<UnityEngine.UI.Toggle>("loop").isOn);
    }

    [Fact]
    public void DigitalSwitchCalibrationIsSavedWithStatesAndChecks()
    {
        OpenNew("PS-301");
        Do("type calibrationPoints 7", "click N/O", "click HOLD LAST", "click autofill"); // 7 points: more than a switch has, held to 4
        var rows = Rows<GraphRowDigitalSwitch>();
        Assert.Equal(4, rows.Length);
        // The simulated states alternate, starting with pressure applied, and autofill marks every
        // found and left state as a pass.
        Assert.Equal(new[] { "Pressure Applied", "No Pressure", "Pressure Applied", "No Pressure" }, rows.Select(r => r.simulated.value.text));
        Assert.All(rows, r => Assert.Equal(("True", "True"), (r.foundPass.value.text, r.leftPass.value.text)));
        rows[1].foundLocal.toggle.isOn = true; // the switch stayed made with no pressure
        // Changing one found state re-judges only that row; its left state stays a pass, as the
        // saved values show.
        Assert.Equal("False", rows[1].foundPass.value.text);
        Do("click SaveChanges");

        var c = Assert.Single(Instrument("PS-301").performedDigitalSwitchCalibrations);
        Assert.Equal(("N/O", "HOLD LAST", true, true), (c.normalState, c.failState, c.loopCheck, c.failCalibration));
        Assert.Equal(new[] { "True", "False", "True", "True" }, c.values.Select(v => v.foundPass));
        Assert.Equal(new[] { "True", "True", "True", "True" }, c.values.Select(v => v.leftPass));
    }

    [Fact]
    public void ReopenedCalibrationIsUpdatedInPlaceOrLeftAsItWasOnDiscard()
    {
        OpenNew("PT-101");
        FillTransmitter("4.0", "12.1", "20.0");
        Do("click SaveChanges", "click rawDataButton");
        Assert.True(ContextTarget.GetPanel<CreateCalibrationPanel>().Showing);
        // Reopening refills the panel from the stored record, including the typed range and notes.
        Assert.Equal(("1000", "Zero trimmed"), (HostScreen.Find<TMP_InputField>("inputRangeMax").text, HostScreen.Find<TMP_InputField>("notes").text));
        // Stored floats come back without trailing zeros, so "4.0" reads "4".
        Assert.Equal(new[] { "4", "12.1", "20" }, Rows<GraphRowTransmitter>().Select(r => r.foundMa.value.text));
        Rows<GraphRowTransmitter>()[1].foundMa.value.text = "12.0";
        // The date is read day first, so 1\6\2025 is the 1st of June.
        Do("type nextCalibration", "type date 1\\6\\2025", "click SaveChanges");   // a cleared due interval keeps its months; a date typed with backslashes
        var c = Assert.Single(Instrument("PT-101").performedTransmitterCalibrations);
        // Saving a reopened calibration updates the same record instead of adding a second one, as
        // Assert.Single shows.
        Assert.Equal(new[] { 4f, 12f, 20f }, c.values.Select(v => v.foundMa));
        Assert.Equal((12, new DateTime(2025, 6, 1)), (c.baseObject.nextCalibrationDue, c.baseObject.date.Date));

        Do("click rawDataButton");
        Rows<GraphRowTransmitter>()[1].foundMa.value.text = "13";
        // Discarding asks first; Stay keeps the panel open with its unsaved edits.
        Do("type notes changed", "click DiscardChanges", "click Stay");
        Assert.True(ContextTarget.GetPanel<CreateCalibrationPanel>().Showing);
        Do("click DiscardChanges", "click Exit");
        Assert.False(ContextTarget.GetPanel<CreateCalibrationPanel>().Showing);
        // After Exit, the record keeps its last saved readings and notes, without the discarded 13
        // and note change.
        c = Assert.Single(Instrument("PT-101").performedTransmitterCalibrations);
        Assert.Equal(new[] { 4f, 12f, 20f }, c.values.Select(v => v.foundMa));
        Assert.Equal("Zero trimmed", c.baseObject.notes);
    }

    [Fact]
    public void FinalizeSignsAndWritesThePdfReportRecordsAndUploadsIt()
    {
        OpenNew("PT-101");
        FillTransmitter("4.0", "8.1", "12.0", "16.3", "20.0");
        Sign();

        Assert.False(ContextTarget.GetPanel<CreateCalibrationPanel>().Showing);
        var instrument = Instrument("PT-101");
        var c = Assert.Single(instrument.performedTransmitterCalibrations);
        var pdf = Assert.Single(instrument.performedPDFCalibrations);
        // The PDF record points to the calibration by ID and is typed as a calibration report.
        Assert.Equal((c.ID, PDFCalibrationDataObject.PDFType.Calibration), (pdf.boundCalibration, pdf.PDFValueType));
        // The upload path is the record's path made bucket-friendly by Util.s3FriendlyString,
        // under the inspec folder.
        Assert.True(File.Exists(Path.Combine(bucket, "inspec", Util.s3FriendlyString(pdf.localAndS3Path))));
        var text = Report(out int images, out string path);
        var day = c.Date.LocalDateTime.ToString("dd-MM-yyyy");
        // The report sits in a folder per day under the instrument's client path, and the hyphen
        // in PT-101 becomes an underscore in the file name.
        Assert.Equal(Path.Combine(dataDir, "client", "ACME", "North", "Boiler", "PT-101", day, $"PT_101 _ {day}.pdf"), path);
        Assert.Equal(Path.GetDirectoryName(path), Path.GetDirectoryName(pdf.localPath)); // the record names the report's folder
        Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(pdf.localPath)); // and its local file is the report
        // Each value must appear in the report text, including the failing row 4 and the passing
        // row 2 with their errors and results.
        foreach (var value in new[] { "PT-101", "ACME", "Boiler drum pressure", "0-1000 kPa", "BEAMEX MC6", "16.3 1.87 Fail", "8.1 0.63 Pass", "Zero trimmed", "EI Shared" })
            Assert.Contains(value, text);
        Assert.Equal(1, images); // the signature
    }

    [Fact]
    public void PhotographsAreCopiedUploadedSavedWithTheCalibrationAndInTheReport()
    {
        OpenNew("PT-101");
        FillTransmitter("4.0", "12.0", "20.0");
        var dir = Directory.CreateDirectory(Path.Combine(dataDir, "camera")).FullName;
        File.WriteAllBytes(Path.Combine(dir, "gauge.png"), new Texture2D(4, 2).EncodeToPNG());
        File.WriteAllBytes(Path.Combine(dir, "tag plate.jpg"), new Texture2D(3, 3).EncodeToJPG());
        Do("click Attach");
        SFB.StandaloneFileBrowser.Enqueue(Path.Combine(dir, "gauge.png"), Path.Combine(dir, "tag plate.jpg"));
        // The file browser returns the two queued paths when attachPhotograph opens it. The
        // rotation and comment go only to the tag-plate photo, as the expected tuples show.
        Do("click attachPhotograph", "click rotateRight", "type comment tag plate", "click Back", "click SaveChanges");

        var files = Instrument("PT-101").performedTransmitterCalibrations.Single().baseObject.attachedFileObjects;
        // The space in "tag plate.jpg" is dropped from the stored name, and one right turn is
        // stored as 90 degrees.
        Assert.Equal(new[] { ("gauge.png", 0f, null), ("tagplate.jpg", 90f, "tag plate") }, files.Select(f => (Path.GetFileName(f.urlLink), f.rotation, f.comment)));
        // Each photo is copied under the client folder and uploaded to the bucket under the same
        // relative link.
        Assert.All(files, f => Assert.True(File.Exists(Path.Combine(dataDir, "client", f.urlLink)) && File.Exists(Path.Combine(bucket, "inspec", f.urlLink))));

        Do("click rawDataButton", "click Attach");
        // Reopening the attach panel loads both stored photos again, together with the comment.
        Assert.Equal(2, ContextTarget.GetPanel<AttachPanel>().photoDatas.Count);
        Assert.Contains("{comment} = \"tag plate\"", HostScreen.Render());
        Do("click Back");
        Sign();
        Report(out int images, out _);
        Assert.Equal(3, images); // two photographs and the signature
    }

    [Fact]
    public void PreviousActivitiesFilterOpenOrDownloadThePdfAndDelete()
    {
        OpenNew("PT-101");
        FillTransmitter("4.0", "12.0", "20.0");
        var conductor = InspecRealm.instance.GetUsersBelongingToUserGroup().Single();
        // The signature is written straight into the conductor's user record, so Finalize can sign
        // with it without asking.
        InspecRealm.instance.CurrentRealm.Write(() => conductor.signatureData = new Texture2D(8, 4).EncodeToPNG()); // a signature on file (J37)
        Do("click Finalize"); // signed with it: no signature panel
        Assert.False(ContextTarget.GetPanel<SignaturePanel>().Showing);
        AwaitReport();
        var list = Scenes.Get<UIActionMenuPreviousCalibrations>();
        var row = Assert.Single(list.GetComponentsInChildren<UIActionMenuCalibration>());
        Assert.Equal("CALIBRATION", row.titleObject.text);
        Do("click CHECKSHEETS");
        // The CHECKSHEETS filter hides the calibration row; the CALIBRATIONS filter brings it
        // back.
        Assert.Empty(list.GetComponentsInChildren<UIActionMenuCalibration>());
        Assert.Contains("NO PREVIOUS ACTIVITIES", HostScreen.Render());
        Do("click CALIBRATIONS");
        Assert.Single(list.GetComponentsInChildren<UIActionMenuCalibration>());

        var pdf = Instrument("PT-101").performedPDFCalibrations.Single();
        var viewer = ContextTarget.GetPanel<ViewPDFPanel>().GetComponentInChildren<Paroxe.PdfRenderer.PDFViewer>(true);
        Do("click pdfButton"); // just signed: opens from its local file
        Assert.True(ContextTarget.GetPanel<ViewPDFPanel>().Showing);
        Assert.Equal((pdf.localPath, 1), (viewer.FilePath, viewer.PageCount));
        Do("click Back");
        File.Delete(pdf.localPath); // as on another machine: fetched from the bucket first
        Do("click CALIBRATIONS", "click pdfButton");
        // With the local copy gone, the first click starts a fetch from the bucket instead of
        // showing the viewer.
        Assert.False(ContextTarget.GetPanel<ViewPDFPanel>().Showing);
        Assert.True(Until(() => pdf.fileExistsLocally));
        // The extra frames let the download finish before the button is clicked again.
        EngineLoop.RunFrames(30);
        Do("click pdfButton");
        Assert.True(ContextTarget.GetPanel<ViewPDFPanel>().Showing);
        Do("click Back");

        // The button is found among inactive children and invoked directly, because it is not
        // shown on screen.
        Scenes.Get<UIActionMenuCalibration>().GetComponentsInChildren<UnityEngine.UI.Button>(true).Single(b => b.name == "deleteButton").onClick.Invoke(); // hidden: no person reaches it
        EngineLoop.RunFrames(5);
        Assert.Empty(Instrument("PT-101").performedTransmitterCalibrations);
        // The calibration itself is gone, but one row is still listed, now titled IMPORTED
        // CALIBRATION.
        Assert.Equal("IMPORTED CALIBRATION", Assert.Single(list.GetComponentsInChildren<UIActionMenuCalibration>()).titleObject.text);
    }

    [Fact]
    public void RowErrorAndPassFailFollowSightGaugeMaxErrorAndReverseActing()
    {
        OpenNew("PT-101");
        Do("type calibrationPoints 5", "type inputRangeMax 1000", "toggle sightGauge");
        var row = Rows<GraphRowTransmitter>()[1];
        // At 25 % of 0-1000 the ideal is 250, in input units rather than mA.
        Assert.Equal("250.00", row.idealMa.value.text); // a sight gauge reads in input units: the ideal is 25 % of 0-1000
        row.foundMa.value.text = "260";
        Assert.Equal(("-1.00", "Pass"), (row.foundError.value.text, row.foundPass.value.text)); // % of the input span, at the limit
        row.foundMa.value.text = "265";
        // A reading of 265 is 15 / 1000 = 1.5 % off, over the 1 % that 260 reached, so it fails
        // until the limit is raised to 2.
        Assert.Equal(("-1.50", "Fail"), (row.foundError.value.text, row.foundPass.value.text));
        Do("type maxPermissableError 2");
        Assert.Equal("Pass", row.foundPass.value.text);

        Do("click DiscardChanges", "click Exit", "click CV-201", "click addNewCalibration", "type calibrationPoints 5", "toggle reverseActing");
        var rows = Rows<GraphRowControlValve>();
        // Reverse acting turns the ideal positions around: 5 points run from 100 down to 0 in
        // steps of 25.
        Assert.Equal(new[] { "100.00", "75.00", "50.00", "25.00", "0.00" }, rows.Select(r => r.idealPercentage.value.text));
        rows[1].foundPercentage.value.text = "76.5";
        Assert.Equal(("1.50", "Fail"), (rows[1].foundError.value.text, rows[1].foundPass.value.text)); // a valve's error is in % of travel
        rows[1].inputPercentage.value.text = "30"; // typed, a percentage gives the cells a built row has: 4-20 mA in, the % as ideal
        // A typed 30 % gives 4 + 0.3 × 16 = 8.8 mA, and the ideal becomes 30 %.
        Assert.Equal(("8.80", "30.00"), (rows[1].inputValue.value.text, rows[1].idealPercentage.value.text));
        rows[1].inputPercentage.value.text = ""; // cleared, it counts as 0
        Assert.Equal(("4.00", "0.00"), (rows[1].inputValue.value.text, rows[1].idealPercentage.value.text));
    }

    [Theory]
    [InlineData(5, false, new[] { 0f, 25f, 50f, 75f, 100f })]
    [InlineData(1, false, new[] { 0f })]
    [InlineData(0, false, new float[0])]
    [InlineData(4, true, new[] { 0f, 50f, 100f, 50f })]
    [InlineData(5, true, new[] { 0f, 50f, 100f, 50f, 0f })]
    [InlineData(6, true, new[] { 0f, 33.33f, 66.67f, 100f, 66.67f, 33.33f })]
    [InlineData(1, true, new[] { 0f })]
    public void CalibrationPointsAreEvenOverTheSpanOrUpThenDown(int count, bool upDown, float[] expected)
    {
        // Standard points are spread evenly at 100 / (count − 1) apart. Up/down points climb to
        // 100 in count / 2 + 1 points, then step back down: 6 points give 0, 33.33, 66.67, 100 and
        // then 66.67, 33.33. A single point is just 0, and zero points give an empty list.
        var points = upDown ? XCalibration.GetUpDownCalibrationPoints(count) : XCalibration.GetStandardCalibrationPoints(count);
        // Rounding to two places lets the thirds compare equal to 33.33 and 66.67.
        Assert.Equal(expected, points.Select(p => MathF.Round(p, 2)));
    }

    [Fact]
    public void CsvColumnsReadEachModesFieldsThenItsBaseRecord()
    {
        var b = new BaseCalibrationDataObject { inputMin = "0", inputMax = "1000", inputUnit = "kPa", notes = "drift, re-zeroed", failOutput = "Fail High" };
        var t = new TransmitterCalibrationDataObject { baseObject = b, zeroAdjusted = true };
        t.values.Add(new GraphRowTransmitterDataObject { leftPass = false });
        var v = new ControlValveCalibrationDataObject { baseObject = b, upAndDown = true };
        v.values.Add(new GraphRowControlValveDataObject { leftPass = true });
        var d = new DigitalSwitchCalibrationDataObject { baseObject = b, normalState = "N/C" };
        d.values.Add(new GraphRowDigitalSwitchDataObject { foundPass = "False" });
        // A column is read by field name through FileCreationCSVDataValue for the concrete
        // calibration type, as the CSV export does.
        string Column(ICalibrationDataObject c, string field) => new FileCreationCSVDataValue(field, c.GetType()).GetValue(c, null);

        // The input signal joins min, max and unit; the comma in the notes becomes a hyphen so the
        // value stays in one CSV column; an unknown field reads "-". The failing left value marks
        // the transmitter failed.
        Assert.Equal(new[] { "True", "0-1000 kPa", "True", "drift- re-zeroed", "-" }, new[] { "zeroAdjusted", "inputSignal", "failCalibration", "notes", "nonesuch" }.Select(f => Column(t, f)));
        Assert.Equal(new[] { "True", "0-1000 kPa", "False", "-" }, new[] { "upAndDown", "inputSignal", "failCalibration", "nonesuch" }.Select(f => Column(v, f)));
        // A digital switch has no input signal, so it reads "-". Its found "False" marks the
        // calibration failed.
        Assert.Equal(new[] { "N/C", "-", "True" }, new[] { "normalState", "inputSignal", "failCalibration" }.Select(f => Column(d, f)));
    }
}
