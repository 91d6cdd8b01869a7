// Stand-in for iTextSharp's PDF object model (iTextSharp.text.pdf: PdfObject, PdfName, PdfDictionary, PdfArray,
// PdfString, PRStream, indirect references): each object wraps the token PdfPig read from the document.
using System.Collections.Generic;
using System.Linq;
using UglyToad.PdfPig.Tokens;

namespace iTextSharp.text.pdf
{
    public abstract class PdfObject
    {
        // Wraps a PdfPig token; indirect references stay references until PdfReader.GetPdfObject resolves them.
        internal static PdfObject Wrap(IToken token, UglyToad.PdfPig.PdfDocument document)
        {
            switch (token)
            {
                case null: return null;
                case StreamToken s: return new PRStream(s, document);
                case DictionaryToken d: return new PdfDictionary(d, document);
                case ArrayToken a: return new PdfArray(a, document);
                case NameToken n: return new PdfName(n.Data);
                case StringToken str: return new PdfString(str.Data);
                case HexToken hex: return new PdfString(hex.Data);
                case IndirectReferenceToken r: return new PdfIndirectReference(r, document);
                // Numbers, booleans and null all become PdfLiteral here, where iTextSharp gives
                // PdfNumber, PdfBoolean and PdfNull, so a type test for those never matches.
                default: return new PdfLiteral(token.ToString());
            }
        }

        internal virtual PdfObject Resolve() => this;
    }

    public sealed class PdfName : PdfObject
    {
        public static readonly PdfName ANNOTS = new PdfName("Annots");
        public static readonly PdfName CONTENTS = new PdfName("Contents");
        public static readonly PdfName METADATA = new PdfName("Metadata");

        internal readonly string Name;

        public PdfName(string name) { Name = name; }

        public override bool Equals(object obj) => obj is PdfName other && other.Name == Name;
        public override int GetHashCode() => Name.GetHashCode();
        public override string ToString() => "/" + Name;
    }

    public class PdfString : PdfObject
    {
        private readonly string value;
        public PdfString(string value) { this.value = value; }
        public override string ToString() => value;
    }

    /// <summary>Numbers, booleans and null: kept as their PDF text.</summary>
    public class PdfLiteral : PdfObject
    {
        private readonly string text;
        public PdfLiteral(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public class PdfIndirectReference : PdfObject
    {
        private readonly IndirectReferenceToken reference;
        private readonly UglyToad.PdfPig.PdfDocument document;

        internal PdfIndirectReference(IndirectReferenceToken reference, UglyToad.PdfPig.PdfDocument document)
        {
            this.reference = reference;
            this.document = document;
        }

        internal override PdfObject Resolve()
        {
            IToken target = document.Structure.GetObject(reference.Data)?.Data;
            return target is IndirectReferenceToken ? Wrap(target, document).Resolve() : Wrap(target, document);
        }

        public override string ToString() => reference.ToString();
    }

    public class PdfDictionary : PdfObject
    {
        internal readonly DictionaryToken Token;
        internal readonly UglyToad.PdfPig.PdfDocument Document;

        internal PdfDictionary(DictionaryToken token, UglyToad.PdfPig.PdfDocument document)
        {
            Token = token;
            Document = document;
        }

        /// <summary>The entry as stored (an indirect reference is not followed); null when absent.</summary>
        public PdfObject Get(PdfName key)
        {
            return key != null && Token.TryGet(NameToken.Create(key.Name), out IToken value) ? Wrap(value, Document) : null;
        }

        private PdfObject GetDirect(PdfName key) => Get(key)?.Resolve();

        public PdfArray GetAsArray(PdfName key) => GetDirect(key) as PdfArray;
        public PdfDictionary GetAsDict(PdfName key) => GetDirect(key) as PdfDictionary;
        public PdfString GetAsString(PdfName key) => GetDirect(key) as PdfString;
    }

    /// <summary>A stream object: its dictionary plus the (encoded) data, decoded by PdfReader.GetStreamBytes.</summary>
    public class PRStream : PdfDictionary
    {
        internal readonly StreamToken Stream;

        internal PRStream(StreamToken stream, UglyToad.PdfPig.PdfDocument document)
            : base(stream.StreamDictionary, document)
        {
            Stream = stream;
        }
    }

    public class PdfArray : PdfObject
    {
        private readonly ArrayToken token;
        private readonly UglyToad.PdfPig.PdfDocument document;

        internal PdfArray(ArrayToken token, UglyToad.PdfPig.PdfDocument document)
        {
            this.token = token;
            this.document = document;
        }

        /// <summary>The items as stored (indirect references are not followed).</summary>
        public List<PdfObject> ArrayList => token.Data.Select(t => Wrap(t, document)).ToList();
    }
}
