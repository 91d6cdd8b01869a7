using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
/// Example code used to demonstrate the use of the Dropdown UI control with TextMeshPro.
/// </summary>

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField]
    TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField]
    TMP_Dropdown dropdownWithPlaceholder;
    public void OnButtonClick()
    {
        // A TMP_Dropdown reports -1 while its placeholder shows, so only the dropdown with a
        // placeholder can report no selection.
        text.text = dropdownWithPlaceholder.value > -1
            ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value
           : "Error: Please make a selection";
    }
}
