/*
 * Drives the preview side of the store-files screen by switching three objects from
 * previewWindowObjects between an explanation view, shown when no files are held, and the viewer
 * plus detail views, shown when files are present. fileGatherInProgress mirrors whether the
 * add-files dialog holds files, so reopening keeps the preview instead of resetting it, and each
 * opening asks the dialog to refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using Paroxe.PdfRenderer;
using Sirenix.OdinInspector;

public class StoreFilesSubpanel : SubPanel
{
    [SerializeField]
    PDFViewer pdfViewer;

    [SerializeField]
    PDFPreviewDetail pdfDetail;

    [SerializeField]
    StoreFilesAddFileDialog addFiles;

    public bool uploadInProgress;
    public bool fileGatherInProgress;

    public Dictionary<string, GameObject> previewWindowObjects;

    public override void OnOpen()
    {
        base.OnOpen();

        if (!fileGatherInProgress)
            ResetForNewImport();

        addFiles.OnViewUpdated();
    }

    void ResetForNewImport()
    {
        // The dictionary must hold the keys PDFViewer, Preview Detail and Explanation, or these
        // lookups throw.
        previewWindowObjects["PDFViewer"].SetActive(false);
        previewWindowObjects["Preview Detail"].SetActive(false);
        previewWindowObjects["Explanation"].SetActive(true);
    }

    void OnImportStarted()
    {
        previewWindowObjects["PDFViewer"].SetActive(true);
        previewWindowObjects["Preview Detail"].SetActive(true);
        previewWindowObjects["Explanation"].SetActive(false);
    }

    public void OnSelectedFilesUpdated(bool HoldingItems)
    {
        fileGatherInProgress = HoldingItems;

        if (HoldingItems)
            OnImportStarted();
        else
            ResetForNewImport();
    }

    public void OnPDFSelected(IncomingPDFData i)
    {
        // The viewer and the detail panel are both filled from the same item.
        pdfViewer.LoadDocumentFromFile(i.filePath);
        pdfDetail.Set(i);
    }

    public void UploadInProgress(bool started)
    {
    }
}
