using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Searchable equipment picker. Typing filters a dropdown of equipment matches, and either picking
/// an option or closing the list settles the value.
/// </summary>
public class FormDerived : FormItem
{
    [SerializeField]
    private TMP_InputField input;

    [SerializeField]
    private TMP_Text matchTo;

    [SerializeField]
    private TMPDropdownExtended dropdownField;

    [SerializeField]
    private Button dropdownArrow;

    private List<KeyValuePair<string, Tuple<string, int>>> currentFilteredOptions;
    private KeyValuePair<string, Tuple<string, int>> currentOption;
    /// <summary>
    /// Set when a selection writes input.text, so the OnInputChanged that this write triggers is
    /// ignored once instead of re-filtering.
    /// </summary>
    private bool dropDownItemSelected;
    /// <summary>
    /// While true, OnClosure returns at once. Closures the code causes itself (hiding to re-filter,
    /// after a selection) therefore do not reset the value.
    /// </summary>
    private bool simpleClose;
    private Coroutine updateShownValues;

    private string selectedEquipmentCode;

    private void Start()
    {
        dropdownField.onClosure += OnClosure;

        FilterDropdownOptions();

        input.onValueChanged.AddListener(e => OnInputChanged());
        dropdownArrow.onClick.AddListener(ToggleDropDownField);

        dropdownField.onValueChanged.AddListener(e => DropdownItemSelected(e));
    }

    // event listeners //
    private void OnClosure()
    {
        if (simpleClose)
        {
            return;
        }


        Debug.Log("has been closed - setting to default value , no dropdown selected");
        Debug.Log(currentOption.Key +  " vs " + input.text);

        var instrument =  InstrumentUtil.LoadEquipmentObject().GetPossibleMatchesBasedOnCode(input.text);
        //default is always the first object in the list, we presume it will load in the searched manner

        for (var i = 0; i < dropdownField.options.Count; i++)
        {
            var option = dropdownField.options[i];

            if (option.text == input.text)
            {
                dropdownField.value = i;
                return;
            }
        }



        // default if no value matches
        if (dropdownField.options.Count == 0)
        {
            return;
        }

        var defaultText = dropdownField.options[0].text;
        currentOption = currentFilteredOptions[0];
        input.text = defaultText;
        UpdateEquipmentType(currentOption.Key);

        if (updateShownValues != null)
        {
            StopCoroutine(updateShownValues);
        }

        // Later closures count as simple until RefocusInputAfterFrame or ToggleDropDownField
        // clears this flag.
        simpleClose = true;
    }

    private void OnInputChanged()
    {
        Debug.Log(dropdownField.value.ToString() + " " + input.text + dropdownField.IsExpanded.ToString() + dropDownItemSelected.ToString());


        // Skips exactly one change, the one caused by DropdownItemSelected writing input.text.
        if (dropDownItemSelected)
        {
            Debug.Log("Dropping dropdown post input changed");
            dropDownItemSelected = false;
            return;
        }

        Debug.Log("Flow past");
        simpleClose = true;

        // Hide runs with simpleClose already true, so OnClosure leaves the typed text alone.
        FilterDropdownOptions();
        dropdownField.Hide();

        updateShownValues = StartCoroutine(RefocusInputAfterFrame());
    }

    private IEnumerator RefocusInputAfterFrame()
    {
        Debug.Log("Hit here");

        FilterDropdownOptions();

        // Waits one frame so the hide completes before the input is refocused and the list is
        // shown again. The caret goes to the end so typing carries on.
        yield return new WaitForEndOfFrame();

        input.Select();

        input.ActivateInputField();
        input.caretPosition = input.text.Length;
        dropdownField.Show();

        // From here, a closure made by the user applies the OnClosure fallback.
        simpleClose = false;

        Debug.Log("Frame later");
    }

