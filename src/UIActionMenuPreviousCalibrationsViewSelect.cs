/*
 * Tab-style selector for the three list filters. Each configured button raises OnViewUpdated with
 * its own key, and the component's handler stores that filter and restyles the buttons so that
 * only the chosen one looks selected.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class UIActionMenuPreviousCalibrationsViewSelect : SerializedMonoBehaviour
{
    /// <summary>
    /// Filled in the inspector through Odin's serialization. A filter without an entry makes
    /// ViewUpdate throw when that filter is selected.
    /// </summary>
    public Dictionary<ViewSelect, UIActionMenuPreviousCalibrationsViewSelectDataSet> buttonsByViewSelect = new();

    public ViewSelect viewSelect;

    public Color selectedColor;
    public Color nonSelectedColor;
    public Color selectedFontColor;
    public Color nonSelectedFontColor;

    /// <summary>
    /// Starts as a no-op so invoking it never hits a null delegate.
    /// </summary>
    public ViewUpdated OnViewUpdated = a => { };

    private void Awake()
    {
        foreach (var i in buttonsByViewSelect)
        {
            // The foreach variable is fresh on each iteration, so each lambda raises its own
            // button's key.
            i.Value.button.onClick.AddListener(() => { OnViewUpdated(i.Key); });
        }

        OnViewUpdated += ViewUpdate;
    }

    public void ViewUpdate(ViewSelect v)
    {
        viewSelect = v;
        foreach (var i in buttonsByViewSelect)
        {
            ButtonClickable(i.Value, true);
        }

        // All buttons are reset first, then only the chosen one gets the selected look: a border
        // width of 5 and the selected colours.
        ButtonClickable(buttonsByViewSelect[v], false);
    }

    private void ButtonClickable(UIActionMenuPreviousCalibrationsViewSelectDataSet i, bool clickable)
    {
        i.backing.BorderWidth = clickable ? 0 : 5;
        i.backing.color = !clickable ? selectedColor : nonSelectedColor;
        i.title.color = !clickable ? selectedFontColor : nonSelectedFontColor;
    }

    public delegate void ViewUpdated(ViewSelect v);

    public enum ViewSelect
    {
        all,
        calibrationsOnly,
        checksheetsOnly,
    }
}

[Serializable]
public class UIActionMenuPreviousCalibrationsViewSelectDataSet
{
    public Button button;
    public ProceduralImage backing;
    public TMP_Text title;
}
