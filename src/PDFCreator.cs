using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Drawing;
using XFontStyle = PdfSharp.Drawing.XFontStyleEx; // PDFsharp 6 renamed the 1.5 font-style enum
using PdfSharp.Pdf;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using Realms;
using Image = UnityEngine.UI.Image;
using System.Threading;

/// <summary>
/// Unity component that lays out calibration and check-sheet reports with PDFsharp, saves them
/// under Constants.clientLocation, records them against the instrument in Realm and uploads them.
/// PDF work runs only on Windows; other platforms only queue a job.
/// </summary>
public class PDFCreator : SerializedMonoBehaviour
{
    [SerializeField] private Texture2D texture;
    [SerializeField] private Sprite cynotiaLogo;
    [SerializeField] private Sprite checkboxEmpty;
    [SerializeField] private Sprite checkboxTick;
    [SerializeField] private CheckSheetScriptable ha;
    [SerializeField] private CheckSheetScriptable loop;
    /// <summary>
    /// Static copies of the checkbox sprites so static helpers can reach them without a PDFCreator
    /// reference. They are set in OnValidate and again in Start.
    /// </summary>
    public static Sprite static_checkboxEmpty;
    public static Sprite static_checkboxTick;
    

    private string defaultOutputDirectoy = Constants.pdfLocation;
    /// <summary>
    /// Running vertical cursor on the current page. Layout helpers advance it, and every sequence
    /// resets it to 0 before drawing the first page header.
    /// </summary>
    [SerializeField] public  float yPoint = 20;

    public Dictionary<Type, CheckSheetScriptable> checksheetsByRealmObject;
    /// <summary>
    /// Keyed by the sheetType string of a CheckSheetWindowPair, because those generic sheets share
    /// one Realm type and can't be told apart by GetType.
    /// </summary>
    [SerializeField] public Dictionary<string, CheckSheetScriptable> genericPermutationsByRealmObject;

    private void OnValidate()
    {
        static_checkboxEmpty = checkboxEmpty;
        static_checkboxTick = checkboxTick;
    }

    private void Start()
    {
        // pdfRuntime and PDFCreatorUtilities.pdf are only set on Windows, so gfx, page and pages
        // are unusable elsewhere.
        if (CanPerformPDFPrintJob())
        {
            pdfRuntime = new PDFRuntime(this);
            PDFCreatorUtilities.pdf = this;
            static_checkboxEmpty = checkboxEmpty;
            static_checkboxTick = checkboxTick;

        }
    }

    public PdfSharp.Drawing.XGraphics gfx => pdfRuntime.Graphics;
    /// <summary>
    /// Always the last page added, so anything drawn through page goes onto the newest page after
    /// an AddPage.
    /// </summary>
    public PdfPage page => pdfRuntime.pages[pdfRuntime.pages.Count-1];
    public List<PdfPage> pages
    {
        get => pdfRuntime.pages;
        set => pdfRuntime.pages = value;
    }

    public PDFRuntime pdfRuntime;

    /// <summary>
    /// Chooses the layout scriptable for a sheet. Both dictionary lookups throw
    /// KeyNotFoundException if the sheet type or Realm type has no entry.
    /// </summary>
    public CheckSheetScriptable GetScriptable(RealmObject r)
    {
        if (r is CheckSheetWindowPair p)
        {
            // A pair may have no conductor set, so the log tolerates a missing conductor.
            Debug.Log(p.sheetType + " " + p.baseData?.calibrationConductedBy?.fullName);
            return genericPermutationsByRealmObject[p.sheetType];
        }

        return checksheetsByRealmObject[r.GetType()];
    }


    public string CreatePDF(ICalibrationDataObject calibration, string path,
        List<TMP_Dropdown> formatSelectors = null)
    {
        // Instrument is looked up from the calibration, and an empty signature array is passed.
        // affixAndUpload is false, so this overload only writes the file and never records or
        // uploads it.
        return CreatePDF(calibration, InspecRealm.instance.FindParentInstrument(calibration), new byte[]{}, path,false, formatSelectors, true);
    }

