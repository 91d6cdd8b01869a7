/*
 * A UIPanel that hands a file path to its PDFViewer's LoadDocumentFromFile.
 */
using Paroxe.PdfRenderer;
using UnityEngine;
using UnityEngine.UI; 

public class ViewPDFPanel : UIPanel
{
    [SerializeField] private PDFViewer pdfViewer;
    public void OpenPDF( string pdfURL)
    {
        pdfViewer.LoadDocumentFromFile( pdfURL, 0);
    }
}
