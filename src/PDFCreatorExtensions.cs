using UnityEngine;
using PdfSharp.Pdf;
using PdfSharp.Drawing;

/// <summary>
/// Two page-fit checks with different bottom allowances: ContentFits keeps 10 units, NeedsNewPage
/// keeps PDFCreatorUtilities.margin.
/// </summary>
public static class PDFCreatorExtensions
{
    // Main method to check if a new page is needed and add one if necessary
    public static void AutoAddPageIfNeeded(this PDFCreator pdf, double newContentHeight, bool continuesSection = true)
    {
        // Check if there is enough space for the new content
        if (!ContentFits(pdf, newContentHeight))
        {
            // Content taller than a whole page still gets only one new page here and then
            // overflows it.
            StaticPageInfo.AddNewPage(pdf, continuesSection);
        }
    }

    // Method to check if a new page is needed based on content height
    public static bool NeedsNewPage(this PDFCreator pdf, double requiredHeight)
    {
        // Example: page height 842, yPoint 700 and margin 40 leave 102 units.
        double remainingSpace = pdf.page.Height - pdf.yPoint - PDFCreatorUtilities.margin;
        return requiredHeight > remainingSpace;
    }

    // Method to check if the content fits on the current page
    public static bool ContentFits(PDFCreator pdf, double contentHeight)
    {
        double availableHeight = pdf.page.Height; // Height of the PDF page
        // Fixed 10 units, independent of PDFCreatorUtilities.margin, so the two checks can
        // disagree near the bottom.
        double bottomMargin = 10d; // Margin at the bottom of the page

        // Check if there's enough space for the content after accounting for yPoint and margins
        return (pdf.yPoint + contentHeight) <= (availableHeight - bottomMargin);
    }
}