    /// <summary>
    /// Exports a PDF either from local storage or by downloading it with given ICalibrationDataObject and export path.
    /// </summary>
    /// <param name="calibration">The calibration data object containing information about the PDF.</param>
    /// <param name="path">The file path where the exported PDF should be saved.</param>
    /// <returns>
    /// A string indicating the result of the export operation:
    /// - If successful, or if a download was started, returns an empty string.
    /// - If the file format is invalid, returns "Invalid File Format".
    /// - If the download is unsuccessful, returns "Unable to download pdf".
    /// - If there's an error copying the file, returns the error message.
    /// </returns>
    public string ExportPDF(ICalibrationDataObject calibration, string path, string s3downloadparam="", List<TMP_Dropdown> formatSelectors = null)
    {
        // Checks if calibration is of form PDFCalibrationDataObject 
        if (calibration is PDFCalibrationDataObject pdf)
        {
            // A non-empty s3downloadparam means this is the re-entry after a failed download, so
            // its text is returned as the error. Callers making a first call must leave it empty,
            // or the export is skipped.
            if (!string.IsNullOrEmpty(s3downloadparam))
            {
                Debug.Log("Download unsuccessful, bailing");
                return s3downloadparam;
            }

            Debug.Log("Format selectors " + (formatSelectors != null));
            if (pdf.fileExistsLocally)
            {
                try
                {
                    // Handling if PDF exists in local storage

                    var instrument = InspecRealm.instance.FindParentInstrument(calibration);
                    string tagIdentifier = Util.SanitizeFileName(instrument.tagIdentifier);
                    // With no selectors the name is "<tag> _ <date>.pdf", the same default
                    // CreatePDFSequence uses, so exported copies match saved ones.
                    string filename = formatSelectors != null ? BuildOutputFilename(calibration, formatSelectors, instrument) : $"{tagIdentifier} _ {Util.ToAWSFormat(calibration.Date)}.pdf";

                    string destinationPath = Path.Combine(path, filename);
                    
                    if (File.Exists(destinationPath))
                    {
                        Debug.LogWarning("File already exists. Renaming new file: " + destinationPath);
                        int i = 1;
                        string fileNameNoExt = Path.GetFileNameWithoutExtension(filename);
                        string fileExt = Path.GetExtension(filename);
                        string originalDirectory = Path.GetDirectoryName(destinationPath);
                        string tempFileName;
                        // Appends " (1)", " (2)" and so on until a free name is found. For
                        // example, "A _ d.pdf" becomes "A _ d (1).pdf", so an existing export is
                        // never overwritten.
                        do
                        {
                            tempFileName = string.Format("{0} ({1}){2}", fileNameNoExt, i, fileExt);
                            destinationPath = Path.Combine(originalDirectory, tempFileName);
                            i++;
                        }
                        while (File.Exists(destinationPath));
                        filename = tempFileName;
                    }
                    File.Copy(pdf.localPath, destinationPath);
                    Debug.Log("File copied successfully to " + destinationPath);
                    return ""; // success case ✨
                }
                catch (Exception e)
                {
                    Debug.LogError("Error copying file: " + e.Message); // failure case :(
                    return e.Message; 
                }
            }
            else
            {
                // if For whatever reason the file isn't local, download it (if we have internet)
               AWSBucket.instance.DownloadPDFObject(pdf, 
                        progress =>
                        {
                            Debug.Log($"Download progress: {progress}");
                        },
                        (success, exception) =>
                        {
                            HandleDownloadCompletion(success, exception, path, pdf, formatSelectors); 
                        });
                return "";
            }
        }
        return "Invalid File Format";
    }


    private void HandleDownloadCompletion(bool success, Exception exception, string path, PDFCalibrationDataObject o, List<TMP_Dropdown> formatSelectors = null)
    {
        // Re-enters ExportPDF with the error text when the download failed or left no local file,
        // so the export stops instead of downloading again; on success the local file is copied.
        string result = ExportPDF(o, path, success && o.fileExistsLocally ? "" : "Unable to download pdf", formatSelectors);
        if (!string.IsNullOrEmpty(result))
        {
            Debug.LogError("Export failed: " + result);
        }
    }

