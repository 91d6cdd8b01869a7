using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuildProjectDefinePrinter : ProjectDefinition
{
    [SerializeField] PrintStickerRadioFamily labelSize;
    [SerializeField] PrintStickerRadioFamily stickerMakeup;
    [SerializeField] PrintStickerRadioFamily dateType;
    [SerializeField] TMP_InputField date;

    void Start()
    {
        // A static event: every radio click in any family reaches this handler, so the familyID
        // check below does the filtering.
        PrintStickerRadio.RadioClickEvent += OnRadioClicked;
        date.text = System.DateTime.Now.ToShortDateString();
    }

    void OnDestroy()
    {
        PrintStickerRadio.RadioClickEvent -= OnRadioClicked;
    }

    void OnRadioClicked(PrintStickerRadio e)
    {
        if(e.familyID == dateType.familyID)
        {
            // Only a fixed date may be typed; any other choice locks the field and resets it to
            // today.
            if(e.Value == "FIXED DATE")
            {
                date.interactable = true;
            }
            else
            {
                date.interactable = false;
                date.text = System.DateTime.Now.ToShortDateString();
            }
        }
    }

    public override void ReadAndSetFromRealmObject(ProjectDefinitionObject e)
    {
        // Later items with the same name overwrite earlier ones.
        Dictionary<string, string> defines = new Dictionary<string, string>();
        foreach (var item in e.items)
        {
            defines[item.name] = item.value;
        }

        if (defines.TryGetValue("labelSize", out var labelSizeValue))
        {
            labelSize.SetSelectedValue(labelSizeValue);
        }

        // Without a saved date type the date field keeps whatever it held before.
        if (defines.TryGetValue(dateType.familyID, out var dateTypeValue))
        {
            dateType.SetSelectedValue(dateTypeValue);
            if (dateTypeValue == "FIXED DATE")
            {
                date.interactable = true;
                if (defines.TryGetValue("date", out var dateValue))
                {
                    date.text = dateValue;
                }
            }
            else
            {
                date.interactable = false;
                date.text = System.DateTime.Now.ToShortDateString();
            }
        }

        stickerMakeup.SetValuesFromDictionary(defines);
    }

    public override ProjectDefinitionObject SaveSetupAsRealmObject()
    {
        ProjectDefinitionObject o = new ProjectDefinitionObject();
        o.definitionType = "Printer";
        foreach (DefinitionItem d in GetPrinterDefinitionItems())
        {
            o.items.Add(new ProjectDefinitionItem { name = d.name, value = d.value });
        }
        return o;
    }

    /// <summary>
    /// Key names written here must match the names read back above and by the run step; changing
    /// one breaks loading of saved projects.
    /// </summary>
    List<DefinitionItem> GetPrinterDefinitionItems()
    {
        List<DefinitionItem> e = new List<DefinitionItem>();

        // Map the simple values
        e.Add(new DefinitionItem("labelSize", labelSize.GetSelectValue()));

        // Handle dictionary results
        var selectValues = stickerMakeup.GetSelectValueSets();
        foreach (var value in selectValues)
        {
            e.Add(new DefinitionItem(value.Item1, value.Item2));
        }

        e.Add(new DefinitionItem(dateType.familyID, dateType.GetSelectValue()));
        e.Add(new DefinitionItem("date", date.text));

        return e;
    }
}

[System.Serializable]
public class DefinitionItem
{
    public string name;
    public string value;
    public DefinitionItem(string name, string v)
    {
        this.name = name;
        this.value = v;
    }
}
