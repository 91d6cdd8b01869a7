using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Realms;
using UnityEngine;
using MongoDB.Bson;
using TMPro;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;


/// <summary>
/// Admin-only bulk operations on the instrument database. Each method either reads the realm and
/// logs, or changes it inside one or more CurrentRealm.Write transactions. CSV data rows are split on
/// commas outside quotes, so a quoted field may contain a comma.
/// </summary>
public class InspecRealmTransaction : InspecRealmBase
{
    /// <summary>
    /// Read-only audit. It counts every calibration of the four kinds and asks FindParentInstrument
    /// for the instrument that holds it. Nothing is reparented or written, and the result only
    /// appears in the log.
    /// </summary>
    public void UpdateParents()
    {


        int totalCalibrations = 0;
        int calibrationsWithParent = 0;

        // ToList takes a snapshot of each live collection, so the counts logged below match the
        // loops that follow.
        var transmitterCalibrations = CurrentRealm.All<TransmitterCalibrationDataObject>().ToList();
        var controlValveCalibrations = CurrentRealm.All<ControlValveCalibrationDataObject>().ToList();
        var digitalSwitchCalibrations = CurrentRealm.All<DigitalSwitchCalibrationDataObject>().ToList();
        var pdfCalibrations = CurrentRealm.All<PDFCalibrationDataObject>().ToList();

        Debug.Log($"Found {transmitterCalibrations.Count} Transmitter calibrations.");
        Debug.Log($"Found {controlValveCalibrations.Count} Control Valve calibrations.");
        Debug.Log($"Found {digitalSwitchCalibrations.Count} Digital Switch calibrations.");
        Debug.Log($"Found {pdfCalibrations.Count} PDF calibrations.");

        Debug.Log("Starting to process TransmitterCalibrationDataObjects...");
        foreach (var calibration in transmitterCalibrations)
        {
            // The counter runs across all four loops. The logged index therefore keeps climbing
            // from one calibration kind to the next instead of restarting at 1.
            totalCalibrations++;
            Debug.Log($"Processing Transmitter Calibration {totalCalibrations} with ID: {calibration.ID}");
            var instrument = InspecRealm.instance.FindParentInstrument(calibration);
            if (instrument != null)
            {
                calibrationsWithParent++;
                Debug.Log($"Transmitter Calibration {calibration.ID} is parented to Instrument {instrument.ID}");
            }
            else
            {
                Debug.LogWarning($"Transmitter Calibration {calibration.ID} has no parent instrument.");
            }
        }

        Debug.Log("Starting to process ControlValveCalibrationDataObjects...");
        foreach (var calibration in controlValveCalibrations)
        {
            totalCalibrations++;
            Debug.Log($"Processing Control Valve Calibration {totalCalibrations} with ID: {calibration.ID}");
            var instrument = InspecRealm.instance.FindParentInstrument(calibration);
            if (instrument != null)
            {
                calibrationsWithParent++;
                Debug.Log($"Control Valve Calibration {calibration.ID} is parented to Instrument {instrument.ID}");
            }
            else
            {
                Debug.LogWarning($"Control Valve Calibration {calibration.ID} has no parent instrument.");
            }
        }

        Debug.Log("Starting to process DigitalSwitchCalibrationDataObjects...");
        foreach (var calibration in digitalSwitchCalibrations)
        {
            totalCalibrations++;
            Debug.Log($"Processing Digital Switch Calibration {totalCalibrations} with ID: {calibration.ID}");
            var instrument = InspecRealm.instance.FindParentInstrument(calibration);
            if (instrument != null)
            {
                calibrationsWithParent++;
                Debug.Log($"Digital Switch Calibration {calibration.ID} is parented to Instrument {instrument.ID}");
            }
            else
            {
                Debug.LogWarning($"Digital Switch Calibration {calibration.ID} has no parent instrument.");
            }
        }

        Debug.Log("Starting to process PDFCalibrationDataObjects...");
        foreach (var calibration in pdfCalibrations)
        {
            totalCalibrations++;
            Debug.Log($"Processing PDF Calibration {totalCalibrations} with ID: {calibration.ID}");
            var instrument = InspecRealm.instance.FindParentInstrument(calibration);
            if (instrument != null)
            {
                calibrationsWithParent++;
                Debug.Log($"PDF Calibration {calibration.ID} is parented to Instrument {instrument.ID}");
            }
            else
            {
                Debug.LogWarning($"PDF Calibration {calibration.ID} has no parent instrument.");
            }
        }
        // If total and parented differ, the gap is the number of orphan warnings logged above.
        Debug.Log($"Total calibrations found: {totalCalibrations}");
        Debug.Log($"Total calibrations with parent instruments: {calibrationsWithParent}");




    }
    /// <summary>
    /// Creates a new instrument for every data row, always with a fresh ObjectId. There is no
    /// lookup against existing records, so running the import twice on the same file gives two
    /// copies of each instrument.
    /// </summary>
    public void ImportZALVIZO(TextAsset csvTextAsset, string clientIdentifier = "ZALVIZO", string siteIdentifier = "Tokoroa", string plantIdentifier = "Drier")
    {
        // Lines are split only on the platform's newline. A file saved with different line endings
        // arrives as one line, or keeps stray \r characters. Those \r characters are trimmed from
        // headers but not from values.
        string[] lines = csvTextAsset.text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

        // Automatically determine headers from the first line of the CSV
        string[] headers = lines.FirstOrDefault()?.Split(',').Select(h => h.Replace("\n", " ").Replace("\r", " ").Replace("\"", "").Trim()).ToArray();
        // FirstOrDefault returns null only when there are no lines at all. An empty text still
        // yields one empty line, which becomes a header array holding a single empty name.
        if (headers == null)
        {
            Debug.LogError($"CSV does not contain headers.");
            return;
        }

        Debug.Log("CSV Headers: " + string.Join(", ", headers));


        

        // All rows go in one transaction, so an exception on any row rolls back every row added
        // before it.
        CurrentRealm.Write(() =>
        {
            foreach (var line in lines.Skip(1))
            { 
                var values = SplitCsvLine(line);
                // The check only requires at least as many cells as headers. A trailing blank line
                // splits into a single cell and is skipped here with an error.
                if (values.Length < headers.Length)
                {
                    Debug.LogError($"Insufficient values in line: {line}");
                    continue;
                }



                var instrument = new InstrumentObject
                {
                    // Fill the instrument object fields using the GetValueFromCSV method.
                    ID = MongoDB.Bson.ObjectId.GenerateNewId(),
                    
                    clientIdentifier = clientIdentifier,
                    plantIdentifier = plantIdentifier,
                    siteIdentifier = siteIdentifier,

                    



                    tagIdentifier = GetValueFromCSV(headers, values, "Tagname"),
                    tagDescription = GetValueFromCSV(headers, values, "Description"),
                    manufacturer = GetValueFromCSV(headers, values, "Manufacturer"),
                    model = GetValueFromCSV(headers, values, "Model"),
                    supplier = GetValueFromCSV(headers, values, "Supplier"),
                    size = GetValueFromCSV(headers, values, "Size"),
                    serialNumber = GetValueFromCSV(headers, values, "Serial Number"),
                    mechanicalConnection = GetValueFromCSV(headers, values, "Mech Connection"),
                    subArea = GetValueFromCSV(headers, values, "Hazardous Zone"),
                    location = GetValueFromCSV(headers, values, "Grid Location"),
                    servicesNotes = "P&ID Number"+GetValueFromCSV(headers, values, "P&ID Number"),
                    equipmentCode = InstrumentImportEx.AttemptDeriveEquipmentCode(GetValueFromCSV(headers, values, "Tagname"))


                };
                // Add without update. A fresh ID is generated on every call, so there is never a
                // primary-key clash.
                CurrentRealm.Add(instrument);

            }
        });

        Debug.Log("ZALVIZO instruments imported successfully.");
    }


