using TMPro;
using UnityEngine;

/// <summary>
/// String form widget whose value is the text of a single child input field.
/// </summary>
public class UIBuildableInputField : MonoBehaviour, IBuildable<string>
{
    [SerializeField] private TMP_InputField _inputField;
    private void Reset()
    {
        _inputField = this.GetComponentInChildren<TMP_InputField>();
    }

    public string GetValue()
    {
        return _inputField.text;
    }

    public void SetValue(string value)
    {
        _inputField.text = value;
    }
}
