using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Produces one CSV column per humanReadable label, padded or cut to exactly RangeSet rows, for
/// whichever calibration data type is passed in.
/// </summary>
public class CalibrationOutputGroup : FileCreationCSVDataValue
{
    // Assume there are 10 rows for our current version. Subject to change after initial rollover. Set this from the editor.
    public int RangeSet = 10;

    /// <summary>
    /// Always returns RangeSet entries for a handled type, so columns line up row by row; an
    /// unhandled type yields an empty list. A label matching none of the branches adds nothing for
    /// rows that have data but still adds "-" for rows past the data.
    /// </summary>
    public override List<string> GetValues(ICalibrationDataObject e, InstrumentObject i)
    {
        List<string> s = new List<string>();
        //  Handle data from the various calibration entries we can get.
        switch (e)
        {
            case TransmitterCalibrationDataObject cr:
                {
                    // With RangeSet 10 and 7 readings, rows 0 to 6 carry values and rows 7 to 9
                    // get "-"; with 12 readings only the first 10 are written.
                    for (int c = 0; c < RangeSet; c++)
                    {
                        // Check if the current index is within bounds
                        if (c < cr.values.Count)
                        {
                            // We handle every type of human readable so we don't generate data unintentionally
                            if (humanReadable.Equals("Input (mA)"))
                            {
                                s.Add(cr.values[c].inputBar.ToString());
                            }
                            else if (humanReadable.Equals("Input (%)"))
                            {
                                s.Add(cr.values[c].inputPercentage.ToString());
                            }
                            else if (humanReadable.Equals("Ideal Output"))
                            {
                                s.Add(cr.values[c].idealMa.ToString());
                            }
                            else if (humanReadable.Equals("Output As Found (mA)"))
                            {
                                s.Add(cr.values[c].foundMa.ToString());
                            }
                            else if (humanReadable.Equals("Output as Found (units)"))
                            {
                                s.Add(cr.values[c].foundUnits.ToString());
                            }
                            else if (humanReadable.Equals("Output as Found (hmi)"))
                            {
                                s.Add(cr.values[c].foundHMI.ToString());
                            }
                            else if (humanReadable.Equals("Output as Found (pass)"))
                            {
                                s.Add(cr.values[c].foundPass.ToString());
                            }
                            else if (humanReadable.Equals("Output As Left (mA)"))
                            {
                                s.Add(cr.values[c].leftMA.ToString());
                            }
                            else if (humanReadable.Equals("Output as Left (units)"))
                            {
                                s.Add(cr.values[c].leftUnits.ToString());
                            }
                            else if (humanReadable.Equals("Output as Left (hmi)"))
                            {
                                s.Add(cr.values[c].leftHMI.ToString());
                            }
                            else if (humanReadable.Equals("Output as Left (pass)"))
                            {
                                s.Add(cr.values[c].leftPass.ToString());
                            }
                        }
                        else
                        {
                            s.Add("-"); // Or some other placeholder value
                        }
                    }
                    break;
                }
            case DigitalSwitchCalibrationDataObject cds:
                {
                    // Switch readings have no current input or mA output, so those labels write
                    // "-" to keep the row count fixed.
                    for (int c = 0; c < RangeSet; c++)
                    {
                        // Check if the current index is within bounds
                        if (c < cds.values.Count)
                        {
                            // We handle every type of human readable so we don't generate data unintentionally
                            if (humanReadable.Equals("Input (mA)"))
                            {
                                s.Add("-");
                            }
                            else if (humanReadable.Equals("Input (%)"))
                            {
                                s.Add("-");
                            }
                            else if (humanReadable.Equals("Ideal Output"))
                            {
                                s.Add(cds.values[c].simulatedValue.ToString());
                            }
                            else if (humanReadable.Equals("Output As Found (mA)"))
                            {
                                s.Add("-");
                            }
                            else if (humanReadable.Equals("Output as Found (units)"))
                            {
                                s.Add(cds.values[c].foundLocal.ToString());
                            }
                            else if (humanReadable.Equals("Output as Found (hmi)"))
                            {
                                s.Add(cds.values[c].foundHMI.ToString());
                            }
                            else if (humanReadable.Equals("Output as Found (pass)"))
                            {
                                s.Add(cds.values[c].foundPass.ToString());
                            }
                            else if (humanReadable.Equals("Output As Left (mA)"))
                            {
                                s.Add("-");
                            }
                            else if (humanReadable.Equals("Output as Left (units)"))
                            {
                                s.Add(cds.values[c].leftLocal.ToString());
                            }
                            else if (humanReadable.Equals("Output as Left (hmi)"))
                            {
                                s.Add(cds.values[c].leftHMI.ToString());
                            }
                            else if (humanReadable.Equals("Output as Left (pass)"))
                            {
                                s.Add(cds.values[c].leftPass.ToString());
                            }
                        }
                        else
                        {
                            s.Add("-"); // Or some other placeholder value
                        }
                    }

                    break;
                }
            case ControlValveCalibrationDataObject cvcd:
                {
                    // For control valves the mA labels carry percentage fields and the hmi labels
                    // carry error fields.
                    for (int c = 0; c < RangeSet; c++)
                    {
                        // Check if the current index is within bounds
                        if (c < cvcd.values.Count)
                        {
                            // We handle every type of human readable so we don't generate data unintentionally
                            if (humanReadable.Equals("Input (mA)"))
                            {
                                s.Add(cvcd.values[c].inputValue.ToString());
                            }
                            else if (humanReadable.Equals("Input (%)"))
                            {
                                s.Add(cvcd.values[c].inputPercentage.ToString());
                            }
                            else if (humanReadable.Equals("Ideal Output"))
                            {
                                s.Add(cvcd.values[c].idealPercentage.ToString());
                            }
                            else if (humanReadable.Equals("Output As Found (mA)"))
                            {
                                s.Add(cvcd.values[c].foundPercentage.ToString());
                            }
                            else if (humanReadable.Equals("Output as Found (units)"))
                            {
                                s.Add(("-"));
                            }
                            else if (humanReadable.Equals("Output as Found (hmi)"))
                            {
                                s.Add(cvcd.values[c].foundError.ToString());
                            }
                            else if (humanReadable.Equals("Output as Found (pass)"))
                            {
                                s.Add(cvcd.values[c].foundPass.ToString());
                            }
                            else if (humanReadable.Equals("Output As Left (mA)"))
                            {
                                s.Add(cvcd.values[c].leftPercentage.ToString());
                            }
                            else if (humanReadable.Equals("Output as Left (units)"))
                            {
                                s.Add(("-"));
                            }
                            else if (humanReadable.Equals("Output as Left (hmi)"))
                            {
                                s.Add(cvcd.values[c].leftError.ToString());
                            }
                            else if (humanReadable.Equals("Output as Left (pass)"))
                            {
                                s.Add(cvcd.values[c].leftPass.ToString());
                            }
                        }
                        else
                        {
                            s.Add("-"); // Or some other placeholder value
                        }
                    }

                    break;
                }
            // Logs and returns an empty list; e must not be null here or GetType throws.
            default:
                {
                    Debug.LogError("Unaccounted for type " + e.GetType());
                    break;
                }
        }

        return s;
    }
}
