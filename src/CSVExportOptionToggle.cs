using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class CSVExportOptionToggle : MonoBehaviour
{
    [SerializeField]
    private TMP_Text title;
    [SerializeField]
    private MoveableDraggableUI moveableDraggableUI;
    [SerializeField]
    private NestedValuesGroup nestedValues;
    [SerializeField]
    private FileCreationCSVDataValue dataValue;
    [SerializeField]
    private Transform nestedValueBuildPoint;
    [SerializeField]
    private CSVExportOptionToggleNestedValue nestedValue;
    public string Value
    {
        get
        {
            return title.text;
        }
    }
    /// <summary>
    /// A NestedValuesGroup gets one child row per inner value, and dataValue is left unassigned;
    /// any other value is stored directly.
    /// </summary>
    internal void Set(FileCreationCSVDataValue item)
    {
        if (item is NestedValuesGroup)
        {
            //this is collapseable
            title.text = item.fieldValue;


            foreach(var innerItem in ((NestedValuesGroup)item).groupValues)
            {

                var instance = Instantiate(nestedValue, nestedValueBuildPoint);
                instance.Set(innerItem);
            }

        }
        else
        {
            dataValue = item;
            title.text = item.fieldValue;
        }
    }

    internal void Set(NestedValuesGroup n, FileCreationCSVDataValue i)
    {
        nestedValues = n;
        // The group is stored before Set(i) runs, and Set(i) does not change it.
        Set(i);
    }
}
