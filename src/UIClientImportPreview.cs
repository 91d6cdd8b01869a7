/*
 * Previews a CSV or XLSX file as a grid of rows under a build point, lets the user map each column
 * to an InstrumentObject property through a dropdown header, and then imports every data row as an
 * instrument. SetDocument loads the first sheet and records the path and data extent. PopulateUI
 * then builds header dropdowns from row 0 with positional defaults, sends blank columns to the
 * last mapping entry, and runs a pass that removes duplicate picks. Setting a dropdown to omit
 * greys that column's value cells. UseCurrentSnapshot needs a successful SetDocument first: it
 * reads the file again, turns each dropdown choice back into a MapProperties entry, and writes
 * converted cell values onto new instruments by reflection, one row per frame.
 */
using FlexFramework.Excel;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static UICreateClient_Setup;

/// <summary>
/// Holds the preview state between SetDocument and UseCurrentSnapshot; the header dropdowns under
/// rowBuildPoint are where the import reads the user's column choices, so clearing them before an
/// import loses those choices.
/// </summary>
public class UIClientImportPreview : SerializedMonoBehaviour
{
    /// <summary>
    /// Mapping entries offered in every header dropdown, in order; PopulateUI picks entries by
    /// position, uses the last entry for blank columns and the first for columns beyond the list,
    /// so reordering it changes those defaults.
    /// </summary>
    [SerializeField]
    List<MapProperties> mapToProperties = new List<MapProperties>();

    /// <summary>
    /// Trimmed texts of the XLSX header row; only the worksheet version of PopulateUI fills it, and
    /// it keeps its contents between loads.
    /// </summary>
    List<string> incomingHeaders = new List<string>();

    [SerializeField] public ClientDataIterator iterator;
    [SerializeField] private UIClientImportRow row;
    [SerializeField] private UIImportRowColumnHeader columnHeader;
    [SerializeField] private UIImportRowColumnItem columnItemPrefab;
    [SerializeField] private Transform rowBuildPoint;
    /// <summary>
    /// Set by SetDocument only for a supported extension and never cleared here, so after an
    /// unsupported file it keeps the value from the previous load.
    /// </summary>
    public bool fileLoaded = false;
    /// <summary>
    /// Path of the last loaded file; UseCurrentSnapshot reads the file again from here rather than
    /// keeping the parsed sheet.
    /// </summary>
    string activePath;
    /// <summary>
    /// The FindEndOfData result: -1 when the first row is blank, and 5 for a header plus five data
    /// rows.
    /// </summary>
    public int numberOfActiveElements;
    [SerializeField] ClientImportProgress importProgress;

    #region Local session stored properties from excel properties
    [System.Serializable]
    public class MapProperties
    {

        /// <summary>
        /// A new entry starts as optional, and humanReadable stays null until it is set elsewhere.
        /// </summary>
        public MapProperties(string s) { 
            propertyName = s;
            propertyType = PropertyType.optional;
        }
        public string propertyName;
        public string humanReadable;

        /// <summary>
        /// Only omit is checked during import, where an omit column is skipped; optional and
        /// required are handled alike in this code.
        /// </summary>
        public enum PropertyType
        {
            optional,
            required,
            omit
        } public PropertyType propertyType;

    }

    /// <summary>
    /// Returns one name per entry in list order, with null where an entry has no display name.
    /// </summary>
    public static List<string> GetHumanReadableNames(List<MapProperties> mapToProperties)
    {
        return mapToProperties.Select(mapProp => mapProp.humanReadable).ToList();
    }

    /// <summary>
    /// Matches the display name exactly and case-sensitively and returns the first hit, or null
    /// when none matches; UseCurrentSnapshot uses it to turn a dropdown's text back into its
    /// mapping.
    /// </summary>
    public static MapProperties GetMapPropertyFromHumanReadable(string humanReadableName, List<MapProperties> properties)
    {
        MapProperties match = properties.FirstOrDefault(mp => mp.humanReadable == humanReadableName);
        return match;
    }


    /// <summary>
    /// Rebuilds the mapping list from the property names Util reports for InstrumentObject, so any
    /// display names or types set earlier are dropped.
    /// </summary>
    private void Map()
    {
        mapToProperties.Clear();

        foreach (string str in Util.GetMapToPropertyNames<InstrumentObject>())
        {
            mapToProperties.Add(new MapProperties(str));
        }


    }
    #endregion



