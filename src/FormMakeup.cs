using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Ordered list of field definitions used to build a form.
/// </summary>
public class FormMakeup : SerializedScriptableObject
{
    public List<FormMakeupItem> formMakeup;
}

[Serializable]
public class FormMakeupItem
{
    public enum FormType
    {
        inputSmall,
        dropdown,
        boolean,
        range,
        inputLarge,
        derived
    }

    public string key;
    public string humanReadable;
    public FormType formType;

    /// <summary>
    /// Read by FormDropdown.Set; range fields always use the units menu.
    /// </summary>
    public PrebuiltMenuData.MenuType dropdownMenuContent;

    private void CopyKey()
    {
        humanReadable = key.ToUpper();
    }
}