    // Creates a PDF from the passed in check sheet
    internal void CreatePDF(ICheckSheetCommonObject currentCheckSheet, InstrumentObject instrumentObject,
        byte[] signature, bool createJob = true, JobStatusUpdater updater = null)
    {
        Debug.Log("Creating checksheet common");
        StartCoroutine(OneAtATime(CreatePDFSequence(currentCheckSheet, instrumentObject, signature, createJob, updater)));
    }

    bool creatingPDF;

    // Every sequence draws through the one pdfRuntime and yPoint, so a PDF waits for the one before it.
    private IEnumerator OneAtATime(IEnumerator sequence)
    {
        while (creatingPDF) yield return null;
        creatingPDF = true;
        yield return StartCoroutine(sequence);
        creatingPDF = false;
    }
    
    // Creates a PDF from the parsed in ICheckSheetCommonObject
    private IEnumerator CreatePDFSequence(ICheckSheetCommonObject currentCheckSheet, InstrumentObject instrumentObject,
        byte[] signature, bool createJob = true, JobStatusUpdater updater = null)
    {
        Debug.Log("Creating checksheet common");
        if (!CanPerformPDFPrintJob())
        {
            // the framework only works on Windows, so create a job only and quit.
            if (createJob)
            {
                JobController.instance.CreateJob(currentCheckSheet, instrumentObject, signature);
            }
            yield break;
        }

        if (updater != null)
        {
            updater.UpdateStatus("Creating PDF");
        }

        // Each run builds a new PDFRuntime, which replaces the shared page list and graphics that
        // every helper draws through; OneAtATime keeps runs from overlapping.
        pdfRuntime = new PDFRuntime(this);
        pdfRuntime.SetupPersistants(instrumentObject.tagIdentifier, currentCheckSheet.Date, instrumentObject.clientIdentifier,
            "INSPECTION CHECKS", signature);

        // pages[Count-1] is the page the constructor already added, so this adds that same page a
        // second time. As a result pages.Count starts at 2.
        pages.Add(page); // add first page.
        XFont defaultFont = new XFont("Verdana", 20, XFontStyle.Bold);

        yPoint = 0;
        float oldYPoint = PDFCreatorUtilities.CreateCompass(this, instrumentObject.tagIdentifier,
            Util.ToLocalDate(currentCheckSheet.Date, false), instrumentObject.clientIdentifier, "Page 1");
        // CreateCompass returns the height it used. The cursor is reset and moved below it, and 15
        // is the fixed gap before the next element.
        yPoint = 0;
        yPoint += oldYPoint;
        yPoint += 15; // magick - gap to next element

        PDFCreatorUtilities.CreateSpacer(this, 7);
        string heading = currentCheckSheet.HumanReadableName().ToUpper();

        RealmObject realmObjectTarget = currentCheckSheet as RealmObject;
        if (realmObjectTarget is CheckSheetWindowPair casp)
        {
            // Generic pair sheets use their sheetType as the heading instead of HumanReadableName.
            heading = casp.sheetType;
        }
        PDFCreatorUtilities.CreateBillboard(this, "E&I", instrumentObject.clientIdentifier, heading.ToUpper(),
            "CHECKSHEET");
        PDFCreatorUtilities.CreateSpacer(this, 7);

        // Read data; changes based on checksheet type
        yield return StartCoroutine(PDFInstrumentUtility.ReadPDFValues(currentCheckSheet,
            this,
                GetScriptable(realmObjectTarget),
            instrumentObject, 0.35f, signature));

        // Pair sheets skip the "Calibration Conducted by" block here.
        if (!(realmObjectTarget is CheckSheetWindowPair))
        {
            PDFCreatorUtilities.CreateHeader(this, "Calibration Conducted by:");
            PDFCreatorUtilities.CalibrationConductionDetails(this, currentCheckSheet.baseData.calibrationConductedBy.fullName,
                currentCheckSheet.baseData.date, signature, cynotiaLogo);
        }

        // Output this to a location
        int numRetries = 3;
        // Folder is client/site/plant/tag/<sheet date>. Only the tag is sanitised for the file
        // name. Identifiers go into the path unchanged.
        string path = System.IO.Path.Combine(Constants.clientLocation, instrumentObject.clientIdentifier,
            instrumentObject.siteIdentifier, instrumentObject.plantIdentifier, instrumentObject.tagIdentifier,
            Util.ToAWSFormat(currentCheckSheet.Date.Date.ToLocalTime()));
        string sanitsedTag= Util.SanitizeFileName(instrumentObject.tagIdentifier);
        string filename = Path.Combine(path ,
            $"{sanitsedTag} _{currentCheckSheet.GetType()}_ {Util.ToAWSFormat(currentCheckSheet.Date)}.pdf");
        
        if (!Directory.Exists(Path.GetDirectoryName(filename)))
        {
            Debug.Log("Directory not found. Creating directory: " + Path.GetDirectoryName(filename));
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
        }
        

            // Up to 3 save attempts, 500 ms apart. Thread.Sleep blocks Unity's main thread during
            // each wait. After the last IOException the PDF is dropped without notice.
            while (numRetries > 0)
            {
                try
                {
                    if (File.Exists(filename))
                    {
                        Debug.LogWarning("File already exists. Renaming new file: " + filename);
                        int i = 1;
                        string tempFilename = filename;
                        while (File.Exists(tempFilename))
                        {
                            tempFilename = Path.Combine(Path.GetDirectoryName(filename),
                                Path.GetFileNameWithoutExtension(filename) + $" ({i})" + Path.GetExtension(filename));
                            i++;
                        }
                        filename = tempFilename;
                    }
                    pdfRuntime.document.Save(filename);
                    Debug.Log("Successfully saved PDF to: " + filename);
                    // The upload starts only after a successful save, so a PDF that could not be
                    // saved is never recorded against the instrument.
                    StartCoroutine(UploadCheckSheetPDF(instrumentObject, currentCheckSheet, filename, updater));
                    break;
                }
                catch (IOException e)
                {
                    Debug.LogError("IO Exception encountered while saving PDF: " + e.Message);
                    numRetries--;
                    if (numRetries == 0)
                    {
                        Debug.LogError("Exhausted retries. Unable to save PDF.");
                        break;
                    }
                    Thread.Sleep(500);
                }
            }

    }

