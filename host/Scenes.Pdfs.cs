// Main scene data for the PDF certificates (J30-J32): the attach-PDF panel with its row prefab and date
// picker, and the bulk-import subpanel of the file manager panel (picker, drop hook, parser, preview,
// viewer and the incoming-file row prefab), opened by the toolbar's BulkFileManager item.
using System.Collections.Generic;
using Paroxe.PdfRenderer;
using Bitsplash.DatePicker;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Each Set names a component field by string, so the names here ("previoius", "pDFDetail" and
    /// the rest) must match the fields exactly.
    /// </summary>
    static partial void Pdfs()
    {
        // Attach PDF certificates to the selected instrument.
        var attach = Get<AttachPDFPanel>();
        attach.ModalTitle = "ATTACH PDF CERTIFICATES";
        attach.contextOptions = Options(ContextOptions.ContextOption.Back);
        Set(attach, "attachPDFS", Button(attach, "attachPDFS", "SELECT PDF FILES"));
        Set(attach, "uploadPDFSText", Label(Set(attach, "uploadPDFS", Button(attach, "uploadPDFS")), "UPLOAD CALIBRATIONS"));
        Set(attach, "buildPoint", Child<RectTransform>(attach, "files"));
        Set(attach, "attachedPDFDetail", Prefab<AttachedPDFDetail>("AttachedPDFRow"));
        Set(attach, "currentlySelectedItem", None(typeof(AttachedPDFDetail)));
        var picker = Child<DatePickerSettings>(attach, "datePicker");
        Set(attach, "datepicker", picker);
        // The date picker is stored twice, as the component and as its GameObject, both taken from
        // the one datePicker child.
        Set(attach, "datePickerObject", picker.gameObject);
        var explanation = Text(attach, "explanation", "Select PDF certificates; pick a file to set its calibration date.");
        Set(attach, "explanationObject", explanation.gameObject);

        // Bulk import: the file manager panel's store-files subpanel.
        var files = Get<CreateFilesPanel>();
        files.ModalTitle = "FILE MANAGER";
        files.contextOptions = Options(ContextOptions.ContextOption.Back);
        SceneFields.Toolbar(ContextOptions.ContextOption.BulkFileManager, files);
        var store = SceneFields.Sub<StoreFilesSubpanel>(files, "IMPORT PDFS");
        var viewer = Set(store, "pdfViewer", Child<PDFViewer>(store, "PDFViewer"));
        var preview = Set(store, "pdfDetail", Child<PDFPreviewDetail>(store, "Preview Detail"));
        var storeExplanation = Text(store, "Explanation", "Select or drop PDF certificates named with the instrument tag and date.");
        // The keys repeat the child names looked up above; the dictionary holds the three
        // preview-window GameObjects.
        store.previewWindowObjects = new Dictionary<string, GameObject>
        {
            ["PDFViewer"] = viewer.gameObject, ["Preview Detail"] = preview.gameObject, ["Explanation"] = storeExplanation.gameObject,
        };
        var viable = Set(preview, "viableForm", Child<RectTransform>(preview, "viableForm").gameObject);
        // These input fields are looked up under viableForm, so they must sit inside that object,
        // not elsewhere under the preview.
        foreach (var field in new[] { "tagNumber", "calibrationDate", "clientDetail" })
            Set(preview, field, Child<TMP_InputField>(viable.transform, field));
        Set(preview, "previoius", Button(preview, "previoius", "<"));
        Set(preview, "next", Button(preview, "next", ">"));

        var dialog = Child<StoreFilesAddFileDialog>(store, "addFiles");
        dialog.gameObject.AddComponent<FileDragDropReciever>();
        Set(dialog, "selectPDFFilesButton", Button(dialog, "selectPDFFilesButton", "SELECT PDF FILES"));
        Set(dialog, "clearButton", Button(dialog, "clearButton", "CLEAR"));
        Set(dialog, "uploadFilesButton", Button(dialog, "uploadFilesButton", "UPLOAD"));
        Set(dialog, "buildPoint", Child<RectTransform>(dialog, "files"));
        Set(dialog, "pDFDetail", Prefab<IncomingPDFDetail>("IncomingPDFRow"));
        var parser = Child<ParserPDF>(dialog, "parser");
        // The parser gets an InstrumentSearch on its own GameObject before it is handed to the
        // dialog.
        Set(parser, "instrumentSearch", parser.gameObject.AddComponent<InstrumentSearch>());
        Set(dialog, "pdfParser", parser);
        Set(store, "addFiles", dialog);
        // Indexer assignment, so any PDFAdded toast content already set is replaced.
        Get<ToastPanel>().toastContentByType[ToastPanel.ToastType.PDFAdded] = new ToastContent { content = "PDFs added" };
    }
}