    #region Instantiate
    /// <summary>
    /// Removes the preview rows only; fileLoaded and activePath keep their values.
    /// </summary>
    public void Cull()
    {
        Util.DestroyChildren(rowBuildPoint);
    }

    /// <summary>
    /// Clears the old preview first, then dispatches on the lower-cased extension, so ".CSV" loads
    /// like ".csv".
    /// </summary>
    public void SetDocument(string filePath)
    {
        Util.DestroyChildren(rowBuildPoint);

        var extension = Path.GetExtension(filePath).ToLower();
        switch (extension)
        {
            case ".csv":
                LoadCsvDocument(filePath);
                fileLoaded = true;
                break;
            case ".xlsx":
                LoadXlsxDocument(filePath);
                fileLoaded = true;
                break;
            // An unsupported file leaves the preview empty and fileLoaded unchanged.
            default:
                Debug.LogError("Unsupported file format");
                break;
        }


    }

    /// <summary>
    /// The data extent is found before PopulateUI runs, but the preview itself is capped by a row
    /// count, not by this value.
    /// </summary>
    private void LoadCsvDocument(string filePath)
    {
        FlexFramework.Excel.Document sheet = FlexFramework.Excel.Document.Load(File.ReadAllBytes(filePath));
        activePath = filePath;
        numberOfActiveElements = FindEndOfDataInCsv(sheet);
        PopulateUI(sheet);
    }

    private void LoadXlsxDocument(string filePath)
    {
        // Only the first worksheet of the workbook is previewed, and later imported.
        WorkSheet sheet = new WorkBook(File.ReadAllBytes(filePath))[0];
        activePath = filePath;
        numberOfActiveElements = FindEndOfDataInXlsx(sheet);
        PopulateUI(sheet);
    }


    /// <summary>
    /// the sheet column with the best "probability of match" to a dropdown in the headers gets an early pick to be the matching header
    /// </summary>
    public void AllocateDropdownsBasedOnProbability(List<UIImportRowColumnHeader> headers)
    {
        // Every pass rescans all headers in order, so an earlier header keeps a contested pick and
        // later ones move on; the loop ends only after a pass that makes no reassignment. For
        // example, if headers A and B both show "Tag", A claims it and B switches to its best
        // unclaimed, non-omit potential match, such as "Area".
        bool done;
        do
        {
            // Claimed afresh on each pass, so a header's own pick from the pass before is no duplicate.
            HashSet<string> allocatedMatches = new HashSet<string>();
            done = true;

            foreach (var header in headers)
            {
                // Current dropdown selection
                string selectedValue = header.dropdown.options[header.dropdown.value].text;

                // Skip if omitted
                if (selectedValue.Equals("omit", StringComparison.OrdinalIgnoreCase))
                    continue;

                // Skip if match already taken by another dropdown
                if (allocatedMatches.Contains(selectedValue))
                {
                    // Try to assign next best match
                    var nextMatch = header.potentialMatches.FirstOrDefault(match =>
                        !allocatedMatches.Contains(match.match) &&
                        !match.match.Equals("omit", StringComparison.OrdinalIgnoreCase)
                    );

                    // When no unclaimed candidate is left, the header keeps its duplicate and this
                    // pass makes no change for it.
                    if (nextMatch.match != null)
                    {
                        Util.Set(header.dropdown, header.allProperties.Select(p => p.humanReadable).ToList(), nextMatch.match);
                        allocatedMatches.Add(nextMatch.match);
                        done = false;
                    }

                    continue;
                }

                // First claim of match
                allocatedMatches.Add(selectedValue);
            }

        } while (!done);
    }


    /// <summary>
    /// Greys the value cells of the column whose dropdown changed when it reads omit and whitens
    /// them otherwise; the comparison ignores case under the current culture.
    /// </summary>
    private void RowheaderUpdated(TMP_Dropdown dropdown)
    {

        if (dropdown == null)
        {
            Debug.LogError("Dropdown is null");
            return;
        }

        // The dropdown sits two levels below the header object, whose sibling index equals its
        // column number; every row adds its cells in column order, so the same index finds that
        // column's cell in each row.
        int siblingIndex = dropdown.transform.parent.parent.GetSiblingIndex();
        Color col = Util.GetStringValue(dropdown).Equals("omit", StringComparison.CurrentCultureIgnoreCase) ? Color.grey : Color.white;
        foreach (var item in rowBuildPoint.GetComponentsInChildren<UIImportRowColumnItem>())
        {
            if (item.transform.GetSiblingIndex() == siblingIndex)
            {
                // displaying value
                if (item.backing != null && item.GetType() != typeof(UIImportRowColumnHeader))
                {
                    item.backing.color = col;
                }
            }
        }
    }

