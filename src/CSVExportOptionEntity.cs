using System;
using System.Collections.Generic;

/// <summary>
/// Holds the export field names and their on/off state.
/// </summary>
public class CSVExportOptionEntity
{
    public List<CSVExportOptionData> content = new List<CSVExportOptionData>();

    public CSVExportOptionEntity(List<CSVExportOptionData> dataSets)
    {
        // Replaces the default list with the list passed in, not a copy of it.
        content = dataSets;
    }

    [Serializable]
    public class CSVExportOptionData
    {
        public string name;
        public bool isOn;
    }

}
