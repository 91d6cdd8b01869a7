using UnityEngine;
using TMPro;
using UnityEngine.UI;
/// <summary>
/// Read-only preview of one imported PDF; the arrow buttons step through the import list.
/// </summary>
public class PDFPreviewDetail : MonoBehaviour
{
    [SerializeField] TMP_Text title;
    [SerializeField] TMP_InputField tagNumber;
    [SerializeField] TMP_InputField calibrationDate;
    [SerializeField] TMP_InputField clientDetail;
    [SerializeField] Button previoius;
    [SerializeField] Button next;
    [SerializeField] GameObject viableForm;
    [SerializeField] GameObject nonViableForm;
    void Start()
    {
        previoius.onClick.AddListener(() => { Goto(false); });
        next.onClick.AddListener(() => { Goto(true); });
    }
    void Goto(bool b)
    {
        // True moves forward, false moves back; the index itself is held by the dialog.
        StoreFilesAddFileDialog.NextIndex.Invoke(b);
    }
    internal void Set(IncomingPDFData i)
    {
        // Only one of the two forms is shown, chosen by viability.
        title.text = i.viable ? "IMPORT PDF PREVIEW" : "NON-VIABLE PDF";
        viableForm.SetActive(i.viable);
        nonViableForm.SetActive(!i.viable);
        if (i.viable)
        {
            tagNumber.text = i.identifier;
            calibrationDate.text = i.date.ToString("dd/MM/yyyy");
            // Builds a client, plant, tag path, each part followed by a backslash, including the
            // last.
            clientDetail.text = i.instrumentObject.clientIdentifier + "\\" + i.instrumentObject.plantIdentifier + "\\" + i.instrumentObject.tagIdentifier + "\\";
            // Fields are filled from the import and locked so the preview cannot be edited.
            tagNumber.interactable = calibrationDate.interactable = clientDetail.interactable = false;
        }
    }
}