    /// <summary>
    /// Builds the CSV preview, and the first row always becomes the dropdown header row; when
    /// hasHeaderInfo is false the headers get empty source names and that row's values are not
    /// shown.
    /// </summary>
    private void PopulateUI(FlexFramework.Excel.Document document, bool hasHeaderInfo = true)
    {
        bool populateHeaderElements = true;

        int count = 0;
        // Caps both the blank-column scan, 20 rows below the header, and the display, which stops
        // after the header plus 21 further rows because the break test runs after each row is
        // added.
        int maxShown = 20;
        // One flag per column of the first row; cells past it have no column to flag.
        List<bool> emptyColumnFlags = Enumerable.Repeat(true, document[0].Count).ToList();

        int _startIndex;
        if (!hasHeaderInfo)
        {
            _startIndex = 0;
        }
        else
        {
            _startIndex = 1;
        }
        int startIndex = _startIndex;


        List<string> fileHeaders = new List<string>();
        List<UIImportRowColumnHeader> allHeaders = new List<UIImportRowColumnHeader>();


        // detect columns with values beyond the header row
        for (int s = startIndex; s < Math.Min(document.Count, maxShown + startIndex); s++)
        {
            var row = document[s];
            // Rows longer than the header row are clipped to the flag count, and shorter rows
            // leave their missing columns flagged as empty.
            for (int i = 0; i < Math.Min(row.Count, emptyColumnFlags.Count); i++)
            {
                var cellValue = row[i].Value;
                // A cell holding only spaces counts as empty, so such a column also defaults to
                // the last mapping entry.
                if (!string.IsNullOrWhiteSpace(cellValue?.ToString()))
                {
                    emptyColumnFlags[i] = false;
                }
            }
            count++;
        }



        count = 0;

        // Row 0 produces the header dropdowns; each later row produces one text cell per cell it
        // holds, so a short or long row shows a different number of cells than the header has.
        foreach (var row in document)
        {

            var newRow = GameObject.Instantiate(this.row, rowBuildPoint);

            // Starts at 0 and rises with i in every iteration, so the default pick is the mapping
            // at the column's own position: column 2 gets mapToProperties[2].
            int smartAllocatedPropertiesIterator = 0;

            if (populateHeaderElements)
            {

                if (hasHeaderInfo)
                {
                    fileHeaders = document[0]
                    .Select((cell => cell.Text.Trim())).ToList<string>();
                }

                for (int i = 0; i < row.Count; i++)
                {
                    // Header dropdowns
                    string sourceHeader = !hasHeaderInfo || fileHeaders.Count <= i ? "" : fileHeaders[i];

                    UIImportRowColumnHeader header = GameObject
                        .Instantiate(columnHeader, newRow.transform);

                    allHeaders.Add(header);

                    // Columns past the end of the mapping list fall back to the first entry, and
                    // the allocation pass below may still change any of these defaults.
                    if (i < mapToProperties.Count)
                    {

                        // Default all properties to omit if the column is empty
                        MapProperties allocatedProperty = emptyColumnFlags[i] ? mapToProperties.Last() : mapToProperties[smartAllocatedPropertiesIterator];
                        header.Set(mapToProperties, allocatedProperty, sourceHeader);
                    } 
                    else
                    {
                        header.Set(mapToProperties, mapToProperties[0], sourceHeader);

                    }

                    // The lambda captures this iteration's header, so each dropdown recolours its
                    // own column.
                    header.dropdown.onValueChanged.AddListener(e => RowheaderUpdated(header.dropdown));
                    smartAllocatedPropertiesIterator++;
                }


                AllocateDropdownsBasedOnProbability(allHeaders);

                populateHeaderElements = false;
            }
            else
            {
                foreach (var cell in row)
                {
                    var newCell = GameObject.Instantiate(columnItemPrefab, newRow.transform);
                    newCell.title.text = cell.Text;

                }
            }

            if (count > maxShown)
            {
                break;
            }

            count++;

        }



        // Colours every column once for its final selection, whether or not a listener has fired.
        foreach (var item in allHeaders)
        {
            RowheaderUpdated(item.dropdown);
        }

    }

