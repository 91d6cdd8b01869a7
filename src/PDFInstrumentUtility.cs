using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Holds many methods that helps translating Calibration types to PDF data
/// Should be a mixture of instrument utilities as well
/// </summary>
public static class PDFInstrumentUtility
{
    public static string SplitCamelCase(string input)
    {
        // Inserts a space before each capital that directly follows a lowercase letter, so
        // "supplySettings" becomes "supply Settings"; runs of capitals such as "HMIValue" are left
        // unsplit.
        return Regex.Replace(input, "(?<=[a-z])([A-Z])", " $1", RegexOptions.Compiled);
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each label here must be unique.
    /// </summary>
    public static Dictionary<string, string> ReadPDFValues(this InstrumentObject i, ICalibrationDataObject c)
    {
        Dictionary<string, string> valueRows = new Dictionary<string, string>();
        valueRows.Add("Client", i.clientIdentifier);
        valueRows.Add("Transmitter type", i.description);
        valueRows.Add("Plant", i.plantIdentifier);
        valueRows.Add("Manufacturer", i.manufacturer);
        valueRows.Add("Asset tag number", i.tagIdentifier);
        valueRows.Add("Model", i.model);
        valueRows.Add("Functional description", i.tagDescription);
        valueRows.Add("Location", i.location);
        valueRows.Add("Serial number", i.serialNumber);
        valueRows.Add("Drawing reference", i.drawingReference);
        valueRows.Add("Calibration date", Util.ToLocalDate(c.Date));
        valueRows.Add("Process connection", i.mechanicalConnection);
	   // NextCalibrationDue is evaluated twice, once for the log and once for the row.
	   Debug.Log("Next calibration due" + InstrumentUtil.NextCalibrationDue(c.Date.LocalDateTime, c.baseObject.nextCalibrationDue));
	   valueRows.Add("Next calibration due", InstrumentUtil.NextCalibrationDue(c.Date.LocalDateTime, c.baseObject.nextCalibrationDue));
        valueRows.Add("Process medium", i.fluid);
        // Digital switches have no analog range, so input and output range rows are left out.
        if (!(c is DigitalSwitchCalibrationDataObject))
        {
            valueRows.Add("Input range", c.baseObject.InputSignal());
            var t = c as TransmitterCalibrationDataObject;
            // Sight gauges have no output signal, so only the input range is listed.
            if (t == null || !t.sightGauge) //only add output value if not a sight gauge
            {
                valueRows.Add("Output range", c.baseObject.OutputSignal());
            }
        }
    
        return valueRows;
    }

    /// <summary>
    /// Rows keep the order they were added to the dictionary in ReadPDFValues, each given the same
    /// distribution value.
    /// </summary>
    public static List<PDFColumnSet> ReadPDFValues(this InstrumentObject i, ICalibrationDataObject c, float distrubition)
    {
        List<PDFColumnSet> columnSets = new List<PDFColumnSet>();
        foreach(var valueRow in ReadPDFValues(i, c))
        {
            PDFColumnSet set = new PDFColumnSet(valueRow.Key, valueRow.Value, distrubition);
            columnSets.Add(set);
        }
        return columnSets;
    }

    /// <summary>
    /// Runs as a coroutine because attached images are drawn by nested coroutines started on the
    /// PDF creator.
    /// </summary>
    public static IEnumerator ReadPDFValues(this ICheckSheetCommonObject i, 
        PDFCreator c,
        CheckSheetScriptable scriptable,
        InstrumentObject o,
        float dis,
        byte[] signature)
    {
        List<PDFColumnSet> columnSets = new List<PDFColumnSet>();

        //Go through ChecksheetBaseData
        PropertyInfo[] prop = typeof(ChecksheetBaseData).GetProperties();
        Dictionary<string, string> propertyValues = new Dictionary<string, string>();

        //split datetimeoffset and string up to be read
        foreach(PropertyInfo p in prop)
        {
            if (p.PropertyType == typeof(string))
            {
                string lol = (string)p.GetValue(i.baseData);
                propertyValues[p.Name] = lol;
            }
            else if(p.PropertyType == typeof(DateTimeOffset))
            {
                string toSet = Util.ToLocalDate((DateTimeOffset)p.GetValue(i.baseData));
                propertyValues[p.Name] = toSet;
            }

        }
        int valuesIndex = 0;

        //Loop through scriptable rows
        foreach (var scriptableObj in scriptable.rowSets)
        {
            columnSets.Clear();
            if (scriptableObj is CheckSheetTable_PropertyDescriptor table)
            {
                PDFCreatorUtilities.CreateHeader(c, table.title);
                foreach (var descriptor in table.elements)
                {
                   // Each element reserves 30 points, but the column set itself is drawn only
                   // after the loop, so the page break happens before any of the table's rows are
                   // drawn.
                   if (!ContentFits(c, 30d)) AddNewPage(c, o, i.Date, table.title, true);


                    // The indexer throws KeyNotFoundException if the reflected name is not a
                    // string or DateTimeOffset property of ChecksheetBaseData, since only those
                    // types were collected.
                    PDFColumnSet set2 = new PDFColumnSet(descriptor.HumanReadableName, propertyValues[descriptor.ReflectedPropertyName], dis);
                    columnSets.Add(set2);
                }

                PDFCreatorUtilities.CreateColumnSet(c, columnSets, 2);
                PDFCreatorUtilities.CreateSpacer(c, 7.0f);
            }

            else if (scriptableObj is CheckSheetSingleSet set)
            {
                PDFCreatorUtilities.CreateHeader(c, set.title);

                for (int j = 0; j < set.elements.Count; j++)
                {
                    if (!ContentFits(c, 30d)) AddNewPage(c, o, i.Date, set.title, true);


                    if (i is CheckSheetLoop s)
                    {
                        // valuesIndex is shared across all single sets and switch sets in rowSets
                        // order, so columnValues must be laid out in that same order with one
                        // entry per element.
                        PDFCreatorUtilities.CreateColumnSetTableElement(c, set.elements[j], s.columnValues[valuesIndex]);
                    }
                    else if (i is CheckSheetHazardousArea h)
                    {
                        PDFCreatorUtilities.CreateColumnSetTableElement(c, set.elements[j], h.columnValues[valuesIndex]);
                    }

                    // The index advances even when the check sheet is neither a loop nor a
                    // hazardous-area sheet, so positions stay aligned with the scriptable
                    // elements.
                    valuesIndex++;
                }
            }
            else if (scriptableObj is CheckSheetSwitchSet switchSet)
            {
                if (i is CheckSheetHazardousArea h)
                {
                    // Enum.Parse throws if checkSheetSwitchValue is null or does not name a
                    // SwitchValue member, which stops the whole coroutine.
                    var value = (CheckSheetScriptable.SwitchValue) Enum.Parse(typeof(CheckSheetScriptable.SwitchValue), h.checkSheetSwitchValue);
                    PDFCreatorUtilities.CreateHeader(c, h.checkSheetSwitchValue);
                    for (int j = 0; j < switchSet.elementsBySwitchSet[value].Count; j++)
                    {

                        if (switchSet.elementsBySwitchSet[value][j] is CheckSheetTableElement element)
                            PDFCreatorUtilities.CreateColumnSetTableElement(c, element, h.columnValues[valuesIndex++]);
                    }
                }
                else
                {
                    Debug.LogError("! Unaccounted for " + (i.GetType()));
                }
            }
            else if (scriptableObj is CheckSheetInspectionChecksDetail detail)
            {
                PDFCreatorUtilities.CreateHeader(c, detail.title);
                PDFCreatorUtilities.CreateNotesField2(c, detail.content);
                PDFCreatorUtilities.CreateSpacer(c, 7.0f);
            }
            else if (scriptableObj is CheckSheetSigningUser)
            {
                //handled by Window pair
            }
            else
            {
                Debug.LogError("Unaccounted for " + (scriptableObj.GetType()));
            }
        }

        // Window pairs draw their images later, after the inspection tables, so they are skipped
        // here to avoid adding the photos twice.
        if (!(i is CheckSheetWindowPair) && i.baseData.attachedFileObjects != null && i.baseData.attachedFileObjects.Count > 0)
        {
            PDFCreatorUtilities.CreateSpacer(c, 7.0f);
            yield return c.StartCoroutine(PDFCreatorUtilities.CreateImagePartition(c, i.baseData.attachedFileObjects));
        }

        CheckSheetWindowPair pair = i as CheckSheetWindowPair;
        if(pair != null)
        {
            // Inspection groups take consecutive slices of the pair's columnValues in rowSets
            // order; for example, groups of 4 and 3 elements read indices 0 to 3 and then 4 to 6.
            int curInspectionIndex = 0;
            foreach (var scriptableObj in scriptable.rowSets)
            {
                if(scriptableObj is CheckSheetInspectionGroup group)
                {
                    string header1 = "";
                    string header2 = "";
                    if (group.customHeaderValues)
                    {
                        // customHeaderValues requires headerValues to hold at least two entries.
                        header1 = group.headerValues[0];
                        header2 = group.headerValues[1];
                    }
                    PDFTableSet tableSet = ReadCheckSheetGeneric(o, pair, curInspectionIndex, curInspectionIndex + group.inspectionGroupElements.Count, header1, header2);
                    curInspectionIndex += group.inspectionGroupElements.Count;
                    PDFCreatorUtilities.CreateTable(c, tableSet, PDFCreatorUtilities.TableFormatType.autoFitSquares);
                    PDFCreatorUtilities.CreateSpacer(c, 7.0f);
                }
            }

            //Create Image Partitions
            if (i.baseData.attachedFileObjects != null && i.baseData.attachedFileObjects.Count > 0)
            {
                PDFCreatorUtilities.CreateSpacer(c, 7.0f);
                yield return c.StartCoroutine(PDFCreatorUtilities.CreateImagePartition(c, i.baseData.attachedFileObjects));
            }
 
            //Add signing users
            c.AutoAddPageIfNeeded(150, true);
            PDFTableSet signingUserSet = ReadSigningUsers(o, pair, signature);

            PDFCreatorUtilities.CreateTable(c, signingUserSet, PDFCreatorUtilities.TableFormatType.signatureGroup);

        }
    }

    public static bool ContentFits (PDFCreator pdf, double contentHeight)
    {
        var pageHeight = pdf.page.Height;

        const double endOfPageMargin = 50;

        // With a 842-point page and the 50-point margin, content of height 30 fits only while
        // yPoint is 762 or less.
        return  pdf.yPoint + contentHeight <= (pageHeight - endOfPageMargin);
    }

    public static void AddNewPage(PDFCreator pdf, 
        InstrumentObject o, 
        DateTimeOffset checkSheetDate,
        string headerTitle,
        bool isContinued = false)
    {
        var newPage = pdf.pdfRuntime.AddPage();

        if (pdf.pages == null) pdf.pages = new List<PdfSharp.Pdf.PdfPage>();
        pdf.pages.Add(newPage);

        // yPoint is reset before drawing the compass so it starts at the top of the new page, and
        // reset again because the compass height is then added explicitly, followed by a 15-point
        // gap.
        pdf.yPoint = 0;
        // The page number is the count of pages tracked in pdf.pages, so pages added without going
        // through this list are not counted.
        var compassSize = PDFCreatorUtilities.CreateCompass(pdf, o.tagIdentifier, Util.ToLocalDate(checkSheetDate), o.clientIdentifier, $"Page {pdf.pages.Count}");
        pdf.yPoint = 0;
        pdf.yPoint += compassSize;
        pdf.yPoint += 15;
        var title = isContinued ? $"{headerTitle} (cont)" : headerTitle;

        PDFCreatorUtilities.CreateHeader(pdf, title);
    }
    
    /// <summary>
    /// Rows depend on calibration type: transmitters add the fail output state, switches add normal
    /// and fail states and drop the error and range rows.
    /// </summary>
    public static List<PDFColumnSet> ReadInspectionValues(this InstrumentObject instrument, ICalibrationDataObject c, float margin)
    {
        CalibrationInspectionDataObject insp = c.baseObject.inspectionData;
        List<PDFColumnSet> setList = new List<PDFColumnSet>();
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        
        dictionary.Add("Instrument in good physical condition", insp.inspectionPhysicalCondition.ToHumanReadable());
        dictionary.Add("Tag is present, correct and readable", insp.tagCorrectAndReadable.ToHumanReadable());
        dictionary.Add("Operation range is correct", insp.inspectionOperationRangeCorrect.ToHumanReadable());
        dictionary.Add("Indicator range is correct", insp.indicatorRangeCorrect.ToHumanReadable());
        dictionary.Add("Supply settings are correct", insp.supplySettingsCorrect.ToHumanReadable());
        if(c is TransmitterCalibrationDataObject tranny)
        {
            dictionary.Add("Fail output state", tranny.failState.ToString());
        }
        dictionary.Add("Hazardous area certificate", insp.hazardousAreaDossierUpdated.ToHumanReadable());
        if (c is DigitalSwitchCalibrationDataObject ds)
        {
            dictionary.Add("Normal state", ds.normalState);
            dictionary.Add("Fail state", ds.failState);
        }
        if (!(c is DigitalSwitchCalibrationDataObject))
        {
            dictionary.Add("Maximum allowable calibration error", (c.baseObject.maxError).ToString() + "%");
        }
        dictionary.Add("Pneumatic and electrical connections are OK", insp.airElectricalConnectionsOK.ToHumanReadable());
        if (!(c is DigitalSwitchCalibrationDataObject))
        {
            dictionary.Add("Calibrated range", c.baseObject.InputSignal());
        }
        foreach (KeyValuePair<string, string> kp in dictionary)
        {
            PDFColumnSet set = new PDFColumnSet(kp, margin);
            setList.Add(set);
        }
        return setList;
    }

    /// <summary>
    /// Builds a four-row table of company, name, date and signature, each row having a label cell
    /// followed by completed, witnessed and third-party cells.
    /// </summary>
    public static PDFTableSet ReadSigningUsers(this InstrumentObject i, CheckSheetWindowPair p, byte[] signature = null)
    {
        PDFTableSet set = new PDFTableSet();
        set.headerValues = new PDFColumn[]
        {
            new PDFColumn("", 3),
            new PDFColumn("COMPLETED BY", 4),
            new PDFColumn("WITNESSED BY", 4),
            new PDFColumn("3RD PARTY INSPECTOR", 4),
        }.ToList();
        var list1 = new List<List<PDFColumn>>();
        
        var cols1 = new List<PDFColumn>();
        cols1.Add(new PDFColumn("Company:", 3));

        var cols2 = new List<PDFColumn>();
        // The completing party's company is always shown as this fixed text.
        cols2.Add(new PDFColumn("E&I", 3));

        var cols3 = new List<PDFColumn>();
        cols3.Add(new PDFColumn(p.signeeWitness.company, 3));


        var cols4 = new List<PDFColumn>();
        cols4.Add(new PDFColumn(p.signeeThirdPartyInspector.company, 3));

        list1.Add(cols1);
        list1.Add(cols2);
        list1.Add(cols3);
        list1.Add(cols4);
        List<List<PDFColumn>> list2 = new List<List<PDFColumn>>();

        var cols2_1 = new List<PDFColumn>();
        cols2_1.Add(new PDFColumn("Print Name:", 3));

        var cols2_2 = new List<PDFColumn>();
        cols2_2.Add(new PDFColumn(p.baseData.calibrationConductedBy.fullName, 3));

        var cols2_3 = new List<PDFColumn>();
        cols2_3.Add(new PDFColumn(p.signeeWitness.user, 3));


        var cols2_4 = new List<PDFColumn>();
        cols2_4.Add(new PDFColumn(p.signeeThirdPartyInspector.user, 3));

        list2.Add(cols2_1);
        list2.Add(cols2_2);
        list2.Add(cols2_3);
        list2.Add(cols2_4);
        List<List<PDFColumn>> list3 = new List<List<PDFColumn>>();

        var cols3_1 = new List<PDFColumn>();
        cols3_1.Add(new PDFColumn("Date:", 3));

        var cols3_2 = new List<PDFColumn>();
        cols3_2.Add(new PDFColumn(Util.ToLocalDate(p.Date), 3));

        var cols3_3 = new List<PDFColumn>();
        // The witness and inspector dates are shown only when a user name is present, so an
        // unsigned block leaves the date blank.
        cols3_3.Add(new PDFColumn((p.signeeWitness.user != null && p.signeeWitness.user.Length > 0) ? Util.ToLocalDate(p.signeeWitness.dateTime) : "", 3));

        var cols3_4 = new List<PDFColumn>();
        cols3_4.Add(new PDFColumn((p.signeeThirdPartyInspector.user != null && p.signeeThirdPartyInspector.user.Length > 0) ? Util.ToLocalDate(p.signeeThirdPartyInspector.dateTime) : "", 3));

        list3.Add(cols3_1);
        list3.Add(cols3_2);
        list3.Add(cols3_3);
        list3.Add(cols3_4);
        List<List<PDFColumn>> list4 = new List<List<PDFColumn>>();

        var cols4_1 = new List<PDFColumn>();
        cols4_1.Add(new PDFColumn("Signature:", 3));

        var cols4_2 = new List<PDFColumn>();
        // A signature passed in takes priority over the one stored for the user who conducted the
        // calibration; null or empty falls back to the stored one.
        cols4_2.Add(new PDFColumnSignature((signature != null && signature.Length > 0) ? signature : p.baseData.calibrationConductedBy.signatureData, 3));

        var cols4_3 = new List<PDFColumn>();
        cols4_3.Add(new PDFColumnSignature(p.signeeWitness.signatureData, 3));
    

        var cols4_4 = new List<PDFColumn>();
        cols4_4.Add(new PDFColumnSignature(p.signeeThirdPartyInspector.signatureData, 3));
        

        list4.Add(cols4_1);
        list4.Add(cols4_2);
        list4.Add(cols4_3);
        list4.Add(cols4_4);

        set.insertValues.Add(list1);
        set.insertValues.Add(list2);
        set.insertValues.Add(list3);
        set.insertValues.Add(list4);
        return set;
    }

    /// <summary>
    /// This overload numbers rows from 0, while the ranged overload below numbers them from 1.
    /// </summary>
    public static PDFTableSet ReadCheckSheetGeneric(this InstrumentObject i, CheckSheetWindowPair pair)
    {
        PDFTableSet set = new PDFTableSet();

        set.headerValues = new List<PDFColumn>();
        set.headerValues.Add(new PDFColumn("No.", 1));
        set.headerValues.Add(new PDFColumn("Inspection", 8));
        set.headerValues.Add(new PDFColumn("Remarks", 8));
        set.headerValues.Add(new PDFColumn("Pass", 1));
        set.headerValues.Add(new PDFColumn("Fail", 1));
        set.headerValues.Add(new PDFColumn("N/A", 1));
        
        for (int j = 0; j < pair.columnValues.Count; j++)
        {
            DataColumn data = pair.columnValues[j];
            List<List<PDFColumn>> list1 = new List<List<PDFColumn>>();

            var cols1 = new List<PDFColumn>();
            cols1.Add(new PDFColumn($"{j}", 1));
            var cols2 = new List<PDFColumn>();
            cols2.Add(new PDFColumn(data.row1, 1));
            var cols3 = new List<PDFColumn>();
            cols3.Add(new PDFColumn(data.row2, 1));

            // Only the exact strings "Pass", "Fail" or "N/A" tick a box; any other value leaves
            // all three empty.
            Sprite check1 = data.row3 == "Pass" ? PDFCreator.static_checkboxTick : PDFCreator.static_checkboxEmpty;
            Sprite check2 = data.row3 == "Fail" ? PDFCreator.static_checkboxTick : PDFCreator.static_checkboxEmpty;
            Sprite check3 = data.row3 == "N/A" ? PDFCreator.static_checkboxTick : PDFCreator.static_checkboxEmpty;
            PDFColumnImage img1 = new PDFColumnImage("", 1, check1);
            PDFColumnImage img2 = new PDFColumnImage("", 1, check2);
            PDFColumnImage img3 = new PDFColumnImage("", 1, check3);

            var cols4 = new List<PDFColumn>();
            cols4.Add(img1);
            var cols5 = new List<PDFColumn>();
            cols5.Add(img2);
            var cols6 = new List<PDFColumn>();
            cols6.Add(img3);

            list1.Add(cols1);
            list1.Add(cols2);
            list1.Add(cols3);
            list1.Add(cols4);
            list1.Add(cols5);
            list1.Add(cols6);
            set.insertValues.Add(list1);
        }
        return set;
    }

    /// <summary>
    /// Covers columnValues from currentIndex up to but not including gotoIndex; for example 3 to 6
    /// gives rows numbered 4, 5 and 6.
    /// </summary>
    public static PDFTableSet ReadCheckSheetGeneric(this InstrumentObject i, CheckSheetWindowPair pair, int currentIndex, int gotoIndex, string header1 = "", string header2 = "")
    {
        PDFTableSet set = new PDFTableSet();

        set.headerValues = new List<PDFColumn>();
        set.headerValues.Add(new PDFColumn("No.", 1));
        set.headerValues.Add(new PDFColumn((header1.Length > 0) ? header1 : "Inspection", 8));
        set.headerValues.Add(new PDFColumn((header2.Length > 0) ? header2 : "Remarks", 8));
        set.headerValues.Add(new PDFColumn("Pass", 1));
        set.headerValues.Add(new PDFColumn("Fail", 1));
        set.headerValues.Add(new PDFColumn("N/A", 1));
        
        for (int j = currentIndex; j < gotoIndex; j++)
        {
            DataColumn data = pair.columnValues[j];
            List<List<PDFColumn>> list1 = new List<List<PDFColumn>>();

            var cols1 = new List<PDFColumn>();
            cols1.Add(new PDFColumn($"{j +1}", 1));
            var cols2 = new List<PDFColumn>();
            cols2.Add(new PDFColumn(data.row1, 1));
            var cols3 = new List<PDFColumn>();
            cols3.Add(new PDFColumn(data.row2, 1));

            Sprite check1 = data.row3 == "Pass" ? PDFCreator.static_checkboxTick : PDFCreator.static_checkboxEmpty;
            Sprite check2 = data.row3 == "Fail" ? PDFCreator.static_checkboxTick : PDFCreator.static_checkboxEmpty;
            Sprite check3 = data.row3 == "N/A" ? PDFCreator.static_checkboxTick : PDFCreator.static_checkboxEmpty;
            PDFColumnImage img1 = new PDFColumnImage("", 1, check1);
            PDFColumnImage img2 = new PDFColumnImage("", 1, check2);
            PDFColumnImage img3 = new PDFColumnImage("", 1, check3);

            var cols4 = new List<PDFColumn>();
            cols4.Add(img1);
            var cols5 = new List<PDFColumn>();
            cols5.Add(img2);
            var cols6 = new List<PDFColumn>();
            cols6.Add(img3);

            list1.Add(cols1);
            list1.Add(cols2);
            list1.Add(cols3);
            list1.Add(cols4);
            list1.Add(cols5);
            list1.Add(cols6);
            set.insertValues.Add(list1);
        }
        return set;
    }

    /// <summary>
    /// Each used item is looked up by its display name in the master test gear list; the first
    /// match supplies the serial and expiry.
    /// </summary>
    public static PDFTableSet ReadTestGear(this InstrumentObject i, ICalibrationDataObject c)
    {
        var hydratedGear = new List<StringRealmObject>(c.baseObject.testGearData.usedTestGear);
        var jsonMaster = InstrumentUtil.LoadTestGearListObject();
        List<TestGearDetail> filteredJson = new List<TestGearDetail>();
        foreach(StringRealmObject kp in hydratedGear)
        {
            bool flag = false;
            //search for it
            foreach(TestGearSetDetail x in jsonMaster.SortedTestGearSetDetails)
            {
                if (x.humanReadable.Equals(kp.value))
                {
                    filteredJson.Add(new TestGearDetail(x.humanReadable, x.serial, x.calibrationExpiry));
                    flag = true;
                    break;
                }
            }
            if (!flag)
            {
                // Items not found in the master list still appear, with "On Record" in place of
                // serial and expiry.
                filteredJson.Add(new TestGearDetail(kp.value, "On Record", "On Record"));
            }
        }

        PDFTableSet set = new PDFTableSet();
        set.headerValues = new List<PDFColumn>();

        set.headerValues.Add(new PDFColumn("Make and model", 10));
        set.headerValues.Add(new PDFColumn("Serial number", 8));
        set.headerValues.Add(new PDFColumn("Calibration expiry date", 5));

        foreach(TestGearDetail detail in filteredJson)
        {
            List<List<PDFColumn>> list1 = new List<List<PDFColumn>>();
            var cols1 = new List<PDFColumn>();
            cols1.Add(new PDFColumn(detail.humanReadable, 1));
            var cols2 = new List<PDFColumn>();
            cols2.Add(new PDFColumn(detail.serial, 1));

            var cols3 = new List<PDFColumn>();
            cols3.Add(new PDFColumn(detail.calibrationExpiry, 1));

            list1.Add(cols1);
            list1.Add(cols2);
            list1.Add(cols3);

            set.insertValues.Add(list1);
        }
        return set;
    }

    public static PDFTableSet ReadCalibration(this InstrumentObject i, ICalibrationDataObject d)
    {
        if (d is DigitalSwitchCalibrationDataObject switchObject)
        {
            // Equipment code "PS", matched case-insensitively, selects the pressure switch layout,
            // which labels the checkbox "State:" instead of "Closed:".
            return ReadCalibration(switchObject, i.equipmentCode.Equals("PS", StringComparison.CurrentCultureIgnoreCase));
        }

        else if (d is ControlValveCalibrationDataObject controlValve)
        {
            // A control valve uses the double-drop layout whenever it has either a SCADA reading
            // or a loop reading, since those add extra output columns per row.
            return ReadCalibration(controlValve, controlValve.scada ||controlValve.cvLoop);
        }

        else if(d is TransmitterCalibrationDataObject transmitter)
        {
            return ReadCalibration(transmitter);
        }
        // Any other calibration type yields null, so callers must handle a missing table.
        return null;
    }

    public static PDFTableSet ReadCalibration(DigitalSwitchCalibrationDataObject c, bool pressureSwitch = false)
    {
        PDFTableSet set = new PDFTableSet();
        set.headerValues = new PDFColumn[]
        {
            new PDFColumn("Input", 1),
            new PDFColumn("Output as found", 3),
            new PDFColumn("Output as left", 3),
        }.ToList();

        //Add nests

        set.insertValues = new List<List<List<PDFColumn>>>();
        // The first entry is an empty row group and the second holds the column-unit opener rows;
        // data rows start at index 2, so anything reading this table by position depends on that
        // order.
        set.insertValues.Add(new List<List<PDFColumn>>());
        set.insertValues.Add(BuildOpener(c));

        foreach (GraphRowDigitalSwitchDataObject o in c.values)
        {
            var list2 = new List<List<PDFColumn>>();

            var cols = new List<PDFColumn>();
            if (!pressureSwitch)
            {
                cols.Add(new PDFColumn(o.simulatedValue, 1));
                list2.Add(cols);

                List<PDFColumn> k = new List<PDFColumn>();
                k.Add(new PDFColumnImage("Closed:", 1, o.foundLocal ? PDFCreator.static_checkboxTick : PDFCreator.static_checkboxEmpty));

                if (c.loopCheck) k.Add(new PDFColumn(o.foundHMI.ToString(), 1));
                // Pass is shown only when the stored string is exactly "True"; any other text,
                // including "true" or null, shows Fail.
                k.Add(new PDFColumn(o.foundPass == "True" ? "Pass" : "Fail", 1));

                list2.Add(k);
                List<PDFColumn> l = new List<PDFColumn>();
                l.Add(new PDFColumnImage("Closed:", 1, o.leftLocal ? PDFCreator.static_checkboxTick : PDFCreator.static_checkboxEmpty));

                if (c.loopCheck) l.Add(new PDFColumn(o.leftHMI.ToString(), 1));
                l.Add(new PDFColumn(o.leftPass == "True" ? "Pass" : "Fail", 1));

                list2.Add(l);

                set.insertValues.Add(list2);
            }
            else
            {
                cols.Add(new PDFColumn(o.simulatedValue, 1));
                list2.Add(cols);
                List<PDFColumn> k = new List<PDFColumn>();
                k.Add(new PDFColumnImage("State:", 1, o.foundLocal ? PDFCreator.static_checkboxTick : PDFCreator.static_checkboxEmpty));

                if (c.loopCheck) k.Add(new PDFColumn(o.foundHMI.ToString(), 1));
                k.Add(new PDFColumn(o.foundPass == "True" ? "Pass" : "Fail", 1));

                list2.Add(k);
                List<PDFColumn> l = new List<PDFColumn>();
                l.Add(new PDFColumnImage("State:", 1, o.leftLocal ? PDFCreator.static_checkboxTick : PDFCreator.static_checkboxEmpty));

                if (c.loopCheck) l.Add(new PDFColumn(o.leftHMI.ToString(), 1));
                l.Add(new PDFColumn(o.leftPass == "True" ? "Pass" : "Fail", 1));

                list2.Add(l);

                set.insertValues.Add(list2);
            }
        }

        set.footerValues.Add(new PDFColumnSet("Loop check?", c.loopCheck.ToString(), 0.5f));

        return set;
    }

    public static PDFTableSet ReadCalibration(ControlValveCalibrationDataObject c, bool doubleDrop = true)
    {
        PDFTableSet set = new PDFTableSet();

        set.headerValues = new PDFColumn[]
        {
            new PDFColumn("Input", doubleDrop ? 1 : 2),
            new PDFColumn("Ideal", doubleDrop ? 1 : 2),
        }.ToList();

 

        if(doubleDrop)
        {
            Debug.Log("this one here");
            set.headerValues.Add(new PDFColumn("Output", 5));

            // In double-drop mode the found and left tables each get their own opener, and each
            // data row is split into a found row and a left row, so the two lists stay the same
            // length.
            set.foundInsertValues.Add(BuildOpener(c, doubleDrop));
            set.leftInsertValues.Add(BuildOpener(c, doubleDrop));
        }
        else
        {
              Debug.Log("in here");
            set.headerValues.Add(new PDFColumn("Output as found", 3));
            set.headerValues.Add(new PDFColumn("Output as left", 3));

            set.insertValues.Add(BuildOpener(c, doubleDrop));
        }

        // This replaces insertValues, so the opener added to it in the single-drop branch above is
        // discarded; the resulting list starts with one empty row group followed by the data rows.
        set.insertValues = new List<List<List<PDFColumn>>>();
        set.insertValues.Add(new List<List<PDFColumn>>());
        
        foreach (GraphRowControlValveDataObject o in c.values)
        {
            if (doubleDrop)
            {
                var list2 = new List<List<PDFColumn>>();
                var cols1 = new List<PDFColumn>();
                cols1.Add(new PDFColumn(o.inputPercentage.ToString(), 1));
                list2.Add(cols1);

                var cols2 = new List<PDFColumn>();
                cols2.Add(new PDFColumn(o.idealPercentage.ToString(), 1));
                list2.Add(cols2);

                List<PDFColumn> cols3 = new List<PDFColumn>();
                cols3.Add(new PDFColumn(o.foundPercentage.ToString(), 1));
                if(c.cvLoop)
                {
                    cols3.Add(new PDFColumn(o.foundLoopMA.ToString(), 1));
                }
                if(c.scada)
                {
                    cols3.Add(new PDFColumn(o.foundSCADA.ToString(), 1));
                }
                cols3.Add(new PDFColumn(o.foundError.ToString(), 1));
                cols3.Add(new PDFColumn(o.foundPass.ToString(), 1));
                list2.Add(cols3);

                var list3 = new List<List<PDFColumn>>();

                var cols4 = new List<PDFColumn>();
                cols4.Add(new PDFColumn(o.inputPercentage.ToString(), 1));
                list3.Add(cols4);

                var cols5 = new List<PDFColumn>();
                cols5.Add(new PDFColumn(o.idealPercentage.ToString(), 1));
                list3.Add(cols5);

                List<PDFColumn> cols6 = new List<PDFColumn>();
                cols6.Add(new PDFColumn(o.leftPercentage.ToString(), 1));
                if (c.cvLoop)
                {
                    cols6.Add(new PDFColumn(o.leftLoopMA.ToString(), 1));
                }
                if (c.scada)
                {
                    cols6.Add(new PDFColumn(o.leftSCADA.ToString(), 1));
                }
                cols6.Add(new PDFColumn(o.leftError.ToString(), 1));
                cols6.Add(new PDFColumn(o.leftPass.ToString(), 1));
                list3.Add(cols6);

                set.foundInsertValues.Add(list2);
                set.leftInsertValues.Add(list3);
            }
            else
            {
                var list2 = new List<List<PDFColumn>>();
                var cols1 = new List<PDFColumn>();
                cols1.Add(new PDFColumn(o.inputPercentage.ToString(), 1));
                list2.Add(cols1);

                var cols2 = new List<PDFColumn>();
                cols2.Add(new PDFColumn(o.idealPercentage.ToString(), 1));
                list2.Add(cols2);

                List<PDFColumn> cols3 = new List<PDFColumn>();
                cols3.Add(new PDFColumn(o.foundPercentage.ToString(), 1));
                cols3.Add(new PDFColumn(o.foundError.ToString(), 1));
                cols3.Add(new PDFColumn(o.foundPass.ToString(), 1));
                list2.Add(cols3);

                var cols4 = new List<PDFColumn>();
                cols4.Add(new PDFColumn(o.leftPercentage.ToString(), 1));
                cols4.Add(new PDFColumn(o.leftError.ToString(), 1));
                cols4.Add(new PDFColumn(o.leftPass.ToString(), 1));

                list2.Add(cols4);
                set.insertValues.Add(list2);
            }

        }

        float foundColumnProportion = 0.8f;
        float leftColumnProportion = 0.8f;

        // The "as left" opening value reuses the found proportion; both proportions are 0.8, so
        // the output is the same either way.
        set.footerValues.Add(new PDFColumnSet("Valve opens at (as found):", c.offsetAtFound.ToString() + c.baseObject.outputUnit, foundColumnProportion));
        set.footerValues.Add(new PDFColumnSet("Valve opens at (as left):", c.offsetAtLeft.ToString() + c.baseObject.outputUnit, foundColumnProportion));
        set.footerValues.Add(new PDFColumnSet("Valve closes at (as found):", c.closeAtFound.ToString() + c.baseObject.outputUnit, foundColumnProportion));
        set.footerValues.Add(new PDFColumnSet("Valve closes at (as left):", c.closeAtLeft.ToString() + c.baseObject.outputUnit, foundColumnProportion));

        var list = new List<string>() { "kPa", "Bar", "Mpa", "mBar", "Pa", "PSI", "mmH2O", "mmHg", "mH2O" };
        // airPresureUnitIndex selects from this fixed list, so it must stay in the range 0 to 8;
        // reordering the list changes the unit shown for existing records.
        set.footerValues.Add(new PDFColumnSet("Supply air pressure (as found):", c.supplyAirPressureFound.ToString() + list[c.airPresureUnitIndex], foundColumnProportion));
        set.footerValues.Add(new PDFColumnSet("Supply air pressure (as left):", c.supplyAirPressureLeft.ToString() + list[c.airPresureUnitIndex], foundColumnProportion));

        set.footerValues.Add(new PDFColumnSet("Zero adjustment made?", c.zeroAdjusted.ToString(), foundColumnProportion));
        set.footerValues.Add(new PDFColumnSet("Span adjustment made?", c.spanAdjusted.ToString(), foundColumnProportion));
        set.footerValues.Add(new PDFColumnSet("Up & down calibration", c.upAndDown.ToString(), foundColumnProportion));
        set.footerValues.Add(new PDFColumnSet("Reverse acting valve", c.reverseActing.ToString(), leftColumnProportion));
        set.footerValues.Add(new PDFColumnSet("Valve stroked from control system", c.valveStokedFromControl.ToString(), leftColumnProportion));
        set.footerValues.Add(new PDFColumnSet("Valve travel non-linear", c.valveTravelNonLinear.ToString(), leftColumnProportion));

        return set;
    }

    public static PDFTableSet ReadCalibration(TransmitterCalibrationDataObject c)
    {
        PDFTableSet set = new PDFTableSet();

        set.headerValues = new PDFColumn[]
        {
            new PDFColumn("Input", 2),
        }.ToList();

        // Sight gauges drop the ideal output column and the output-unit readings, so the header,
        // opener and data rows must apply the same sightGauge and loopCheck checks to keep their
        // column counts equal.
        if (!c.sightGauge)
        {
            set.headerValues.Add(new PDFColumn("Ideal output", 2));
        }

        set.headerValues.Add(new PDFColumn("Output as found", 5));
        set.headerValues.Add(new PDFColumn("Output as left", 5));
     

        set.insertValues = new List<List<List<PDFColumn>>>();
        set.insertValues.Add(new List<List<PDFColumn>>());
        set.insertValues.Add(BuildOpener(c));

        foreach (GraphRowTransmitterDataObject o in c.values)
        {
            var list2 = new List<List<PDFColumn>>();
            var cols1 = new List<PDFColumn>();
            cols1.Add(new PDFColumn(o.inputPercentage.ToString(), 1));
            cols1.Add(new PDFColumn(o.inputBar.ToString(), 1));
            list2.Add(cols1);

            if(!c.sightGauge)
            {
                var cols2 = new List<PDFColumn>();
                cols2.Add(new PDFColumn(o.idealMa.ToString(), 1));
                list2.Add(cols2);
            }

            var cols3 = new List<PDFColumn>();
            if (!c.sightGauge)
            {
                cols3.Add(new PDFColumn(o.foundUnits.ToString(), 1));
            }
            cols3.Add(new PDFColumn(o.foundMa.ToString(), 1));
            if (c.loopCheck)
            {
                cols3.Add(new PDFColumn(o.foundHMI.ToString(), 1));
            }
            cols3.Add(new PDFColumn(o.foundError.ToString(), 1));
            cols3.Add(new PDFColumn(o.foundPass.ToHumanReadable(), 1));
            list2.Add(cols3);

            List<PDFColumn> cols4 = new List<PDFColumn>();
            if (!c.sightGauge)
            {
                cols4.Add(new PDFColumn(o.leftUnits.ToString(), 1));
            }
            cols4.Add(new PDFColumn(o.leftMA.ToString(), 1));
            if (c.loopCheck)
            {
                cols4.Add(new PDFColumn(o.leftHMI.ToString(), 1));
            }
            cols4.Add(new PDFColumn(o.leftError.ToString(), 1));
            cols4.Add(new PDFColumn(o.leftPass.ToHumanReadable(), 1));

            list2.Add(cols4);
            set.insertValues.Add(list2);
        }

        set.footerValues.Add(new PDFColumnSet("Zero adjustment made?", c.zeroAdjusted.ToString(), 0.7f));
        set.footerValues.Add(new PDFColumnSet("Span adjustment made?", c.spanAdjusted.ToString(), 0.7f));
        if (c.useTemperatureReading)
        {
            set.footerValues.Add(new PDFColumnSet("Temperature calibration as found:", c.temperatureCalibrationFound.ToString() + c.temperatureCalibrationUnit, 0.7f));
            set.footerValues.Add(new PDFColumnSet("Temperature calibration as left:", c.temperatureCalibrationLeft.ToString() + c.temperatureCalibrationUnit, 0.7f));
        }
        return set;
    }

    /// <summary>
    /// Returns one unit row per header column: input, ideal output when not a sight gauge, then
    /// found and left, so it must follow the column layout of the data rows.
    /// </summary>
    private static List<List<PDFColumn>> BuildOpener(TransmitterCalibrationDataObject c)
    {
        List<List<PDFColumn>> list = new List<List<PDFColumn>>();

        var cols = new List<PDFColumn>();
        cols.Add(new PDFColumn("%", 1));
        cols.Add(new PDFColumn(c.baseObject.inputUnit, 1));

        list.Add(cols);


        //add list2 column here
        if (!c.sightGauge)
        {
            var cols2 = new List<PDFColumn>();
            cols2.Add(new PDFColumn(c.baseObject.outputUnit, 1));

            list.Add(cols2);
        }

        Debug.Log("sight gauge " + c.sightGauge.ToString());

        var list3 = new List<PDFColumn>();
  //Name list 
        list3.Add(new PDFColumn(c.baseObject.inputUnit, 1));
        if (!c.sightGauge)
        {
            list3.Add(new PDFColumn(c.baseObject.outputUnit, 1));
        }
        if (c.loopCheck)
        {
            list3.Add(new PDFColumn("HMI", 1));
        }
        list3.Add(new PDFColumn("Error %", 1));
        list3.Add(new PDFColumn("Pass/Fail", 1));
        list.Add(list3);

        var list4 = new List<PDFColumn>();
        list4.Add(new PDFColumn(c.baseObject.inputUnit, 1));
        if(!c.sightGauge)
        {
            list4.Add(new PDFColumn(c.baseObject.outputUnit, 1));
        }
        if (c.loopCheck)
        {
            list4.Add(new PDFColumn("HMI", 1));
        }
        list4.Add(new PDFColumn("Error %", 1));
        list4.Add(new PDFColumn("Pass/Fail", 1));
        list.Add(list4);

        return list;
    }

    /// <summary>
    /// Double-drop returns three unit rows for input, ideal and a single output; single-drop adds a
    /// fourth for the separate as-left column.
    /// </summary>
    private static List<List<PDFColumn>> BuildOpener(ControlValveCalibrationDataObject c, bool doubleDrop)
    {
        var cols = new List<PDFColumn>();
        List<List<PDFColumn>> list = new List<List<PDFColumn>>();

        cols.Add(new PDFColumn("%", 1));
        list.Add(cols);
       

        var cols2 = new List<PDFColumn>();
        cols2.Add(new PDFColumn("Position %", 1));
        list.Add(cols2);

        var cols3 = new List<PDFColumn>();
        cols3.Add(new PDFColumn("Position %", 1));
        if(c.cvLoop)
        {
            cols3.Add(new PDFColumn("Loop mA", 1));
        }
        if(c.scada)
        {
            cols3.Add(new PDFColumn("SCADA %", 1));
        }
        cols3.Add(new PDFColumn("Error %", 1));
        cols3.Add(new PDFColumn("Pass", 1));

        list.Add(cols3);

        if (!doubleDrop)
        {
            Debug.Log("Spot inside");
            var cols4 = new List<PDFColumn>();
            cols4.Add(new PDFColumn("Position %", 1));
            cols4.Add(new PDFColumn("Error %", 1));
            cols4.Add(new PDFColumn("Pass", 1));

            list.Add(cols4);
        }

        return list;
    }

    private static List<List<PDFColumn>> BuildOpener(DigitalSwitchCalibrationDataObject c)
    {
        List<List<PDFColumn>> list = new List<List<PDFColumn>>();

        var cols = new List<PDFColumn>();
        // Indexes the first value row, so this throws when the switch has no value rows, even
        // though the sample is not otherwise used.
        GraphRowDigitalSwitchDataObject sample = c.values[0];
        cols.Add(new PDFColumn("Simulated", 1));

        list.Add(cols);

        var cols2 = new List<PDFColumn>();
        cols2.Add(new PDFColumn("Local", 1));
        if (c.loopCheck) cols2.Add(new PDFColumn("HMI", 1));
        cols2.Add(new PDFColumn("Pass", 1));

        list.Add(cols2);

        var cols3 = new List<PDFColumn>();
        cols3.Add(new PDFColumn("Local", 1));
        if (c.loopCheck) cols3.Add(new PDFColumn("HMI", 1));
        cols3.Add(new PDFColumn("Pass", 1));

        list.Add(cols3);

        return list;
    }

}
