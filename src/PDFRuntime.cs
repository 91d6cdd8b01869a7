using PdfSharp.Drawing;
using XFontStyle = PdfSharp.Drawing.XFontStyleEx; // PDFsharp 6 renamed the 1.5 font-style enum
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-document PDFsharp state: document, pages, current page graphics, shared pens, brushes and
/// fonts, and the header values reused on every page.
/// </summary>
public class PDFRuntime
{
    private PDFCreator pdf;
    private PdfPage currentPage;
    private XGraphics gfx;
    private List<PdfPage> _pages;
    public XPen BluePen { get; private set; }
    public XBrush BlueBrush { get; private set; }
    public XBrush WhiteBrush { get; private set; }
    public XBrush BlackBrush { get; private set; }
    public XBrush BorderSealBrush { get; private set; }
    public XBrush GreyBrush { get; private set; }
    public XFont FontPArialBold { get; private set; }
    public XFont FontPArialRegular { get; private set; }
    public XFont FontS1ArialRegular { get; private set; }
    public XFont FontTinyArialRegular { get; private set; }
    public XFont FontTinyArialItalic { get; private set; }
    
    public RuntimeConstants runtimeConstants;
    
     
   

    public PdfDocument document { get; private set; }
    public XGraphics Graphics => gfx;

    // dynamically generated pages
    
    public List<PdfPage> pages
    {
        get
        {
            // Set lazily so pages is never null, even when read before anything has assigned it.
            if (_pages == null)
            {
                pages = new List<PdfPage>();
            }
            return _pages;
        }
        set { _pages = value; }
    }
    public XFont FontH1Arial { get; private set; }
    public XFont FontH2Arial { get; private set; }
    public XFont FontH3Arial { get; private set; }

    public PDFRuntime(PDFCreator pdfCreator)
    {
        this.pdf = pdfCreator;
        InitializeResources();
        document = new PdfDocument();
        // The constructor already creates page 1 and its graphics, so callers draw on it without
        // calling AddPage.
        AddPage();
    }

    public void SetGraphics(XGraphics newGfx)
    {
        this.gfx = newGfx;
    }

    public void SetupPersistants(string tagIdentifier, DateTimeOffset checkSheetDate, string clientIdentifier, string headerTitle,
         byte[] signature
        )
    {
        runtimeConstants = new RuntimeConstants(tagIdentifier,checkSheetDate, clientIdentifier, headerTitle, signature);
        
    }
    
    /// <summary>
    /// Makes the new page current. gfx moves to it, so later drawing goes only to this page.
    /// </summary>
    public PdfPage AddPage()
    {
        currentPage = document.AddPage();
        pages.Add(currentPage);
        gfx = XGraphics.FromPdfPage(currentPage);
        return currentPage;
    }

    private void InitializeResources()
    {
        BluePen = new XPen(XColor.FromArgb(36, 58, 81), 1);
        BlueBrush = new XSolidBrush(XColor.FromArgb(36, 58, 81));
        WhiteBrush = new XSolidBrush(XColor.FromArgb(255, 255, 255));
        BlackBrush = new XSolidBrush(XColor.FromArgb(0, 0, 0));
        // Near-white, deliberately 254 rather than 255 in blue, so it differs from WhiteBrush.
        BorderSealBrush = new XSolidBrush(XColor.FromArgb(255, 255, 254));
        GreyBrush = new XSolidBrush(XColor.FromArgb(222, 222, 222));

        FontPArialBold = CreateFont("Arial", 8, XFontStyle.Bold);
        FontPArialRegular = CreateFont("Arial", 8, XFontStyle.Regular);
        FontS1ArialRegular = CreateFont("Arial", 7, XFontStyle.Regular);
        FontTinyArialRegular = CreateFont("Arial", 5, XFontStyle.Regular);
        FontTinyArialItalic = CreateFont("Arial", 5, XFontStyle.Italic);
        FontH1Arial = CreateFont("Arial", 10, XFontStyle.Bold);
        FontH2Arial = CreateFont("Arial", 8, XFontStyle.Bold);
        FontH3Arial = CreateFont("Arial", 6, XFontStyle.Regular);

    }

    private XFont CreateFont(string familyName, double size, XFontStyle style)
    {
        return new XFont(familyName, size, style);
    }

    /// <summary>
    /// Values each page header needs (tag, date, client, title, signature), set once per document
    /// by SetupPersistants.
    /// </summary>
    public class RuntimeConstants
    {
        public string TagIdentifier { get; set; }
        public DateTimeOffset Date { get; set; }
        public string ClientIdentifier { get; set; }
        public string HeaderTitle { get; set; }
        public byte[] Signature { get; set; }

        public RuntimeConstants(string tagIdentifier, DateTimeOffset checkSheetDate, string clientIdentifier,
            string headerTitle,  byte[] signature)
        {
            TagIdentifier = tagIdentifier;
            Date = checkSheetDate;
            ClientIdentifier = clientIdentifier;
            HeaderTitle = headerTitle;
            Signature = signature;
        }
    }
}
