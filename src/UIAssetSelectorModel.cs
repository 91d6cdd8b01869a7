using UnityEngine;

/// <summary>
/// Holds the instrument shown by one asset list row.
/// </summary>
public class UIAssetSelectorModel
{
    public InstrumentObject instrumentObject;

    public UIAssetSelectorModel()
    {
    }

    public UIAssetSelectorModel(InstrumentObject o)
    {
        instrumentObject = o;
    }
}
