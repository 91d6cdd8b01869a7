using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.IO;
using TMPro;
using UnityEngine.UI;

[Serializable]
public class IncomingPDFData
{
    public IncomingPDFDetail uiLink;

    [SerializeField]
    public string identifier;
    
    [SerializeField]
    public string filePath;
    
    [SerializeField]
    public DateTime date;

    public InstrumentObject instrumentObject;

    public bool viable;

    public IncomingPDFData(string f, IncomingPDFDetail pdfDetail)
    {
        filePath = f;
        uiLink = pdfDetail;
    }

    public void Set(DateTime? date, InstrumentObject i)
    {
        instrumentObject = i;
        // Date must not be null here; a null value throws when Value is read.
        this.date = date.Value;

        // An unmatched PDF keeps whatever identifier it already had.
        if (i != null)
        {
            identifier = i.tagIdentifier;
        }


        uiLink.Set(i, date.Value);
    }

    /// <summary>
    /// Identity is the file path only, so two entries for the same file compare equal even if their
    /// dates or instruments differ.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        IncomingPDFData other = (IncomingPDFData)obj;
        return filePath == other.filePath;
    }

    public override int GetHashCode()
    {
        return filePath?.GetHashCode() ?? 0;
    }
}

public class IncomingPDFDetail : MonoBehaviour, IPointerClickHandler
{
    public delegate void PDFQueried(IncomingPDFDetail d);
    public static PDFQueried OnPDFQuery = delegate { };
    public static PDFQueried OnPDFDelete = delegate { };

    [SerializeField] private TMP_Text fileName, date, client, identifier;

    [SerializeField] private Button removeEntry;

    public IncomingPDFData pdfData;

    [SerializeField] private Image noMatch;
    [SerializeField] private Image lowerBridgeBacking;

    [SerializeField] private PDFDetailState detailState;

    [SerializeField] private Image selectedIndicator;
    [SerializeField] private Color notSelectedColor;
    [SerializeField] private Color selectedColor;
    
    private bool currentlySelected = false;
    
	// Use this for initialization
	void Start ()
	{
	    // The handler is static, so it must be removed in OnDestroy or destroyed rows would still
	    // be called.
	    OnPDFQuery += OnPDFSelected;

	    removeEntry.onClick.AddListener(() =>
	    {
	        OnPDFDelete(this);
	    });
	}

    void OnDestroy()
    {
        OnPDFQuery -= OnPDFSelected;
        removeEntry.onClick.RemoveAllListeners();
    }

    public void Set(IncomingPDFData pdfData)
    {
        fileName.text = Path.GetFileName(pdfData.filePath);
        this.pdfData = pdfData;
    }

    public void Set(InstrumentObject i, DateTime date)
    {
        this.date.text = date.ToString("dd/MM/yyyy");
        
        noMatch.enabled = i == null;
        
        // Only the unmatched case changes the backing, setting its alpha to 0.7; a matched item
        // keeps its current color, so a reused row that was once unmatched stays faded.
        lowerBridgeBacking.color = i == null ? new Color(lowerBridgeBacking.color.r, lowerBridgeBacking.color.g, lowerBridgeBacking.color.b, 0.7f) : lowerBridgeBacking.color;

        if (i == null)
        {
            client.text            = "\t NO MATCH";
            gameObject.name = "Unmatched Item";
        }
        else
        {
            // Shown as "CLIENT\PLANT\" in upper case.
            client.text            = (i.clientIdentifier + "\\" + i.plantIdentifier + "\\").ToUpper();

            gameObject.name = i.tagIdentifier;
            
            identifier.text = i.tagIdentifier;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicking an already selected row does nothing; otherwise every live row hears the query
        // and only this one ends up selected.
        if(!currentlySelected) OnPDFQuery(this);
    }

    void Select(bool b)
    {
        currentlySelected = b;
        selectedIndicator.color = b ? selectedColor : notSelectedColor;
    }

    void OnPDFSelected(IncomingPDFDetail e)
    {
        Select(e == this);
    }
}
