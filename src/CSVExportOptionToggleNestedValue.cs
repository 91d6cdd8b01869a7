using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class CSVExportOptionToggleNestedValue : MonoBehaviour
{
    [SerializeField] private TMP_Text title;
    [SerializeField] private FileCreationCSVDataValue value;

    /// <summary>
    /// Shows the field name and keeps the value so this row can be matched back to it.
    /// </summary>
    public void Set(FileCreationCSVDataValue s)
    {
        title.text = s.fieldValue;
        value = s;
    }
}
