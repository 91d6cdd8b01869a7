using UnityEngine;

public class BuilderHAColumn : MonoBehaviour
{
    public UIBuildableLabel equipmentLabel;
    public UIBuildableCross detailedCross;
    public UIBuildableCross closeCross;
    public UIBuildableCross visualCross;
    public UIBuildableSwitchButton resultToggle;
    public UIBuildableInputField commentInputField;

    /// <summary>
    /// Called by Unity when the component is reset. Crosses are taken by child order: the first is
    /// detailed, the second close, the third visual. Fewer than three throws.
    /// </summary>
    public void Reset()
    {
        equipmentLabel = GetComponentInChildren<UIBuildableLabel>();
        detailedCross = GetComponentInChildren<UIBuildableCross>();
        closeCross = GetComponentsInChildren<UIBuildableCross>()[1];
        visualCross = GetComponentsInChildren<UIBuildableCross>()[2];
        resultToggle = GetComponentInChildren<UIBuildableSwitchButton>();
        commentInputField = GetComponentInChildren<UIBuildableInputField>();
    }

    /// <summary>
    /// Fills the row from a sheet element; the switch gets its states list, not one chosen value.
    /// </summary>
    public void Set(CheckSheetTableElement e)
    {
        equipmentLabel.SetValue(e.value);
        detailedCross.SetValue(e.detailed);
        closeCross.SetValue(e.close);
        visualCross.SetValue(e.visual);
        resultToggle.SetStates(e.switchState);
        commentInputField.SetValue(e.comment);
    }

    /// <summary>
    /// Fills the row from a stored record; the switch gets its saved value.
    /// </summary>
    public void Set(BuilderColumnObject builderColumnObject)
    {
        equipmentLabel.SetValue(builderColumnObject.equipmentLabel);
        detailedCross.SetValue(builderColumnObject.Detailed);
        closeCross.SetValue(builderColumnObject.Close);
        visualCross.SetValue(builderColumnObject.Visual);
        resultToggle.SetValue(builderColumnObject.resultToggle);
        commentInputField.SetValue(builderColumnObject.commentInputField);
    }


    /// <summary>
    /// Creates a record with a newly generated ID, so saving it never overwrites an existing row
    /// with the same label.
    /// </summary>
    public BuilderColumnObject ToRealmObject()
    {
        return new BuilderColumnObject
        {
            equipmentLabel = equipmentLabel.GetValue(),
            Detailed = detailedCross.GetValue(),
            Close = closeCross.GetValue(),
            Visual = visualCross.GetValue(),
            resultToggle = resultToggle.GetValue(),
            commentInputField = commentInputField.GetValue()
        };
    }


}