    // Builds the file a PDF will be saved as, using the output format settings provided by the client
    private string BuildOutputFilename(ICalibrationDataObject calibration, List<TMP_Dropdown> formatSelectors, InstrumentObject instrument = null)
    {
        StringBuilder fileNameBuilder = new StringBuilder();

        foreach (TMP_Dropdown selector in formatSelectors)
        {
            // Parse the selection in the dropdown into the type_format of that field
            Util.OutputFormats formatSelection;
            // Dropdown text must match an Util.OutputFormats name exactly. Text that doesn't parse
            // adds neither a field nor a separator.
            if (Enum.TryParse(selector.options[selector.value].text, out formatSelection))
            {
                // Depending on the selection, insert the corresponding variable into the filename
                switch (formatSelection)
                {
                    case Util.OutputFormats.YYYYMMDD:
                        fileNameBuilder.Append(calibration.Date.LocalDateTime.ToString("yyyy-MM-dd"));
                        break;
                    case Util.OutputFormats.DDMMYYYY:
                        fileNameBuilder.Append(calibration.Date.LocalDateTime.ToString("dd-MM-yyyy"));
                        break;
                    case Util.OutputFormats.tag:
                        // Unlike the other cases there is no null check here, so the tag format
                        // needs an instrument.
                        fileNameBuilder.Append(Util.SanitizeFileName(instrument.tagIdentifier));
                        break;
                    case Util.OutputFormats.owner:
                        if (instrument != null)
                        {
                            fileNameBuilder.Append(Util.SanitizeFileName(instrument.clientIdentifier));
                        }
                        break;
                    case Util.OutputFormats.plant:
                        if (instrument != null)
                        {
                            fileNameBuilder.Append(Util.SanitizeFileName(instrument.plantIdentifier));
                        }
                        break;
                    case Util.OutputFormats.site:
                        if (instrument != null)
                        {
                            fileNameBuilder.Append(Util.SanitizeFileName(instrument.siteIdentifier));
                        }
                        break;
                    default:
                        break;
                }
                // Separate each field with an underscore
                fileNameBuilder.Append("_");
            }
        }
        
        // Remove the last superflurlus character
        if (fileNameBuilder.Length > 0)
        {
            // Drops only the trailing "_". If no field parsed the result is just ".pdf".
            fileNameBuilder.Remove(fileNameBuilder.Length - 1, 1);
        }
        
        fileNameBuilder.Append(".pdf");
        Debug.LogError(fileNameBuilder);
        return fileNameBuilder.ToString();
    }

