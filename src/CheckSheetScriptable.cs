using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using System.Text.RegularExpressions;
using UnityEngine;

public class CheckSheetScriptable : SerializedScriptableObject
{
    public List<CheckSheetTableRow> rowSets;
    public enum InputType
    {
        TMP_InputBox,
        CheckBox,
        Date,
        Tuple_BoolBool
    }

    /// <summary>
    /// Returns the first switch set in rowSets, or null when there is none.
    /// </summary>
    public CheckSheetSwitchSet getSwitchSet
    {
        get
        {
            foreach (var element in rowSets)
            {
                if (element is CheckSheetSwitchSet)
                {
                    return element as CheckSheetSwitchSet;
                }
            }
            return null;
        }
    }

    public enum SwitchValue
    {
        ex_I,
        ex_ID,
        ex_NL
    }

    public Dictionary<CheckSheetScriptable.SwitchValue, List<CheckSheetTableRow>> elementsBySwitchSet = new Dictionary<SwitchValue, List<CheckSheetTableRow>>(); 

    public void GenerateElements(Type b)
    {
    }
   

    string FormatPropertyNameToHumanReadable(string propertyName)
    {
        // A space goes before each capital except one at the start, so "serialNumber" becomes
        // "serial Number" and then "Serial Number".
        string result = Regex.Replace(propertyName, @"(?<!^)([A-Z])", " $1");

        // Do the first letter separately, as it must be capitalized
        return char.ToUpper(result[0]) + result.Substring(1);
    }

    public void BuildHazards()
    {
        CheckSheetScriptableEx.BuildForHazard(this);
    }

    public void BuildLoop()
    {
        CheckSheetScriptableEx.BuildForLoop(this);
    }

    /// <summary>
    /// The text is read in runs of three '|' fields: two header values, then '##' separated
    /// inspections. A trailing run of fewer than three fields is dropped.
    /// </summary>
    public void BuildFullInspectionSet(string s)
    {
        var lines = s.Split(new string[] { "|" }, System.StringSplitOptions.None);
        for(int a = 0; a < lines.Length; a += 3)
        {
            if(a + 2 < lines.Length)
            {
                var c = new CheckSheetInspectionGroup();
                // Parsed groups always show numbering and pass/fail/NA and use their own headers.
                c.showNumbering = c.showPassFailNA = c.customHeaderValues = true;
                c.headerValues = new List<string> { lines[a].Trim(), lines[a + 1].Trim() };

                var contents = lines[a + 2].Trim();


                c.CreateElements(contents);

                rowSets.Add(c);
            }
        }
    }
}