    /// <summary>
    /// Builds the XLSX preview like the CSV version, except that it stores the header texts in
    /// incomingHeaders and adds the dropdown listeners only after all headers exist.
    /// </summary>
    private void PopulateUI(WorkSheet activeSheet, bool hasHeaderInfo = true)
    {

        bool populateHeaderElements = true;


        int startIndex;
        if (!hasHeaderInfo)
        {
            startIndex = 0;
        }
        else
        {
            startIndex = 1;
        }


        int count = 0;
        int maxShown = 20;
        List<bool> emptyColumnFlags = Enumerable.Repeat(true, activeSheet[0].Count).ToList();

        // detect columns with values beyond the header row
        for (int i = startIndex; i < Math.Min(activeSheet.Rows.Count, maxShown + startIndex); i++)
        {
            var row = activeSheet[i];
            for (int j = 0; j < Math.Min(row.Count, emptyColumnFlags.Count); j++)
            {
                var cellValue = row[j].Value;
                if (!string.IsNullOrWhiteSpace(cellValue?.ToString()))
                {
                    emptyColumnFlags[j] = false;
                }
            }
            count++;
        }



        count = 0;



        // Find the header columns and try to match them to a value we have

        List<UIImportRowColumnHeader> allHeaders = new List<UIImportRowColumnHeader>();


        foreach (var row in activeSheet)
        {

            var newRow = GameObject.Instantiate(this.row, rowBuildPoint);

            int smartAllocatedPropertiesIterator = 0;

            if (populateHeaderElements)
            {

                // Read from row 0 whatever hasHeaderInfo says; the trimmed texts become the source
                // names passed to each header.
                incomingHeaders = activeSheet[0]
                    .Cast<FlexFramework.Excel.Cell>()
                    .Select((cell => cell.Text.Trim())).ToList<string>();

                for (int i = 0; i < row.Count; i++)
                {
                    // Header dropdowns
                    string sourceHeader = !hasHeaderInfo || incomingHeaders.Count <= i ? "" : incomingHeaders[i];

                    UIImportRowColumnHeader header = GameObject
                        .Instantiate(columnHeader, newRow.transform);

                    allHeaders.Add(header);
                    if (i < mapToProperties.Count)
                    {
                        // Uses i directly, which here equals smartAllocatedPropertiesIterator; a
                        // blank column gets the last mapping entry.
                        MapProperties allocatedProperty = emptyColumnFlags[i] ? mapToProperties.Last() : mapToProperties[i];
                        header.Set(mapToProperties, allocatedProperty, sourceHeader);
                    }
                    else
                    {
                        header.Set(mapToProperties, mapToProperties[0], sourceHeader);

                    }
                    smartAllocatedPropertiesIterator++;

                }


                // Runs once for the header row only, so each header gets one listener; the handler
                // captures the foreach variable, which is fresh per iteration.
                foreach (var header in allHeaders)
                {
                    header.dropdown.onValueChanged.AddListener(e => RowheaderUpdated(header.dropdown));
                }


                AllocateDropdownsBasedOnProbability(allHeaders);
                populateHeaderElements = false;
            }
            else
            {
                foreach (var cell in row)
                {
                    var newCell = GameObject.Instantiate(columnItemPrefab, newRow.transform);
                    newCell.title.text = cell.Text;

                }
            }

            if (count > maxShown)
            {
                break;
            }

            count++;

        }


        foreach (var item in allHeaders)
        {
            RowheaderUpdated(item.dropdown);
        }
    }