    /// <summary>
    /// Creates a PDF sequence using the provided calibration data, instrument information, and other parameters.
    /// </summary>
    /// <param name="calibration">The calibration data object containing information about the calibration process.</param>
    /// <param name="instrument">The instrument object representing the instrument being calibrated.</param>
    /// <param name="signature">The byte array representing the signature of the person performing the calibration.</param>
    /// <param name="outcome">A reference to the PDFOutcome object to keep track of the outcome of the PDF creation.</param>
    /// <param name="path">The optional path for where the PDF should be saved. If not provided, the default path is used.</param>
    /// <param name="affixAndUpload">Indicates whether the PDF should be affixed to the instrument object and uploaded or not.</param>
    /// <param name="formatSelectors">The optional list of TMP_Dropdown objects used for custom filename formatting.</param>
    /// <param name="createJob">Indicates whether a job should be created for the instrument calibration.</param>
    /// <param name="updater">The optional JobStatusUpdater object used for updating job status.</param>
    /// <returns>
    /// An IEnumerator that raises events at various points in the PDF creation process through the given outcome object.
    /// The final outcome can be acquired by reading the outcome object once the coroutine has completed.
    /// </returns>
    public IEnumerator CreatePDFSequence(ICalibrationDataObject calibration, InstrumentObject instrument, 
        byte[] signature, PDFOutcome outcome, string path = null, bool affixAndUpload = true, List<TMP_Dropdown> formatSelectors = null, bool createJob = true, JobStatusUpdater updater = null)
    {
        // Data can't be null!
        if (calibration == null || instrument == null)
        {
            Debug.LogError("Fatal Calibration / Instrument null " + (calibration == null) + " | " + (instrument == null));
            outcome.value = "Calibration or Instrument data is missing";
            yield break;
        }

        if (!CanPerformPDFPrintJob())
        {
            // the framework only works on Windows, so create a job only and quit.
            if (createJob)
            {
                JobController.instance.CreateJob(calibration, instrument, signature);
            }
            Debug.Log("Job created");
            // "iOS" is the marker for "job queued instead of PDF", whatever the actual non-Windows
            // platform.
            outcome.value = "iOS";
            yield break;
        }
        
        if (instrument == null)
        {
            Debug.LogError("No instrumentobject, bailing out");
            outcome.value = "No Attached Instrument";
            yield break;
        }
        
        
        if (updater != null)
        {
            updater.UpdateStatus("Creating PDF");
        }
        
        pdfRuntime = new PDFRuntime(this);
        pdfRuntime.SetupPersistants(instrument.tagIdentifier, calibration.Date, instrument.clientIdentifier,
            "Instrumentation Calibration Sheet", signature);
        XFont defaultFont = new XFont("Verdana", 20, XFontStyle.Bold);

        float oldYPoint = PDFCreatorUtilities.CreateCompass(this, instrument.tagIdentifier,
            Util.ToLocalDate(calibration.Date, false),
            instrument.clientIdentifier, "Page 1");
        yPoint = 0;
        yPoint += oldYPoint;
        yPoint += 15; // magick - gap to next element

        PDFCreatorUtilities.CreateSpacer(this, 7);
        PDFCreatorUtilities.CreateBillboard(this, "E&I", instrument.clientIdentifier,
            "Instrumentation Calibration Sheet", InstrumentUtil.GetInstrumentFullDescription(instrument.equipmentCode));
        PDFCreatorUtilities.CreateSpacer(this, 7);
        PDFCreatorUtilities.CreateHeader(this, "Description");
        var columns = PDFInstrumentUtility.ReadPDFValues(instrument, calibration, .35f);
        PDFCreatorUtilities.CreateColumnSet(this, columns, 2, 13);

        PDFCreatorUtilities.CreateSpacer(this, 7);
        PDFCreatorUtilities.CreateHeader(this, "Inspection");
        columns = PDFInstrumentUtility.ReadInspectionValues(instrument, calibration, .7f);
        PDFCreatorUtilities.CreateColumnSet(this, columns, 2, 13);

        PDFCreatorUtilities.CreateSpacer(this, 7); // shortcut to get table post. OK.
        PDFCreatorUtilities.CreateHeader(this, "Test Gear Used");
        var set = PDFInstrumentUtility.ReadTestGear(instrument, calibration);
        PDFCreatorUtilities.CreateTable(this, set);

        PDFCreatorUtilities.CreateSpacer(this, 7);
        PDFCreatorUtilities.CreateHeader(this, "Calibration");
        var calsx = PDFInstrumentUtility.ReadCalibration(instrument, calibration);
        Debug.Log("TYPE IS " + calibration.GetType());

        if (calibration is ControlValveCalibrationDataObject cv)
        {
            // SCADA or loop valves use the dropped table layout. Every other calibration uses the
            // plain double-headed table.
            if (cv.scada || cv.cvLoop)
            {
                PDFCreatorUtilities.CreateDroppedDoubleHeadedTable(this, calsx, calibration);
            }
            else
            {
                PDFCreatorUtilities.CreateDoubleHeadedTable(this, calsx, calibration);
            }
        }
        else
        {
            PDFCreatorUtilities.CreateDoubleHeadedTable(this, calsx, calibration);
        }

        if (calibration is ControlValveCalibrationDataObject cv2 && cv2.timing)
        {
            PDFCreatorUtilities.CreateSpacer(this, 7);
            PDFCreatorUtilities.CreateHeader(this, "Valve Stroke Timing Test");
            PDFCreatorUtilities.CreateValveStrokeTimingTest(this,cv2.valveStrokeTimingOpen, cv2.valveStrokeTimingClose);

        }
        
        PDFCreatorUtilities.CreateSpacer(this, 7);
        PDFCreatorUtilities.CreateHeader(this, "Notes");
        PDFCreatorUtilities.CreateNotesField(this, calibration.baseObject.notes);

        PDFCreatorUtilities.CreateSpacer(this, 7); // shortcut to get table post. OK.

        if(calibration.baseObject.attachedFileObjects!=null && calibration.baseObject.attachedFileObjects.Count>0)
            yield return StartCoroutine(PDFCreatorUtilities.CreateImagePartition(this, calibration.baseObject.attachedFileObjects));

        // Measures the sign-off block (header plus details) so it can move whole onto a new page
        // rather than split across two.
        double contentHeight = PDFCreatorUtilities.CalculateContentHeight(this,
            () => 
            {
                PDFCreatorUtilities.CalibrationConductionDetails(this, calibration.baseObject.calibrationConductedBy.fullName, calibration.baseObject.date, signature,
                    cynotiaLogo);
            },true,"Calibration Conducted by:");
        if (this.NeedsNewPage(contentHeight))
        {
            
            pdfRuntime.AddPage();
            oldYPoint = PDFCreatorUtilities.CreateCompass(this, instrument.tagIdentifier,
                Util.ToLocalDate(calibration.Date, false),
                instrument.clientIdentifier, "Page " + pages.Count.ToString());
            yPoint = 0;
            yPoint += oldYPoint;
            yPoint += 15; // magick - gap to next element
            PDFCreatorUtilities.CreateSpacer(this, 7);
        }
        
        PDFCreatorUtilities.CreateHeader(this, "Calibration Conducted by:");
        PDFCreatorUtilities.CalibrationConductionDetails(this, calibration.baseObject.calibrationConductedBy.fullName, calibration.baseObject.date, signature,
            cynotiaLogo);
        
        string pathTemp = System.IO.Path.Combine(Constants.clientLocation, instrument.clientIdentifier, instrument.siteIdentifier, instrument.plantIdentifier, instrument.tagIdentifier,
            Util.ToAWSFormat(calibration.Date.Date.ToLocalTime()));
        string sanitsedTag= Util.SanitizeFileName(instrument.tagIdentifier);
        string temp = formatSelectors != null ? BuildOutputFilename(calibration, formatSelectors, instrument) : $"{sanitsedTag} _ {Util.ToAWSFormat(calibration.Date)}.pdf";
        // A caller-supplied path overrides the client folder for saving. pathTemp is still created
        // below even when it isn't used.
        string filename = Path.Combine(path ?? pathTemp, temp);

        Debug.Log("Saving PDF to: " + filename);

        if (!Directory.Exists(pathTemp))
        {
            Debug.Log("Directory not found. Creating directory: " + pathTemp);
            Directory.CreateDirectory(pathTemp);
        }

        // numRetries == 1 is the last pass, and outcome records the failure there. Success leaves
        // outcome.value unset.
        for (int numRetries = 3; numRetries > 0; numRetries--)
        {
            try
            {
                if (File.Exists(filename))
                {
                    Debug.LogWarning("File already exists. Renaming new file: " + filename);
                    int i = 1;
                    string tempFilename = filename;
                    while (File.Exists(tempFilename))
                    {
                        tempFilename = Path.Combine(Path.GetDirectoryName(filename),
                            Path.GetFileNameWithoutExtension(filename) + $" ({i})" + Path.GetExtension(filename));
                        i++;
                    }
                    filename = tempFilename;
                }
        
                pdfRuntime.document.Save(filename);
                Debug.Log("Successfully saved PDF to: " + filename);
                break;
            }
            catch (IOException e)
            {
                Debug.LogError("IO Exception encountered while saving PDF: " + e.Message);
                if (numRetries == 1)
                {
                    Debug.LogError("Exhausted retries. Unable to save PDF.");
                    outcome.value = "Failed to save PDF after multiple attempts.";
                    yield break;
                }
                Thread.Sleep(500);
                continue;
            }
        }


        
        if (affixAndUpload == true) {
            if (updater != null)
            {
                updater.UpdateStatus("Uploading");
            }
            // Upload and Realm record use the final file name, including any " (n)" suffix added
            // above.
            StartCoroutine(AffixPDFToInstrumentAndUpload(instrument, calibration, calibration.Date, filename, updater: updater));
        }
            Debug.Log("Uploading PDF from: " + filename);
    }
    
