using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SFB;
using TMPro;
using Bitsplash.DatePicker;
using UnityEngine.Networking;

/// <summary>
/// Panel for picking PDF certificates, giving each a calibration date, and uploading them to S3 as
/// calibration records.
/// </summary>
public class AttachPDFPanel : UIPanel
{

    [SerializeField] private TMP_Text uploadPDFSText;
    [SerializeField] private Button attachPDFS;
    [SerializeField] private Button uploadPDFS;
    [SerializeField] private Transform buildPoint;
    [SerializeField] private AttachedPDFDetail attachedPDFDetail;
    [SerializeField] private AttachedPDFDetail currentlySelectedItem;
    [SerializeField] private DatePickerSettings datepicker;
    [SerializeField] private GameObject datePickerObject;
    [SerializeField] private GameObject explanationObject;
    public List<AttachedPDFDetail> createdAttachments;

    /// <summary>
    /// True once at least one PDF waits for upload; controls the upload button's visibility.
    /// </summary>
    private bool attachmentsReady
    {
        get
        {
            if(createdAttachments.Count > 0)
            {
                return true;
            }

            return false;
        }
    }

    private string pathKey = "FileSingleInPDFPath";

    private string outputPath
    {
        get => PlayerPrefs.GetString(pathKey, System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
        set => PlayerPrefs.SetString(pathKey, value);
    }

    void OnEnable()
    {
        QueryListContents();

    }
    public override void Start()
    {
        // Reads and writes back the stored folder, so the default is persisted on first start.
        outputPath = PlayerPrefs.GetString(pathKey, System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
        Util.DestroyChildren(buildPoint);
        base.Start();
        attachPDFS.onClick.AddListener(OpenFileExplorer);
        uploadPDFS.onClick.AddListener(UploadFiles);

        datepicker.Content.SelectionMode = SelectionType.Single;
        datepicker.Content.OnSelectionChanged.AddListener(OnDateUpdated);

    }

    

    void OpenFileExplorer()
    {
        
        var paths = StandaloneFileBrowser.OpenFilePanel("Open PDF Files", outputPath, "pdf", true).ToList();
        // Remembers the folder of the first chosen file for the next dialog.
        if(paths.Count>0) outputPath = Path.GetDirectoryName(paths[0]);
        GeneratePDFAttachmentLinks(paths);
    }

    void UploadFiles()
    {
        StartCoroutine(UploadFilesSequence());
    }

    IEnumerator UploadFilesSequence()
    {
        // Interaction is blocked for the whole sequence so the list cannot change while it is
        // being iterated.
        Util.BlockPanelInteractivity(true);
        canvasGroup.interactable = false;

        int attemptCount = 0;
        uploadPDFSText.text = "UPLOAD STARTING";
        // Yields a frame so the starting text is drawn before uploads begin.
        yield return new WaitForEndOfFrame();
        foreach (var path in createdAttachments)
        {
            
            // Shows completed successes over total, e.g. 2/5 while the third file uploads.
            uploadPDFSText.text = "UPLOAD " + attemptCount + "/" + createdAttachments.Count;


            // The record is built before upload so its localAndS3Path serves as the S3
            // destination.
            PDFCalibrationDataObject pdfCalibrationDataObject = new PDFCalibrationDataObject(InspecRealm.instance.GetSelectedInstrument(), path.date, path.path);

            UploadS3ResponseContainer container = new UploadS3ResponseContainer();
            yield return StartCoroutine(AWSBucket.instance.UploadFile(path.path, pdfCalibrationDataObject.localAndS3Path, container));
            if (container.response.Success)
            {
                InstrumentObject instrumentObject = InspecRealm.instance.GetSelectedInstrument();

                Debug.Log(instrumentObject.performedPDFCalibrations.Count);
                // Only written to Realm after S3 confirms success, so failed files add no record.
                InspecRealm.instance.CurrentRealm.Write(() =>
                {
                    instrumentObject.performedPDFCalibrations.Add(pdfCalibrationDataObject);
                });
                attemptCount++;

            }
            else
            {
                // A failure message is overwritten by the next file's progress and by the final
                // reset.
                uploadPDFSText.text = "FAILURE: " + path.path;
            }
        }
        Util.BlockPanelInteractivity(false);
        uploadPDFSText.text = "UPLOAD CALIBRATIONS";
        // The list is cleared even if some uploads failed, so failed files must be picked again.
        createdAttachments.Clear();
        Util.DestroyChildren(buildPoint);
        canvasGroup.interactable = true;
        QueryListContents();
        Constants.InstrumentCalibrationsUpdated.Invoke();
        Constants.onSave.Invoke();
        // Closes the window after saving whatever succeeded.
        Constants.instance.contextOptions.contextTarget.ContextSelect(ContextOptions.ContextOption.CloseWindow);
    }

    void GeneratePDFAttachmentLinks(List<string> filePath)
    {
        foreach(var path in filePath)
        {
            var att = Instantiate(attachedPDFDetail, buildPoint);
            // Date is guessed from the file name; the user can correct it via the date picker.
            DateTime d = ParserPDF.FindDateTimeInText(path, true);

            att.Set(path, d);
            att.button.onClick.AddListener(() => { OnPDFClicked(att); });
            att.removeEntry.onClick.AddListener(() => { OnPDFRemove(att); });
            createdAttachments.Add(att);
            // The first added file gets auto-selected when nothing is selected yet.
            if (currentlySelectedItem == null)
            {
                OnPDFClicked(att);
            }


        }

        QueryListContents();
    }

    void ShowExplanation(bool show)
    {
        explanationObject.SetActive(show);
        datePickerObject.SetActive(!show);
    }
    void OnPDFClicked(AttachedPDFDetail e)
    {
        // Deselects the previous row so only one icon shows.
        if(currentlySelectedItem != null)currentlySelectedItem.OnClick(false);

        this.currentlySelectedItem = e;
        e.OnClick(true);
        // Selecting the date fires OnSelectionChanged, which writes it back to the same row.
        datepicker.Content.Selection.SelectOne(e.date);
        ShowExplanation(false);
    }
    void OnPDFRemove(AttachedPDFDetail e)
    {
        createdAttachments.Remove(e);
        // The selection field is not cleared, so it still refers to the removed row afterwards.
        if(currentlySelectedItem == e)
        {
            ShowExplanation(true);
        }
        Destroy(e.gameObject);
    }

    void QueryListContents()
    {
        uploadPDFS.gameObject.SetActive(attachmentsReady);
    }

    void Query()
    {
        Debug.Log(datepicker.Content.DisplayDate.ToShortDateString());
        Debug.Log(datepicker.Content.StartDate.ToShortDateString());
        Debug.Log(datepicker.Content.Selection.GetItem(0));
    }

    void OnDateUpdated()
    {
        // Assumes single selection and a current row; called with none selected it would throw.
        currentlySelectedItem.date = datepicker.Content.Selection.GetItem(0);
        Debug.Log("Datepicker date" + datepicker.Content.DisplayDate.ToShortDateString());
        currentlySelectedItem.UpdateDate();

        Debug.Log("Date set on currently selected item " + currentlySelectedItem.date.ToShortDateString());
    }


}