    /// <summary>
    /// Coroutine that imports the loaded file; it needs a successful SetDocument and the preview
    /// headers still present, and it calls CompleteProcess at the end even when no file was loaded.
    /// </summary>
    public IEnumerator UseCurrentSnapshot()
    {
        if (fileLoaded)
        {
            importProgress.StartProcess();
            // Taken now: the instrument page moves the iterator on to the next plant while this runs.
            var trio = iterator.GetCurrentSiteAndPlant();

            // Collected in hierarchy order, which is column order in the header row, so header[i]
            // lines up with column i of the file.
            UIImportRowColumnHeader[] headersArr = rowBuildPoint.GetComponentsInChildren<UIImportRowColumnHeader>();

            List<MapProperties> header = new List<MapProperties>();
            foreach (UIImportRowColumnHeader h in headersArr)
            {
                // Resolves each dropdown's shown text to its mapping entry by display name, so the
                // import uses the user's final choices.
                MapProperties matching = GetMapPropertyFromHumanReadable(h.dropdown.options[h.dropdown.value].text, mapToProperties);
                header.Add(matching);
            }

            var extension = Path.GetExtension(activePath).ToLower();
            switch (extension)
            {
                case ".csv":
                    // Reads the file again from disk, so the import reflects its current contents
                    // rather than the parsed preview.
                    FlexFramework.Excel.Document sheetCsv = FlexFramework.Excel.Document.Load(File.ReadAllBytes(activePath));
                    int iCsv = 0;
                    int totalRows = sheetCsv.Count;
                    int maxRow = FindEndOfDataInCsv(sheetCsv);

                    // The header row names the columns; each row below it becomes an instrument.
                    foreach (var row in sheetCsv.Skip(1))
                    {
                        InstrumentObject newInstrument = new InstrumentObject();
                        // Cells past the header's columns have no mapping.
                        for (int i = 0; i < Math.Min(row.Count, header.Count); i++)
                        {
                            // Omit is tested on the chosen entry's propertyType, and a null cell
                            // leaves the property as a new InstrumentObject has it.
                            if(header[i].propertyType != MapProperties.PropertyType.omit)
                            {
                                if(row[i].Value != null)
                                {
                                    string value = row[i].Value.ToString();
                                    AssignValueToInstrument(ref newInstrument, header[i], value);
                                }
                            }
                        }
                        // Site and plant come from the pair captured at the start, while the
                        // client name is read from the iterator on every row.
                        newInstrument.siteIdentifier = trio.Item1;
                        newInstrument.plantIdentifier = trio.Item2;
                        newInstrument.clientIdentifier = iterator.clientData.ClientName;


                        // Each instrument goes to the realm as soon as its row is done, so
                        // stopping the coroutine midway has already passed the earlier rows on.
                        InspecRealm.instance.AddInstrumentToRealm(newInstrument);

                        // Reports the rows finished before this one against maxRow, since the
                        // post-increment passes the old count, then yields one frame per row so
                        // the progress display can redraw.
                        importProgress.UpdateProgress(iCsv++, maxRow);
                        yield return new WaitForEndOfFrame();

                        // maxRow, the index of the last non-blank row, is the number of data rows
                        // below the header: for rows 0 to 5 with data, rows 1 to 5 are stored.
                        if (iCsv > maxRow - 1)
                        {
                            break;
                        }


                    }
                    break;

                case ".xlsx":
                    // Same flow as the CSV branch, reading the file's first worksheet as it is on
                    // disk now.
                    var workBook = new WorkBook(File.ReadAllBytes(activePath));
                    WorkSheet activeSheet = workBook[0];


                    int iXlsx = 0;
                    totalRows = activeSheet.Count;
                    maxRow = FindEndOfDataInXlsx(activeSheet);

                    foreach (var row in activeSheet.Skip(1))
                    {
                        InstrumentObject newInstrument = new InstrumentObject();
                        for (int i = 0; i < Math.Min(row.Count, header.Count); i++)
                        {
                            if (header[i].propertyType != MapProperties.PropertyType.omit)
                            {
                                if (row[i].Value != null)
                                {
                                    string value = row[i].Value.ToString();
                                    AssignValueToInstrument(ref newInstrument, header[i], value);
                                }
                            }
                        }
                        newInstrument.siteIdentifier = trio.Item1;
                        newInstrument.plantIdentifier = trio.Item2;
                        newInstrument.clientIdentifier = iterator.clientData.ClientName;

                        InspecRealm.instance.AddInstrumentToRealm(newInstrument);
                        importProgress.UpdateProgress(iXlsx++, maxRow);

                        yield return new WaitForEndOfFrame();

                        // Same cutoff as the CSV branch: with maxRow 5, the fifth stored row
                        // raises iXlsx to 5 and ends the loop.
                        if (iXlsx > maxRow - 1)
                        {
                            break;
                        }
                    }
                    break;

                default:
                    Debug.LogError("Unsupported file format");
                    break;
            }
        }

        // Runs on every path, including when no file was loaded.
        importProgress.CompleteProcess();
    }

