using System.Collections.Generic;
using System.Data;
using System.Linq;
using MongoDB.Bson;
using Realms;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a saved project and runs it: writes one CSV row per included instrument into the output
/// folder and prints one sticker per instrument.
/// </summary>
public class BuildProjectAction : BuildProjectMenu
{
    /// <summary>
    /// Sticker settings flattened from the "Printer" definition items, built once per run and
    /// passed with each instrument to the printer.
    /// </summary>
    [System.Serializable]
    public class PrintDefinitionValue
    {
        public string stickerWidth;

        public string tagID;
        public string date;

        public string qrCode;
        public bool showQRCode;
        public bool showEI;
        public bool showIANZ;
        public bool showDateAndTag;
    }

    [SerializeField] TMP_Text projectName;
    [SerializeField] TMP_Text summaryValue;
    [SerializeField] TMP_Text destinationDirectory;
    [SerializeField] TMP_Text output;
    [SerializeField] TMP_Text printerQueue;

    [SerializeField] Button setDirectory;
    [SerializeField] Button showDirectory;
    [SerializeField] Button editButton;
    [SerializeField] Button executeJob;

    [SerializeField] UICSVDragController csv;

    /// <summary>
    /// Stored in PlayerPrefs, so the chosen folder carries across projects and sessions; falls back
    /// to the user profile folder when nothing has been saved.
    /// </summary>
    private string outputPath
    {
        get
        {
            return PlayerPrefs.GetString(pathKey, System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
        }
        set
        {
            PlayerPrefs.SetString(pathKey, value);
        }
    }

    string pathKey = "FileOutputProjectPath";

    void Start()
    {
        showDirectory.onClick.AddListener(OpenDirectory);
        setDirectory.onClick.AddListener(SelectDestinationDirectory);
    }

    void OpenDirectory()
    {
        if (!string.IsNullOrEmpty(outputPath) && System.IO.Directory.Exists(outputPath))
        {
            Application.OpenURL("file://" + outputPath);
        }
        else
        {
            Debug.LogError("Directory does not exist: " + outputPath);
        }
    }

    void SelectDestinationDirectory()
    {
        // A cancelled panel returns no paths, so the previous folder is kept and only redisplayed.
        string[] paths = SFB.StandaloneFileBrowser.OpenFolderPanel("File name", outputPath, false);

        if (paths != null && paths.Length > 0)
        {
            outputPath = paths[0];
        }
        destinationDirectory.text = outputPath;
    }

    //from UI

    public void Set(ObjectId id)
    {
        ProjectObject o = ProjectObject.GetProjectObject(id);

        // Set is called each time a project is shown; clearing first stops earlier project IDs
        // from staying bound to the buttons.
        editButton.onClick.RemoveAllListeners();
        executeJob.onClick.RemoveAllListeners();

        editButton.onClick.AddListener(() => Edit(id));
        executeJob.onClick.AddListener(() => Execute(id));

        projectName.text = o.projectName;
        summaryValue.text = o.includedInstruments.Count.ToString() + " Tags";
        destinationDirectory.text = outputPath;
        output.text = "Awaiting start.";
    }

    void Execute(ObjectId projectID)
    {

        ProjectObject project = ProjectObject.GetProjectObject(projectID);
        output.text = "Executing.";

        // The project name goes straight into the file name, so a second run of the same project
        // overwrites the earlier CSV.
        string csvFilePath = System.IO.Path.Combine(outputPath, project.projectName + "_Instruments.csv");

        List<string> csvOutput = new();
        List<FileCreationCSVDataValue> target = csv.csvCells[UICSVCelloutput.ExportTypes.instrumentObject];

        ProjectDefinitionObject csvD = project.GetDefinitionObject("CSV");
        ProjectDefinitionObject print = project.GetDefinitionObject("Printer");

        foreach (var p in print.items)
        {
            Debug.Log(p.name + " - " + p.value);
        }
        PrintDefinitionValue PrintD = GeneratePrintDefinition(print);

        // Only CSV items whose value is "InUse" become columns, in the order they were saved, and
        // the header and every row follow that same order.
        List<string> inUse = csvD.items.Where(item => item.value == "InUse").Select(item => item.name).ToList();

        Debug.Log("In-use field names count: " + inUse.Count);
        foreach (string i in inUse)
        {
            Debug.LogError("IN USE: " + i);
        }

        var headers = string.Join(",", inUse.Select(fieldName =>
        {
            // Column titles come from the drag controller's instrument cells; a saved field with
            // no matching cell keeps its raw name as the header.
            var match = target.FirstOrDefault(f => f.fieldValue == fieldName);
            return match != null ? match.humanReadable : fieldName; // Fallback to fieldName if no match
        }));

        csvOutput.Add(headers);

        foreach (var i in project.includedInstruments)
        {
            // Find gives null for an instrument removed since the project was saved; it is left out.
            var instrument = InspecRealm.instance.CurrentRealm.Find<InstrumentObject>(i);
            if (instrument == null) continue;
            // Uses the last entry of the calibration list, which can be null when none exist; the
            // CSV value getter receives it as is.
            var calibration = instrument.performedCalibrationsExclPDF.LastOrDefault();

            List<string> row = new();

            // The sticker prints before the row is built, so labels go out even if the CSV write
            // fails later.
            PrintingUtility.instance.Print(new PrintStickerData(instrument, PrintD));

            foreach (var fieldName in inUse)
            {
                var match = target.FirstOrDefault(f => f.fieldValue == fieldName);
                if (match != null)
                {
                    var result = match.GetCSVValue(calibration, instrument);
                    if (result != null && result.Count > 0)
                    {
                        // Multiple values in one cell are joined with ';', and a cell holding a comma
                        // or a quote is quoted, so it doesn't add columns to the comma-separated line.
                        string cell = string.Join(";", result);
                        row.Add(cell.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? cell : "\"" + cell.Replace("\"", "\"\"") + "\"");
                    }
                    else
                    {
                        // Keeps one cell per column, so a row always has as many fields as the
                        // header.
                        row.Add(""); // Add empty string if no valid result
                    }
                }
                else
                {
                    row.Add(""); // Add empty string if no match is found
                }
            }

            csvOutput.Add(string.Join(",", row));
        }

        try
        {
            System.IO.File.WriteAllLines(csvFilePath, csvOutput);
            Debug.Log("CSV file generated successfully at: " + csvFilePath);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Failed to write CSV file: " + ex.Message);
            output.text = "Failed to write CSV file: " + ex.Message;
            return;
        }

        output.text = "Executed.";
    }

    /// <summary>
    /// Unknown item names are ignored and missing ones leave the defaults: false flags, null width,
    /// today's date.
    /// </summary>
    private PrintDefinitionValue GeneratePrintDefinition(ProjectDefinitionObject printerDefinition)
    {
        PrintDefinitionValue printDefinition = new PrintDefinitionValue();

        string outputDateOption = System.DateTime.Now.ToShortDateString();
        string date = System.DateTime.Now.ToShortDateString();

        foreach (var item in printerDefinition.items)
        {
            if (item.name == "labelSize")
            {
                printDefinition.stickerWidth = item.value;
            }
            else if (item.name == "QR CODE")
            {
                printDefinition.showQRCode = item.value == "True";
            }
            else if (item.name == "E&I LOGO")
            {
                printDefinition.showEI = item.value == "True";
            }
            else if (item.name == "IANZ LOGO")
            {
                printDefinition.showIANZ = item.value == "True";
            }
            else if (item.name == "TAG IDENTIFIER & DATE")
            {
                printDefinition.showDateAndTag = item.value == "True";
            }
            else if (item.name == "DateElement")
            {
                outputDateOption = item.value;
            }
            else if (item.name == "date")
            {
                date = item.value;
            }
        }

        // "CURRENT DATE" ignores any saved date and takes today's, so a reprint later carries the
        // print day rather than the save day.
        if (outputDateOption == "CURRENT DATE")
        {
            date = System.DateTime.Now.ToShortDateString();
        }

        printDefinition.date = date;

        return printDefinition;
    }

    void Edit(ObjectId projectID)
    {
        projectHome.ShowMenu(projectHome.edit);
        projectHome.edit.Set(projectID);
    }
}