    // method will run a coroutine to create a pdf, but there's currently no way of reading the outcome value when it's completed
    public string CreatePDF(ICalibrationDataObject calibration, InstrumentObject instrument, byte[] signature, string path = null, bool affixAndUpload = true, List<TMP_Dropdown> formatSelectors = null, bool createJob = true, JobStatusUpdater updater = null)
    {
        PDFOutcome outcome = new PDFOutcome();
        StartCoroutine(OneAtATime(CreatePDFSequence(calibration, instrument, signature, outcome, path, affixAndUpload, formatSelectors, createJob, updater)));

        // The coroutine finishes later, so this placeholder is returned instead of a result.
        return "TODO; outcome value";
    }

    private IEnumerator AffixPDFToInstrumentAndUpload(InstrumentObject i, ICalibrationDataObject c, DateTimeOffset date, string path, JobStatusUpdater updater = null)
    {
        PDFCalibrationDataObject o = new PDFCalibrationDataObject(i, c, date, path);
        Directory.CreateDirectory(Path.GetDirectoryName(o.localPath));
        File.Copy(path, o.localPath, true); // the record's local file, as a download would leave it

       UploadS3ResponseContainer container = new UploadS3ResponseContainer();
       // Set from internet availability before any upload runs, not from whether the upload
       // succeeded.
       o.UploadedToS3 = Util.IsInternetAvailable();
       InspecRealm.instance.CurrentRealm.Write(() =>
        {
             // The record is written before the upload, so the PDF is listed in the UI even if the
             // upload later fails.
             i.performedPDFCalibrations.Add(o);
        });
        ToastPanel.Toast(ToastPanel.ToastType.NewCalibrationAdded);
        Constants.onUIRefresh.Invoke();
        yield return StartCoroutine(
        AWSBucket.instance.UploadFile(path, o.localAndS3Path, container));

        if (updater != null)
        {
            updater.UpdateStatus("Uploaded");
        }
    }
    
