using System;

/// <summary>
/// A stored check sheet (hazardous area, loop, generic); its shared values live in baseData.
/// </summary>
public interface ICheckSheetCommonObject : ITracked, IDataObject
{
    ChecksheetBaseData baseData { get; set; }
    DateTimeOffset Date { get; }
    string HumanReadableName();
}
