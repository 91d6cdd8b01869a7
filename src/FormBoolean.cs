/*
 * Form item backed by a single Toggle. It reads and writes its value as a bool or as the text
 * "True"/"False". Range and int access throw NotSupportedException.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FormBoolean : FormItem
{
    public Toggle toggle;

    public override bool GetBoolValue()
    {
        return toggle.isOn;
    }

    public override void Set(FormMakeupItem item)
    {
        base.Set(item);
    }

    public override void SetValue(string v)
    {
        Debug.Log(v);

        // Only the exact text "True" turns the toggle on. Null, "true", "False" or any other text
        // turns it off.
        SetValue(
            v != null && v.Equals("True")
            );
    }

    public override void SetValue(bool m)
    {
        toggle.isOn = m;
    }

    /// <summary>
    /// "True" or "False", the text SetValue(string) reads back.
    /// </summary>
    public override string GetStringValue()
    {
        return toggle.isOn.ToString();
    }

    public override void SetValue(Vector2 range, string rangeValue)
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
}