    /// <summary>
    /// Uploads a check sheet PDF with necessary updates to the instrument and checksheet's metadata.
    /// </summary>
    /// <param name="instrument">The instrument object to which the checksheet PDF is associated.</param>
    /// <param name="checkSheet">The checksheet object containing relevant data.</param>
    /// <param name="path">The local file path of the PDF to be uploaded.</param>
    /// <param name="updater">Optional job status updater for tracking upload progress.</param>
    internal IEnumerator UploadCheckSheetPDF(InstrumentObject instrument, ICheckSheetCommonObject checkSheet, string path, JobStatusUpdater updater = null)
    {
        if (updater != null)
        {
            updater.UpdateStatus("Uploading");
        }

        // a compromise to get instant access in-app going / still journals
        PDFCalibrationDataObject pdfObject = new PDFCalibrationDataObject(instrument, checkSheet, path);
        Directory.CreateDirectory(Path.GetDirectoryName(pdfObject.localPath));
        File.Copy(path, pdfObject.localPath, true);
        
        
        pdfObject.linkingID = checkSheet.linkingID; // OLD
        pdfObject.baseObject.linkedID = checkSheet.baseData.linkingIdentifier;
        InspecRealm.instance.CurrentRealm.Write(() =>
        {
            pdfObject.boundCalibration = checkSheet.ID; // for UI relisting right away after generation
            pdfObject.hexSet = checkSheet.baseData.linkingIdentifier.ToString();

            // This overwrites the ID assigned two lines above. linkingIdentifier is the value that
            // takes effect.
            pdfObject.boundCalibration =
                checkSheet.baseData.linkingIdentifier; // do not change to linkingID, it's recocnile.
                instrument.performedPDFCalibrations.Add(pdfObject);
        });
        Debug.Log("Locking PDF Baseobject linked ID TO " + checkSheet.baseData.linkingIdentifier + " vs the " +
                  checkSheet.baseData.ID);

        Debug.Log(checkSheet.linkingID + " " + pdfObject.linkingID);
        UploadS3ResponseContainer container = new UploadS3ResponseContainer();
        
        
        yield return StartCoroutine(
            AWSBucket.instance.UploadFile(path, pdfObject.localAndS3Path, container));
        if (container.response.Success)
        {
            if (updater != null)
            {
                updater.UpdateStatus("Uploaded");
            }
        }
        else
        {
            Debug.Log("Upload failed");
        }
        
        // Upload success is only recorded after the transfer. isSynced is reset so the record is
        // reconciled again.
        InspecRealm.instance.CurrentRealm.Write(() =>
        {
            pdfObject.UploadedToS3 = container.response.Success;
            pdfObject.isSynced = false; // used to reconcile baseobject too. I should have named that something else. The associated api is misnamed too.
            pdfObject.lastModified = DateTime.UtcNow;
            pdfObject.orginator = Util.GetComputerID();
        });
        Constants.onUIRefresh.Invoke();
    }

    // obselte
    public float GenerateHeader(PdfPage page, string path, float yPoint)
    {
        XRect rect = new XRect(0, 0, page.Width, 100);
        XImage img = XImage.FromFile(path);

        return yPoint;
    }

    public class PDFOutcome
    {
        public string value;
    }
    
    
    /// <summary>
    /// The PDF path is supported only in the Windows player and the Windows editor.
    /// </summary>
    public static bool CanPerformPDFPrintJob()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return true;
        } 

        return false;
    }
}
