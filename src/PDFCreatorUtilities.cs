using System;
using System.Collections;
using System.Collections.Generic;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using XFontStyle = PdfSharp.Drawing.XFontStyleEx; // PDFsharp 6 renamed the 1.5 font-style enum
using UnityEngine;
using static AttachedFileObject;
using SystemEx;
using UnityEngine.UI;
using TMPro;

public static class PDFCreatorUtilities
{
    //defining the fonts here
    public static XFont FontPArialBold { get; private set; }
    public static XFont FontPArialRegular { get; private set; }
    public static XFont FontS1ArialRegular { get; private set; }
    public static XFont FontTinyArialRegular { get; private set; }
    public static XFont FontTinyArialItalic { get; private set; }
    public static XFont FontH1Arial { get; private set; }
    public static XFont FontH2Arial { get; private set; }
    public static XFont FontH3Arial { get; private set; }
    /// <summary>
    /// The blue RGB triple repeated across pens and brushes is the report's brand colour.
    /// </summary>
    public static XPen BluePen { get; private set; } = new XPen(XColor.FromArgb(0x24, 0x3A, 0x51), 1);

    public static XBrush BlueBrush { get; private set; } = new XSolidBrush(XColor.FromArgb(0x24, 0x3A, 0x51));
    public static XBrush WhiteBrush { get; private set; } = new XSolidBrush(XColor.FromArgb(0xFF, 0xFF, 0xFF));
    public static XBrush BlackBrush { get; private set; } = new XSolidBrush(XColor.FromArgb(0x00, 0x00, 0x00));
    /// <summary>
    /// The near-white colour is kept apart from WhiteBrush and differs only in the blue channel.
    /// </summary>
    public static XBrush BorderSealBrush { get; private set; } = new XSolidBrush(XColor.FromArgb(0xFF, 0xFF, 0xFE));
    public static XBrush GreyBrush { get; private set; } = new XSolidBrush(XColor.FromArgb(0xDE, 0xDE, 0xDE));

    static double columnHeight = 14;
    /// <summary>
    /// Two-space pad added before values and after labels so text does not touch the cell borders.
    /// </summary>
    static string pad = "  ";

