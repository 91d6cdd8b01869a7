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
    static partial void Pdfs()
    {
        // Attach PDF certificates to the selected instrument.
        var attach = Get<AttachPDFPanel>();
        attach.ModalTitle = "ATTACH PDF CERTIFICATES";
        attach.contextOptions = Options(ContextOptions.ContextOption.Back);
        SceneFields.Set(attach, "attachPDFS", SceneFields.Button(attach, "attachPDFS", "SELECT PDF FILES"));
        SceneFields.Set(attach, "uploadPDFSText", SceneFields.Label(SceneFields.Set(attach, "uploadPDFS", SceneFields.Button(attach, "uploadPDFS")), "UPLOAD CALIBRATIONS"));
        SceneFields.Set(attach, "buildPoint", Child<RectTransform>(attach, "files"));
        SceneFields.Set(attach, "attachedPDFDetail", Prefab<AttachedPDFDetail>("AttachedPDFRow"));
        SceneFields.Set(attach, "currentlySelectedItem", SceneFields.Missing<AttachedPDFDetail>());
        var picker = Child<DatePickerSettings>(attach, "datePicker");
        SceneFields.Set(attach, "datepicker", picker);
        SceneFields.Set(attach, "datePickerObject", picker.gameObject);
        var explanation = Child<TextMeshProUGUI>(attach, "explanation");
        explanation.text = "Select PDF certificates; pick a file to set its calibration date.";
        SceneFields.Set(attach, "explanationObject", explanation.gameObject);

        // Bulk import: the file manager panel's store-files subpanel.
        var files = Get<CreateFilesPanel>();
        files.ModalTitle = "FILE MANAGER";
        files.contextOptions = Options(ContextOptions.ContextOption.Back);
        SceneFields.Toolbar(ContextOptions.ContextOption.BulkFileManager, files);
        var store = SceneFields.Sub<StoreFilesSubpanel>(files, "IMPORT PDFS");
        var viewer = SceneFields.Set(store, "pdfViewer", Child<PDFViewer>(store, "PDFViewer"));
        var preview = SceneFields.Set(store, "pdfDetail", Child<PDFPreviewDetail>(store, "Preview Detail"));
        var storeExplanation = Child<TextMeshProUGUI>(store, "Explanation");
        storeExplanation.text = "Select or drop PDF certificates named with the instrument tag and date.";
        store.previewWindowObjects = new Dictionary<string, GameObject>
        {
            ["PDFViewer"] = viewer.gameObject, ["Preview Detail"] = preview.gameObject, ["Explanation"] = storeExplanation.gameObject,
        };
        var viable = SceneFields.Set(preview, "viableForm", Child<RectTransform>(preview, "viableForm").gameObject);
        foreach (var field in new[] { "tagNumber", "calibrationDate", "clientDetail" })
            SceneFields.Set(preview, field, Child<TMP_InputField>(viable.transform, field));
        SceneFields.Set(preview, "previoius", SceneFields.Button(preview, "previoius", "<"));
        SceneFields.Set(preview, "next", SceneFields.Button(preview, "next", ">"));

        var dialog = Child<StoreFilesAddFileDialog>(store, "addFiles");
        dialog.gameObject.AddComponent<FileDragDropReciever>();
        SceneFields.Set(dialog, "selectPDFFilesButton", SceneFields.Button(dialog, "selectPDFFilesButton", "SELECT PDF FILES"));
        SceneFields.Set(dialog, "clearButton", SceneFields.Button(dialog, "clearButton", "CLEAR"));
        SceneFields.Set(dialog, "uploadFilesButton", SceneFields.Button(dialog, "uploadFilesButton", "UPLOAD"));
        SceneFields.Set(dialog, "buildPoint", Child<RectTransform>(dialog, "files"));
        SceneFields.Set(dialog, "pDFDetail", Prefab<IncomingPDFDetail>("IncomingPDFRow"));
        var parser = Child<ParserPDF>(dialog, "parser");
        SceneFields.Set(parser, "instrumentSearch", parser.gameObject.AddComponent<InstrumentSearch>());
        SceneFields.Set(dialog, "pdfParser", parser);
        SceneFields.Set(store, "addFiles", dialog);
    }
}
