using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// One checklist row inside a checksheet's column list; a sync replaces it as part of its parent
/// sheet.
/// </summary>
public class BuilderColumnEntity : TrackedEntity
{
    public string equipmentLabel{ get; set;}
    public bool detailedCross{ get; set;}
    public bool detailedCross_t2{ get; set;}
    public bool closeCross{ get; set;}
    public bool closeCross_t2{ get; set;}
    public bool visualCross{ get; set;}
    public bool visualCross_t2{ get; set;}
    public string resultToggle{ get; set;}
    public string commentInputField{ get; set;}
}