    /// <summary>
    /// Rebuilds instruments from a JSON array of exported documents. Each record is upserted by its
    /// _id, so re-running the file replaces records instead of duplicating them.
    /// </summary>
    public void InstrumentObjectReimport(TextAsset json)
    {
        if (json == null)
        {
            Debug.LogError("JSON TextAsset is null.");
            return;
        }

        // The top level must be a JSON array. Any other shape throws here, before any write
        // begins.
        JArray items = JArray.Parse(json.text);

        CurrentRealm.Write(() =>
        {
            foreach (JToken token in items)
            {
                // Each element must be an object. A non-object element throws InvalidCastException
                // and aborts the whole transaction.
                JObject item = (JObject)token;
                Debug.Log(item.Count);




                // These diagnostic reads index _id and clientIdentifier with no null checks. An
                // item missing either key throws here, even though the initializer below tolerates
                // a missing _id.
                Debug.Log(item["_id"]["$oid"].Value<string>());
                Debug.Log(item["clientIdentifier"].Value<string>());

                // Absent keys fall back to null for strings, 0 for numbers, false for flags, and
                // true for isActive. lastModificationDate is always reset to the minimum value,
                // whatever the JSON holds.
                var instrument = new InstrumentObject
                {
                    ID = item["_id"]?["$oid"] != null ? new MongoDB.Bson.ObjectId(item["_id"]["$oid"].ToString()) : MongoDB.Bson.ObjectId.GenerateNewId(),

                    clientIdentifier = item["clientIdentifier"]?.ToObject<string>(),
                    plantIdentifier = item["plantIdentifier"]?.ToObject<string>(),
                    siteIdentifier = item["siteIdentifier"]?.ToObject<string>(),
                    tagIdentifier = item["tagIdentifier"]?.ToObject<string>(),
                    tagDescription = item["tagDescription"]?.ToObject<string>(),
                    manufacturer = item["manufacturer"]?.ToObject<string>(),
                    model = item["model"]?.ToObject<string>(),
                    serialNumber = item["serialNumber"]?.ToObject<string>(),
                    rangeX = item["rangeX"]?.ToObject<float>() ?? 0,
                    rangeY = item["rangeY"]?.ToObject<float>() ?? 0,
                    rangeValue = item["rangeValue"]?.ToObject<string>(),
                    size = item["size"]?.ToObject<string>(),
                    fluid = item["fluid"]?.ToObject<string>(),
                    mechanicalConnection = item["mechanicalConnection"]?.ToObject<string>(),
                    calibrationDueEveryXMonthes = item["calibrationDueEveryXMonthes"]?.ToObject<int>() ?? 0,
                    calibrationPoints = item["calibrationPoints"]?.ToObject<int>() ?? 0,
                    genericDescription = item["genericDescription"]?.ToObject<string>(),
                    description = item["description"]?.ToObject<string>(),
                    location = item["location"]?.ToObject<string>(),
                    subArea = item["subArea"]?.ToObject<string>(),
                    additonalComments = item["additonalComments"]?.ToObject<string>(),
                    servicesNotes = item["servicesNotes"]?.ToObject<string>(),
                    inputSourceNotes = item["inputSourceNotes"]?.ToObject<string>(),
                    outputSourceNotes = item["outputSourceNotes"]?.ToObject<string>(),
                    equipmentCode = item["equipmentCode"]?.ToObject<string>(),
                    assetNumber = item["assetNumber"]?.ToObject<string>(),
                    drawingReference = item["drawingReference"]?.ToObject<string>(),
                    function = item["function"]?.ToObject<string>(),
                    failOutputState = item["failOutputState"]?.ToObject<string>(),
                    productContact = item["productContact"]?.ToObject<string>(),
                    supplier = item["supplier"]?.ToObject<string>(),
                    alternativePart = item["alternativePart"]?.ToObject<string>(),
                    spareRequired = item["spareRequired"]?.ToObject<string>(),
                    plcFailState = item["plcFailState"]?.ToObject<string>(),
                    analogConnection = item["analogConnection"]?.ToObject<bool>() ?? false,
                    lastModificationDate = DateTimeOffset.MinValue,
                    shut = item["shut"]?.ToObject<bool>() ?? false,
                    isActive = item["isActive"]?.ToObject<bool>() ?? true
                };




                // Processing lists
                if (item["performedTransmitterCalibrations"] != null)
                {
                    // Embedded calibration lists are deserialized by Json.NET and appended to the
                    // new, unmanaged instrument. They become part of the realm when the instrument
                    // is added below.
                    var calibrations = item["performedTransmitterCalibrations"].ToObject<List<TransmitterCalibrationDataObject>>();
                    foreach (var cal in calibrations)
                    {
                        instrument.performedTransmitterCalibrations.Add(cal);
                    }
                }

                if (item["performedControlValveCalibrations"] != null)
                {
                    var calibrations = item["performedControlValveCalibrations"].ToObject<List<ControlValveCalibrationDataObject>>();
                    foreach (var cal in calibrations)
                    {
                        instrument.performedControlValveCalibrations.Add(cal);
                    }
                }

                if (item["performedDigitalSwitchCalibrations"] != null)
                {
                    var calibrations = item["performedDigitalSwitchCalibrations"].ToObject<List<DigitalSwitchCalibrationDataObject>>();
                    foreach (var cal in calibrations)
                    {
                        instrument.performedDigitalSwitchCalibrations.Add(cal);
                    }
                }

                if (item["performedPDFCalibrations"] != null)
                {
                    var calibrations = item["performedPDFCalibrations"].ToObject<List<PDFCalibrationDataObject>>();
                    foreach (var cal in calibrations)
                    {
                        instrument.performedPDFCalibrations.Add(cal);
                    }
                }

                // Processing non-calibration lists
                if (item["performedCheckSheetHA"] != null)
                {
                    var checkSheets = item["performedCheckSheetHA"].ToObject<List<CheckSheetHazardousArea>>();
                    foreach (var checkSheet in checkSheets)
                    {
                        instrument.performedCheckSheetHA.Add(checkSheet);
                    }
                }

                if (item["performedCheckSheetLoop"] != null)
                {
                    var checkSheets = item["performedCheckSheetLoop"].ToObject<List<CheckSheetLoop>>();
                    foreach (var checkSheet in checkSheets)
                    {
                        instrument.performedCheckSheetLoop.Add(checkSheet);
                    }
                }


                // The update flag makes this an upsert on the primary key. An existing instrument
                // with the same ID is overwritten, including its lists.
                CurrentRealm.Add(instrument, true);
            }
        });

        Debug.Log("Instrument objects reimported successfully.");
    }
    /// <summary>
    /// Empties all six history lists on every instrument, including the check sheets as well as the
    /// calibrations. Everything happens in one transaction.
    /// </summary>
    public void ClearAllInstrumentCalibrations()
    {
        CurrentRealm.Write(() =>
        {
            foreach (var instrument in CurrentRealm.All<InstrumentObject>())
            {
                instrument.performedTransmitterCalibrations.Clear();
                instrument.performedControlValveCalibrations.Clear();
                instrument.performedDigitalSwitchCalibrations.Clear();
                instrument.performedPDFCalibrations.Clear();
                instrument.performedCheckSheetHA.Clear();
                instrument.performedCheckSheetLoop.Clear();
            }
        });
        Debug.Log("All instrument calibrations cleared.");
    }
    /// <summary>
    /// One-off correction for a fixed list of tags at a single client, site and plant. It sets the
    /// same drawing, location, contact and supplier values on each match, and takes the description
    /// from the table.
    /// </summary>
    public void UpdateVelreVelD2()
    {
        // Dictionary to store tag identifiers and corresponding tag descriptions
        Dictionary<string, string> tagWrones = new Dictionary<string, string>
        {
            {"TT250601","Chilled Water Tank Temperature Transmitter 2"},
            {"TT250602","Chilled Water Tank Temperature Transmitter 3"},
            {"TT250603","Chilled Water Tank Temperature Transmitter 4"},
            {"TT250604","Chilled Water Tank Temperature Transmitter 5"},
            {"TT250605","Chilled Water Tank Temperature Transmitter 6"},
            {"TT250606","Main Secondary Return Header Temperature Transmitter"},
            {"TT250607","Chilled Water Return from D2 & Reception Temperature Transmitter"},
            {"TT250608","Chilled Water Return from D1 Temperature Transmitter"},
            {"TT250609","Chilled Water Return from Blending Temperature Transmitter"},
            {"TT250610","Chilled Water Supply to D2 & Reception Temperature transmitter"},
            {"TT250611","Chilled Water Supply to D1 Temperature Transmitter"},
            {"TT250612","Chilled Water Supply to Blending Temperature Transmitter"},
            {"TT250613","Chilled water return from Can Filling Temperature Transmitter"},
            {"TT250614","Primary Supply to Chillers Temperature Transmitter"},
            {"TT250615","Chilled Water Supply to Chiller 1 Temperature Transmitter"},
            {"TT250616","Chilled Water Return to Chiller 7 Temperature Transmitter"},
            {"TT250617","Chilled Water Return from Chillers 2&3 Temperature Transmitter"},
            {"TT250618","Chilled Water Return from Chiller 1 Temperature transmitter"},
            {"TT250619","Chilled Water Supply from Chiller 7 Temperature Transmitter"}
        };
        

        string clientIdentifier = "VelreVel";
        string siteIdentifier = "Hamilton";
        string plantIdentifier = "D2";

        // Iterate through each tag in the dictionary
        foreach (var tag in tagWrones)
        {
            string tagId = tag.Key;
            string tagDescription = tag.Value;

            // Search for the instrument by tagIdentifier
            var instrument = CurrentRealm.All<InstrumentObject>().FirstOrDefault(ins =>
                ins.tagIdentifier == tagId &&
                ins.plantIdentifier == plantIdentifier &&
                ins.siteIdentifier == siteIdentifier &&
                ins.clientIdentifier == clientIdentifier);

            if (instrument != null)
            {
                // Update the instrument's drawingReference and details
                CurrentRealm.Write(() =>
                {
                    instrument.drawingReference = "17103401";
                    instrument.location = "services";
                    instrument.productContact = "Melrilor Instrumentation Ltd";
                    instrument.supplier = "Intech";
                    instrument.tagDescription = tagDescription;
                });
                Debug.Log($"Instrument with tag {tagId} has been updated.");
            }
            else
            {
                Debug.Log($"No instrument found for tag {tagId}. A new instrument may be created if needed.");

            }
        }
    }
    /// <summary>
    /// Reconciles a register CSV against existing instruments. Changes go to ChangeLog.txt and new
    /// instruments are created for unknown tags. The change log and the actual update use matching
    /// empty and zero rules, but they are computed separately.
    /// </summary>
    public void D2Reimport(TextAsset csvTextAsset, string clientIdentifier = "VelreVel", string siteIdentifier = "Hamilton", string plantIdentifier = "D2")
    {
        string[] lines = csvTextAsset.text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

        // Automatically determine headers from the first line of the CSV
        string[] headers = lines.FirstOrDefault()?.Split(',').Select(h => h.Replace("\n", " ").Replace("\r", " ").Replace("\"", "").Trim()).ToArray();
        if (headers == null)
        {
            throw new InvalidOperationException("CSV does not contain headers.");
        }

        Debug.Log("CSV Headers: " + string.Join(", ", headers));

        // Repeats the quote-stripping and trimming already done above. The result is unchanged.
        headers = headers.Select(header => header.Replace("\"", "").Trim()).ToArray();

        // This list is not read anywhere in this method.
        var expectedHeaders = new string[] { "Asset Number", "Dwg", "Area", "SOLLETRO Tagname", "Tag Description", "Generic Description", "PLC Fail State", "Analogue Electrical Connection", "Size", "Mechanical Connection", "Fluid", "Product Contact", "Make & Model", "Manufacturer", "Serial Number", "Supplier", "Alternate Part", "Spare Required", "Maintenance Cycle (Months)" };



            // Initialize a StringBuilder to hold the log entries
        StringBuilder changeLog = new StringBuilder();
        



        // Every row opens its own write transaction. A failure part-way through leaves the earlier
        // rows committed, and no change log gets written.
        foreach (var line in lines.Skip(1))
        {
            var values = SplitCsvLine(line);
            string tagIdentifier;
            int tagIdentifierIndex = Array.IndexOf(headers, "SOLLETRO Tagname");
            // The tag column index does not depend on the row, but it is looked up again for each
            // line.
            if (tagIdentifierIndex < 0 || tagIdentifierIndex >= values.Length)
            {
                Debug.LogError($"'SOLLETRO Tagname' column not found or out of range in line: {line}");
                continue;
            }
            // The fixed threshold of 40 cells applies no matter how many headers exist. Shorter
            // rows are skipped, including a trailing blank line.
            if (values.Length < 40)
            {
                Debug.LogError($"Exiting due to insuff values..");
                continue;
            }

            // The tag is used as read, without trimming, so a value with surrounding spaces will
            // not match an existing instrument.
            tagIdentifier = values[tagIdentifierIndex];

            // Lookup existing instrument by tagIdentifier
            var existingInstrument = FindExistingInstrument(clientIdentifier, plantIdentifier, siteIdentifier, tagIdentifier);

            if (existingInstrument != null)
            {
                // Record changes before updating, but only if the current value is not empty and the new value is different
                // Update instrument fields only if there is a change and the current value is not empty

                changeLog.Append($"*** Instrument: {existingInstrument.tagIdentifier} - Changes: ");
                // Only appends to the change log. The real update happens in the Write block
                // below. Skipping empty values and a zero month count here mirrors IsChangeValid
                // and UpdateFieldIfNecessaryForInt.
                Action<string, Func<InstrumentObject, string>, string> logAndUpdateIfChanged = (header, getCurrentValue, newValue) =>
                {
                    string currentValue = getCurrentValue(existingInstrument);
                    // Check if the new value is not empty, it's different from the current value, and it's not zero
                    if (!string.IsNullOrEmpty(newValue) && currentValue != newValue)
                    {
                        // Special case for Maintenance Cycle (Months)
                        if (header == "Maintenance Cycle (Months)")
                        {
                            // The empty-string test can never be true here, because the outer
                            // condition already rules it out. Only "0" is actually excluded.
                            if (newValue == "0" || string.IsNullOrEmpty(newValue))
                            {
                                // Do not log or update if the value is zero or empty for this specific field
                                return;
                            }
                        }
                        changeLog.Append($"{header} from '{currentValue}' to '{newValue}', ");
                    }
                };

                logAndUpdateIfChanged("Asset Number", instrument => instrument.assetNumber, GetValueFromCSV(headers, values, "Asset Number"));
                logAndUpdateIfChanged("Dwg", instrument => instrument.drawingReference, GetValueFromCSV(headers, values, "Dwg"));
                logAndUpdateIfChanged("Area", instrument => instrument.location, GetValueFromCSV(headers, values, "Area"));
                logAndUpdateIfChanged("SOLLETRO Tagname", instrument => instrument.tagIdentifier, GetValueFromCSV(headers, values, "SOLLETRO Tagname"));
                logAndUpdateIfChanged("Tag Description", instrument => instrument.tagDescription, GetValueFromCSV(headers, values, "Tag Description"));
                logAndUpdateIfChanged("Generic Description", instrument => instrument.genericDescription, GetValueFromCSV(headers, values, "Generic Description"));
                logAndUpdateIfChanged("PLC Fail State", instrument => instrument.plcFailState, GetValueFromCSV(headers, values, "PLC Fail State"));
                // The current value is rendered as "Yes" or "No". An input of "true" or "1" is
                // therefore always logged as a change, even when the stored flag is already true.
                logAndUpdateIfChanged("Analogue Electrical Connection", instrument => instrument.analogConnection ? "Yes" : "No", GetValueFromCSV(headers, values, "Analogue Electrical Connection"));
                logAndUpdateIfChanged("Size", instrument => instrument.size, GetValueFromCSV(headers, values, "Size"));
                logAndUpdateIfChanged("Mechanical Connection", instrument => instrument.mechanicalConnection, GetValueFromCSV(headers, values, "Mechanical Connection"));
                logAndUpdateIfChanged("Fluid", instrument => instrument.fluid, GetValueFromCSV(headers, values, "Fluid"));
                logAndUpdateIfChanged("Product Contact", instrument => instrument.productContact, GetValueFromCSV(headers, values, "Product Contact"));
                logAndUpdateIfChanged("Make & Model", instrument => instrument.model, GetValueFromCSV(headers, values, "Make & Model"));
                logAndUpdateIfChanged("Manufacturer", instrument => instrument.manufacturer, GetValueFromCSV(headers, values, "Manufacturer"));
                logAndUpdateIfChanged("Serial Number", instrument => instrument.serialNumber, GetValueFromCSV(headers, values, "Serial Number"));
                logAndUpdateIfChanged("Supplier", instrument => instrument.supplier, GetValueFromCSV(headers, values, "Supplier"));
                logAndUpdateIfChanged("Alternate Part", instrument => instrument.alternativePart, GetValueFromCSV(headers, values, "Alternate Part"));
                logAndUpdateIfChanged("Spare Required", instrument => instrument.spareRequired, GetValueFromCSV(headers, values, "Spare Required"));
                logAndUpdateIfChanged("Maintenance Cycle (Months)", instrument => instrument.calibrationDueEveryXMonthes.ToString(), GetValueFromCSV(headers, values, "Maintenance Cycle (Months)"));


                // These calls go through reflection on property names, so renaming a property on
                // InstrumentObject breaks them at run time, not at compile time.
                CurrentRealm.Write(() =>
                {

                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "assetNumber", GetValueFromCSV(headers, values, "Asset Number"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "drawingReference", GetValueFromCSV(headers, values, "Dwg"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "location", GetValueFromCSV(headers, values, "Area"));
                    // The tag can be rewritten to the CSV value. This changes the key used by
                    // later lookups.
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "tagIdentifier", GetValueFromCSV(headers, values, "SOLLETRO Tagname"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "tagDescription", GetValueFromCSV(headers, values, "Tag Description"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "genericDescription", GetValueFromCSV(headers, values, "Generic Description"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "plcFailState", GetValueFromCSV(headers, values, "PLC Fail State"));
                    UpdateFieldIfNecessaryForBool(CurrentRealm, existingInstrument, "analogConnection", GetValueFromCSV(headers, values, "Analogue Electrical Connection"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "size", GetValueFromCSV(headers, values, "Size"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "mechanicalConnection", GetValueFromCSV(headers, values, "Mechanical Connection"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "fluid", GetValueFromCSV(headers, values, "Fluid"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "productContact", GetValueFromCSV(headers, values, "Product Contact"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "model", GetValueFromCSV(headers, values, "Make & Model"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "manufacturer", GetValueFromCSV(headers, values, "Manufacturer"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "serialNumber", GetValueFromCSV(headers, values, "Serial Number"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "supplier", GetValueFromCSV(headers, values, "Supplier"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "alternativePart", GetValueFromCSV(headers, values, "Alternate Part"));
                    UpdateFieldIfNecessary(CurrentRealm, existingInstrument, "spareRequired", GetValueFromCSV(headers, values, "Spare Required"));
                    UpdateFieldIfNecessaryForInt(CurrentRealm, existingInstrument, "calibrationDueEveryXMonthes", GetValueFromCSV(headers, values, "Maintenance Cycle (Months)"));
                });
                
                // Removes the ", " separator left after the last change field. If nothing changed,
                // only the header text remains.
                if (changeLog.ToString().EndsWith(", ")) // trim the trailing separator
                {
                    changeLog.Remove(changeLog.Length - 2, 2);
                }
                changeLog.Append($" *** \n");




            }
            else
            {
                changeLog.Append($"Instrument with tag {tagIdentifier} does not exist. It will be created. \n");
                CurrentRealm.Write(() =>
                {
                    // No ID is set in this initializer. Whether one is assigned is left to
                    // InstrumentObject. Here analogConnection is true only for "true" or "yes",
                    // while the update path also accepts "1".
                    var instrument = new InstrumentObject
                    {
                        clientIdentifier = clientIdentifier,
                        plantIdentifier = plantIdentifier,
                        siteIdentifier = siteIdentifier,
                        tagIdentifier = tagIdentifier,
                        assetNumber = GetValueFromCSV(headers, values, "Asset Number"),
                        drawingReference = GetValueFromCSV(headers, values, "Dwg"),
                        location = GetValueFromCSV(headers, values, "Area"),
                        tagDescription = GetValueFromCSV(headers, values, "Tag Description"),
                        genericDescription = GetValueFromCSV(headers, values, "Generic Description"),
                        analogConnection = GetValueFromCSV(headers, values, "Analogue Electrical Connection").ToLower() is "true" or "yes",
                        calibrationDueEveryXMonthes = int.TryParse(GetValueFromCSV(headers, values, "Maintenance Cycle (Months)"), out int cal) ? cal : 0,
                        plcFailState = GetValueFromCSV(headers, values, "PLC Fail State"),
                        size = GetValueFromCSV(headers, values, "Size"),
                        mechanicalConnection = GetValueFromCSV(headers, values, "Mechanical Connection"),
                        fluid = GetValueFromCSV(headers, values, "Fluid"),
                        productContact = GetValueFromCSV(headers, values, "Product Contact"),
                        model = GetValueFromCSV(headers, values, "Make & Model"),
                        manufacturer = GetValueFromCSV(headers, values, "Manufacturer"),
                        serialNumber = GetValueFromCSV(headers, values, "Serial Number"),
                        supplier = GetValueFromCSV(headers, values, "Supplier"),
                        alternativePart = GetValueFromCSV(headers, values, "Alternate Part"),
                        spareRequired = GetValueFromCSV(headers, values, "Spare Required")
                    };
                    CurrentRealm.Add(instrument);
                });
                
               
            }
        }
        // The log is overwritten on every run rather than appended to, and it sits in the app's
        // persistent data folder.
        string filePath = Path.Combine(Application.persistentDataPath, "ChangeLog.txt");
        try
        {
            // A write failure is only logged. Database changes already committed stay in place.
            File.WriteAllText(filePath, changeLog.ToString());
            Debug.Log($"Change log successfully written to: {filePath}");
        }
        catch (System.Exception ex)
        {
            Debug.LogError($"Failed to write change log to file. Error: {ex.Message}");
        }

        Debug.Log("! " + changeLog.ToString());
    }


    /// <summary>
    /// For existing instruments only, copies Generic Description into description, sets the
    /// Equipment Code, and refreshes the calibration interval. Unknown tags are only reported.
    /// </summary>
    public void TELDADORAssetCheck(TextAsset csvTextAsset, string clientIdentifier = "TELDADOR", string siteIdentifier = "Main", string plantIdentifier = "D1")
    {
        string[] lines = csvTextAsset.text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

        // Automatically determine headers from the first line of the CSV
        string[] headers = lines.FirstOrDefault()?.Split(',').Select(h => h.Replace("\n", " ").Replace("\r", " ").Replace("\"", "").Trim()).ToArray();
        if (headers == null)
        {
            throw new InvalidOperationException("CSV does not contain headers.");
        }

        Debug.Log("CSV Headers: " + string.Join(", ", headers));

        // Cleanup: Remove quotes and trim spaces from header names
        headers = headers.Select(header => header.Replace("\"", "").Trim()).ToArray();

        var expectedHeaders = new string[] { "Asset Number", "Dwg", "Area", "Engineer", "TELDADOR Tagname", "Equipment Code", "Tag Description", "Prorated Value", "Generic Description", "PLC Fail State", "Device Sense", "DO", "DI", "AO", "AI", "Analogue Electrical Connection", "Layout Drawing", "Grid Reference", "Elevation", "Sub Area", "Electrical Size (kW)", "Range", "Size", "Mechanical Connection", "Fluid", "Product Contact", "Make & Model", "Manufacturer", "Serial Number", "Supplier", "Alternate Part", "Spare Required", "Maintenance Cycle (Months)", "Spare / Replacement Value", "Additional Comments", "Service Notes", "Checked By", "Calibration Check months", "Input Source Notes", "Output Measurement Notes", "Notes_10", "HAZOP Checks (Months)", "Quality Check (Months)", "Routine Maintenance Check (Months)" };

        // One transaction covers every row, so the direct property assignments below are legal.
        // Any exception rolls back the whole file.
        CurrentRealm.Write(() =>
        {
            foreach (var line in lines.Skip(1))
            {
                var values = SplitCsvLine(line);

                // Ensure there are enough values in each line.
                if (values.Length < expectedHeaders.Length)
                {
                    Debug.LogError($"Insufficient values in line: {line}");
                    continue;
                }
                // Skip line if "TELDADOR Tagname" is empty
                var tagIdentifier = GetValueFromCSV(headers, values, "TELDADOR Tagname");
                if (string.IsNullOrWhiteSpace(tagIdentifier))
                {
                    Debug.Log("Skipping row with empty 'TELDADOR Tagname'.");
                    continue;
                }


                var existingInstrument = FindExistingInstrument(clientIdentifier, plantIdentifier, siteIdentifier, tagIdentifier);
                if (existingInstrument != null)
                {
                    string equipmentCode = GetValueFromCSV(headers, values, "Equipment Code");
                    string calibrationMonthsStr = GetValueFromCSV(headers, values, "Calibration Check months");
                    string genericDescription = GetValueFromCSV(headers, values, "Generic Description");
                    // Overwritten unconditionally, so an empty CSV cell clears the stored value.
                    existingInstrument.description = genericDescription;
                    existingInstrument.equipmentCode = equipmentCode;
                    // A valid integer, including 0, replaces the interval. The update path in
                    // D2Reimport would reject 0.
                    if (int.TryParse(GetValueFromCSV(headers, values, "Calibration Check months"), out int newInterval))
                    {
                        if (existingInstrument.calibrationDueEveryXMonthes != newInterval)
                        {
                            Debug.Log($"Updating Calibration Maintenance Check frequency for {tagIdentifier} from {existingInstrument.calibrationDueEveryXMonthes} to {newInterval} months.");
                            existingInstrument.calibrationDueEveryXMonthes = newInterval; // Update maintenance interval
                        }
                    }
                    else
                    {
                        Debug.LogError($"Invalid Maintenance Cycle (Months) value for {tagIdentifier}: {calibrationMonthsStr}");
                    }
                } 
                else 
                {
                    Debug.LogError($"Instrument with tag {tagIdentifier} not found.");
                }
                

            }
        });
    }
    /// <summary>
    /// Returns the cell whose position matches the header exactly, matching case and spacing after
    /// cleanup. A missing header or a short row gives an empty string and a warning, never an
    /// exception.
    /// </summary>
    private string GetValueFromCSV(string[] headers, string[] values, string headerName)
    {
        int index = Array.IndexOf(headers, headerName);
        if (index >= 0 && index < values.Length)
        {
            return values[index];
        }
        Debug.LogWarning($"Header '{headerName}' not found in CSV headers or index out of bounds.");
        return string.Empty;
    }

    private static string[] SplitCsvLine(string line)
    {
        var cells = new List<string>();
        var cell = new StringBuilder();
        bool inQuotes = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"')
            {
                if (inQuotes && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                else inQuotes = !inQuotes;
            }
            else if (c == ',' && !inQuotes) { cells.Add(cell.ToString()); cell.Clear(); }
            else cell.Append(c);
        }
        cells.Add(cell.ToString());
        return cells.ToArray();
    }




/// <summary>
/// Creates one new instrument per row that has an Asset Number. Existing records are never checked,
/// so re-running the file duplicates them.
/// </summary>
public void TELDADORImport(TextAsset csvTextAsset, string clientIdentifier = "TELDADOR", string siteIdentifier = "Main", string plantIdentifier = "D1")
{

        string[] lines = csvTextAsset.text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

        // Automatically determine headers from the first line of the CSV
        string[] headers = lines.FirstOrDefault()?.Split(',').Select(h => h.Replace("\n", " ").Replace("\r", " ").Replace("\"", "").Trim()).ToArray();
        if (headers == null)
        {
            throw new InvalidOperationException("CSV does not contain headers.");
        }

        Debug.Log("CSV Headers: " + string.Join(", ", headers));

        // Cleanup: Remove quotes and trim spaces from header names
        headers = headers.Select(header => header.Replace("\"", "").Trim()).ToArray();

        var expectedHeaders = new string[] { "Asset Number", "Dwg", "Area", "Engineer", "TELDADOR Tagname", "Equipment Code", "Tag Description", "Prorated Value", "Generic Description", "PLC Fail State", "Device Sense", "DO", "DI", "AO", "AI", "Analogue Electrical Connection", "Layout Drawing", "Grid Reference", "Elevation", "Sub Area", "Electrical Size (kW)", "Range", "Size", "Mechanical Connection", "Fluid", "Product Contact", "Make & Model", "Manufacturer", "Serial Number", "Supplier", "Alternate Part", "Spare Required", "Maintenance Cycle (Months)", "Spare / Replacement Value", "Additional Comments", "Service Notes", "Checked By", "Calibration Check months", "Input Source Notes", "Output Measurement Notes", "Notes_10", "HAZOP Checks (Months)", "Quality Check (Months)", "Routine Maintenance Check (Months)" };
        // This text is filled in but never written or logged.
        StringBuilder changeLog = new StringBuilder();

        CurrentRealm.Write(() =>
            {
                foreach (var line in lines.Skip(1))
                {
                    var values = SplitCsvLine(line);

                    // Ensure there are enough values in each line.
                    if (values.Length < expectedHeaders.Length)
                    {
                        Debug.LogError($"Insufficient values in line: {line}");
                        continue;
                    }

                    // Skip line if "Asset Number" is empty
                    if (string.IsNullOrWhiteSpace(GetValueFromCSV(headers, values, "Asset Number")))
                    {
                        Debug.Log("Skipping row with empty 'Asset Number'.");
                        continue;
                    }

                    // Instead of checking for an existing instrument with the same asset number,
                    // directly create a new Instrument, assuming there's no duplicate.
                    var newInstrument = new InstrumentObject
                    {
                        clientIdentifier = clientIdentifier,
                        plantIdentifier = plantIdentifier,
                        siteIdentifier = siteIdentifier,
                        tagIdentifier = GetValueFromCSV(headers, values, "TELDADOR Tagname"),
                        assetNumber = GetValueFromCSV(headers, values, "Asset Number"),
                        drawingReference = GetValueFromCSV(headers, values, "Dwg"),
                        location = GetValueFromCSV(headers, values, "Area"),
                        tagDescription = GetValueFromCSV(headers, values, "Tag Description"),
                        genericDescription = GetValueFromCSV(headers, values, "Generic Description"),
                        plcFailState = GetValueFromCSV(headers, values, "PLC Fail State"),
                        analogConnection = GetValueFromCSV(headers, values, "Analogue Electrical Connection").ToLower() is "true" or "yes",


                        size = GetValueFromCSV(headers, values, "Size"),
                        mechanicalConnection = GetValueFromCSV(headers, values, "Mechanical Connection"),
                        fluid = GetValueFromCSV(headers, values, "Fluid"),
                        productContact = GetValueFromCSV(headers, values, "Product Contact"),
                        model = GetValueFromCSV(headers, values, "Make & Model"),
                        manufacturer = GetValueFromCSV(headers, values, "Manufacturer"),
                        serialNumber = GetValueFromCSV(headers, values, "Serial Number"),
                        supplier = GetValueFromCSV(headers, values, "Supplier"),
                        alternativePart = GetValueFromCSV(headers, values, "Alternate Part"),
                        spareRequired = GetValueFromCSV(headers, values, "Spare Required")
                    };
                    // A failed parse leaves the out value at 0, so blank or non-numeric month
                    // counts are stored as 0.
                    int.TryParse(GetValueFromCSV(headers, values, "Maintenance Cycle (Months)"), out int maintenanceCyclesVal);
                    newInstrument.calibrationDueEveryXMonthes = maintenanceCyclesVal;


                    string rangeString = GetValueFromCSV(headers, values, "Range");
                    // Use Regular Expression to parse the range string
                    Match rangeMatch = new Regex(@"(-?\d+\.?\d*)\s*-\s*(-?\d+\.?\d*)\s*([\w%°]+)").Match(rangeString);
                    if (rangeMatch.Success)
                    {
                        // float.Parse uses the current culture. On a culture with a decimal comma,
                        // "1.5" parses differently or throws, even though the regex accepted it.
                        float parsedRangeX = float.Parse(rangeMatch.Groups[1].Value);
                        float parsedRangeY = float.Parse(rangeMatch.Groups[2].Value);
                        string parsedRangeValue = rangeMatch.Groups[3].Value;
                        newInstrument.rangeX = parsedRangeX;
                        newInstrument.rangeY = parsedRangeY;
                        newInstrument.rangeValue = parsedRangeValue;
                    }

                    CurrentRealm.Add(newInstrument);
                    changeLog.AppendLine($"Instrument {newInstrument.tagIdentifier} created.");
                }
            });
    }



    /// <summary>
    /// The named property must be a string. Otherwise the cast throws. Empty input never clears a
    /// value, so the CSV can only set or change fields.
    /// </summary>
    private void UpdateFieldIfNecessary(Realm realm, InstrumentObject instrument, string fieldName, string newValue)
    {
        string currentValue = (string)instrument.GetType().GetProperty(fieldName).GetValue(instrument, null);
        if (!string.IsNullOrEmpty(newValue) && currentValue != newValue && IsChangeValid(fieldName, currentValue, newValue))
        {
            instrument.GetType().GetProperty(fieldName).SetValue(instrument, newValue);
        }
    }
    /// <summary>
    /// The calibration-interval rule here is never reached by current callers, because that field
    /// goes through UpdateFieldIfNecessaryForInt instead.
    /// </summary>
    private bool IsChangeValid(string fieldName, string currentValue, string newValue)
    {
        // Special case for Maintenance Cycle (Months)
        if (fieldName == "calibrationDueEveryXMonthes")
        {
            if (newValue == "0" || string.IsNullOrEmpty(newValue))
            {
                // Do not update if the value is zero or empty for this specific field
                return false;
            }
        }
        return true;
    }
    private void UpdateFieldIfNecessaryForBool(Realm realm, InstrumentObject instrument, string fieldName, string newValue)
    {
        bool currentValue = (bool)instrument.GetType().GetProperty(fieldName).GetValue(instrument, null);
        if (!string.IsNullOrEmpty(newValue))
        {
            // Only "true" or "yes", in any case, or "1" means true. Any other non-empty text, such as
            // "No", sets the flag to false.
            bool parsedNewValue = (newValue.ToLower() == "true" || newValue.ToLower() == "yes" || newValue == "1");
            if (currentValue != parsedNewValue)
            {
                instrument.GetType().GetProperty(fieldName).SetValue(instrument, parsedNewValue);
            }
        }
    }
    private void UpdateFieldIfNecessaryForInt(Realm realm, InstrumentObject instrument, string fieldName, string newValue)
    {
        int currentValue = (int)instrument.GetType().GetProperty(fieldName).GetValue(instrument, null);
        int parsedNewValue;

        // Attempt to parse new value and ensure it is not zero
        if (int.TryParse(newValue, out parsedNewValue) && parsedNewValue != 0)
        {
            // Update only if current value is different from the new, valid, non-zero value
            if (currentValue != parsedNewValue)
            {
                instrument.GetType().GetProperty(fieldName).SetValue(instrument, parsedNewValue);
            }
        }
        else if (!string.IsNullOrEmpty(newValue) && newValue != "0")
        {
            Debug.LogWarning($"Attempted to update {fieldName} with invalid or zero value: '{newValue}'. No change made.");
        }
    }
    /// <summary>
    /// Matches on all four identifiers exactly, including case. If duplicates exist, the first
    /// match in realm order wins.
    /// </summary>
    private InstrumentObject FindExistingInstrument(string clientIdentifier, string plantIdentifier, string siteIdentifier, string tagIdentifier)
    {
        return CurrentRealm.All<InstrumentObject>().FirstOrDefault(i =>
            i.clientIdentifier == clientIdentifier &&
            i.plantIdentifier == plantIdentifier &&
            i.siteIdentifier == siteIdentifier &&
            i.tagIdentifier == tagIdentifier
            );
    }


}
