// PDF certificates (J30-J32): attach to the selected instrument, bulk import with the parser, export a
// stored one; and the rules they rest on (dates in names and text, the tag match, the record's key).
using System;
using System.IO;
using System.Linq;
using Bitsplash.DatePicker;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PdfTests : SceneTest
{
    static Realms.Realm Realm => InspecRealm.instance.CurrentRealm;
    static string Bucket => SquareBeam.AWS.S3.S3API.RootFolder;
    public PdfTests() => Environment.SetEnvironmentVariable("INSPEC_S3_DIR", Path.Combine(dataDir, "s3")); // this test's own bucket
    /// <summary>
    /// Environment variables are process-wide, so the bucket folder is cleared before the next
    /// test.
    /// </summary>
    public override void Dispose() { Environment.SetEnvironmentVariable("INSPEC_S3_DIR", null); base.Dispose(); }

    static T Field<T>(object o, string name) => SettingsTests.Field<T>(o, name);
    static void Click(Component c) => SettingsTests.Click(c);

    /// <summary>A one-page PDF with the lines given, made with PDFsharp.</summary>
    string Pdf(string name, params string[] lines)
    {
        // Every input lives under "in". The export test reads PT101.pdf from there.
        var path = Path.Combine(dataDir, "in", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        var doc = new PdfDocument();
        using (var g = XGraphics.FromPdfPage(doc.AddPage()))
            for (int i = 0; i < lines.Length; i++) g.DrawString(lines[i], new XFont("Arial", 12), XBrushes.Black, 50, 60 + 20 * i);
        doc.Save(path);
        return path;
    }

    static InstrumentObject Instrument(string tag, string plant = "Boiler House") =>
        new InstrumentObject { clientIdentifier = "Acme", siteIdentifier = "Hamilton", plantIdentifier = plant, tagIdentifier = tag, isActive = true };

    /// <summary>J1, the instruments stored, and the plant's asset list open with the first one selected.</summary>
    InstrumentObject[] StartWith(params InstrumentObject[] instruments)
    {
        StartToSearch();
        foreach (var i in instruments) InspecRealm.instance.AddInstrumentToRealm(i);
        // Client, site and plant are bound in that order, and the frames let the asset list build
        // before its row is clicked.
        SystemState.OnDomainUpdated("Acme", SystemState.Position.Open);
        SystemState.OnDomainUpdated("Hamilton", SystemState.Position.Site);
        SystemState.boundValues[SystemState.Position.Plant] = "Boiler House";
        SystemState.OnDomainUpdated("Boiler House", SystemState.Position.Plant);
        EngineLoop.RunFrames(3);
        // The first instrument must be in Boiler House, or no row matches and First throws.
        Click(Constants.instance.searchPanelListAdapter.GetComponentsInChildren<UIAssetSelector>().First(r => r.boundInstrumentObject.ID == instruments[0].ID));
        return instruments;
    }

    [Fact]
    public void AttachTwoCertificatesDatedFromTheirNamesToTheSelectedInstrument()
    {
        var pt = StartWith(Instrument("PT-101"))[0];
        var a = Pdf("PT101_12-03-2024.pdf", "Calibration certificate PT-101");
        var b = Pdf("PT101 cal 2024_05_06.pdf", "Calibration certificate PT-101");
        Click(Field<Button>(ContextTarget.GetPanel<SearchPanel>().assetInspectionTag, "attachCalibration"));
        var panel = ContextTarget.GetPanel<AttachPDFPanel>();
        Assert.True(panel.Showing);
        StandaloneFileBrowser.Enqueue(a, b, Pdf("wrong file.pdf"));
        Click(Field<Button>(panel, "attachPDFS"));
        // Index 2 is the third file picked, the wrong one.
        Click(panel.createdAttachments[2].removeEntry);                      // picked by mistake
        // "12-03-2024" reads day first, giving 12 March. "2024_05_06" reads year first, giving 6
        // May.
        Assert.Equal(new[] { new DateTime(2024, 3, 12), new DateTime(2024, 5, 6) }, panel.createdAttachments.Select(r => r.date));
        Click(panel.createdAttachments[1].button);
        // A date picked by hand replaces the one read from the name.
        Field<DatePickerSettings>(panel, "datepicker").Content.Click(new DateTime(2024, 5, 7));
        Assert.Equal(new DateTime(2024, 5, 7), panel.createdAttachments[1].date);
        Click(Field<Button>(panel, "uploadPDFS"));
        Assert.True(Until(() => !panel.Showing));
        var records = Realm.Find<InstrumentObject>(pt.ID).performedPDFCalibrations.OrderBy(r => r.Date).ToList();
        // The folder takes the date as set, 07-05-2024. The file name keeps its own digits, with
        // spaces and dashes turned to underscores: "PT101 cal 2024_05_06.pdf" becomes
        // "PT101_cal_2024_05_06.pdf".
        Assert.Equal(new[] { "Acme/Hamilton/Boiler House/PT-101/12-03-2024/PT101_12_03_2024.pdf", "Acme/Hamilton/Boiler House/PT-101/07-05-2024/PT101_cal_2024_05_06.pdf" },
            records.Select(r => r.localAndS3Path));
        Assert.Equal(2, ContextTarget.GetPanel<SearchPanel>().assetInspectionTag.previousCalibrations.GetComponentsInChildren<UIActionMenuCalibration>().Length);
        foreach (var (record, source) in records.Zip(new[] { a, b }))
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Directory.GetFiles(Bucket, Path.GetFileName(record.localAndS3Path), SearchOption.AllDirectories).Single()));
    }

    [Fact]
    public void BulkImportLinksFilesNamedWithATagAndLeavesTheRestOut()
    {
        var (pt, lt) = (Instrument("PT-101"), Instrument("LT200", "Cooling Tower"));
        StartWith(pt, lt);
        var files = new[]
        {
            Pdf("pt101_cert.pdf", "Certificate of calibration", "Date 12 Oct 2024"),
            Pdf("LT200 20-01-2025.pdf", "Level transmitter", "Calibrated January 20, 2025"),
            Pdf("unknown_1-2-2025.pdf", "No such tag"),
        };
        Click(SettingsTests.Toolbar(ContextOptions.ContextOption.BulkFileManager).button);
        var dialog = UnityEngine.Object.FindObjectOfType<StoreFilesAddFileDialog>();
        Assert.True(B83.Win32.UnityDragAndDropHook.Drop(files));
        EngineLoop.RunFrames(3);
        Assert.Equal("2/3 FILES READY FOR UPLOAD", Field<TMP_Text>(dialog, "countText").text);
        var preview = UnityEngine.Object.FindObjectOfType<PDFPreviewDetail>();
        Assert.Equal("IMPORT PDF PREVIEW", Field<TMP_Text>(preview, "title").text);
        // The preview path is client, plant and tag, without the site, separated by backslashes.
        Assert.Equal("Acme\\Boiler House\\PT-101\\", Field<TMP_InputField>(preview, "clientDetail").text);
        Assert.Equal(files[0], UnityEngine.Object.FindObjectOfType<Paroxe.PdfRenderer.PDFViewer>().FilePath);
        Click(Field<Button>(preview, "next"));
        // The second "next" reaches the third file, which names no known tag.
        Click(Field<Button>(preview, "next"));
        Assert.Equal("NON-VIABLE PDF", Field<TMP_Text>(preview, "title").text);
        Click(Field<Button>(dialog, "uploadFilesButton"));
        Assert.True(Until(() => Field<TMP_Text>(dialog, "countText").text == "UPLOAD PROCESS COMPLETED"));
        Assert.Equal("PDFs added", Field<TMP_Text>(ToastPanel.instance, "toast").text);
        // "pt101_cert" matches PT-101 despite the case and the missing dash. The date comes from
        // the text, because the name has none.
        Assert.Equal(new DateTime(2024, 10, 12), Realm.Find<InstrumentObject>(pt.ID).performedPDFCalibrations.Single().Date.Date);
        Assert.Equal(new DateTime(2025, 1, 20), Realm.Find<InstrumentObject>(lt.ID).performedPDFCalibrations.Single().Date.Date);
        // Only the two matched files reach the bucket, and each keeps the case of its name.
        Assert.Equal(new[] { "LT200_20_01_2025.pdf", "pt101_cert.pdf" }, Directory.GetFiles(Bucket, "*.pdf", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n));
    }

    [Fact]
    public void ExportCopiesTheStoredFileUnderAFreeNameDownloadingItFirst()
    {
        var pt = StartWith(Instrument("PT-101"))[0];
        var record = new PDFCalibrationDataObject(pt, new DateTime(2024, 3, 12), Pdf("PT101.pdf", "Certificate"));
        var upload = new UploadS3ResponseContainer();
        // The upload goes under the record's key, so the export has something to download.
        AWSBucket.instance.StartCoroutine(AWSBucket.instance.UploadFile(Path.Combine(dataDir, "in", "PT101.pdf"), record.localAndS3Path, upload));
        Assert.True(Until(() => upload.response != null));
        Realm.Write(() => pt.performedPDFCalibrations.Add(record));
        var outDir = Directory.CreateDirectory(Path.Combine(dataDir, "out")).FullName;
        var creator = Constants.instance.pdfCreator;
        Assert.False(record.fileExistsLocally);
        // The export file is named from the tag, with its dash turned to an underscore, and the
        // date. A second export of the same record adds " (1)".
        Assert.Equal("", creator.ExportPDF(record, outDir));                  // not local: downloaded, then copied
        Assert.True(Until(() => File.Exists(Path.Combine(outDir, "PT_101 _ 12-03-2024.pdf"))));
        Assert.Equal("", creator.ExportPDF(record, outDir));                  // local now: copied under a free name
        Assert.True(File.Exists(Path.Combine(outDir, "PT_101 _ 12-03-2024 (1).pdf")));
        var missing = new PDFCalibrationDataObject(pt, new DateTime(2024, 4, 1), "gone.pdf");
        Realm.Write(() => pt.performedPDFCalibrations.Add(missing));
        // A record found neither locally nor in the bucket writes nothing.
        creator.ExportPDF(missing, outDir);                                    // not in the bucket either
        EngineLoop.RunFrames(30);
        Assert.Equal(2, Directory.GetFiles(outDir).Length);
    }

    [Theory]
    [InlineData("/data/12-12-2020/PT101_12-03-2024.pdf", true, 2024, 3, 12)]   // only the name is read
    [InlineData("/data/12-12-2020/FT9 2024_05_06.pdf", true, 2024, 5, 6)]
    [InlineData("C:/in/LT 5-6-24.pdf", true, 2024, 6, 5)]                      // d-M-yy
    [InlineData("FT9 06_05_2024.pdf", true, 2024, 5, 6)]                       // dd_MM_yyyy
    [InlineData("Calibrated on 3 Feb 2025 by us", false, 2025, 2, 3)]
    [InlineData("Due: March 9, 2026", false, 2026, 3, 9)]
    [InlineData("Issued 12 October 2024", false, 2024, 10, 12)]
    [InlineData("no date here.pdf", true, 0, 0, 0)]                           // today
    public void DatesAreFoundInNamesAndText(string text, bool inPath, int y, int m, int d)
    {
        // A year of 0 means no date was found, which gives today. Only the date part is compared.
        var expected = y == 0 ? DateTime.Today : new DateTime(y, m, d);
        Assert.Equal(expected, ParserPDF.FindDateTimeInText(text, inPath).Date);
    }

    [Fact]
    public void TagMatchIgnoresCaseAndPunctuationAndTheRecordKeyFollowsTheInstrument()
    {
        StartToSearch();
        var a = new InstrumentObject { clientIdentifier = "Acme Co", siteIdentifier = "Hamilton", plantIdentifier = "Plant (A)", tagIdentifier = "PT-101" };
        InspecRealm.instance.AddInstrumentToRealm(a);
        InspecRealm.instance.AddInstrumentToRealm(Instrument("pt 101"));
        var search = UnityEngine.Object.FindObjectOfType<InstrumentSearch>();
        Assert.True(search.Query("pt101"));
        // Both "PT-101" and "pt 101" match once case and punctuation are ignored.
        Assert.Equal(2, search.FetchObject("P.T_101").Count);
        // A longer tag does not match, so this is not a prefix match.
        Assert.False(search.Query("PT-1010"));
        var record = new PDFCalibrationDataObject(a, new DateTime(2024, 3, 12), "/in/My Cert (v2).pdf");
        // The key keeps spaces and parentheses in its folders. The file name has spaces and
        // punctuation turned to underscores: "My Cert (v2).pdf" becomes "My_Cert__v2_.pdf".
        Assert.Equal("Acme Co/Hamilton/Plant (A)/PT-101/12-03-2024/My_Cert__v2_.pdf", record.localAndS3Path);
        // The local path also strips spaces and punctuation from the folders: "Acme Co" becomes
        // "AcmeCo" and "Plant (A)" becomes "PlantA", while the tag keeps its dash.
        Assert.Equal(Path.Combine(Constants.clientLocation, "AcmeCo", "Hamilton", "PlantA", "PT-101", "12-03-2024", "My_Cert__v2_.pdf"), record.localPath);
    }
}
