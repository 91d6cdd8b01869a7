using UnityEngine;
/// <summary>
/// Page setup shared by every layout routine; keeps yPoint pointing at the first free line below
/// the compass on the newest page.
/// </summary>
public static class StaticPageInfo
{
    // This method adds a new PDF page
    public static void AddNewPage(PDFCreator pdf, bool continuesSection = true)
    {
        // Add a new page using the PDFRuntime

        pdf.pdfRuntime.AddPage();


        // Reset yPoint to the top of the new page
        pdf.yPoint = 0f;

        // Create the compass for the new page
        float compassHeight = PDFCreatorUtilities.CreateCompass(pdf,
            pdf.pdfRuntime.runtimeConstants.TagIdentifier,
            Util.ToLocalDate(pdf.pdfRuntime.runtimeConstants.Date, false),
            pdf.pdfRuntime.runtimeConstants.ClientIdentifier,
            "Page " + pdf.pages.Count.ToString()
        );

        // Move yPoint below the compass and add the spacing between modules
        pdf.yPoint = 0;
        // yPoint ends at compass height plus 15, so content always starts below the compass, never
        // over it.
        pdf.yPoint += compassHeight;
        pdf.yPoint += 15f;

        // Optionally create the header for the page
        if (continuesSection)
        {
            // The header is skipped when a new section begins, and the flag passed marks every
            // page after the first.
            PDFCreatorUtilities.CreateHeader(pdf, pdf.pdfRuntime.runtimeConstants.HeaderTitle, pdf.pages.Count > 1);
        }
    }


}
