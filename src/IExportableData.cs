/// <summary>
/// A record whose fields can be read by name for export.
/// </summary>
public interface IExportableData
{
    string GetFieldValue(string fieldName);
}
