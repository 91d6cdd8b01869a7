using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets a unit come from the dropdown list or from free text when the manual toggle is on.
/// </summary>
public class UIManualUnitToggle : MonoBehaviour
{
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] public TMP_Dropdown dropdown;
    [SerializeField] private Toggle manualSetToggle;

    private void Start()
    {
        manualSetToggle.onValueChanged.AddListener((e) => { SetToInputField(e); });
    }

    public string UnitValue
    {
        get
        {
            if (manualSetToggle.isOn)
            {
                return inputField.text;
            }

            // Reads the dropdown's selected option, so the dropdown must have at least one option.
            return dropdown.options[dropdown.value].text;
        }
    }

    public void Set(string value)
    {
        // This is the unit to gather
        bool found = Util.MatchIndexToTextStringValue(dropdown, value);
        // Values not in the dropdown switch to manual entry and are written into the text field.
        manualSetToggle.isOn = !found;
        if (!found)
        {
            inputField.text = value;
        }

        // Called directly because setting isOn to its current value raises no change event.
        SetToInputField(!found); // Allow the events to update accordingly
    }

    // Toggle on/off based on our manual toggle.
    private void SetToInputField(bool setToManualInput)
    {
        inputField.gameObject.SetActive(setToManualInput);
        dropdown.gameObject.SetActive(!setToManualInput);
    }
}
