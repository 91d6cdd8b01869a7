// Stand-in for iTextSharp's text extraction (iTextSharp.text.pdf.parser: PdfTextExtractor, ITextExtractionStrategy,
// LocationTextExtractionStrategy): PdfPig reads the page's words; the strategy lays them out by location.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Content;

namespace iTextSharp.text.pdf.parser
{
    public interface ITextExtractionStrategy
    {
        /// <summary>Takes in the words of one page, as PdfPig found them.</summary>
        void AddPageWords(IEnumerable<Word> words);

        /// <summary>All text taken in so far.</summary>
        string GetResultantText();
    }

    /// <summary>
    /// Orders text by where it sits on the page: words on one baseline make a line (left to right, joined by
    /// spaces), lines run top to bottom, separated by '\n'. Like iText's, one instance keeps what it was given,
    /// so reusing it for several pages returns their text together.
    /// </summary>
    public class LocationTextExtractionStrategy : ITextExtractionStrategy
    {
        private readonly StringBuilder text = new StringBuilder();

        public void AddPageWords(IEnumerable<Word> words)
        {
            var lines = new List<(double baseline, double height, List<Word> words)>();
            foreach (Word word in words.Where(w => !string.IsNullOrWhiteSpace(w.Text))
                                       .OrderByDescending(w => w.BoundingBox.Bottom).ThenBy(w => w.BoundingBox.Left))
            {
                double baseline = word.BoundingBox.Bottom;
                double height = Math.Max(word.BoundingBox.Height, 1);
                int index = lines.FindIndex(l => Math.Abs(l.baseline - baseline) <= 0.5 * Math.Min(l.height, height));
                if (index < 0) lines.Add((baseline, height, new List<Word> { word }));
                else lines[index].words.Add(word);
            }
            foreach (var line in lines)
            {
                if (text.Length > 0) text.Append('\n');
                text.Append(string.Join(" ", line.words.OrderBy(w => w.BoundingBox.Left).Select(w => w.Text)));
            }
        }

        public string GetResultantText() => text.ToString();
    }

    public static class PdfTextExtractor
    {
        /// <summary>The text of page pageNumber (1-based), laid out by location.</summary>
        public static string GetTextFromPage(PdfReader reader, int pageNumber)
        {
            return GetTextFromPage(reader, pageNumber, new LocationTextExtractionStrategy());
        }

        public static string GetTextFromPage(PdfReader reader, int pageNumber, ITextExtractionStrategy strategy)
        {
            Page page = reader.Document.GetPage(pageNumber);
            strategy.AddPageWords(page.GetWords());
            return strategy.GetResultantText();
        }
    }
}
