using System;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dropdown field with a manual toggle. When the toggle is on, a free-text input replaces the
/// dropdown.
/// </summary>
public class FormDropdown : FormItem
{
    [SerializeField]
    public TMP_Dropdown dropDownItem;

    //manual
    [SerializeField]
    private TMP_InputField inputField;

    [SerializeField]
    private Toggle toggleManual;

    private void Start()
    {
        toggleManual.onValueChanged.AddListener(e => ToggleManual(e));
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

    public override string GetStringValue()
    {
        // In manual mode this returns the typed text; otherwise it returns the selected option's
        // text, so the options must not be empty.
        if (toggleManual.isOn)
        {
            return inputField.text;
        }
        else
        {
            return dropDownItem.options[dropDownItem.value].text;
        }
    }


    // can be  overriden to make the form generic
    public override void Set(FormMakeupItem item)
    {
        base.Set(item);
        InstrumentUtil.SetDropdownOptions(dropDownItem, item.dropdownMenuContent);
    }

    public override void SetValue(Vector2 range, string rangeValue)
    {
        throw new NotSupportedException();
    }

    public override void SetValue(string s)
    {
        // A value not found among the options switches the field to manual. When the value
        // matches, the existing manual text is kept.
        var manualEntry = !Util.MatchIndexToTextStringValue(dropDownItem, s);

        if (manualEntry)
        {
            inputField.text = s;
        }

        // ToggleManual is also called directly, because setting isOn to its current value raises
        // no onValueChanged.
        toggleManual.isOn = manualEntry;
        ToggleManual(manualEntry);
    }

    private void ToggleManual(bool b)
    {
        dropDownItem.gameObject.SetActive(!b);
        inputField.gameObject.SetActive(b);
    }

    public override void SetValue(bool m)
    {
        throw new NotSupportedException();
    }
}