    /// <summary>
    /// Fonts are created only on Windows; on any other OS these properties remain null.
    /// </summary>
    static PDFCreatorUtilities()
    {
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            FontPArialBold = CreateFont("Arial", 8, XFontStyle.Bold);
            FontPArialRegular = CreateFont("Arial", 8, XFontStyle.Regular);
            FontS1ArialRegular = CreateFont("Arial", 7, XFontStyle.Regular);
            FontTinyArialRegular = CreateFont("Arial", 5, XFontStyle.Regular);
            FontTinyArialItalic = CreateFont("Arial", 5, XFontStyle.Italic);
            FontH1Arial = CreateFont("Arial", 10, XFontStyle.Bold);
            FontH2Arial = CreateFont("Arial", 8, XFontStyle.Bold);
            FontH3Arial = CreateFont("Arial", 6, XFontStyle.Regular);
        }
    }

    private static XFont CreateFont(string familyName, double size, XFontStyle style)
    {
        return new XFont(familyName, size, style);
    }

    public static XFont HeaderFont
    {
        get
        {
            return new XFont("Verdana", 20, XFontStyle.Bold);
        }
    }

    public static PDFCreator pdf;


    public static float margin = 10;
    private static float compassInset = 10;

    /// <summary>
    /// Writes the tag and date in the top corners and the client and page count in the bottom
    /// corners; the returned margin is the top offset for content.
    /// </summary>
    public static float CreateCompass(this PDFCreator pdf, string tag, string date, string client, string page)
    {


        float compassBoxWidth = 50;
        float compassBoxHeight = 20;


        float rightStartX = (float)pdf.page.Width - margin - compassBoxWidth;
        float bottomY = (float)pdf.page.Height - margin;

        XRect tagRect = new XRect(0 + margin, 0 + compassInset, compassBoxWidth, compassBoxHeight);
        XRect dateRect = new XRect(rightStartX, 0 + compassInset, compassBoxWidth, compassBoxHeight);
        XRect clientRect = new XRect(0 + margin, bottomY - compassInset, 50, 20);
        XRect pageRect = new XRect(rightStartX, bottomY - compassInset, 50, 20);

        UnityEngine.Debug.LogError("**");
        UnityEngine.Debug.LogError(" * " + (tag == null) + " " + (FontTinyArialRegular == null));

        XBrush fillBrush = new XSolidBrush(XColor.FromArgb(36, 58, 81));

        UnityEngine.Debug.Log($"pdf: {(pdf == null)} | pdf.pdfRuntime: {(pdf?.pdfRuntime == null)} | pdf.pdfRuntime.runtimeConstants: {(pdf?.pdfRuntime?.runtimeConstants == null)} | pdf.pdfRuntime.runtimeConstants.TagIdentifier: {(pdf?.pdfRuntime?.runtimeConstants?.TagIdentifier == null)} | pdf.pdfRuntime.FontTinyArialRegular: {((pdf?.pdfRuntime?.FontTinyArialRegular) == null)} | pdf.pdfRuntime.BlueBrush: {(pdf?.pdfRuntime?.BlueBrush == null)}");


        pdf.gfx.DrawString(pdf.pdfRuntime.runtimeConstants.TagIdentifier, pdf.pdfRuntime.FontTinyArialRegular, pdf.pdfRuntime.BlueBrush, tagRect, XStringFormats.CenterLeft);
        pdf.gfx.DrawString(Util.ToLocalDate(pdf.pdfRuntime.runtimeConstants.Date), FontTinyArialRegular, fillBrush, dateRect, XStringFormats.CenterRight);
        pdf.gfx.DrawString(pdf.pdfRuntime.runtimeConstants.ClientIdentifier, FontTinyArialItalic, fillBrush, clientRect, XStringFormats.CenterLeft);
        // Prints the number of pages created so far, which becomes the current page number only if
        // this is called right after a page is added.
        pdf.gfx.DrawString(pdf.pdfRuntime.pages.Count.ToString(), FontTinyArialItalic, fillBrush, pageRect, XStringFormats.CenterRight);

        return margin;
    }

    public static void AddSeeNextPageMessage(this PDFCreator pdf)
    {
        // Define the dimensions of the rectangle
        double rectHeight = 20; // Height of the rectangle
        double footerHeight = 20; // Height reserved for the footer at the bottom of the page
        double rectBottomMargin = margin; // Margin between the rectangle and the bottom of the page

        // Calculate the Y position of the rectangle
        double rectY = pdf.page.Height - rectBottomMargin - footerHeight - rectHeight;

        // Define the rectangle
        XRect rect = new XRect(rectBottomMargin, rectY, pdf.page.Width - rectBottomMargin * 2, rectHeight);

        DrawOutlinedRectange(WhiteBrush, rect, null, false, 1, false, false);

        // Draw the message inside the rectangle
        XStringFormat format = new XStringFormat
        {
            Alignment = XStringAlignment.Far,
            LineAlignment = XLineAlignment.Center
        };

        pdf.gfx.DrawString("Continued on next page...", FontPArialRegular, BlueBrush, rect, format);
    }


    public static void CreateBillboard(this PDFCreator pdf, string clientName1, string clientName2, string title, string subtitle)
    {
        var clientInfo1 = clientName1.GetClientInfomation();
        var clientInfo2 = clientName2.GetClientInfomation();

        // Only the left logo uses the PDF-ready variant of the sprite.
        XImage leftImage = TryGetClientImage(clientInfo1, true);
        XImage rightImage = TryGetClientImage(clientInfo2);

        float headerHeight = 70;
        XRect headerRect = new XRect(margin - 1, pdf.yPoint, pdf.page.Width - margin * 2, headerHeight);
        // Each of the three banner sections is a third of the header width plus 1.5pt, so
        // neighbouring sections overlap slightly.
        double colIncomingWidth = headerRect.Width / 3 + 0.5 * 3;

        float borderWidth = 2f;

        // Left portion
        if (leftImage != null)
        {
            var (newHeight1, newWidth1, offsetX1, offsetY1) = CalculateDimensions(leftImage, colIncomingWidth, headerRect);
            DrawImageSection(pdf, headerRect, colIncomingWidth, borderWidth, leftImage, newWidth1, newHeight1, offsetX1, offsetY1);
        }
        else
        {
            DrawClientNameSection(pdf, headerRect, colIncomingWidth, borderWidth, clientName1);
        }

        // Middle portion
        DrawMiddleSection(pdf, headerRect, colIncomingWidth, borderWidth, title, subtitle);

        // Right portion
        if (rightImage != null)
        {
            var (newHeight2, newWidth2, offsetX2, offsetY2) = CalculateDimensions(rightImage, colIncomingWidth, headerRect);
            DrawImageSection(pdf, headerRect, colIncomingWidth, borderWidth, rightImage, newWidth2, newHeight2, offsetX2, offsetY2, isRightSection: true);
        }
        else
        {
            DrawClientNameSection(pdf, headerRect, colIncomingWidth, borderWidth, clientName2, true);
        }

        pdf.yPoint += headerHeight;
    }

    private static XImage TryGetClientImage(ClientDisplayResource.ClientDisplayInfomation clientInfo, bool usePDFLogo = false)
    {
        // A logo is returned only when the requested logo is set; otherwise the client name is printed as
        // text.
        if (clientInfo != null && (usePDFLogo ? clientInfo.companyLogoPDFReady : clientInfo.companyLogo) != null)
        {
            return XImage.FromStream(new System.IO.MemoryStream(Util.SpriteToTexture2D(usePDFLogo ? clientInfo.companyLogoPDFReady : clientInfo.companyLogo).EncodeToPNG()));
        }

        return null;
    }

    private static void DrawClientNameSection(PDFCreator pdf, XRect r, double incoming, float borderWidth, string clientName, bool isRightSection = false)
    {
        XRect inner;
        if (isRightSection)
        {
            inner = OutlineBorderedRect(pdf, r.Right + 4 - incoming, r.Y, incoming, r.Height, borderWidth, BluePen);
        }
        else
        {
            inner = BorderedRect(r.X, r.Y, incoming, r.Height, borderWidth, BlackBrush);
        }

        pdf.gfx.DrawString(clientName, new XFont("Verdana", 12), XBrushes.Black, inner, XStringFormats.Center);
    }

    /// <summary>
    /// Fits the texture to the given width and, if it would be too tall, to the container height
    /// instead, keeping aspect; offsets centre it in r.
    /// </summary>
    private static (double newHeight, double newWidth, double offsetX, double offsetY) CalculateDimensions(Texture2D texture, double incomingWidth, XRect r)
    {
        // Calculate the target aspect ratio based on the image's aspect ratio
        double aspectRatio = (double)texture.height / texture.width;
        double newHeight = incomingWidth * aspectRatio;
        double newWidth = incomingWidth;

        // If the calculated new height is too tall/small, scale the width
        if (newHeight > r.Height)
        {
            newHeight = r.Height;
            newWidth = newHeight / aspectRatio;
        }

        // Calculate the offsets to center the image within its container
        double offsetX = (r.Width - newWidth) / 2;
        double offsetY = (r.Height - newHeight) / 2;

        return (newHeight, newWidth, offsetX, offsetY);
    }

    /// <summary>
    /// The image is fitted to width incoming and capped at the container height; the multiplier
    /// scales the result after fitting, and the horizontal offset centres it within incoming rather
    /// than the whole rect.
    /// </summary>
    private static (double newHeight, double newWidth, double offsetX, double offsetY) CalculateDimensions(XImage image, double incoming, XRect r, double multiplier = 1)
    {
        // Calculate the target aspect ratio based on the image's aspect ratio
        double aspectRatio = (double)image.PixelHeight / image.PixelWidth;
        double newHeight = incoming * aspectRatio;
        double newWidth = incoming;

        // If the calculated new height is too tall/small, scale the width
        if (newHeight > r.Height)
        {
            newHeight = r.Height;
            newWidth = newHeight / aspectRatio;
        }

        newHeight *= multiplier;
        newWidth *= multiplier;

        // Calculate the offsets to center the image within its container
        double offsetX = (incoming - newWidth) / 2;
        double offsetY = (r.Height - newHeight) / 2;

        return (newHeight, newWidth, offsetX, offsetY);
    }

    private static void DrawImageSection(PDFCreator pdf, XRect r, double incoming, float borderWidth, XImage image, double newWidth, double newHeight, double offsetX, double offsetY, bool isRightSection = false, Texture2D texture = null)
    {
        XRect inner;
        if (isRightSection)
        {
            inner = OutlineBorderedRect(pdf, r.Right + 4 - incoming, r.Y, incoming, r.Height, borderWidth, BluePen);
        }
        else
        {
            inner = BorderedRect(r.X, r.Y, incoming, r.Height, borderWidth, BlackBrush);
        }

        // Calculate the inner rectangle dimensions and position
        XRect innerRect = new XRect(inner.X + borderWidth + offsetX, inner.Y + borderWidth + offsetY, newWidth - (2 * borderWidth), newHeight - (2 * borderWidth));
        pdf.gfx.DrawImage(image, innerRect);

        // Redraw the outline after the image to ensure it stays on top
        if (isRightSection)
        {
            inner = OutlineBorderedRect(pdf, r.Right + 4 - incoming, r.Y, incoming, r.Height, borderWidth, BluePen);
        }
    }

    private static void DrawMiddleSection(PDFCreator pdf, XRect r, double incoming, float borderWidth, string title, string subtitle)
    {
        XRect inner = BorderedRect(r.X + incoming, r.Y, incoming, r.Height, borderWidth, BlueBrush);

        // Fill the middle section
        pdf.gfx.DrawRectangle(WhiteBrush, inner);

        float offsetTitle = 25;
        float offsetBottomText = 6;

        // The title rect is shrunk by offsetTitle and pushed down by half of it, so the
        // top-anchored title and the centred subtitle sit in the upper part of the band.
        XRect centerTextRect1 = new XRect(inner.X + borderWidth, r.Y + offsetTitle / 2, incoming, r.Height - offsetTitle);
        XRect centerTextRect2 = new XRect(inner.X + borderWidth, r.Y + offsetBottomText / 2, incoming, r.Height - offsetBottomText);

        pdf.gfx.DrawString(title, FontH1Arial, BlueBrush, centerTextRect1, XStringFormats.TopCenter);
        pdf.gfx.DrawString(subtitle, FontH2Arial, BlueBrush, centerTextRect1, XStringFormats.Center);
        pdf.gfx.DrawString("inspections.example  |  info@inspections.example", FontH3Arial, BlueBrush, centerTextRect2, XStringFormats.BottomCenter);
    }

    public static XSolidBrush GetEdgeColorBrush(Texture2D texture)
    {
        // Get the right edge color by averaging the colors of the rightmost column
        Color topColor = texture.GetPixel(texture.width - 1, 0);
        Color bottomColor = texture.GetPixel(texture.width - 1, texture.height - 1);

        Color averageColor = new Color((topColor.r + bottomColor.r) / 2, (topColor.g + bottomColor.g) / 2, (topColor.b + bottomColor.b) / 2);

        // Convert Unity's Color to XColor
        return new XSolidBrush(XColor.FromArgb((int)(averageColor.r * 255), (int)(averageColor.g * 255), (int)(averageColor.b * 255)));
    }



    /// <summary>
    /// The border brush fills the whole rect; the returned inner rect is inset by half the border
    /// width on each side for content to overlay.
    /// </summary>
    private static XRect BorderedRect(double x, double y, double width, double height, double borderWidth, XBrush borderBrush)
    {
        XRect outline = new XRect(x, y, width, height);
        XRect inner = new XRect(x + borderWidth / 2, y + borderWidth / 2, width - borderWidth, height - borderWidth);

        pdf.gfx.DrawRectangle(borderBrush, outline);
        return inner;
    }


    /// <summary>
    /// Strokes only the outline with the pen and returns a rect inset by the full border width on
    /// each side.
    /// </summary>
    private static XRect OutlineBorderedRect(PDFCreator pdf, double x, double y, double width, double height, double borderWidth, XPen borderPen)
    {
        XRect outline = new XRect(x, y, width, height);
        XRect inner = new XRect(x + borderWidth, y + borderWidth, width - 2 * borderWidth, height - 2 * borderWidth);

        pdf.gfx.DrawRectangle(borderPen, outline);
        return inner;
    }



    public static void CreateHeader(this PDFCreator pdf, string headerTitle, bool continued = false)
    {
        // The title is stored in runtimeConstants before drawing, so later code can read the
        // active section name.
        pdf.pdfRuntime.runtimeConstants.HeaderTitle = headerTitle;

        // The header band starts 1pt left of the margin and is 1.5pt wider than the content width,
        // so it overlaps the outlined boxes below it.
        XRect r = new XRect(margin - 1, pdf.yPoint, pdf.page.Width - margin * 2 + 0.5 * 3, 20);
        pdf.gfx.DrawRectangle(BlueBrush, r);
        XFont fbold = new XFont("Arial", 10, XFontStyle.Bold);
        pdf.gfx.DrawString(headerTitle + (continued ? " (cont)" : ""), fbold, WhiteBrush, r, XStringFormats.Center);
        pdf.yPoint += (float)r.Height;
    }

    /// <summary>
    /// Measures the text at the padded inner width with unlimited height to find how tall the box has to be.
    /// </summary>
    public static void CreateNotesField(this PDFCreator pdf, string content)
    {
        XRect r = new XRect(margin, pdf.yPoint, pdf.page.Width - margin * 2, double.MaxValue);

        ExTextFormatter tf = new ExTextFormatter(pdf.gfx);

        int lastFittingCharLocation;
        double objectContentHeight;

        double padding = 5;
        tf.PrepareDrawString(content, FontPArialRegular, new XRect(r.X, r.Y, r.Width - padding * 2, r.Height), out lastFittingCharLocation, out objectContentHeight);

        Debug.Log("last fitting char was " + lastFittingCharLocation);


        // Empty content still gets a box one margin tall.
        if (objectContentHeight <= 0)
        {
            objectContentHeight = margin;
        }


        r.Height = objectContentHeight + margin * 0.5f;
        XRect inner = new XRect(margin + padding, pdf.yPoint + padding, pdf.page.Width - margin * 2 - padding * 2, objectContentHeight);

        DrawOutlinedRectange(WhiteBrush, r);

        DrawInRectange(inner, content);

        // yPoint advances by the content height plus half a margin, which matches the outline
        // height of r.
        pdf.yPoint += margin * 0.5f;

        pdf.yPoint += (float)objectContentHeight;
    }


    public static void CreateNotesField2(this PDFCreator pdf, string content)
    {
        XRect r = new XRect(margin, pdf.yPoint, pdf.page.Width - margin * 2, double.MaxValue);


        ExTextFormatter tf = new ExTextFormatter(pdf.gfx);

        int lastFittingCharLocation;
        double objectContentHeight;

        double padding = 5;
        tf.PrepareDrawString(content, FontPArialRegular, new XRect(r.X, r.Y, r.Width - padding * 2, r.Height), out lastFittingCharLocation, out objectContentHeight);
        if (objectContentHeight <= 0)
        {
            objectContentHeight = margin;
        }


        // This variant adds a full margin under the content and a further half-margin gap below
        // the box.
        r.Height = objectContentHeight + margin * 1;

        XRect inner = new XRect(margin + padding, pdf.yPoint + padding, pdf.page.Width - margin * 2 - padding * 2, objectContentHeight);

        DrawOutlinedRectange(WhiteBrush, r);

        tf.DrawString(content, FontPArialRegular, XBrushes.Black, inner, ExTextFormatter.TextFormat.TopLeft);
        pdf.yPoint += (float)r.Height + margin * 0.5f;
    }


    // this method will set out the table of the inspection shedule
    public static void CreateInspectionSchedule(this PDFCreator pdf, List<CheckSheetTableRow> rowValues)
    {

        XFont bold = new XFont("Arial", 8, XFontStyle.Bold);

        double rowHeight = 15;

        double width = pdf.page.Width - margin * 2;

        // Only single-set rows are drawn, each advancing yPoint by one row height.
        foreach (CheckSheetTableRow obj in rowValues)
        {
            Debug.Log(">" + (obj.GetType()));
            if (obj is CheckSheetSingleSet)
            {
                CheckSheetSingleSet cs = obj as CheckSheetSingleSet;
                XRect r = new XRect(margin, pdf.yPoint, width, rowHeight);
                DrawOutlinedRectange(GreyBrush, r);
                pdf.gfx.DrawString(cs.title, bold, BlueBrush, r, XStringFormats.Center);
                Debug.Log("inpsection schedule" + cs.title);
                pdf.yPoint += (float)rowHeight;
            }
        }


    }

    /// <summary>
    /// Two equal columns, each a grey label over a white value, advancing yPoint by 30pt in total.
    /// </summary>
    public static void CreateValveStrokeTimingTest(this PDFCreator pdf, float timeToOpen, float timeToClose)
    {
        XFont bold = new XFont("Arial", 8, XFontStyle.Bold);
        XFont regular = new XFont("Arial", 8, XFontStyle.Regular);

        double padding = 0;
        double rowHeight = 15;
        double inputHeight = 15;
        double totalHeight = rowHeight + inputHeight;


        // Calculate width
        double width = (pdf.page.Width - margin * 2 - padding) / 2;

        // Open Time Row
        XRect openRow = new XRect(margin, pdf.yPoint, width, rowHeight);
        DrawOutlinedRectange(GreyBrush, openRow);
        pdf.gfx.DrawString("Time to Open (secs)", bold, BlueBrush, openRow, XStringFormats.Center);

        XRect openInput = new XRect(margin, pdf.yPoint + rowHeight, width, inputHeight);
        DrawOutlinedRectange(WhiteBrush, openInput);
        pdf.gfx.DrawString(timeToOpen.ToString(), regular, BlueBrush, openInput, XStringFormats.Center);

        // Close Time Row
        XRect closeRow = new XRect(margin + width + padding, pdf.yPoint, width, rowHeight);
        DrawOutlinedRectange(GreyBrush, closeRow);
        pdf.gfx.DrawString("Time to Close (secs)", bold, BlueBrush, closeRow, XStringFormats.Center);

        XRect closeInput = new XRect(margin + width + padding, pdf.yPoint + rowHeight, width, inputHeight);
        DrawOutlinedRectange(WhiteBrush, closeInput);
        pdf.gfx.DrawString(timeToClose.ToString(), regular, BlueBrush, closeInput, XStringFormats.Center);

        // Adjust yPoint for subsequent content
        pdf.yPoint += (float)totalHeight;
    }

    public static IEnumerator CreateImagePartition(this PDFCreator pdf, IList<AttachedFileObject> attachedFileObjects)
    {


        List<ImageData> imagesData = new List<ImageData>();

        // All textures are fetched one after another before anything is drawn, so the layout pass
        // below never waits partway through a page.
        foreach (var attachedFile in attachedFileObjects)
        {
            AttachedFileObject.TextureHolder textureHolder = new AttachedFileObject.TextureHolder();
            // Wait for the texture to be fetched
            yield return pdf.StartCoroutine(attachedFile.GetTexture(textureHolder));

            imagesData.Add(new ImageData { Texture = textureHolder.texture, Comment = attachedFile.comment });
        }

        double padding = 10;
        double containerWidth = (pdf.page.Width - margin * 2);
        double containerX = margin;
        XFont normalFont = new XFont("Arial", 8, XFontStyle.Regular);
        XFont boldFont = new XFont("Arial", 8, XFontStyle.Bold);
        XBrush textBrush = XBrushes.Black;


        int figureCounter = 1;

        bool first = true;
        bool secondFirst = true;

        foreach (var imageData in imagesData)
        {
            // Images are scaled to the container width less 20pt, then capped at 200pt tall; e.g.
            // a 400x300 image in a 555pt container is 535 wide by about 401 tall, capped to 200
            // tall and about 267 wide.
            double innerContainerWidth = containerWidth - 20;

            double imageY = 0;
            double commentHeight = 0;
            double innerPadding = 5;
            string figNumber = $"Figure {figureCounter}";
            XSize figureSize = pdf.gfx.MeasureString(figNumber, boldFont);
            double borderedHeight = figureSize.Height + innerPadding;




            if (!string.IsNullOrEmpty(imageData.Comment))
            {
                double maxCommentWidth = containerWidth - (innerPadding * 2);
                // The comment is measured at the container width minus padding, so the measured
                // height matches the width it is drawn into.
                commentHeight = pdf.gfx.MeasureHeight(imageData.Comment, normalFont, maxCommentWidth);
                commentHeight += innerPadding;
            }



            if (imageData.Texture != null)
            {

                using (var stream = new System.IO.MemoryStream(imageData.Texture.EncodeToPNG()))
                {
                    XImage xImage = XImage.FromStream(stream);
                    double calculatedImageY = (double)xImage.PixelHeight / (double)xImage.PixelWidth;

                    imageY = innerContainerWidth * calculatedImageY;
                    double maxImageHeight = 200;
                    if (imageY > maxImageHeight)
                    {
                        imageY = maxImageHeight;
                        innerContainerWidth = imageY / calculatedImageY;
                    }
                }



            }
            else
            {
                // With no texture, a 100pt grey placeholder keeps the figure's height.
                imageY = 100;
            }




            // The height covers the figure label, image and comment plus three inner paddings; the
            // comment height already includes one padding of its own.
            double requiredHeight = borderedHeight + imageY + commentHeight + innerPadding * 3;




            // The first figure also reserves 20pt for the "Attached Images" header, so the header
            // never ends up alone at the bottom of a page.
            if (first)
            {
                requiredHeight += 20;
            }

            // The page break check runs before the header is drawn; the second argument is false
            // only for the first figure.
            pdf.AutoAddPageIfNeeded(requiredHeight + padding, !secondFirst);



            if (first)
            {
                pdf.CreateHeader("Attached Images");
                first = false;
            }

            if (secondFirst)
            {
                secondFirst = false;
            }


            XRect imageContainerRect = new XRect(containerX, (double)pdf.yPoint, containerWidth, requiredHeight);

            DrawOutlinedRectange(WhiteBrush, imageContainerRect);

            XRect figureLabelRect = new XRect((double)containerX + innerPadding, (double)pdf.yPoint + innerPadding, containerWidth - (innerPadding * 2), borderedHeight - innerPadding);

            pdf.gfx.DrawString(figNumber, boldFont, XBrushes.Black, figureLabelRect, XStringFormats.TopLeft);



            double innerContainerY = pdf.yPoint + borderedHeight + innerPadding;


            if (imageData.Texture != null)
            {
                // The PNG is encoded and decoded again here because the XImage from the measuring
                // pass was released with its stream.
                using (var stream = new System.IO.MemoryStream(imageData.Texture.EncodeToPNG()))
                {
                    XImage xImage = XImage.FromStream(stream);

                    XRect innerContainerRect = new XRect(
                        containerX + (containerWidth - innerContainerWidth) / 2,
                        innerContainerY,
                        innerContainerWidth,
                        imageY
                    );

                    pdf.gfx.DrawImage(xImage, innerContainerRect);

                    innerContainerY += imageY + innerPadding;
                }
            }
            else
            {
                var greyRect = new XRect(
                    containerX + (containerWidth - innerContainerWidth) / 2,
                    innerContainerY,
                    innerContainerWidth,
                    imageY);

                pdf.gfx.DrawRectangle(GreyBrush, greyRect);
                pdf.gfx.DrawRectangle(XPens.Black, greyRect);
                pdf.gfx.DrawString("Image not available", FontPArialRegular, BlueBrush, greyRect, XStringFormats.Center);

                innerContainerY += imageY + innerPadding;
            }





            if (!string.IsNullOrEmpty(imageData.Comment))
            {
                XRect commentLabelRect = new XRect((double)containerX + innerPadding, innerContainerY, (double)containerWidth - (innerPadding * 2), (double)commentHeight - innerPadding);


                XTextFormatter tf = new XTextFormatter(pdf.gfx);


                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(imageData.Comment, normalFont, textBrush, commentLabelRect, XStringFormats.TopLeft);

                innerContainerY += commentHeight + innerPadding;




            }


            // The container height and a 10pt gap move yPoint, so figures are stacked with fixed
            // spacing.
            pdf.yPoint += (float)(requiredHeight + padding);

            figureCounter++;
        }
    }

    /// <summary>
    /// Estimates height by splitting on newlines and letting each line wrap to ceil(width /
    /// maxWidth) lines; e.g. a 250pt line in a 100pt box counts as 3 lines. Word breaks are not
    /// taken into account, so the result can come out short.
    /// </summary>
    public static double MeasureHeight(this XGraphics gfx, string text, XFont font, double maxWidth)
    {
        string[] lines = text.Split('\n');
        double totalHeight = 0;

        foreach (string line in lines)
        {
            XSize size = gfx.MeasureString(line, font);
            double singleLineHeight = size.Height;

            // Calculate how many lines this will take given the width
            int lineSpan = (int)Math.Ceiling(size.Width / maxWidth);
            // An empty line still takes one line of height.
            if (lineSpan < 1) lineSpan = 1; // Ensure at least one line.

            totalHeight += (singleLineHeight * lineSpan);
        }

        return totalHeight;
    }

    /// <summary>
    /// Integer-width form: each line adds one height plus one for every full width it spans; e.g.
    /// 250pt in 100 gives 1 + 2 = 3 lines.
    /// </summary>
    public static double MeasureHeight(this XGraphics gfx, string text, XFont font, int width)
    {
        string[] lines = text.Split('\n');
        double totalHeight = 0;

        List<double> heights = new List<double>();
        foreach (string line in lines)
        {
            XSize size = gfx.MeasureString(line, font);
            double newHeight = size.Height + Math.Floor(size.Width / width) * size.Height;
            totalHeight += newHeight;

            heights.Add(newHeight);
        }

        return totalHeight;
    }

    public static void CreateSpacer(this PDFCreator pdf, float spacer = 7)
    {
        pdf.yPoint += spacer;
    }

    public static string ToHumanReadable(this bool b)
    {
        if (b)
        {
            return "Pass";
        }
        else
        {
            return "Fail";
        }
    }


    public static void CreateColumnSet(this PDFCreator pdf, List<PDFColumnSet> t, int rowPer, int columnHeight = 13, bool padding = true)
    {
        double w = ((double)pdf.page.Width - margin * 2) / rowPer;

        for (int i = 0; i < t.Count; i += rowPer)
        {
            for (int j = 0; j < rowPer; j++)
            {
                // Splits each cell into a grey label part and a white value part using
                // distrubtion, clamped to 0..1; e.g. w = 200 and 0.4 gives a 80pt label and a
                // 120pt value.
                if (i + j >= t.Count)
                    continue;
                double a = Lerp(0, w, t[i + j].distrubtion);
                double b = Lerp(0, w, 1 - t[i + j].distrubtion);

                XRect r1 = new XRect(margin + w * j, pdf.yPoint, a, columnHeight);
                XRect r2 = new XRect(r1.Right, pdf.yPoint, b, columnHeight);

                // Slots past the end of the list in the final row are left blank instead of read
                // out of range.
                if (i + j < t.Count)
                {
                    pdf.gfx.DrawRectangle(GreyBrush, r1);
                    pdf.gfx.DrawRectangle(WhiteBrush, r2);

                    if (i + j < t.Count)
                        pdf.gfx.DrawString(t[i + j].name + pad, FontPArialBold, BlueBrush, r1, XStringFormats.CenterRight);
                    pdf.gfx.DrawRectangle(XPens.Black, r1);
                    pdf.gfx.DrawRectangle(XPens.Black, r2);

                    // A null value prints "Nil", so the value cell is never empty.
                    if (t[i + j].value == null)
                    {
                        pdf.gfx.DrawString((padding ? pad : "") + "Nil", FontPArialRegular, BlueBrush, r2, XStringFormats.CenterLeft);
                    }
                    else
                    {
                        pdf.gfx.DrawString((padding ? pad : "") + t[i + j].value, FontPArialRegular, BlueBrush, r2, XStringFormats.CenterLeft);
                    }
                }
            }

            pdf.yPoint += (float)columnHeight;
        }
    }

    public enum TableFormatType
    {
        standard,
        autoFitSquares,
        signatureGroup
    }

    public static void CreateColumnSetTableElement(this PDFCreator pdf, CheckSheetTableElement element, BuilderColumnObject bc, int columnHeight = 20, bool padding = true)
    {
        double width = (pdf.page.Width - margin * 2);

        // Column shares for the text, three indicator columns (each 2.5%), the result column and
        // the comment column; they add up to 1.0 because the 0.025 share is used three times.
        float[] distribution = { 0.65f, 0.025f, 0.085f, 0.19f };

        var r1 = new XRect(margin, pdf.yPoint, width * distribution[0], columnHeight);
        var r2 = new XRect(r1.Right, pdf.yPoint, width * distribution[1], columnHeight);
        var r3 = new XRect(r2.Right, pdf.yPoint, width * distribution[1], columnHeight);
        var r4 = new XRect(r3.Right, pdf.yPoint, width * distribution[1], columnHeight);
        var r5 = new XRect(r4.Right, pdf.yPoint, width * distribution[2], columnHeight);
        var r6 = new XRect(r5.Right, pdf.yPoint, width * distribution[3], columnHeight);

        if (padding)
        {
            // The inset affects only the text area; the outline below is drawn on the uninflated
            // rectangle.
            r1.Inflate(-2, -2);
        }

        int height = 1;

        var sizeText = pdf.gfx.MeasureString(element.value, FontPArialBold);
        if (sizeText.Width > r1.Width)
        {
            string[] words = element.value.Split(' ');

            string line = "";

            List<string> lines = new List<string>();

            foreach (string word in words)
            {
                // Words are packed greedily while they stay under the cell width less 4pt; each
                // overflow starts a new line.
                if (pdf.gfx.MeasureString(line + word, FontPArialBold).Width < r1.Width - 4)
                {
                    line = line + word + " ";
                }
                else
                {
                    height++;
                    lines.Add(line.Trim());
                    line = word + " ";
                }
            }

            if (!string.IsNullOrWhiteSpace(line))
            {
                lines.Add(line.Trim());
            }

            // The block is centred vertically using a line count that includes a trailing partial
            // line, so lines taller than the 20pt row spill outside it.
            double totalTextHeight = height * sizeText.Height;
            double remainingHeight = (r1.Height - totalTextHeight) / 2;

            double currentYPosition = r1.Y + remainingHeight;
            foreach (var l in lines)
            {
                pdf.gfx.DrawString(l, FontPArialBold, BlueBrush, r1.X + 2, currentYPosition, XStringFormats.TopLeft);
                currentYPosition += sizeText.Height;  // Move down for next line
            }
        }
        else
        {
            pdf.gfx.DrawString(element.value, FontPArialBold, BlueBrush, r1, XStringFormats.CenterLeft);
        }

        pdf.gfx.DrawRectangle(XPens.Black, new XRect(margin, pdf.yPoint, width * distribution[0], columnHeight));

        // Each indicator draws a cross from the element flag and a circle from the builder column
        // flag, so both can appear in one cell.
        DrawBoolIndicator(pdf, r2, new Tuple<bool, bool>(element.detailed.Item1, bc.detailedCross_t2));
        DrawBoolIndicator(pdf, r3, new Tuple<bool, bool>(element.close.Item1, bc.closeCross_t2));
        DrawBoolIndicator(pdf, r4, new Tuple<bool, bool>(element.visual.Item1, bc.visualCross_t2));

        pdf.gfx.DrawRectangle(XPens.Black, r5);

        if (element.switchState != null && element.switchState.Count > 0)
        {
            var swState = element.switchState[0];

            // The result column shows the builder column's toggle text whenever the element has
            // any switch state.
            pdf.gfx.DrawString(bc.resultToggle, FontPArialRegular, BlueBrush, r5, XStringFormats.Center);
        }

        pdf.gfx.DrawRectangle(XPens.Black, r6);

        if (!string.IsNullOrEmpty(bc.commentInputField))
        {
            double innerPadding = 5;
            XRect innerRect = new XRect(r5.Right + innerPadding, pdf.yPoint, width * distribution[3] - 2 * innerPadding, columnHeight);
            pdf.gfx.DrawString(bc.commentInputField, FontPArialRegular, BlueBrush, innerRect, XStringFormats.CenterLeft);
        }

        pdf.yPoint += (float)columnHeight;
    }


    static private void DrawBoolIndicator(PDFCreator pdf, XRect rect, Tuple<bool, bool> value)
    {
        // Calculate dimensions
        double padding = rect.Width / 10;
        double lineWidth = 1.0;
        double crossPadding = rect.Width / 20;


        double centerX = rect.Left + rect.Width / 2;
        double centerY = rect.Top + rect.Height / 2;

        // Use the smaller dimension to create a square bounding box for the cross and circle
        double size = Math.Min(rect.Width, rect.Height) / 2 - padding;

        XPen drawPen = new XPen(XColors.Black, lineWidth);
        XPen circlePen = new XPen(XColors.Black, lineWidth);

        if (value.Item1)  // Draw a cross if the boolean is true
        {
            // Dividing by sqrt 2 keeps the diagonal tips on a circle of radius (size -
            // crossPadding).
            double halfSize = (size - crossPadding) / Math.Sqrt(2);
            // Diagonal line from top-left to bottom-right
            pdf.gfx.DrawLine(drawPen, centerX - halfSize, centerY - halfSize, centerX + halfSize, centerY + halfSize);

            // Diagonal line from top-right to bottom-left
            pdf.gfx.DrawLine(drawPen, centerX + halfSize, centerY - halfSize, centerX - halfSize, centerY + halfSize);
        }

        if (value.Item2)
        {
            double diameter = ((size * 2));
            pdf.gfx.DrawEllipse(circlePen, centerX - (diameter / 2), centerY - (diameter / 2), diameter, diameter);

        }

        pdf.gfx.DrawRectangle(XPens.Black, rect);
    }

    public static void CreateImageColumnSet(this PDFCreator pdf, List<PDFColumnSetImage> t, int rowPer, int columnHeight = 13)
    {
        double w = ((double)pdf.page.Width - margin * 2) / rowPer;

        for (int i = 0; i < t.Count; i += rowPer)
        {
            for (int j = 0; j < rowPer; j++)
            {
                // Unlike CreateColumnSet, this reads t[i + j] with no bound check, so t.Count must
                // be a multiple of rowPer.
                double a = Lerp(0, w, t[j].distrubtion);
                double b = Lerp(0, w, 1 - t[j].distrubtion);

                XRect r1 = new XRect(margin + w * j, pdf.yPoint, a, columnHeight);
                XRect r2 = new XRect(r1.Right, pdf.yPoint, b, columnHeight);

                pdf.gfx.DrawRectangle(GreyBrush, r1);
                pdf.gfx.DrawRectangle(WhiteBrush, r2);

                pdf.gfx.DrawString(t[i + j].name + pad, FontPArialBold, BlueBrush, r1, XStringFormats.CenterRight);


                // An icon texture takes priority over raw bytes; raw bytes are drawn stretched to
                // fill the value cell.
                if (t[i + j].icon != null && t[i + j].icon.texture != null)
                {
                    using (var stream = new System.IO.MemoryStream(t[i + j].icon.texture.EncodeToPNG()))
                    {
                        XImage xImage = XImage.FromStream(stream);
                        pdf.gfx.DrawImage(xImage, r2);
                    }
                }
                else if (t[i + j].bytes != null)
                {

                    // A zero-length byte array counts as an empty signature and draws nothing.
                    if (t[i + j].bytes.Length != 0)
                    {
                        using (var stream = new System.IO.MemoryStream(t[i + j].bytes))
                        {
                            XImage xImage = XImage.FromStream(stream);

                            pdf.gfx.DrawImage(xImage, r2);
                        }
                    }
                    else
                    {
                        Debug.Log("Empty signature detected");
                    }


                }
                else
                {
                    Debug.LogError($"Something is null. Icon: {t[i + j].icon == null}, Texture: {t[i + j].icon == null || t[i + j].icon.texture == null}");
                }

                pdf.gfx.DrawRectangle(XPens.Black, r1);
                pdf.gfx.DrawRectangle(XPens.Black, r2);
            }

            pdf.yPoint += columnHeight;
        }
    }

    public static void CreateColumnSet(this PDFCreator pdf, List<PDFColumnSet> t)
    {
        // Divides the width evenly among all items with the margin folded into the Lerp, and
        // outlines the value part in red.
        double w = ((double)pdf.page.Width - margin * 2) / t.Count;

        for (int i = 0; i < t.Count; i++)
        {
            double a = Lerp(margin, w, t[i].distrubtion);
            double b = Lerp(margin, w, 1 - t[i].distrubtion);

            XRect r1 = new XRect(margin + w * i, pdf.yPoint, a - margin, columnHeight);
            XRect r2 = new XRect(a + w * i, pdf.yPoint, b, columnHeight);

            pdf.gfx.DrawRectangle(XPens.Black, r1);
            pdf.gfx.DrawRectangle(XPens.Red, r2);
        }
    }

    public static void CreateTable(this PDFCreator pdf, PDFTableSet t, TableFormatType format = TableFormatType.standard)
    {
        // DrawOutlinedRectange and BorderedRect draw through this static field, so it must point
        // at the current creator before any cell is drawn.
        PDFCreatorUtilities.pdf = pdf;

        float width = (float)(pdf.page.Width - margin * 2);

        List<float> distribution = new List<float>();
        foreach (var v in t.headerValues)
        {
            distribution.Add(width * (v.weight / t.HeaderTotalWeight));
        }

        float x = margin;
        for (int i = 0; i < t.headerValues.Count; i++)
        {
            XRect r1 = new XRect(x, pdf.yPoint, distribution[i], columnHeight);
            x += distribution[i];

            DrawOutlinedRectange(GreyBrush, r1);
            pdf.gfx.DrawString(pad + t.headerValues[i].value, FontPArialBold, BlueBrush, r1, XStringFormats.Center);
        }

        pdf.yPoint += (float)columnHeight;

        if (format == TableFormatType.standard)
        {
            for (int i = 0; i < t.insertValues.Count; i++)
            {
                x = margin;


                // Example distribution
                List<float> inDistribution = new List<float>();

                for (int j = 0; j < t.insertValues[i].Count; j++)
                {
                    for (int z = 0; z < t.insertValues[i][j].Count; z++)
                    {
                        float distributeVal = distribution[j] * t.insertValues[i][j][z].weight / t.SubsetWeight(i, j);
                        inDistribution.Add(distributeVal);
                        XRect inRect = new XRect(x, pdf.yPoint, distributeVal, columnHeight);
                        DrawOutlinedRectange(WhiteBrush, inRect, t.insertValues[i][j][z], false, 1, false);
                        x += distributeVal;
                    }
                }

                pdf.yPoint += (float)columnHeight;
            }
        }
        else if (format == TableFormatType.autoFitSquares)
        {

            double padding = 5;

            // multiply the distribution values so they can be autofit to the field
            float uniqueValue = distribution[1] * t.insertValues[0][1][0].weight / t.SubsetWeight(0, 1);
            XRect autofitRect = new XRect(margin, pdf.yPoint, uniqueValue, double.MaxValue);

            ExTextFormatter etf = new ExTextFormatter(pdf.gfx);

            string longestSentence = GetLongestSentence(t.insertValues);

            int lastFittingCharLocation;
            double objectContentHeight;

            // Every row is sized from the single longest value in the whole table, measured at the
            // width of column 1's first cell, so all rows share one height regardless of their own
            // content.
            etf.PrepareDrawString(longestSentence, FontPArialRegular, autofitRect, out lastFittingCharLocation, out objectContentHeight);

            objectContentHeight += padding * 2;

            autofitRect.Height = objectContentHeight;

            for (int i = 0; i < t.insertValues.Count; i++)
            {
                PDFCreatorExtensions.AutoAddPageIfNeeded(pdf, objectContentHeight, true);

                etf = new ExTextFormatter(pdf.gfx);

                x = margin;

                // Example distribution
                List<float> inDistribution = new List<float>();


                for (int j = 0; j < t.insertValues[i].Count; j++)
                {
                    for (int z = 0; z < t.insertValues[i][j].Count; z++)
                    {
                        float distributeVal = distribution[j] * t.insertValues[i][j][z].weight / t.SubsetWeight(i, j);
                        inDistribution.Add(distributeVal);

                        XRect inRect = new XRect(x, pdf.yPoint, distributeVal, objectContentHeight);

                        // Groups 0, 3, 4 and 5 are drawn as single centred labels or images; every
                        // other group is word-wrapped from the top-left inside a 5pt inner
                        // padding.
                        switch (j)
                        {
                            case 0:
                            case 3:
                            case 4:
                            case 5:

                                float autofitDis = distribution[j] * t.insertValues[i][j][z].weight / t.SubsetWeight(i, j);

                                XRect autofitRectDraw = new XRect(x, pdf.yPoint, autofitDis, objectContentHeight);

                                DrawOutlinedRectange(WhiteBrush, autofitRectDraw, t.insertValues[i][j][z], false, 1, false, true);
                                break;

                            default:
                                autofitRect.X = x;
                                autofitRect.Y = pdf.yPoint;
                                DrawOutlinedRectange(WhiteBrush, inRect);
                                XRect inner = new XRect(inRect.X + padding, inRect.Y + padding, inRect.Width - 2 * padding, inRect.Height);

                                etf.DrawString(t.insertValues[i][j][z].value, FontPArialRegular, XBrushes.Black, inner, ExTextFormatter.TextFormat.TopLeft);
                                break;
                        }


                        x += distributeVal;
                    }
                }

                pdf.yPoint += (float)objectContentHeight;
            }

        }
        else if (format == TableFormatType.signatureGroup)
        {
            for (int i = 0; i < t.insertValues.Count; i++)
            {
                // The last row, which holds signatures, is twice as tall.
                bool lastRow = i == t.insertValues.Count - 1;
                x = margin;

                // Example distribution
                List<float> inDistribution = new List<float>();

                for (int j = 0; j < t.insertValues[i].Count; j++)
                {
                    for (int z = 0; z < t.insertValues[i][j].Count; z++)
                    {
                        float distributeVal = distribution[j] * t.insertValues[i][j][z].weight / t.SubsetWeight(i, j);


                        var newRect = new XRect(
                            x,
                            pdf.yPoint,
                            distributeVal,
                            lastRow ? columnHeight * 2 : columnHeight);

                        inDistribution.Add(distributeVal);

                        // In signature rows the first cell of a group is left-aligned in the
                        // regular font; the remaining cells are centred in bold with padding.
                        DrawOutlinedRectange(
                            WhiteBrush,
                            newRect,
                            t.insertValues[i][j][z],
                            z == 0,
                            z == 0 ? 0 : 1,
                            true
                         );

                        x += distributeVal;
                    }
                }

                pdf.yPoint += (float)(lastRow ? columnHeight * 2 : columnHeight);
            }
        }

        x = margin;
    }

    /// <summary>
    /// Picks the longest value by character count, not drawn width; ties keep the first one found,
    /// and an empty table returns an empty string.
    /// </summary>
    public static string GetLongestSentence(List<List<List<PDFColumn>>> insertValues)
    {
        string longestSentence = string.Empty;

        int longestLength = 0;

        // Iterate through insertValues to find the longest sentence
        foreach (var callibration in insertValues)
        {
            foreach (var v2 in callibration)
            {
                foreach (var v3 in v2)
                {
                    string value = v3.value;
                    // A null value would throw here, so every cell needs a non-null value.
                    int valueLength = value.Length;

                    // Check if the current value's length is greater than the longest sentence
                    if (valueLength > longestLength)
                    {
                        longestLength = valueLength;
                        longestSentence = value;
                    }
                }



            }

        }

        return longestSentence;

    }



    public static void CreateDroppedDoubleHeadedTable(this PDFCreator pdf, PDFTableSet t, ICalibrationDataObject cal)
    {
        // Set before drawing because the shared cell helpers draw through the static pdf field
        // rather than a parameter.
        PDFCreatorUtilities.pdf = pdf;

        float width = (float)(pdf.page.Width - margin * 2);

        float divisor = 3.0f;

        List<float> distribution = new List<float>();

        foreach (var v in t.headerValues)
        {
            distribution.Add(width * (v.weight / t.HeaderTotalWeight));
        }

        Debug.Log($"Number of headerValues: {t.headerValues.Count}");


        var insertValuesList = new List<List<List<PDFColumn>>>[]
        {
            t.foundInsertValues,
            t.leftInsertValues
        };

        string[] outputLabels = new string[] { "Output As Found", "Output As Left" };

        for (int headerIteration = 0; headerIteration < insertValuesList.Length; headerIteration++)
        {
            var insertValues = insertValuesList[headerIteration];

            float startX = margin;

            Debug.Log($"Drawing {outputLabels[headerIteration]} header");
            for (int i = 0; i < t.headerValues.Count; i++)
            {
                // Each header cell is narrowed by divisor to leave a 3pt gap after it; the
                // second-to-last cell gets its width back, so the last two headers sit flush
                // together.
                XRect r1 = new XRect(startX, pdf.yPoint, distribution[i] - divisor, columnHeight);
                if (i == t.headerValues.Count - 2)
                {
                    r1.Width += divisor;
                }

                string headerText = t.headerValues[i].value;
                if (headerText == "Output")
                {
                    headerText = outputLabels[headerIteration];
                }

                DrawOutlinedRectange(GreyBrush, r1);
                pdf.gfx.DrawString(pad + headerText, FontPArialBold, BlueBrush, r1, XStringFormats.Center);
                // Advances by the drawn width plus the gap, so total row width stays equal to the
                // page content width.
                startX += (float)r1.Width + divisor;

                Debug.LogError("INSIDE");
            }

            Debug.Log("HERE");

            pdf.yPoint += (float)columnHeight;

            // Draw the Table Contents
            for (int i = 0; i < insertValues.Count; i++)
            {
                Debug.LogError("inside here " + insertValues[i].Count);
                startX = margin;

                for (int j = 0; j < insertValues[i].Count; j++)
                {
                    for (int k = 0; k < insertValues[i][j].Count; k++)
                    {
                        // Groups beyond the number of header columns have no width to draw into
                        // and are skipped.
                        if (j >= distribution.Count)
                        {
                            Debug.LogWarning($"Skipped drawing value at [i={i},j={j},k={k}] due to divisor count mismatch.");
                            continue;
                        }
                        // Row 0 is weighted against the "Found" subset and every other row against
                        // "Left", whichever list is being drawn.
                        float distributeVal = distribution[j] * insertValues[i][j][k].weight / t.SubsetWeight(i, j, i == 0 ? "Found" : "Left");

                        // Only the first cell of each column group gives up the 3pt gap, matching
                        // the header cells above.
                        if (k == 0)
                        {
                            distributeVal -= divisor;
                        }

                        XRect inRect = new XRect(startX, pdf.yPoint, distributeVal, columnHeight);

                        // The last cell of the second-to-last group regains the gap so this group
                        // meets the final group without a break, as in the header.
                        if (j == insertValues[i].Count - 2 && k == insertValues[i][j].Count - 1)
                        {
                            inRect.Width += divisor;
                            startX += divisor;
                        }

                        // Row 0 is drawn grey with bold text as a sub-header; later rows are white
                        // with regular text.
                        DrawOutlinedRectange(i == 0 ? GreyBrush : WhiteBrush, inRect, insertValues[i][j][k], i != 0, 1, false);

                        Debug.Log($"Drawing value at [i={i},j={j},k={k}] with weight={insertValues[i][j][k].weight}");

                        startX += distributeVal;
                    }

                    // After each group the gap is stepped over, keeping cells lined up with the
                    // header columns.
                    startX += divisor;
                }

                pdf.yPoint += (float)columnHeight;
            }
        }

        // Drawing the footer
        if (t.footerValues.Count > 0)
        {
            DrawFooterValues(t, cal);
            Debug.LogError("calibration type was " + cal.GetType());
        }
    }

    public static void CreateDoubleHeadedTable(this PDFCreator pdf, PDFTableSet t, ICalibrationDataObject cal)
    {
        // Set before drawing because the shared cell helpers draw through the static pdf field
        // rather than a parameter.
        PDFCreatorUtilities.pdf = pdf;

        float width = (float)(pdf.page.Width - margin * 2);

        float divisor = 3.0f;

        List<float> distribution = new List<float>();
        foreach (var v in t.headerValues)
        {
            distribution.Add(width * (v.weight / t.HeaderTotalWeight));
        }

        float x = margin;
        for (int i = 0; i < t.headerValues.Count; i++)
        {
            XRect r1 = new XRect(x, pdf.yPoint, distribution[i] - divisor, columnHeight);

            if (i == t.headerValues.Count - 2)
            {
                r1.Width += divisor;

                Debug.Log("Hits gap" + i);
            }

            x += (float)r1.Width + divisor;

            DrawOutlinedRectange(GreyBrush, r1);

            Debug.Log("Header value: " + t.headerValues[i].value);

            pdf.gfx.DrawString(pad + t.headerValues[i].value, FontPArialBold, BlueBrush, r1, XStringFormats.Center);
        }


        var controlValveCal = cal as ControlValveCalibrationDataObject;

        if (controlValveCal != null)
        {
            pdf.yPoint += (float)columnHeight;
            // where the symbols are drawn....
            int custCount = 0;


            // The unit labels are consumed one per cell in order, so this list must have at least
            // as many entries as row 1 has cells, including the optional Loop and SCADA columns.
            List<PDFColumn> symbolsCustomList = new List<PDFColumn>();
            symbolsCustomList.Add(new PDFColumn("%", 1));
            symbolsCustomList.Add(new PDFColumn("%", 1));

            symbolsCustomList.Add(new PDFColumn("Position %", 1));
            if (controlValveCal.cvLoop)
                symbolsCustomList.Add(new PDFColumn("Loop mA", 1));
            if (controlValveCal.scada)
                symbolsCustomList.Add(new PDFColumn("SCADA %", 1));
            symbolsCustomList.Add(new PDFColumn("Error %", 1));
            symbolsCustomList.Add(new PDFColumn("Pass", 1));

            symbolsCustomList.Add(new PDFColumn("Position %", 1));
            if (controlValveCal.cvLoop)
                symbolsCustomList.Add(new PDFColumn("Loop mA", 1));
            if (controlValveCal.scada)
                symbolsCustomList.Add(new PDFColumn("SCADA %", 1));
            symbolsCustomList.Add(new PDFColumn("Error %", 1));
            symbolsCustomList.Add(new PDFColumn("Pass", 1));

            // Draws one extra symbol row using the layout of insertValues[1]; this needs at least
            // two rows.
            for (int i = 1; i < 2; i++)
            {
                x = margin;

                for (int j = 0; j < t.insertValues[i].Count; j++)
                {
                    for (int k = 0; k < t.insertValues[i][j].Count; k++)
                    {
                        if (j >= distribution.Count)
                        {
                            Debug.LogError("Cuts early " + j + " vs  " + distribution.Count);
                            continue;
                        }

                        float distributeVal = distribution[j] * t.insertValues[i][j][k].weight / t.SubsetWeight(i, j);

                        if (k == 0)
                        {
                            distributeVal -= divisor;
                        }

                        float padVal = t.insertValues[i][j].Count / divisor;

                        XRect inRect = new XRect(x, pdf.yPoint, distributeVal, columnHeight);

                        if (j == t.insertValues[i].Count - 2 && k == t.insertValues[i][j].Count - 1)
                        {
                            inRect.Width += divisor;
                            x += divisor;
                        }

                        DrawOutlinedRectange(GreyBrush, inRect, symbolsCustomList[custCount]);

                        Console.WriteLine($"i: {i}, j: {j}, k: {k}");
                        Console.WriteLine($"insertValues[i][j][k]: {t.insertValues[i][j][k]}");
                        Console.WriteLine($"insertValues[i][j] capacity: {t.insertValues[i][j].Capacity}");
                        Console.WriteLine($"insertValues[i] capacity: {t.insertValues[i].Capacity}");
                        Console.WriteLine($"insertValues capacity: {t.insertValues.Capacity}");


                        custCount++;
                        x += distributeVal;
                    }

                    x += divisor;
                }

            }
        }

        pdf.yPoint += (float)columnHeight;

        for (int i = 0; i < t.insertValues.Count; i++)
        {
            x = margin;

            for (int j = 0; j < t.insertValues[i].Count; j++)
            {

                for (int k = 0; k < t.insertValues[i][j].Count; k++)
                {
                    if (j >= distribution.Count)
                    {
                        Debug.LogError("Cuts early " + j + " vs  " + distribution.Count);
                        continue;
                    }

                    float distributeVal = distribution[j] * t.insertValues[i][j][k].weight / t.SubsetWeight(i, j);

                    if (k == 0)
                    {
                        distributeVal -= divisor;
                    }

                    float padVal = t.insertValues[i][j].Count / divisor;

                    XRect inRect = new XRect(x, pdf.yPoint, distributeVal, columnHeight);

                    if (j == t.insertValues[i].Count - 2 && k == t.insertValues[i][j].Count - 1)
                    {
                        inRect.Width += divisor;
                        x += divisor;
                    }

                    // For calibrations that are not control valves, row 1 is shaded grey as a unit
                    // row; control-valve rows are all white because their unit row is drawn above.
                    DrawOutlinedRectange((!((cal as ControlValveCalibrationDataObject)!=null) && i == 1) ? GreyBrush : WhiteBrush, inRect, t.insertValues[i][j][k]);

                    x += distributeVal;
                }


                x += divisor;



            }

            pdf.yPoint += (float)columnHeight;
        }

        // Drawing the footer
        if (t.footerValues.Count > 0)
        {
            DrawFooterValues(t, cal);
        }

    }


    private static void DrawFooterValues(PDFTableSet t, ICalibrationDataObject cal)
    {
        // Control-valve footers are split into rows of four, two and the rest, in that order; a
        // footer list shorter than six leaves later rows empty.
        if (cal is ControlValveCalibrationDataObject)
        {
            var firstFourFooters = new List<PDFColumnSet>();
            var middleTwoFooters = new List<PDFColumnSet>();
            var lastThreeFooters = new List<PDFColumnSet>();

            for (int i = 0; i < t.footerValues.Count; i++)
            {
                if (i < 4)
                {
                    firstFourFooters.Add(t.footerValues[i]);
                }
                else if (i < 6)
                {
                    middleTwoFooters.Add(t.footerValues[i]);
                }
                else
                {
                    lastThreeFooters.Add(t.footerValues[i]);
                }
            }

            // CreateColumnSet draws only the cells that exist, so a row with fewer items than its
            // rowPer leaves empty space on the right.
            CreateColumnSet(pdf, firstFourFooters, 4);
            CreateColumnSet(pdf, middleTwoFooters, 2);
            CreateColumnSet(pdf, lastThreeFooters, 3);
        }
        else if (cal is TransmitterCalibrationDataObject)
            {

                // Transmitter footers are laid out two per row, with a final single entry taking
                // the full width when the count is odd.
                for (int i = 0; i < t.footerValues.Count; i += 2)
                {
                    var res = new List<PDFColumnSet>() { t.footerValues[i] };

                    if (i + 1 < t.footerValues.Count)
                        res.Add(t.footerValues[i + 1]);

                    CreateColumnSet(pdf, res, res.Count);
                }

            }
            else
            {
                // Any other calibration puts every footer on one row, each getting an equal share
                // of the width.
                CreateColumnSet(pdf, t.footerValues, t.footerValues.Count);
            }
        
    }



    /// <summary>
    /// Runs the draw action against a measuring context to get its height, then puts back the real
    /// graphics and yPoint, so nothing reaches the page.
    /// </summary>
    public static double CalculateContentHeight(this PDFCreator pdf, Action contentDrawAction, bool includeHeader = false, string headerTitle = "")
    {
        float initialYPoint = pdf.yPoint;

        XGraphics originalGfx = pdf.gfx;

        XGraphics measureGfx = XGraphics.CreateMeasureContext(new XSize(pdf.page.Width, pdf.page.Height), XGraphicsUnit.Point, XPageDirection.Downwards);

        // The graphics must be swapped through pdfRuntime before the action runs, or the action
        // would draw on the live page.
        pdf.pdfRuntime.SetGraphics(measureGfx);

        double initialYForMeasurement = pdf.yPoint;

        if (includeHeader && !string.IsNullOrEmpty(headerTitle))
        {
            pdf.CreateHeader(headerTitle);
        }

        contentDrawAction.Invoke();
        // The returned height includes the header row when includeHeader is set with a non-empty
        // title.
        double finalHeight = pdf.yPoint - initialYForMeasurement;

        pdf.pdfRuntime.SetGraphics(originalGfx);
        // yPoint goes back to its starting value whatever the action advanced it by; only the
        // returned height records that advance.
        pdf.yPoint = initialYPoint;

        return finalHeight;
    }


    public static void CalibrationConductionDetails(this PDFCreator pdf, string conductee, DateTimeOffset date, Byte[] e, Sprite inspecLogo)
    {
        //display box for details conducted

        const float leftOffset = 10;
        float width = ((float)pdf.page.Width - leftOffset * 2) / 2;
        float spaceHeight = 15;
        float sigHeight = 40;
        float totalHeight = spaceHeight + sigHeight;

        XBrush panel = GreyBrush;
        XBrush scriptArea = WhiteBrush;
        XBrush textCol = BlueBrush;
        XPen outline = XPens.Black;

        XFont font1 = pdf.pdfRuntime.FontPArialBold;
        XFont font0 = pdf.pdfRuntime.FontPArialRegular;

        //title block

        double xPos1 = leftOffset;
        double yPos1 = pdf.yPoint;


        XStringFormat align = new XStringFormat
        {
            Alignment = XStringAlignment.Far,
            LineAlignment = XLineAlignment.Center
        };
        XStringFormat alignLeft = XStringFormats.CenterLeft;
        //right
        XStringFormat alignR = new XStringFormat
        {
            Alignment = XStringAlignment.Far,
            LineAlignment = XLineAlignment.Center
        };

        float pad = 5;
        float scr = 5;


        //first row

        float widthFirstCol = width * 0.25f;
        float widthSecCol = width - widthFirstCol;

        //name
        var scriptArea1 = new XRect(xPos1, yPos1, widthFirstCol, spaceHeight);
        pdf.gfx.DrawRectangle(panel, scriptArea1);
        pdf.gfx.DrawRectangle(outline, scriptArea1);

        var pad1 = new XRect(scriptArea1.X + scr, scriptArea1.Y, scriptArea1.Width - scr * 2, scriptArea1.Height);

        pdf.gfx.DrawString($"Name:", font1, textCol, pad1, align);

        //write to the script area
        var scriptArea2 = new XRect(xPos1 + widthFirstCol, yPos1, widthSecCol, spaceHeight);
        pdf.gfx.DrawRectangle(scriptArea, scriptArea2);
        pdf.gfx.DrawRectangle(outline, scriptArea2);

        // A null conductee falls back to the current signing user's full name.
        string createdUser = conductee ?? Constants.instance.currentSigningUser.fullName;

        var pad2 = new XRect(scriptArea2.X + pad, scriptArea2.Y, (scriptArea2.Width - pad), scriptArea2.Height);
        pdf.gfx.DrawString(createdUser, font0, textCol, pad2, alignLeft);

        yPos1 += spaceHeight;

        //second row

        //signature
        var scriptArea3 = new XRect(xPos1, yPos1, widthFirstCol, sigHeight);
        pdf.gfx.DrawRectangle(panel, scriptArea3);
        pdf.gfx.DrawRectangle(outline, scriptArea3);

        var pad3 = new XRect(scriptArea3.X + scr, scriptArea3.Y, scriptArea3.Width - scr * 2, scriptArea3.Height);
        pdf.gfx.DrawString($"Signature:", font1, textCol, pad3, align);

        //write to the script area
        var scriptArea4 = new XRect(xPos1 + widthFirstCol, yPos1, widthSecCol, sigHeight);
        pdf.gfx.DrawRectangle(scriptArea, scriptArea4);
        pdf.gfx.DrawRectangle(outline, scriptArea4);

        //signature image
        if (e != null && e.Length > 0)
        {
            using (var stream = new System.IO.MemoryStream(e))
            {
                var xImage = XImage.FromStream(stream);

                // The ratio is width over height; the image is fitted to the box 3pt smaller than
                // the cell and centred in it.
                double calculatedImageY = (double)xImage.PixelWidth / (double)xImage.PixelHeight;

                var innerContainerWidth = scriptArea4.Width - 3;
                var innerContainerHeight = scriptArea4.Height - 3;

                double imageWidth = innerContainerWidth;
                double imageHeight = imageWidth / calculatedImageY;

                if (imageHeight > innerContainerHeight)
                {
                    imageHeight = innerContainerHeight;
                    imageWidth = imageHeight * calculatedImageY;
                }

                // Calculate position to center the image
                double x = scriptArea4.X + (scriptArea4.Width - imageWidth) / 2;
                double y = scriptArea4.Y + (scriptArea4.Height - imageHeight) / 2;

                // Draw the image at the new location and size
                pdf.gfx.DrawImage(xImage, x, y, imageWidth, imageHeight);
            }
        }

        // The outline is stroked again so the signature image never covers the border.
        pdf.gfx.DrawRectangle(outline, scriptArea4);

        //second col
        yPos1 = pdf.yPoint;
        xPos1 = leftOffset + width;

        // Calculate the box's position and size
        double boxWidth = width;
        XRect boundingBox = new XRect(xPos1, yPos1, boxWidth, totalHeight);

        pdf.gfx.DrawRectangle(outline, boundingBox);

        //variables to change to alter size of things...
        float col1Width = width * 0.5f;
        float col2Width = width * 0.5f;

        //date
        float pad4 = 5;
        //y pos stays the same, x changes
        var rect1 = new XRect(xPos1, yPos1, col1Width, totalHeight);
        pdf.gfx.DrawRectangle(panel, rect1);
        pdf.gfx.DrawRectangle(outline, rect1);

        var disWithPad1 = new XRect(rect1.X + pad4, rect1.Y, rect1.Width - pad4 * 2, rect1.Height);
        pdf.gfx.DrawString($"Created and Recorded using:", font1, textCol, disWithPad1, alignR);

        //image

        var rect2 = new XRect(xPos1 + col1Width, yPos1, col2Width, totalHeight);
        pdf.gfx.DrawRectangle(WhiteBrush, rect2);

        if (inspecLogo != null && inspecLogo.texture != null)
        {
            using (var stream = new System.IO.MemoryStream(inspecLogo.texture.EncodeToPNG()))
            {
                var xImage = XImage.FromStream(stream);

                double calculatedImageY = (double)xImage.PixelWidth / (double)xImage.PixelHeight;

                var innerContainerWidth = rect2.Width;
                var innerContainerHeight = rect2.Height;

                double imageWidth = innerContainerWidth;
                double imageHeight = imageWidth / calculatedImageY;

                if (imageHeight > innerContainerHeight)
                {
                    imageHeight = innerContainerHeight;
                    imageWidth = imageHeight * calculatedImageY;
                }

                // Calculate position to center the image
                double x = rect2.X + (rect2.Width - imageWidth) / 2;
                double y = rect2.Y + (rect2.Height - imageHeight) / 2;

                // Draw the image at the new location and size
                pdf.gfx.DrawImage(xImage, x, y, imageWidth, imageHeight);
            }
        }


        pdf.gfx.DrawRectangle(outline, rect2);
        // Move to the next line after the block
        pdf.yPoint += totalHeight + 10;
    }

    /// <summary>
    /// Fills, outlines, then draws either an image column, a signature or plain text according to
    /// the runtime type of s; null s draws only the box.
    /// </summary>
    public static void DrawOutlinedRectange(XBrush b, XRect rect, PDFColumn s = null, bool bold = false, int position = 1, bool padding = false, bool drawInCenter = false)
    {
        pdf.gfx.DrawRectangle(b, rect);
        pdf.gfx.DrawRectangle(XPens.Black, rect);

        if (s is PDFColumnImage cai)
        {
            string label = "      " + s.value; // 6 spaces
            // The bold flag picks the regular font and its absence picks the bold one; every
            // caller relies on this inversion.
            pdf.gfx.DrawString(label, bold ? FontPArialRegular : FontPArialBold, BlueBrush, rect, XStringFormats.CenterLeft);

            if (cai.Image != null && cai.Image.texture != null)
            {
                using (var stream = new System.IO.MemoryStream(cai.Image.texture.EncodeToPNG()))
                {
                    var xImage = XImage.FromStream(stream);
                    double rawImageWidth = xImage.PixelWidth;
                    double rawImageHeight = xImage.PixelHeight;

                    XPoint topLeftPosition;

                    // Images are drawn at their pixel size; centred mode places them in the middle
                    // of the cell, otherwise they go right after the label text.
                    if (drawInCenter)
                    {
                        double totalImageWidth = rect.X + (rect.Width - rawImageWidth) / 2;

                        double totalImageHeight = rect.Y + (rect.Height - rawImageHeight) / 2;

                        topLeftPosition = new XPoint(totalImageWidth, totalImageHeight);
                    }
                    else
                    {
                        var textWidth = pdf.gfx.MeasureString(label, bold ? FontPArialRegular : FontPArialBold);

                        Rect calculatedRectangle = new Rect((float)rect.X + (float)textWidth.Width, (float)rect.Y, (float)rawImageWidth, (float)rawImageHeight);
                        topLeftPosition = new XPoint(calculatedRectangle.x + 3, calculatedRectangle.y + 2);
                    }

                    // Draw the image from the new calculated position.
                    pdf.gfx.DrawImage(xImage, topLeftPosition);
                }
            }
            else
            {
                Debug.LogError(false);
            }
        }
        else if (s is PDFColumnSignature csi)
        {
            if (csi.signature != null && csi.signature.Length > 0)
            {
                using (var stream = new System.IO.MemoryStream(csi.signature))
                {
                    double offsetX = 2;
                    XRect innerSection = new XRect(rect.X + offsetX, rect.Y + offsetX, rect.Width - 2 * offsetX, rect.Height - 2 * offsetX);

                    XImage xImage = XImage.FromStream(stream);

                    // Calculate our aspect ratios
                    double ratio = (double)xImage.PixelWidth / (double)xImage.PixelHeight;
                    double rectRatio = innerSection.Width / innerSection.Height;

                    double newWidth, newHeight;

                    // Fits the signature inside the box inset by 2pt, limited by whichever side
                    // runs out first, and centres it.
                    if (ratio > rectRatio)
                    {
                        newWidth = innerSection.Width;
                        newHeight = newWidth / ratio;
                    }
                    else
                    {
                        newHeight = innerSection.Height;
                        newWidth = newHeight * ratio;
                    }

                    // Compute offset for center
                    double xOffset = (innerSection.Width - newWidth) / 2;
                    double yOffset = (innerSection.Height - newHeight) / 2;

                    // New drawing area
                    XRect newDrawArea = new XRect(innerSection.X + xOffset, innerSection.Y + yOffset, newWidth, newHeight);

                    pdf.gfx.DrawImage(xImage, newDrawArea);
                    
                }
            }
            else
            {
                Debug.LogError("No signature");
            }
        }
        else if (s != null && s.value != null && s.value.Length > 0)
        {
            // position 1 centres the text, 0 aligns it left, and any other value aligns it right.
            pdf.gfx.DrawString(padding ? pad + s.value : s.value, bold ? FontPArialRegular : FontPArialBold, BlueBrush, rect, position == 1 ? XStringFormats.Center : position == 0 ? XStringFormats.CenterLeft : XStringFormats.CenterRight);
        }
    }

    public static void DrawInRectange(XRect rect, string s = "", bool bold = false, bool padding = false)
    {
        // Draw the text in the inner rectangle.
        if (s.Length > 0)
        {
            // When padding is set, only the pad string is drawn in place of s.
            XTextFormatter tf = new XTextFormatter(pdf.gfx);

            // Draw the text
            tf.DrawString(padding ? pad : s ?? "",
                         bold ? FontPArialRegular : FontPArialBold,
                         BlueBrush,
                         rect,
                         XStringFormats.TopLeft);
        }
    }

    //lerps from a to b based on t
    //a - a
    //b - b
    public static double Lerp(double a, double b, float t)
    {
        // t is clamped, so values outside 0..1 fall back to a or b.
        return a + (b - a) * Mathf.Clamp01(t);
    }


    private class ImageData
    {
        public Texture2D Texture { get; set; }
        public string Comment { get; set; }
    }
}
