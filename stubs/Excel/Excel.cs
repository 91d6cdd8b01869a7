// Stand-in for the FlexFramework.Excel asset: Document reads CSV itself; WorkBook hands XLSX to the
// ExcelDataReader package.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ExcelDataReader;

namespace FlexFramework.Excel
{
    public class Cell
    {
        public object Value { get; }
        /// <summary>The value as text ("" for an empty cell).</summary>
        public string Text { get; }

        public Cell(object value)
        {
            Value = value;
            Text = value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public override string ToString() => Text;
    }

    public class Row : IEnumerable<Cell>
    {
        readonly List<Cell> cells;
        public Row(List<Cell> cells) { this.cells = cells; }
        public int Count => cells.Count;
        public Cell this[int index] => cells[index];
        public IEnumerator<Cell> GetEnumerator() => cells.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A table of rows; the base of a CSV document and of a worksheet.</summary>
    public abstract class Table : IEnumerable<Row>
    {
        public List<Row> Rows { get; } = new List<Row>();
        public int Count => Rows.Count;
        public Row this[int index] => Rows[index];
        public IEnumerator<Row> GetEnumerator() => Rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A CSV document: commas between cells, double quotes around cells that hold commas,
    /// quotes ("" inside) or line breaks.</summary>
    public class Document : Table
    {
        public static Document Load(byte[] data) => Load(Decode(data));

        public static Document Load(string text)
        {
            var doc = new Document();
            var cells = new List<Cell>();
            var field = new StringBuilder();
            bool quoted = false, rowStarted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                    continue;
                }
                rowStarted = true;
                if (c == '"') quoted = true;
                else if (c == ',') { cells.Add(new Cell(field.ToString())); field.Clear(); }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    cells.Add(new Cell(field.ToString())); field.Clear();
                    doc.Rows.Add(new Row(cells));
                    cells = new List<Cell>();
                    rowStarted = false;
                }
                else field.Append(c);
            }
            if (rowStarted || quoted) { cells.Add(new Cell(field.ToString())); doc.Rows.Add(new Row(cells)); }
            return doc;
        }

        static string Decode(byte[] data)
        {
            using var reader = new StreamReader(new MemoryStream(data), new UTF8Encoding(false), detectEncodingFromByteOrderMarks: true);
            return reader.ReadToEnd();
        }
    }

    public class WorkSheet : Table { }

    /// <summary>An XLSX workbook, read through ExcelDataReader. Empty cells have a null Value.</summary>
    public class WorkBook : IEnumerable<WorkSheet>
    {
        readonly List<WorkSheet> sheets = new List<WorkSheet>();

        // ExcelDataReader's configuration asks for code page 1252 even for XLSX; .NET has it, once registered.
        static WorkBook() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        public WorkBook(byte[] data)
        {
            using var reader = ExcelReaderFactory.CreateOpenXmlReader(new MemoryStream(data));
            do
            {
                var sheet = new WorkSheet();
                while (reader.Read())
                {
                    var cells = new List<Cell>(reader.FieldCount);
                    for (int i = 0; i < reader.FieldCount; i++) cells.Add(new Cell(reader.GetValue(i)));
                    sheet.Rows.Add(new Row(cells));
                }
                sheets.Add(sheet);
            } while (reader.NextResult());
        }

        public WorkSheet this[int index] => sheets[index];
        public IEnumerator<WorkSheet> GetEnumerator() => sheets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
