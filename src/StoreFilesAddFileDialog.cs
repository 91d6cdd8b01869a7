/*
 * Collects PDF files picked in the open dialog or dropped on the window, builds a detail row for
 * each under buildPoint, parses them, and uploads the viable ones to an S3 bucket. dataSetsAdded
 * holds the items in row order, and currentlySelectedIndex points into it, with -1 meaning no
 * selection. Selection changes arrive through the detail rows' static query and delete events and
 * the static NextIndex delegate. After each change, OnViewUpdated refreshes the buttons, the count
 * text and the StoreFilesSubpanel preview, and it selects the first item when none is selected.
 * Each successful upload is recorded in the realm against the item's instrument.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using SFB;
using System.Linq;
using System.IO;
using System;
using B83.Win32;
using TMPro;
using Sirenix.OdinInspector;
using UnityEngine.Events;

public class StoreFilesAddFileDialog : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key under which the folder of the last opened selection is stored.
    /// </summary>
    string pathKey = "FileInPDFPath";

    [SerializeField]
    AWSBucket bucket;

    [SerializeField]
    Transform buildPoint;

    [SerializeField]
    Button clearButton;
    [SerializeField]
    Button selectPDFFilesButton;
    [SerializeField]
    Button uploadFilesButton;

    [SerializeField]
    IncomingPDFDetail pDFDetail;

    [SerializeField]
    List<IncomingPDFData> dataSetsAdded;

    [SerializeField]
    StoreFilesSubpanel filesSubpanel;

    [SerializeField]
    ParserPDF pdfParser;

    [SerializeField]
    TMP_Text countText;

    public int currentlySelectedIndex = -1;

    public List<PDFCalibrationDataObject> datasObjectsUploaded = new List<PDFCalibrationDataObject>();

    private string outputPath
    {
        // Falls back to the user's profile folder until a selection has been remembered.
        get => PlayerPrefs.GetString(pathKey, System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
        set => PlayerPrefs.SetString(pathKey, value);
    }

    void Start()
    {
        clearButton.onClick.AddListener(()=> { ClearAllItems(); });
        selectPDFFilesButton.onClick.AddListener(()=> { AddPDFFiles(); });
        uploadFilesButton.onClick.AddListener(()=> { UploadFiles(); });

        // OnPDFDelete and Next stay subscribed from Start to OnDestroy, while the drop and query
        // handlers are tied to OnEnable and OnDisable.
        IncomingPDFDetail.OnPDFDelete += OnPDFDelete;

        NextIndex += Next;

        Util.DestroyChildren(buildPoint);
    }


    public delegate void GotoNextIndex(bool next);
    /// <summary>
    /// Starts as a no-op lambda, so invoking it with no other subscriber does nothing; Start adds
    /// Next.
    /// </summary>
    public static GotoNextIndex NextIndex = (bool next) => { return; };

    public bool HoldingFiles => dataSetsAdded.Count > 0;

    private void OnEnable()
    {
        UnityDragAndDropHook.OnDroppedFiles += OnFiles;
        IncomingPDFDetail.OnPDFQuery += OnPDFQuery;
        OnViewUpdated();
    }

    void UploadFiles()
    {
        StartCoroutine(UploadFileSequence());
    }

    IEnumerator UploadFileSequence()
    {
        uploadFilesButton.interactable = false;

        filesSubpanel.UploadInProgress(true);

        // Counted up front so the progress text reads done/total over viable items only, e.g. 2/3
        // COMPLETED.
        int totalCount = 0;
        for (int i = 0; i<dataSetsAdded.Count; i++)
            if (dataSetsAdded[i].viable) totalCount++;

        int count = 0;
        for (int i = 0; i < dataSetsAdded.Count; i++)
        {
            // The bucket coroutine fills this container with its response, and the response is
            // read after the yield.
            UploadS3ResponseContainer c = new UploadS3ResponseContainer();

            if (dataSetsAdded[i].viable)
            {
                PDFCalibrationDataObject pdf = new PDFCalibrationDataObject(dataSetsAdded[i]);
                // Waits for each upload to finish before starting the next, so files go up one at
                // a time in list order.
                yield return StartCoroutine(bucket.UploadFile(dataSetsAdded[i].filePath, pdf.localAndS3Path, c));

                if (c.response.Success)
                {
                    count++;
                    countText.text = count.ToString() + "/" + totalCount.ToString()+" COMPLETED";

                    datasObjectsUploaded.Add(pdf);
                    // The uploaded calibration is attached to the item's instrument inside a realm
                    // write.
                    InspecRealm.instance.CurrentRealm.Write(() => { dataSetsAdded[i].instrumentObject.performedPDFCalibrations.Add(pdf); });
                }
                else
                    countText.text = count.ToString() + "/" + totalCount.ToString() + " FAILED";
            }
        }

        // The final text replaces the per-file progress or FAILED message, whatever the outcome
        // was.
        countText.text = "UPLOAD PROCESS COMPLETED";

        filesSubpanel.UploadInProgress(false);

        // Hides the select button so no more files can be picked until ClearAllItems shows it
        // again.
        selectPDFFilesButton.gameObject.SetActive(false);
        Constants.InstrumentCalibrationsUpdated.Invoke();
        ToastPanel.Toast(ToastPanel.ToastType.PDFAdded);
        Constants.onSave.Invoke();
    }

    void Next(bool b)
    {
        // Moves forward when b is true and the index is below the last, and back when b is false
        // and the index is above 0; otherwise it stays put, e.g. index 2 of 3 items with b true
        // stays 2.
        if (currentlySelectedIndex < dataSetsAdded.Count-1 & b)
            ++currentlySelectedIndex;
        else if (currentlySelectedIndex > 0 && !b)
            --currentlySelectedIndex;

        // Raises the shared query event for the now-current row, which OnPDFQuery handles while
        // this component is enabled.
        IncomingPDFDetail.OnPDFQuery(dataSetsAdded[currentlySelectedIndex].uiLink);
    }

    void OnDisable()
    {
        UnityDragAndDropHook.OnDroppedFiles -= OnFiles;
        IncomingPDFDetail.OnPDFQuery -= OnPDFQuery;
    }

    void OnDestroy()
    {
        IncomingPDFDetail.OnPDFDelete -= OnPDFDelete;
        NextIndex -= Next;
    }

    void ClearAllItems()
    {
        Util.DestroyChildren(buildPoint);
        dataSetsAdded.Clear();
        // Resetting to -1 lets OnViewUpdated select the first item once files are added again.
        currentlySelectedIndex = -1;
        OnViewUpdated();
        selectPDFFilesButton.gameObject.SetActive(true);
    }

    void OnFiles(List<string> aPathNames, POINT aDropPoint)
    {
        Populate(aPathNames);
    }

    void AddPDFFiles()
    {
        // Opens in the remembered folder and allows several PDFs; the folder of the first chosen
        // file is stored for next time.
        List<string> preSet = StandaloneFileBrowser.OpenFilePanel("Open PDF Files", outputPath, "pdf", true).ToList();
        if (preSet.Count > 0)
            outputPath = Path.GetDirectoryName(preSet[0]);

        Populate(preSet);
    }

    void Populate(List<string> incomingFilePaths)
    {
        if (dataSetsAdded == null)
            dataSetsAdded = new List<IncomingPDFData>();

        foreach (string fileName in incomingFilePaths)
        {
            // Paths already in the list are skipped, so picking or dropping the same file twice
            // still gives one row.
            if (!ContainsFileName(dataSetsAdded, fileName))
            {
                IncomingPDFDetail i = Instantiate(pDFDetail, buildPoint);
                IncomingPDFData e = new IncomingPDFData(fileName, i);

                // Parsing runs before the row is set and the item is added, so both see the parsed
                // data.
                pdfParser.ReadPDFInput(e);

                i.Set(e);
                dataSetsAdded.Add(e);
            }
        }

        OnViewUpdated();
    }

    void OnPDFQuery(IncomingPDFDetail d)
    {
        // The row's data gives the index, which becomes the selection and is loaded into the
        // preview.
        int i = dataSetsAdded.IndexOf(d.pdfData);
        currentlySelectedIndex = i;
        UpdateReader(dataSetsAdded[currentlySelectedIndex]);
    }

    void OnPDFDelete(IncomingPDFDetail e)
    {
        // The index is taken before removal so the selection can be adjusted after.
        int i = dataSetsAdded.IndexOf(e.pdfData);

        Destroy(e.pdfData.uiLink.gameObject);
        dataSetsAdded.RemoveAt(i);

        // Deleting the selected item while others remain clears the selection so OnViewUpdated
        // picks the first; deleting an earlier item shifts the selection down, e.g. selected 3 and
        // deleted 1 gives 2.
        if (currentlySelectedIndex == i && HoldingFiles)
            currentlySelectedIndex = -1;
        else if (i < currentlySelectedIndex)
            --currentlySelectedIndex;

        OnViewUpdated();
    }

    public void OnViewUpdated()
    {
        // Set from HoldingFiles here, but the last line overrides it with whether any item is
        // viable.
        uploadFilesButton.interactable = HoldingFiles;
        filesSubpanel.OnSelectedFilesUpdated(HoldingFiles);

        // Picks the first item when nothing is selected and items exist, showing it in both the
        // list and the preview.
        if (currentlySelectedIndex == -1 && HoldingFiles)
        {
            currentlySelectedIndex = 0;

            IncomingPDFDetail.OnPDFQuery(dataSetsAdded[currentlySelectedIndex].uiLink);
            UpdateReader(dataSetsAdded[currentlySelectedIndex]);
        }

        int count = 0;
        for (int i = 0; i < dataSetsAdded.Count; i++)
            if (dataSetsAdded[i].viable) count++;
        
        clearButton.gameObject.SetActive(HoldingFiles);
        // E.g. three files with one not viable gives 2/3 FILES READY FOR UPLOAD.
        countText.text = count.ToString() + "/" + dataSetsAdded.Count.ToString()+" FILES READY FOR UPLOAD";

        uploadFilesButton.interactable = count>0;
    }

    void UpdateReader(IncomingPDFData i)
    {
        filesSubpanel.OnPDFSelected(i);
    }

    bool ContainsFileName(List<IncomingPDFData> list, string fileName)
    {
        // Exact string comparison, so the same file reached through a differently written path
        // counts as new.
        foreach (IncomingPDFData v in list)
            if (v.filePath == fileName)
                return true;

        return false;
    }
}
