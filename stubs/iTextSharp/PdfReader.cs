// Stand-in for iTextSharp's PdfReader (iTextSharp.text.pdf): opens the document with the PdfPig package and
// gives the pages, catalog, objects, streams and form fields from what PdfPig read.
using System;
using UglyToad.PdfPig.Tokens;

namespace iTextSharp.text.pdf
{
    public class PdfReader : IDisposable
    {
        internal readonly UglyToad.PdfPig.PdfDocument Document;

        public PdfReader(string filename)
        {
            Document = UglyToad.PdfPig.PdfDocument.Open(filename);
        }

        public int NumberOfPages => Document.NumberOfPages;

        public PdfDictionary Catalog => new PdfDictionary(Document.Structure.Catalog.CatalogDictionary, Document);

        public AcroFields AcroFields => new AcroFields(this);

        /// <summary>The dictionary of page n (1-based).</summary>
        public PdfDictionary GetPageN(int pageNum)
        {
            return new PdfDictionary(Document.GetPage(pageNum).Dictionary, Document);
        }

        /// <summary>Follows an indirect reference to the object it names; any other object is returned as is.</summary>
        public static PdfObject GetPdfObject(PdfObject obj) => obj?.Resolve();

        /// <summary>The stream's data with its filters undone.</summary>
        public static byte[] GetStreamBytes(PRStream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            var structure = stream.Document.Structure;
            return UglyToad.PdfPig.PdfExtensions.Decode(stream.Stream, structure.FilterProvider, structure.TokenScanner).ToArray();
        }

        public void Close() => Document.Dispose();

        public void Dispose() => Close();
    }
}
