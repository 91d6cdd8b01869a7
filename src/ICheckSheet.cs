using Realms;

/// <summary>
/// A check-sheet form: built from its template, filled from a stored sheet, and read back into a
/// Realm object.
/// </summary>
public interface ICheckSheet
{
    void Build(CreateCheckSheetPanel panel, InstrumentObject instrument, CheckSheetScriptable scriptable);
    void Populate(ICheckSheetCommonObject checkSheet);
    T ConvertToRealmObject<T>() where T : RealmObject, new();
}
