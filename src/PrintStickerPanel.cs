/*
 * A UI panel for printing stickers that keeps the latest clicked radio value for each family ID.
 * Print builds print data from the preview and the label size and passes it to the printing
 * utility when running as admin; otherwise it raises the admin-permission request. Edit Template
 * opens a template file whose name lists the sticker parts being shown. PrintStickerPanelData
 * reads its flags from the selected radios in the preview's family.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PrintStickerPanel : UIPanel
{
    [SerializeField] Button printButton;
    [SerializeField] Button editTemplate;
    [SerializeField] TMP_Text instrumentTagID;
    [SerializeField] PrintStickerOutputExample printStickerOutput;
    [SerializeField] PrintStickerWrite printWrite;
    [SerializeField] CanvasGroup launchInAdminModeWarning;
    [SerializeField] PrinterDiagnostic diagnostic;
    [SerializeField] Dictionary<string, string> currentValueByFamilyID = new Dictionary<string, string>() { };  
    public void OnEnable()
    {
        // LabelSize is reset on each enable so that Print and OpenPath can read it before any
        // radio in a "LabelSize" family is clicked. A later click overwrites it with that radio's
        // text.
        currentValueByFamilyID["LabelSize"] = "12 mm";
        PrintStickerRadio.RadioClickEvent += RadioButtonClicked;
        printButton.onClick.AddListener(Print);
        editTemplate.onClick.AddListener(OpenPath);
        Util.EnableCanvasGroup(launchInAdminModeWarning, false);
    }
    public override void Start()
    {
        base.Start();
        diagnostic.Initalize();
    }
    public void OnDisable()
    {
        PrintStickerRadio.RadioClickEvent -= RadioButtonClicked;
        printButton.onClick.RemoveListener(Print);
        editTemplate.onClick.RemoveListener(OpenPath);
    }
    public override void OnOpen()
    {
        base.OnOpen();
        // The key named after the GameObject works as a first-open flag: the popup shows only
        // once, and the stored 0 is never read here.
        if (!PlayerPrefs.HasKey(gameObject.name))
        {
            PlayerPrefs.SetInt(gameObject.name, 0);
            controller.popupPanel.Set(this);
        }
        diagnostic.gameObject.SetActive(false);
    }
    private void RadioButtonClicked(PrintStickerRadio e)
    {
        // For a single-select family this is the chosen value. For a multi-select family it is the
        // text of the last radio clicked, whether that click ticked or unticked it.
        currentValueByFamilyID[e.familyID] = e.Value;
    }
    public void Set(InstrumentObject i)
    {
        instrumentTagID.text = i.tagIdentifier;
    }
    private void Print()
    {
        if (Util.IsRunningAsAdmin())
        {
            PrintStickerData printSpec = new PrintStickerData(printStickerOutput,currentValueByFamilyID["LabelSize"]);
            PrintingUtility.instance.Print(printSpec);
        }
        else
        {
            Constants.RequestAdminPermission.Invoke();
        }
    }
    public void OpenPath()
    {
        PrintStickerData printSpec = new PrintStickerData(printStickerOutput, currentValueByFamilyID["LabelSize"]);
        Util.OpenFile(Constants.stickerPrintTemplatesLocation + "/" + GetFilename(printSpec.showDateAndTag, printSpec.showIANZ, printSpec.showEI, printSpec.showQRCode));
    }
    /// <summary>
    /// Joins the enabled parts with " + " in the fixed order Tag, IANZ, E&amp;I, QR, then appends
    /// ".lbx". For example, tag and qr true gives "Tag + QR.lbx", and all false gives ".lbx".
    /// </summary>
    public string GetFilename(bool tag, bool ianz, bool ei, bool qr)
    {
        string file = "";
        if (tag)
        {
            file += "Tag";
        }
        if (ianz)
        {
            if (!string.IsNullOrEmpty(file))
            {
                file += " + ";
            }
            file += "IANZ";
        }
        if (ei)
        {
            if (!string.IsNullOrEmpty(file))
            {
                file += " + ";
            }
            file += "E&I";
        }
        if (qr)
        {
            if (!string.IsNullOrEmpty(file))
            {
                file += " + ";
            }
            file += "QR";
        }
        file += ".lbx";
        return file;
    }
 }


/// <summary>
/// Holds a snapshot of sticker options. Each show flag is true when any selected radio in the
/// preview's family has text containing that marker.
/// </summary>
[System.Serializable]
public class PrintStickerPanelData
{
    /// <summary>
    /// Date and tag show only when both strings are non-null and non-empty. Without a selected
    /// "DESC" radio, tagID is null and this is false.
    /// </summary>
    public bool showDateAndTag => tagID != null && tagID != "" && date != null && date != "";
    public bool showQRCode { get; private set; }
    public bool showEI { get; private set; }
    public bool showIANZ { get; private set; }
    public string stickerWidth;
    public string qrCode;
    public string tagID;
    public string date;
    public PrintStickerPanelData(PrintStickerOutputExample p, string cont)
    {
        var desc = p.stickerProperties.GetPrintStickerRadios().Find((g) => g.Selected && g.content.text.Contains("DESC"));
        if (desc != null)
        {
            // The tag comes from InspecRealm.instance's selected instrument, not from the panel's
            // label.
            tagID = InspecRealm.instance.GetSelectedInstrument().tagIdentifier;
            date = p.calibrationDate.text;
        }
        else
            tagID = null;
        var delicensed = p.stickerProperties.GetPrintStickerRadios().Find((g) => g.Selected && g.content.text.Contains("IANZ"));
        if (delicensed != null)
            showIANZ = true;
        else
            showIANZ = false;
        var registeredEI = p.stickerProperties.GetPrintStickerRadios().Find((g) => g.Selected && g.content.text.Contains("E&I"));
        if (registeredEI != null)
            showEI = true;
        else
            showEI = false;
        var hasQRCode = p.stickerProperties.GetPrintStickerRadios().Find((g) => g.Selected && g.content.text.Contains("QR"));
        if (hasQRCode != null)
            showQRCode  = true;
        else
            showQRCode = false;
            
        // The label size string passed in is stored as the sticker width.
        stickerWidth = cont;
    }
}
