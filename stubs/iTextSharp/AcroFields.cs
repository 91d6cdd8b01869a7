// Stand-in for iTextSharp's AcroFields (iTextSharp.text.pdf): the document's interactive form fields, read from
// the catalog's /AcroForm /Fields tree (names joined with '.', as iText names them) through PdfPig's tokens.
using System.Collections.Generic;
using UglyToad.PdfPig.Tokens;

namespace iTextSharp.text.pdf
{
    public class AcroFields
    {
        /// <summary>
        /// Item holds only the field's /V text here, unlike iText's AcroFields.Item, which keeps
        /// each widget's merged dictionary, value dictionary, widget reference and page.
        /// </summary>
        public class Item
        {
            internal string Value;
        }

        private readonly Dictionary<string, Item> fields = new Dictionary<string, Item>();

        internal AcroFields(PdfReader reader)
        {
            var document = reader.Document;
            if (document.Structure.Catalog.CatalogDictionary.TryGet(NameToken.Create("AcroForm"), out IToken formToken)
                && Resolve(formToken, document) is DictionaryToken form
                && form.TryGet(NameToken.Create("Fields"), out IToken list)
                && Resolve(list, document) is ArrayToken roots)
            {
                foreach (IToken field in roots.Data) Collect(field, null, null, document, 0);
            }
        }

        /// <summary>Fully qualified field name → field.</summary>
        public IDictionary<string, Item> Fields => fields;

        /// <summary>The field's value (/V) as text; null for an unknown name.</summary>
        public string GetField(string name)
        {
            return fields.TryGetValue(name, out Item item) ? item.Value : null;
        }

        private void Collect(IToken token, string parentName, string parentValue, UglyToad.PdfPig.PdfDocument document, int depth)
        {
            if (depth > 32 || !(Resolve(token, document) is DictionaryToken field)) return;
            string name = parentName;
            if (field.TryGet(NameToken.Create("T"), out IToken t))
            {
                string part = Text(Resolve(t, document));
                name = string.IsNullOrEmpty(parentName) ? part : parentName + "." + part;
            }
            string value = field.TryGet(NameToken.Create("V"), out IToken v) ? Text(Resolve(v, document)) : parentValue;

            bool hasNamedKids = false;
            if (field.TryGet(NameToken.Create("Kids"), out IToken kidsToken) && Resolve(kidsToken, document) is ArrayToken kids)
            {
                foreach (IToken kid in kids.Data)
                {
                    if (Resolve(kid, document) is DictionaryToken k && k.ContainsKey(NameToken.Create("T"))) hasNamedKids = true;
                    Collect(kid, name, value, document, depth + 1);
                }
            }
            // A field is terminal when no kid carries a name of its own (kids then are its widgets).
            if (!hasNamedKids && name != null && !fields.ContainsKey(name))
                fields[name] = new Item { Value = value };
        }

        private static IToken Resolve(IToken token, UglyToad.PdfPig.PdfDocument document)
        {
            for (int i = 0; i < 16 && token is IndirectReferenceToken r; i++)
                token = document.Structure.GetObject(r.Data)?.Data;
            return token;
        }

        private static string Text(IToken token)
        {
            switch (token)
            {
                case StringToken s: return s.Data;
                case HexToken h: return h.Data;
                case NameToken n: return n.Data;
                case null: return null;
                default: return token.ToString();
            }
        }
    }
}
