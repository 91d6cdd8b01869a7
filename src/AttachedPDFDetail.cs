using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One PDF row awaiting upload, holding its path and calibration date.
/// </summary>
public class AttachedPDFDetail : MonoBehaviour
{
    [SerializeField] private TMP_Text pdfDocumentName;
    [SerializeField] private TMP_Text calibrationDate;
    [SerializeField] private Image selectedIcon;
    [SerializeField] public Button button;
    [SerializeField] public Button removeEntry;

    public string path;
    public DateTime date;
    public bool viable;

    public void Set(string documentPath, DateTime d)
    {
        this.path = documentPath;
        this.selectedIcon.enabled = false;
        pdfDocumentName.text = Path.GetFileName(documentPath);
        this.date = d;
        
        UpdateDate();
    }

    public void UpdateDate()
    {
        // Rich text switches font for the label only; the date uses the current culture's short
        // format.
        calibrationDate.text = "<font=AvenirLTStd-Black SDF>Date Of Calibration:</font> \r\n" + date.ToShortDateString();
        // Any row that has had a date set counts as viable.
        this.viable = true;

        Debug.Log("In set process date set as " + date.ToShortDateString());
    }

    public void OnClick(bool clicked)
    {
        this.selectedIcon.enabled = clicked;

    }
}
