using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

public class UICSVCelloutput : SerializedMonoBehaviour
{
    public enum ExportTypes {
        standard,
        instrumentObject
    }
    public Dictionary<ExportTypes, List<FileCreationCSVDataValue>> csvCells;
    public List<string> headerTagsTitles;

    /// <summary>
    /// Only the instrumentObject cell list is used. Each cell can add several values, so the line
    /// can be wider than the number of cells.
    /// </summary>
    internal List<string> CreateLine(ICalibrationDataObject calibration, InstrumentObject instrument)
    {
        List<string> values = new List<string>();
        List<FileCreationCSVDataValue> dataValues = this.csvCells[ExportTypes.instrumentObject];
        for (int i = 0; i < dataValues.Count; i++)
        {
            List<string> vals = dataValues[i].GetCSVValue(calibration, instrument);
            values.AddRange(vals);
        }
        return values;
    }
}