    private void ToggleDropDownField()
    {
        Debug.Log("toggle..." + dropdownField.IsExpanded.ToString());
        // Open and close through the arrow are user actions, so closing this way runs the
        // OnClosure fallback.
        simpleClose = false;

        if (dropdownField.IsExpanded)
        {
            dropdownField.Hide();
        }
        else
        {
            FilterDropdownOptions();
            dropdownField.Show();
        }
    }

    // update dropdown options //
    private void FilterDropdownOptions()
    {
        var filteredOptions = InstrumentUtil.LoadEquipmentObject().GetPossibleMatchesBasedOnCode(input.text);

        // Each match becomes description -> (equipmentCode, defaultCalibrationCount). Indexes in
        // this list line up with dropdown option indexes, and DropdownItemSelected relies on that.
        currentFilteredOptions = filteredOptions.Select(p => new KeyValuePair<string, Tuple<string, int>>(p.description, new Tuple<string, int>(p.equipmentCode, p.defaultCalibrationCount))).ToList();
        var optionsResult = new List<TMP_Dropdown.OptionData>();

        foreach (var option in currentFilteredOptions)
        {
            var text = ToFullDetail(option);

            optionsResult.Add(new TMP_Dropdown.OptionData(text));
        }

        dropdownField.options = optionsResult;

        // SetValueWithoutNotify keeps filtering from firing DropdownItemSelected. If several
        // options match, the last one wins.
        for (var i = 0; i < dropdownField.options.Count; i++)
        {
            var option = dropdownField.options[i];

            if (option.text == input.text)
            {
                dropdownField.SetValueWithoutNotify(i);
            }
        }

        dropdownField.RefreshShownValue();
    }

    /// <summary>
    /// For example, code "PT" with description "Pressure" gives "[PT] Pressure".
    /// </summary>
    private string ToFullDetail(KeyValuePair<string, Tuple<string, int>> e)
    {
        return "[" + e.Value.Item1 + "] " + e.Key;
    }


    public delegate void EquipmentUpdated(KeyValuePair<string, Tuple<string, int>> e);

    public EquipmentUpdated onEquipmentUpdated = (a) => { };

    // process - > item is either from input field entry, or from the dropdown being selected
    private void DropdownItemSelected(int index)
    {
        simpleClose = true;
        dropDownItemSelected = true;

        var text = dropdownField.options[index].text;
        currentOption = currentFilteredOptions[index];

        input.text = text;

        // Strips the bracketed code and the whitespace after it, so "[PT] Pressure" becomes
        // "Pressure", which is then looked up.
        var regexed = System.Text.RegularExpressions.Regex.Replace(text, @"\[[^\]]*\]\s*", "").Trim();

        var kvp = InstrumentUtil.FuzzyGetInstrument(regexed);

        onEquipmentUpdated.Invoke(kvp);

        Debug.Log("Here.. " + kvp.Key + " " + kvp.Value.Item1 + " - " + kvp.Value.Item2.ToString());
    }

    private void UpdateEquipmentType(string e)
    {
        var production = InstrumentUtil.FuzzyGetInstrument(e);

        currentOption = production;
        input.text = PrebuiltMenuData.ToFullDetail(production);

        Debug.Log("Yodate type" + production.Value.Item1 + " " + production.Value.Item2.ToString());
    }


    public override bool GetBoolValue()
    {
        throw new NotSupportedException();
    }

    public override int GetIntValue()
    {
        throw new NotSupportedException();
    }

    public override Tuple<Vector2, string> GetRangeValue()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Returns the description key of the current option, not the equipment code.
    /// </summary>
    public override string GetStringValue()
    {
        Debug.LogError("Get value at " + selectedEquipmentCode);
        return currentOption.Key;
    }

    public override void SetValue(string e)
    {
        // An empty value is only logged; the lookup still runs.
        if (e == null || e.Length == 0)
        {
            Debug.LogError("No set value");
        }

        UpdateEquipmentType(e);

        Debug.LogError("Value was " + e);
    }

    public override void SetValue(Vector2 range, string rangeValue)
    {
        throw new NotSupportedException();
    }

    public override void SetValue(bool m)
    {
        throw new NotSupportedException();
    }
}
