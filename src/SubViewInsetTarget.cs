/*
 * Tabbed layout that maps each ID to a content object and its button; selecting an ID activates
 * only the matching content and marks only its button selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Sirenix.OdinInspector;

//tabbed layout

public class SubViewInsetTarget : SerializedMonoBehaviour
{
    [Serializable]
    public class SubViewInsetGrouping
    {
        public GameObject target;
        public SubViewInsetButton button;
    }

    public Dictionary<string, SubViewInsetGrouping> targetGroupsByKey;

    void Start()
    {

    }

    /// <summary>
    /// Rebuilds the keys from the child buttons' IDs with null groupings; a duplicate ID makes Add
    /// throw.
    /// </summary>
    void GatherSets()
    {
        targetGroupsByKey.Clear();
        SubViewInsetButton[] buttons = GetComponentsInChildren<SubViewInsetButton>();

        foreach (SubViewInsetButton b in buttons)
            targetGroupsByKey.Add(b.ID, null);
    }

    public void OnTargetSelected(string s)
    {
        Debug.Log("inward");
        foreach (KeyValuePair<string, SubViewInsetGrouping> kvp in targetGroupsByKey)
        {
            Debug.Log(s + " vs " + kvp.Key);
            // Every entry needs a non-null grouping with both target and button assigned.
            kvp.Value.target.SetActive(kvp.Key == s);

            kvp.Value.button.Selected(kvp.Key == s);
        }
    }
}
