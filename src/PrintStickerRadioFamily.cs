/*
 * Groups the PrintStickerRadio components under this object by pushing its family ID and select
 * mode onto them. It sets their initial ticks and records their texts in familyContents. Its other
 * methods read or set selection across the children in hierarchy order. They work with a single
 * value, a list of values, text/"True"-"False" pairs, or a dictionary of those pairs.
 * GetComponentsInChildren without arguments finds only active radios.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PrintStickerRadioFamily : MonoBehaviour
{
    public string familyID;
    public bool singleSelect;
    public List<string> familyContents = new List<string>(); 
    public virtual void Start()
    {
        int i = 0; 
        foreach (PrintStickerRadio p in GetComponentsInChildren<PrintStickerRadio>())
        {
            p.familyID = familyID;
            p.singleSelect = singleSelect;
            // In a single-select family only the first radio starts ticked; in a multi-select
            // family every radio does. UpdateChildren then applies the same result again.
            p.UpdateRadioButton(i == 0 || !singleSelect);
            i++;
        }
        UpdateChildren(); 
    }

    public string GetSelectValue()
    {
        PrintStickerRadio[] radios = GetComponentsInChildren<PrintStickerRadio>();
        foreach (PrintStickerRadio radio in radios)
        {
            if (radio.Selected)
            {
                return radio.Value;
            }
        }
        // With nothing selected, this falls back to the first radio's value, so at least one
        // active child radio is needed.
        return radios[0].Value;
    }
    public void SetSelectedValue(string s)
    {
        PrintStickerRadio[] radios = GetComponentsInChildren<PrintStickerRadio>();
        foreach (PrintStickerRadio radio in radios)
        {
            // Uses exact text matching: every radio with that text is selected and all others are
            // cleared, so no match clears them all.
            radio.Select(radio.Value == s);
        }
    }

    internal void SetValuesFromDictionary(Dictionary<string, string> itemsDict)
    {
        PrintStickerRadio[] radios = GetComponentsInChildren<PrintStickerRadio>();
        foreach (PrintStickerRadio radio in radios)
        {
            // Keys are radio texts, as written by GetSelectValueSets. A value of exactly "True"
            // selects, any other value deselects, and radios with no key keep their state.
            if(itemsDict.TryGetValue(radio.content.text, out string o))
            {
                radio.Select(o.Equals("True"));
            }   
        }
    }

    public List<string> GetSelectValues()
    {
        PrintStickerRadio[] radios = GetComponentsInChildren<PrintStickerRadio>();
        List<string> selectedValues = new List<string>();
        foreach (PrintStickerRadio radio in radios)
        {
            if (radio.Selected)
            {
                selectedValues.Add(radio.Value);
            }
        }
        return selectedValues;
    }
    public List<Tuple<string,string>> GetSelectValueSets()
    {
        PrintStickerRadio[] radios = GetComponentsInChildren<PrintStickerRadio>();
        List<Tuple<string,string>> selectedValues = new List<Tuple<string,string>>();
        foreach (PrintStickerRadio radio in radios)
        {
            selectedValues.Add(new Tuple<string, string>(radio.content.text, radio.Selected.ToString()));
        }
        return selectedValues;
    }
    public virtual void DateChildren()
    {
        UpdateChildren();
    }
    public virtual void UpdateChildren(bool startSelected = true)
    {
        familyContents.Clear();
        int i = 0;
        PrintStickerRadio[] radios = GetComponentsInChildren<PrintStickerRadio>();
        foreach (PrintStickerRadio p in radios)
        {
            p.familyID = familyID;
            p.singleSelect = singleSelect;
            // With startSelected false, only the first radio is ticked, even in a multi-select
            // family. For example, three multi-select radios with false end up ticked, unticked,
            // unticked.
            p.UpdateRadioButton(i == 0 || (startSelected && !singleSelect));
            i++;
        }
        // After clearing, familyContents is refilled in child order with one text per radio.
        while (familyContents.Count < radios.Length)
        {
            familyContents.Add(radios[familyContents.Count].Value);
        }
        // Forces the canvases to update now so the changed visuals and layout apply at once.
        Canvas.ForceUpdateCanvases(); 
    }

    public List<PrintStickerRadio> GetPrintStickerRadios()
    {
        return GetComponentsInChildren<PrintStickerRadio>().ToList();
    }
}
