using System;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Min/max pair plus a unit, taken either from the units menu or from manual text.
/// </summary>
public class FormRange : FormItem
{
    public TMP_InputField formMin;
    public TMP_InputField formMax;
    public TMP_InputField formManualUnit;
    public TMP_Dropdown valueIndicator;

    public Toggle manualSet;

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
        // An unparseable min or max reads as 0.
        float.TryParse(formMin.text, out var min);
        float.TryParse(formMax.text, out var max);

        return new Tuple<Vector2, string>(new Vector2(min, max), manualSet.isOn ? formManualUnit.text : Util.GetStringValue(valueIndicator));
    }

    public override string GetStringValue()
    {
        throw new NotSupportedException();
    }


    // can be  overriden to make the form generic
    public override void Set(FormMakeupItem item)
    {
        base.Set(item);

        Util.SetPlaceholderValue(formMin, "Min");
        Util.SetPlaceholderValue(formMax, "Max");

        InstrumentUtil.SetDropdownOptions(valueIndicator, PrebuiltMenuData.MenuType.units);

        manualSet.onValueChanged.AddListener(e => SetManualUnitToggle(e));
        // Syncs visibility to the toggle's current state, because the listener fires only on later
        // changes.
        SetManualUnitToggle(manualSet.isOn);
    }

    public override void SetValue(string modelNumber)
    {
        throw new NotSupportedException();
    }

    public override void SetValue(Vector2 range, string rangeValue)
    {
        formMin.text = range.x.ToString();
        formMax.text = range.y.ToString();

        // A unit not in the menu switches to manual and is kept in the manual field.
        var match = Util.MatchIndexToTextStringValue(valueIndicator, rangeValue);
        manualSet.isOn = !match;
        // Called directly, because an unchanged isOn raises no event.
        SetManualUnitToggle(!match);

        if (!match)
        {
            formManualUnit.text = rangeValue;
        }
    }


    private void SetManualUnitToggle(bool setManual)
    {
        valueIndicator.gameObject.SetActive(!setManual);
        formManualUnit.gameObject.SetActive(setManual);
    }


    public override void SetValue(bool m)
    {
        throw new NotSupportedException();
    }
}