    /// <summary>
    /// Scans from row 0 and stops at the first row whose cells all have empty text, so rows after
    /// that gap are ignored even if they hold data; for rows 0 to 5 filled and row 6 blank the
    /// result is 5.
    /// </summary>
    public int FindEndOfDataInCsv(FlexFramework.Excel.Document doc)
    {
        int lastValidRowIndex = -1; // Default to -1 (invalid) if no data is found.

        for (int i = 0; i < doc.Count; i++)
        {
            var row = doc[i];
            bool isEmptyRow = true;

            // A row with no cells counts as empty, while text of only spaces counts as data here,
            // unlike the whitespace test in the preview scan.
            foreach (var cell in row)
            {
                if (!string.IsNullOrEmpty(cell.Text))
                {
                    isEmptyRow = false;
                    break;
                }
            }

            if (isEmptyRow)
            {
                break;  // Stop processing when we find an empty row.
            }

            lastValidRowIndex = i;
        }

        return lastValidRowIndex;
    }

    /// <summary>
    /// Same scan as the CSV version, but a cell counts as data whenever its Value is non-null, even
    /// if its text is blank.
    /// </summary>
    public int FindEndOfDataInXlsx(FlexFramework.Excel.WorkSheet sheet)
    {
        int lastValidRowIndex = -1; // Default to -1 (invalid) if no data is found.

        for (int i = 0; i < sheet.Count; i++)
        {
            var row = sheet[i];
            bool isEmptyRow = true;

            foreach (var cell in row)
            {
                if (cell.Value != null)
                {
                    isEmptyRow = false;
                    break;
                }
            }

            if (isEmptyRow)
            {
                break;  // Stop processing when we find an empty row.
            }

            lastValidRowIndex = i;
        }

        return lastValidRowIndex;
    }


    private void LogInstrumentObjectDetails(InstrumentObject instrument)
    {

        // Logs every public property of the instrument by reflection, one line per property.
        foreach (var prop in typeof(InstrumentObject).GetProperties())
        {
            Debug.Log($"{prop.Name}: {prop.GetValue(instrument)}");
        }
    }

    /// <summary>
    /// An unknown property name, a failed conversion or a null result leaves the instrument
    /// unchanged; parse failures come back from ConvertToType as null, so mainly errors from
    /// setting the value reach the catch.
    /// </summary>
    private void AssignValueToInstrument(ref InstrumentObject instrument, MapProperties map, string value)
    {
        // A name-only GetProperty finds public instance or static properties and matches the name
        // case-sensitively.
        PropertyInfo property = typeof(InstrumentObject).GetProperty(map.propertyName);

        if (property != null)
        {
            try
            {
                object convertedValue = ConvertToType(value, property.PropertyType);
                if (convertedValue != null)
                {
                    property.SetValue(instrument, convertedValue);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"Error converting value '{value}' to type {property.PropertyType}: {ex.Message}");
            }
        }
    }

    private object ConvertToType(string value, Type targetType)
    {
        // Empty text gives the default for value types, for example 0 for int or false for bool,
        // which then overwrites the property; a nullable type yields null here, so the caller
        // skips it.
        if (string.IsNullOrEmpty(value))
            return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;

        try
        {
            // Nullable targets are unwrapped, so "7" for an int? parses as the int 7.
            if (Nullable.GetUnderlyingType(targetType) != null)
                targetType = Nullable.GetUnderlyingType(targetType);

            // int.Parse and float.Parse use the current culture, so "1.5" can fail as a float
            // under a comma-decimal culture and come back as null; bool.Parse accepts only true or
            // false in any letter case, so "yes" also returns null.
            if (targetType == typeof(int))
                return int.Parse(value);
            if (targetType == typeof(float))
                return float.Parse(value);
            if (targetType == typeof(bool))
                return bool.Parse(value);

            // Other types, such as string or double, go through Convert.ChangeType, which also
            // uses the current culture.
            return Convert.ChangeType(value, targetType);
        }
        catch
        {
            return null;
        }
    }
    #endregion

}
