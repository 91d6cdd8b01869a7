/*
 * Reads a PDF's text with iTextSharp and takes the first date it can parse from that text. It then
 * tries alphanumeric runs of the file name against InstrumentSearch to find an InstrumentObject,
 * and hands both results to the IncomingPDFData. Start fills in the InstrumentSearch reference
 * when the inspector leaves it empty, so ReadPDFInput depends on Start having run.
 * OpenPDFAndFindDate and ReadLayers pick a file through StandaloneFileBrowser and keep or log what
 * iTextSharp reads. The FormatDetail types hold regex pattern lists and list the public instance
 * fields of a chosen type for the inspector.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using SFB;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using PdfReader = iTextSharp.text.pdf.PdfReader;

public class ParserPDF : SerializedMonoBehaviour
{
    private void Start()
    {
        // Searches the scene only when nothing was assigned; if no InstrumentSearch exists, the
        // field stays null.
        if(instrumentSearch == null)instrumentSearch = (InstrumentSearch)FindObjectOfType(typeof(InstrumentSearch));
    }
    public ParserPDFFormat format;
    [SerializeField] InstrumentSearch instrumentSearch;
    
    public void ReadPDFInput(IncomingPDFData data)
    {
        var filePath = data.filePath;
        var text = ExtractTextFromPDF(filePath);
        // Searches the whole extracted text rather than the file name; when nothing parses, the
        // result is the current time.
        var dateTime = FindDateTimeInText(text);
        
        var fileName = Path.GetFileName(filePath);
        // Each match is a maximal run of letters and digits, so separators split the name:
        // Pump_A12-report.pdf yields Pump, A12, report and pdf, tried in that order.
        var fileNameMatches = new Regex(@"([A-Za-z0-9]+)(?!\d{1,2}[_-]\d{1,2}[_-]\d{2,4})")
            .Matches(fileName);

        InstrumentObject inObject = null;
        foreach (Match match in fileNameMatches)
        {
            string searchKey = match.Groups[1].Value;

            // Skip if it looks like a date
            if (Regex.IsMatch(searchKey, @"^\d{2,4}[-_]\d{1,2}[-_]\d{1,2}$"))
                continue;

            // The first run that Query accepts and that FetchObject returns a non-empty list for
            // wins, taking element 0; later runs are not tried.
            if(instrumentSearch.Query(searchKey) == false)continue;
            var l = instrumentSearch.FetchObject(searchKey);
            if (!l.Any()) continue;
            inObject = l[0];

            Debug.Log("Client was " + inObject.clientIdentifier);
            // viable is set only on a hit; with no hit it keeps its previous value and inObject
            // stays null.
            data.viable = true;
            break;
        }
        
        // Set is called in every case, with a null instrument when no run matched.
        data.Set(dateTime, inObject);
        
    }
    
  public List<FormatDetail> collectionSets; 

  /// <summary>
  /// iTextSharp numbers pages from 1, so the loop runs from 1 through NumberOfPages. Page texts are
  /// appended with no separator, and the using block disposes the reader even if extraction throws.
  /// </summary>
  public static string ExtractTextFromPDF(string pdfPath)
    {
        StringBuilder text = new StringBuilder();
        using (PdfReader reader = new PdfReader(pdfPath))
        {
            for (int page = 1; page <= reader.NumberOfPages; page++)
            {
                text.Append(PdfTextExtractor.GetTextFromPage(reader, page));
            }
        }
        return text.ToString();
    }

    /// <summary>
    /// Patterns are tried in list order, and the first that matches anywhere wins, so a slash date
    /// later in the text beats a month-name date earlier in it. Returns the matched substring
    /// unparsed, or the literal text No date found.
    /// </summary>
    public string FindDateInText(string text)
    {
        List<string> datePatterns = new List<string>()
        {
            @"\b\d{1,2}[-/]\d{1,2}[-/]\d{2,4}\b",   // dd/mm/yyyy or dd-mm-yyyy (4-digit year)
            @"\b\d{1,2}[-/]\d{1,2}[-/]\d{2}\b",     // dd/mm/yy or dd-mm-yy (2-digit year)
            @"\b\d{1,2}\s?(?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)[a-z]*\s?\d{2,4}\b", // 12 Oct 2024 or 12 October 2024
            @"\b(?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)[a-z]*\s?\d{1,2},\s?\d{4}\b"   // October 12, 2024
        };

        foreach (var pattern in datePatterns)
        {
            Match match = Regex.Match(text, pattern, RegexOptions.IgnoreCase);
            if (match.Success)
            {
                return match.Value;
            }
        }
        return "No date found";
    }

    /// <summary>
    /// With inPath true, only the file-name part of text is searched, so folder names cannot supply
    /// a date.
    /// </summary>
    public static DateTime FindDateTimeInText(string text, bool inPath = false)
    {
        string filePath = 
            inPath 
                ? Path.GetFileName(text)
                : text;
        
        Debug.Log("Extracted filename: " + filePath);

        List<string> datePatterns = new List<string>
        {
            @"\d{1,2}[-/]\d{1,2}[-/]\d{2,4}", // dd/mm/yyyy or dd-mm-yyyy (4-digit year)
            @"\d{1,2}[-/]\d{1,2}[-/]\d{2}",   // dd/mm/yy or dd-mm-yy (2-digit year)
            @"\d{1,2}\s?(Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)[a-z]*\s?\d{2,4}", // 12 Oct 2024 or 12 October 2024
            @"(?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)[a-z]*\s?\d{1,2},\s?\d{4}", // October 12, 2024
            @"\d{1,2}_\d{1,2}_\d{4}", // dd_mm_yyyy
            @"\d{4}_\d{1,2}_\d{1,2}"  // yyyy_mm_dd
        };

        // Each pattern is tried in list order against the whole input; a match whose text fails to
        // parse does not stop the loop.
        foreach (var pattern in datePatterns)
        {
            Match match = Regex.Match(filePath, pattern, RegexOptions.IgnoreCase);
            if (match.Success)
            {
                string matchedDate = match.Value;
                DateTime parsedDate;

                // We handle yyyy_mm_dd and dd_mm_yyyy patterns by explicitly defining formats
                string format = "";
                // The format is chosen from the pattern's own text. The underscore patterns are
                // recognised by their endings, the comma pattern gets month-first, the other
                // month-name pattern gets day-first, and the slash-or-dash patterns get d/M/yyyy.
                if (pattern.EndsWith(@"\d{4}_\d{1,2}_\d{1,2}"))
                {
                    format = "yyyy_MM_dd";
                }
                else if (pattern.EndsWith(@"\d{1,2}_\d{1,2}_\d{4}"))
                {
                    format = "dd_MM_yyyy";
                }
                else if (pattern.Contains(@"Jan|Feb|Mar") && pattern.Contains(@",\s"))
                {
                    format = "MMM d, yyyy"; // October 12, 2024
                }
                else if (pattern.Contains(@"Jan|Feb|Mar"))
                {
                    format = "d MMM yyyy"; // 12 Oct 2024
                }
                else if (pattern.Contains("-") || pattern.Contains("/"))
                {
                    // Day-first: the match 3-7-21 becomes 3/7/21 and parses with the d/M/yy
                    // variant as day 3, month 7.
                    format = "d/M/yyyy"; // dd/mm/yyyy
                }

                // Parse the date with the selected format
                if (!string.IsNullOrEmpty(format))
                {
                    // A failed parse falls through to the next pattern instead of ending the
                    // search. Dashes read as slashes, and the format's 2-digit-year and full-month
                    // forms are tried too, as the patterns above allow them.
                    if (DateTime.TryParseExact(matchedDate.Replace('-', '/'), new[] { format, format.Replace("yyyy", "yy"), format.Replace("MMM", "MMMM") }, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                    {
                        return parsedDate;
                    }
                }
                else if (DateTime.TryParse(matchedDate, out parsedDate)) // Fallback when no format applies
                {
                    return parsedDate;
                }
            }
        }

        Debug.LogWarning("No date found, returning today's date");
        // Callers get the local current time, including its time of day, when no pattern parses.
        return DateTime.Now;
    }
  public void OpenPDFAndFindDate()
  {
    string filePath = ""; 

    // Opens a single-selection picker filtered to pdf, and only the first returned path is used.
    var l =  StandaloneFileBrowser.OpenFilePanel("File name", Environment.SpecialFolder.UserProfile.ToString(), "pdf", false);
      
      if (l != null && l.Length != 0)
      {
          filePath = l[0];
      }
    
    string content = ExtractTextFromPDF(filePath);
    // The extracted text is kept in readIs.
    readIs = content;

    FindDateInText(content);
  }
  [TextArea(0, 10)]
  string readIs; 
  
      
  public void ReadLayers()
  {


    string filePath = ""; 

    var l =  StandaloneFileBrowser.OpenFilePanel("File name", Environment.SpecialFolder.UserProfile.ToString(), "pdf", false);
      
      if (l != null && l.Length != 0)
      {
          filePath = l[0];
      }

    // The reader stays open for every read below, which runs in order: page text, form fields,
    // annotations, then catalog metadata.
    PdfReader reader = new PdfReader(filePath);

    // Extract page text using a location-based strategy
    ITextExtractionStrategy strategy = new LocationTextExtractionStrategy();

    for (int page = 1; page <= reader.NumberOfPages; page++)
    {
        string text = PdfTextExtractor.GetTextFromPage(reader, page, strategy);
        Debug.Log($"Page {page} text: {text}");
    }

    // Access form fields
    AcroFields fields = reader.AcroFields;
    // AcroFields lists form fields by name, and GetField returns each field's value as a string.
    foreach (var field in fields.Fields)
    {
        string fieldName = field.Key;
        string fieldValue = fields.GetField(fieldName);
        Debug.Log($"Form field '{fieldName}': {fieldValue}");
    }

    // Access annotations
    for (int pageNum = 1; pageNum <= reader.NumberOfPages; pageNum++)
    {
        PdfDictionary page = reader.GetPageN(pageNum);
        PdfArray annots = page.GetAsArray(PdfName.ANNOTS);
        if (annots != null)
        {
            foreach (var annotRef in annots.ArrayList)
            {
                PdfDictionary annot = (PdfDictionary)PdfReader.GetPdfObject(annotRef);
                // An annotation without a Contents entry gives null, which logs as empty text.
                PdfString comment = annot.GetAsString(PdfName.CONTENTS);
                Debug.Log($"Annotation on page {pageNum}: {comment}");
            }
        }
    }

    // Access metadata
    PdfDictionary info = reader.Catalog.GetAsDict(PdfName.METADATA);
    if (info != null)
    {
        byte[] metadataBytes = PdfReader.GetStreamBytes((PRStream)PdfReader.GetPdfObject(info.Get(PdfName.METADATA)));
        // The bytes are decoded as ASCII, so any non-ASCII characters come out as question marks.
        string metadata = Encoding.ASCII.GetString(metadataBytes);
        Debug.Log($"Catalog metadata: {metadata}");
    }

  }
}
[Serializable]
public class ParserPDFFormat
{
    public string formatName; 
    /// <summary>
    /// Odin's serializer stores this list because its elements are of the abstract FormatDetail
    /// type, which Unity's own serializer does not store polymorphically.
    /// </summary>
    [OdinSerialize]
    public List<FormatDetail> collectionSets;
}

[Serializable]
public abstract class FormatDetail
{
    public Type classType; 
    public string SelectedField;
    
    public IEnumerable<ValueDropdownItem> GetFieldsForTypeA()
    {
        if (classType == null)
            return new List<ValueDropdownItem>();

        // Each public instance field becomes a dropdown item whose label and value are both the
        // field's name; a null classType gives an empty list instead.
        return classType.GetFields(BindingFlags.Public | BindingFlags.Instance)
            .ToList()
            .Select(field => new ValueDropdownItem(field.Name, field.Name));
    }

    /// <summary>
    /// Regex patterns for this detail; each subclass constructor fills in its own defaults.
    /// </summary>
    public List<string> patterns; 
}

[Serializable]
public class FormatDetailStandard : FormatDetail
{
    
    /// <summary>
    /// Starts with an empty pattern list.
    /// </summary>
    public FormatDetailStandard()
    {
        patterns = new List<string>()
        {
            
        };
    }
}
[Serializable]
public class FormatDetailDate : FormatDetail
{
    
    /// <summary>
    /// Defaults to the same four date patterns that FindDateInText uses, in the same order.
    /// </summary>
    public FormatDetailDate()
    {
        patterns = new List<string>()
        {
            @"\b\d{1,2}[-/]\d{1,2}[-/]\d{2,4}\b",   // dd/mm/yyyy or dd-mm-yyyy (4-digit year)
            @"\b\d{1,2}[-/]\d{1,2}[-/]\d{2}\b",     // dd/mm/yy or dd-mm-yy (2-digit year)
            @"\b\d{1,2}\s?(?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)[a-z]*\s?\d{2,4}\b", // 12 Oct 2024 or 12 October 2024
            @"\b(?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)[a-z]*\s?\d{1,2},\s?\d{4}\b"   // October 12, 2024
        };
    }
}
