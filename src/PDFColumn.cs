using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PDFColumnSet
{

    public float distrubtion;
    public string name = "";
    public string value = "";
    public PDFColumnSet(System.Collections.Generic.KeyValuePair<string, string> item, float margin)
    {

        name = item.Key;
        value = item.Value;
        distrubtion = margin;
    }

    public PDFColumnSet(string name, string value, float distrubtion)
    {
        this.name = name;
        // Null or empty values are stored as "N/A", so a cell never renders blank; this
        // constructor alone applies that rule, and the KeyValuePair one keeps values as given.
        this.value = (value == null || value.Length == 0) ? "N/A" : value;
        this.distrubtion = distrubtion;
    }
}
public class PDFColumnSetImage
{
    public string name;
    public Sprite icon;
    public float distrubtion;
    public byte[] bytes;
    public PDFColumnSetImage(string v, Sprite signature, float distrubtion)
    {
        this.name = v;
        this.icon = signature;
        this.distrubtion = distrubtion;
    }

    public PDFColumnSetImage(string v, byte[] signature, float distrubtion)
    {
        this.name = v;
        this.bytes = signature;
        this.distrubtion = distrubtion;

    }
}

public class PDFChecksheetTableSet
{
    public List<PDFColumn> headerValues = new List<PDFColumn>();
    public List<PDFColumn> headerUnder = new List<PDFColumn>();
    public List<List<List<PDFColumn>>> insertValues = new List<List<List<PDFColumn>>>();
}
public class PDFTableSet
{
    /// <summary>
    /// Sums the weights of the cells at temp[i][j] in the chosen list. Any type other than "Found"
    /// or "Left" falls back to insertValues.
    /// </summary>
    public float SubsetWeight(int i, int j, string type = "Default")
    {
        var temp = insertValues;
        switch (type)
        {
            case "Found":
                temp = foundInsertValues;
                break;
            case "Left":
                temp = leftInsertValues;
                break;
            case "Default":
                temp = insertValues;
                break;
        }

        float r = 0;
        // Out-of-range or empty input returns 1 rather than 0, so a caller dividing by this total
        // never divides by zero. Negative i or j is not caught here and will throw.
        if (temp.Count == 0 || (i >= temp.Count) || (j >= temp[i].Count))
        {
            Debug.LogError("Sharp return early on subset weight, top" + type);
            return 1;
        }

        if (temp[i].Count == 0 || temp[i][j].Count == 0)
        {
            Debug.LogError("Sharp return early on subset weight, no count" + type);
            return 1; }
        // Example: cells weighted 2, 1 and 1 give a subset weight of 4; a cell's share of the row
        // is its weight over this total.
        foreach (var item in temp[i][j])
        {
            r += item.weight;
        }

        return r;
    }
    public List<PDFColumn> headerValues = new List<PDFColumn>();
    public List<List<List<PDFColumn>>> insertValues = new List<List<List<PDFColumn>>>();
    public List<List<List<PDFColumn>>> foundInsertValues = new List<List<List<PDFColumn>>>();
    public List<List<List<PDFColumn>>> leftInsertValues = new List<List<List<PDFColumn>>>();
    public List<PDFColumnSet> footerValues = new List<PDFColumnSet>();

    /// <summary>
    /// Recomputed on every read; with header weights 3, 1 and 1 it returns 5.
    /// </summary>
    public float HeaderTotalWeight { get { float a = 0; foreach (var item in headerValues)
            {
                a += item.weight;
            } return a; } }
}
public class PDFColumn
{
    public string value;
    public float weight;
    public PDFColumn() { }
    public PDFColumn(string s, float w)
    {


        value = s;
        weight = w;

    }

}
public class PDFColumnHeader : PDFColumn
{
    public string headerVar;
    public PDFColumnHeader() { }

}
public class PDFColumnImage : PDFColumn
{

    public Sprite Image;
    public PDFColumnImage(string sValue, float weight, Sprite image)
    {
        this.value = sValue;
        this.weight = weight;
        Image = image;
    }
}

public class PDFColumnSignature : PDFColumn
{
    public byte[] signature;
    /// <summary>
    /// Sets no value, so value stays null for signature cells.
    /// </summary>
    public PDFColumnSignature(byte[] s, float weight)
    {
        signature = s;
        this.weight = weight;

    }
}
