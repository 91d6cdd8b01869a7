using TMPro;
using UnityEngine;
using static UICreateClient_Setup;

/// <summary>
/// Form row bound to one PropertyDescriptor, showing its name as the title and as the input
/// placeholder.
/// </summary>
public class UIBuildableElement : MonoBehaviour
{
    public TMP_Text contentTitle;
    public TMP_InputField inputField;

    public PropertyDescriptor property;
    public void Set(PropertyDescriptor d, string currentValue = null)
    {
        contentTitle.text = d.HumanReadableName + ":";
        property = d;
        Util.SetPlaceholderValue(inputField, "Enter " + d.HumanReadableName);
        // A null current value shows as an empty field rather than the placeholder text being
        // replaced.
        inputField.text = currentValue != null ? currentValue : "";
    }

}
