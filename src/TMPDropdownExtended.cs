/*
 * A TMP_Dropdown that logs when its option list is built and destroyed, and calls onClosure after
 * the base class removes the list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
public class TMPDropdownExtended : TMP_Dropdown
{
    /// <summary>
    /// Starts as a no-op so it can be invoked without subscribers.
    /// </summary>
    public Action onClosure = () => {};
    protected override GameObject CreateDropdownList(GameObject template)
    {
        var list = base.CreateDropdownList(template);
        Debug.Log("Was made now");
        return list;
    }


    protected override void DestroyDropdownList(GameObject dropdownList)
    {
        Debug.Log("Callback!");
        base.DestroyDropdownList(dropdownList);
        onClosure();
    }
}
