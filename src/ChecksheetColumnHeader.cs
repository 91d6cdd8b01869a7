using TMPro;
using UnityEngine;

public class ChecksheetColumnHeader : MonoBehaviour
{
    [SerializeField] private GameObject number;
    [SerializeField] private GameObject passFallNA;
    [SerializeField] private TMP_Text columnTitle1;
    [SerializeField] private TMP_Text columnTitle2;
    
    /// <summary>
    /// Shows or hides the numbering and pass/fail/NA header parts.
    /// </summary>
    public void Set(bool hasNumbering, bool hasPassFailNA)
    {
        number.SetActive(hasNumbering);
        passFallNA.SetActive(hasPassFailNA);
    }

    internal void Set(CheckSheetInspectionGroup i)
    {
        if (i.customHeaderValues)
        {
            // With custom headers, headerValues needs at least two entries or indexing throws.
            columnTitle1.text = i.headerValues[0];
            columnTitle2.text = i.headerValues[1];
        }
        number.SetActive(i.showNumbering);
        passFallNA.SetActive(i.showPassFailNA);
    }
}
