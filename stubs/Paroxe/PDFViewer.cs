// Stand-in for Paroxe's PDF Renderer (Paroxe.PdfRenderer: PDFViewer, PDFDocument). No rendering: the
// viewer opens the document file and reports it (page count through the PdfPig package).
using System;
using System.IO;
using UnityEngine;

namespace Paroxe.PdfRenderer
{
    public class PDFDocument
    {
        int pageCount;

        public PDFDocument(string filePath)
        {
            if (File.Exists(filePath)) Open(File.ReadAllBytes(filePath));
            else Error = "file not found";
        }

        void Open(byte[] buffer)
        {
            try
            {
                using var doc = UglyToad.PdfPig.PdfDocument.Open(buffer);
                pageCount = doc.NumberOfPages;
                IsValid = true;
            }
            catch (Exception e)
            {
                Error = e.Message;
            }
        }

        public bool IsValid { get; private set; }
        /// <summary>Stand-in only: why the document could not be opened.</summary>
        public string Error { get; private set; }
        public int GetPageCount() => pageCount;
    }

    public class PDFViewer : MonoBehaviour
    {
        public PDFDocument Document { get; private set; }
        public string FilePath { get; private set; }
        public int CurrentPageIndex { get; private set; }
        public int PageCount => Document != null && Document.IsValid ? Document.GetPageCount() : 0;

        public void LoadDocumentFromFile(string filePath, int pageIndex = 0)
        {
            FilePath = filePath;
            Document = new PDFDocument(filePath);
            if (!Document.IsValid)
            {
                CurrentPageIndex = 0;
                Debug.LogError($"PDFViewer: cannot open {filePath}: {Document.Error}");
                return;
            }
            CurrentPageIndex = Math.Clamp(pageIndex, 0, Math.Max(0, Document.GetPageCount() - 1));
            Debug.Log($"PDFViewer: {filePath} opened, {Document.GetPageCount()} pages, showing page {CurrentPageIndex + 1}");
        }
    }
}
