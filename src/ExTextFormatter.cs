// ExTextFormatter: the project's own word-wrapping text helper for PDFsharp (namespace SystemEx).
// It was missing from src/ (GAPS.md A) and is written here from its callers in PDFCreatorUtilities:
// the text is wrapped at word boundaries to the rectangle's width (measured with XGraphics.MeasureString),
// laid out line by line from the top-left corner, one font line height per line.
using System.Collections.Generic;
using PdfSharp.Drawing;

namespace SystemEx
{
    public class ExTextFormatter
    {
        public enum TextFormat
        {
            TopLeft
        }

        private readonly XGraphics gfx;

        public ExTextFormatter(XGraphics gfx)
        {
            this.gfx = gfx;
        }

        /// <summary>
        /// Lays the text out in rect's width. lastFittingChar is the index of the last character whose line
        /// still fits in rect's height (-1 if none); neededHeight is the height all the lines take.
        /// </summary>
        public void PrepareDrawString(string text, XFont font, XRect rect, out int lastFittingChar, out double neededHeight)
        {
            List<(int start, int end)> lines = Layout(text ?? "", font, rect.Width);
            double lineHeight = font.GetHeight();
            neededHeight = lines.Count * lineHeight;
            int fitting = FittingLines(lines.Count, lineHeight, rect.Height);
            if (fitting == lines.Count)
                lastFittingChar = (text ?? "").Length - 1;
            else
                lastFittingChar = lines[fitting].start - 1;
        }

        /// <summary>Draws the wrapped lines from rect's top-left corner; lines below rect's bottom are left out.</summary>
        public void DrawString(string text, XFont font, XBrush brush, XRect rect, TextFormat format)
        {
            text = text ?? "";
            List<(int start, int end)> lines = Layout(text, font, rect.Width);
            double lineHeight = font.GetHeight();
            int fitting = FittingLines(lines.Count, lineHeight, rect.Height);
            for (int i = 0; i < fitting; i++)
            {
                var (start, end) = lines[i];
                if (end <= start) continue;
                var lineRect = new XRect(rect.X, rect.Y + i * lineHeight, rect.Width, lineHeight);
                gfx.DrawString(text.Substring(start, end - start), font, brush, lineRect, XStringFormats.TopLeft);
            }
        }

        private static int FittingLines(int count, double lineHeight, double height)
        {
            if (lineHeight <= 0) return count;
            double fit = System.Math.Floor((height + 0.001) / lineHeight);
            return fit >= count ? count : (int)System.Math.Max(0, fit);
        }

        private double Width(string text, int start, int end, XFont font)
        {
            return end <= start ? 0 : gfx.MeasureString(text.Substring(start, end - start), font).Width;
        }

        // Splits the text into lines [start, end) of character indices: at line breaks, then between words
        // where the next word would pass the width; a word wider than the width alone is cut by characters.
        private List<(int start, int end)> Layout(string text, XFont font, double width)
        {
            var lines = new List<(int start, int end)>();
            int paragraphStart = 0;
            while (paragraphStart <= text.Length)
            {
                int paragraphEnd = text.IndexOf('\n', paragraphStart);
                if (paragraphEnd < 0) paragraphEnd = text.Length;
                int contentEnd = paragraphEnd > paragraphStart && text[paragraphEnd - 1] == '\r' ? paragraphEnd - 1 : paragraphEnd;
                if (text.Length > 0) WrapParagraph(text, paragraphStart, contentEnd, font, width, lines);
                paragraphStart = paragraphEnd + 1;
            }
            return lines;
        }

        private void WrapParagraph(string text, int start, int end, XFont font, double width, List<(int start, int end)> lines)
        {
            int lineStart = -1, lineEnd = -1, before = lines.Count;
            int i = start;
            while (i < end)
            {
                while (i < end && char.IsWhiteSpace(text[i])) i++;
                if (i >= end) break;
                int wordEnd = i;
                while (wordEnd < end && !char.IsWhiteSpace(text[wordEnd])) wordEnd++;

                if (lineStart >= 0 && Width(text, lineStart, wordEnd, font) <= width)
                {
                    lineEnd = wordEnd;
                }
                else
                {
                    if (lineStart >= 0) lines.Add((lineStart, lineEnd));
                    lineStart = i;
                    // A word too wide on its own line is cut where the characters stop fitting.
                    while (Width(text, lineStart, wordEnd, font) > width)
                    {
                        int cut = lineStart + 1;
                        while (cut < wordEnd && Width(text, lineStart, cut + 1, font) <= width) cut++;
                        lines.Add((lineStart, cut));
                        lineStart = cut;
                        if (lineStart >= wordEnd) break;
                    }
                    lineEnd = wordEnd;
                    if (lineStart >= wordEnd) lineStart = -1;
                }
                i = wordEnd;
            }
            if (lineStart >= 0) lines.Add((lineStart, lineEnd));
            else if (lines.Count == before) lines.Add((start, start)); // an empty paragraph is a blank line
        }
    }
}
