using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using Newtonsoft.Json;

[Serializable][IncludeMyAttributes] public abstract class CheckSheetTableRow { }
[Serializable][IncludeMyAttributes] public class CheckSheetTableRowTitle : CheckSheetTableRow { public string title; }
/// <summary>
/// Defaults to showing the signing user box and date, with no witness or third party.
/// </summary>
public class CheckSheetSigningUser : CheckSheetTableRowTitle { public bool includeWitness = false; public bool includeThirdParty = false; public bool showSigningUserBox = true; public bool showDate = true;  public CheckSheetSigningUser() { title = "SIGNING USER"; } }
public class CheckSheetInspectionChecksDetail : CheckSheetTableRowTitle {
    [TextArea]public string content;
    public CheckSheetInspectionChecksDetail() { title = "INSPECTION CHECKS"; }
}
public class CheckSheetInspectionGroup : CheckSheetTableRow
{
    public bool showNumbering = true;
    public bool showPassFailNA = true;
    public bool customHeaderValues = false;
    public List<string> headerValues = new List<string>();
    public List<CheckSheetInspectionElement> inspectionGroupElements;
    /// <summary>
    /// Unlike CreateElements, this does not create the list and does not trim its input.
    /// </summary>
    void CreateElement(string s)
    {
        var newGroupElement = new CheckSheetInspectionElement();
        newGroupElement.inspection = s;
        inspectionGroupElements.Add(newGroupElement);
    }

    /// <summary>
    /// Splits on "##", trims each piece and skips blank ones, so "A##  ##B" gives two elements. New
    /// elements are appended to any existing ones.
    /// </summary>
    public void CreateElements(string s)
    {
        // The list has no initializer, so it is created here on first use.
        if (inspectionGroupElements == null)
        {
            inspectionGroupElements = new List<CheckSheetInspectionElement>();
        }
        var groupings = s.Split(new string[] { "##" }, StringSplitOptions.None);
        foreach (var d in groupings)
        {
            if (!String.IsNullOrWhiteSpace(d))
            {
                var newElement = new CheckSheetInspectionElement();
                newElement.inspection = d.Trim();
                inspectionGroupElements.Add(newElement);
            }
        }
    }
}
public class CheckSheetInspectionElement : CheckSheetTableRow { public string inspection;public string remarks; }

[Serializable][IncludeMyAttributes] public class CheckSheetSwitchSet : CheckSheetTableRow
{
    /// <summary>
    /// Keys are switch values, each mapping to the rows shown for that value.
    /// </summary>
    public Dictionary<CheckSheetScriptable.SwitchValue, List<CheckSheetTableRow>> elementsBySwitchSet = new Dictionary<CheckSheetScriptable.SwitchValue, List<CheckSheetTableRow>>();
}

[Serializable][IncludeMyAttributes] public class CheckSheetSingleSet : CheckSheetTableRowTitle
{
    public List<CheckSheetTableElement> elements = new List<CheckSheetTableElement>();

    public CheckSheetSingleSet(string s)
    {
        this.title = s;
    }
}

public class CheckSheetTable_DetailCloseVisual : CheckSheetTableRowTitle {

    public List<CheckSheetTableElement> elements;
}

public class CheckSheetTable_PropertyDescriptor : CheckSheetTableRowTitle
{
    public List<PropertyDescriptor> elements;
}

[Serializable] [IncludeMyAttributes] public class CheckSheetTableElement : CheckSheetTableRow
{
    public string value;
    /// <summary>
    /// Each pair holds the two checkbox states for that inspection level.
    /// </summary>
    public Tuple<bool, bool> detailed;
    public Tuple<bool, bool> close;
    public Tuple<bool, bool> visual;

    public List<UIBuildableSwitchButton.SwitchState> switchState;
    public string comment;
}
[Serializable] [IncludeMyAttributes] public class CheckSheetWindowElement : CheckSheetTableRow
{
    public string inspectionCopy;
    public string remark;
}

[Serializable][IncludeMyAttributes] public class PropertyDescriptor : CheckSheetTableRow
{
    public string ReflectedPropertyName;
    public string HumanReadableName;
    public CheckSheetScriptable.InputType InputType;
}
