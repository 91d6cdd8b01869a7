using MongoDB.Bson;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static ContextBase;
using static SystemState;
/// <summary>
/// Drives the header trail (client, site, plant, asset) and the modal title, holding the value
/// chosen at each level in both boundValues and searchIndexes.
/// </summary>
public class SystemState : SystemStateDerived
{
    [SerializeField] private TMPro.TMP_Text modalTitle;
    [SerializeField] private ContextSearch contextSearch;
    /// <summary>
    /// Static state shared by every instance; each Start resets boundValues for all of them.
    /// </summary>
    public static InstrumentObject boundAsset;
    public static ObjectId selectedAssetID = ObjectId.Empty;
    /// <summary>
    /// Delegates start as empty lambdas so callers can invoke them before any subscriber attaches.
    /// </summary>
    public static DomainUpdated OnDomainUpdated = (string a, Position b) => { };
    public static InstrumentSelected OnInstrumentSelect = (InstrumentObject a, bool b) => { };
    public static InstrumentObjectSelected OnInstrumentObjectSelected = (InstrumentObject a) => { };
    public static InstrumentObjectSelected JumpToInstrumentObject = (InstrumentObject a) => { };
    public static UpdateToSystemPosition UpdatePosition = (Position a, bool b) => { };

    public delegate void DomainUpdated(string identifier, Position position);
    public delegate void InstrumentObjectSelected(InstrumentObject i);
    public delegate void InstrumentSelected(InstrumentObject i, bool updateDomain);
    public delegate void UpdateToSystemPosition(Position p, bool updateDomain);
    public enum Position
    {
        Open,
        Site,
        Plant,
        Asset,
        AssetInspect
    }

    public static Dictionary<Position, string> boundValues= new Dictionary<Position, string>();

    bool interactivityDisabled = false;

    private void Start()
    {
        OnInstrumentSelect += InstrumentSelect;
        OnDomainUpdated += DomainSet;
        // A fresh dictionary with every Position key present, so the indexer reads below never
        // throw on a missing key.
        boundValues = new Dictionary<Position, string>();
        foreach(Position p in Enum.GetValues(typeof(Position)))
        {
            boundValues[p] = null;
        }
    }

    /// <summary>
    /// Stores the identifier for a level; below Asset it advances to the next level and clears the
    /// asset selection.
    /// </summary>
    private void DomainSet(string identifier, Position position)
    {
        // Choosing a new client clears site, plant and asset to empty strings, not null.
        if(position == Position.Open)
        {
            // Throws if identifier is null, since ToUpper is called on it.
            boundValues[Position.Asset] = boundValues[Position.Plant] = boundValues[Position.Site] = "";
        }
        boundValues[position] = identifier;

        // Site is copied back unuppercased from boundValues, overriding the uppercase write when
        // position is Site.
        searchIndexes[position] = identifier.ToUpper();
        searchIndexes[Position.Site] = boundValues[Position.Site];
        if(position == Position.Asset || position == Position.AssetInspect)
        {
            {
                // With no selected instrument nothing is announced and the trail text is not
                // rebuilt.
                if (InspecRealm.instance.GetSelectedInstrument() != null)
                {
                    Debug.Log("Fires in here");
                    OnInstrumentObjectSelected?.Invoke(InspecRealm.instance.GetSelectedInstrument());
                    BuildText();
                }
                else
                {
                    Debug.Log("selected null");
                    return;
                }
            }
        }
        else
        {
            Constants.instance.searchPanelListAdapter.ScrollToZero();
            // Moves to the following level with a domain update, so SetPosition runs before the
            // asset values below are cleared.
            UpdatePosition?.Invoke(position.Next(), true);
            searchIndexes[Position.Asset] = null;
            boundValues[Position.Asset] = null;
        }
    }

    public void InstrumentSelect(InstrumentObject i, bool updateDomain)
    {
        boundAsset = i;
        // Assumes i and its tagIdentifier are non-null.
        searchIndexes[Position.Asset] = boundAsset.tagIdentifier.ToUpper();
        BuildText();
    }

    private void OnEnable()
    {
        UpdatePosition += SetPosition;
    }

    private void OnDisable()
    {
        // Only UpdatePosition is detached here; the handlers added in Start for OnInstrumentSelect
        // and OnDomainUpdated stay subscribed until OnDestroy.
        UpdatePosition -= SetPosition;
    }

    private void OnDestroy()
    {
        OnInstrumentSelect -= InstrumentSelect;
        OnDomainUpdated -= DomainSet;
    }

    public void SetValueAtPositionGotoPosition(Position p, string s, Position gotoPosition)
    {
        Debug.Log("Setting position " + p.ToString() + " : " + s);
        searchIndexes[p] = s;
        SetPosition(gotoPosition,true);
    }

    /// <summary>
    /// Fills all four levels from the instrument, then shows the asset level.
    /// </summary>
    public void JumpToInstrument(InstrumentObject i)
    {
        boundValues[Position.Open] = searchIndexes[Position.Open] = i.clientIdentifier;
        boundValues[Position.Site] = searchIndexes[Position.Site] = i.siteIdentifier;
        boundValues[Position.Plant] = searchIndexes[Position.Plant] = i.plantIdentifier;
        boundValues[Position.Asset] = searchIndexes[Position.Asset] = i.tagIdentifier;
        SetPosition(Position.Asset, true);
    }

    public void SetPosition(Position p, bool updateDomain)
    {
        // The search context is told first, so it sees the new level before the values below are
        // cleared.
        if (updateDomain)
        {
            contextSearch.OnDomainUpdated(p, this);
        }
        currentPosition = p;
        // Entering a level clears it and every level below it, so the trail never shows a deeper
        // choice from an earlier path.
        if (currentPosition == Position.Site)
        {
            boundValues[Position.Site] = searchIndexes[Position.Site] = boundValues[Position.Asset] = searchIndexes[Position.Asset] = boundValues[Position.Plant] = searchIndexes[Position.Plant] = null;
        }
        else if (currentPosition == Position.Plant)
        {
            boundValues[Position.Plant] = searchIndexes[Position.Plant] = boundValues[Position.Asset] = searchIndexes[Position.Asset] = null;
        }
        BuildText();
    }

    /// <summary>
    /// Rebuilds the trail text; popup adds a clickable sprite link to the modal title.
    /// </summary>
    void BuildText(bool popup = false)
    {
        string eText = BuildAtPosition(currentPosition, true);
        text.text = eText.ToUpper();

        bool render = (modalContent.Length > 0);
        if (render)
        {
            modalTitle.text = (modalContent.ToUpper()) + (popup ? "\t\t <link=OpenPopup> <sprite=3> </link>" : "");
            
        }
        // When the top panel offers a search context, the function returns early and skips the
        // interactivity strip at the end.
        if (Application.isPlaying )
        {
            if (ContextTarget.instance?.UppermostOpenedPanel != null && ContextTarget.instance.UppermostOpenedPanel.contextOptions?.Any(co => co.contextOption == ContextOptions.ContextOption.SearchContext && co.available) == true)
            {
                if (ContextTarget.instance.UppermostOpenedPanel is SearchPanel)
                {
                    modalTitle.gameObject.SetActive(currentPosition == Position.Open);
                    contextSearch.gameObject.SetActive(currentPosition != Position.Open);
                    return;
                }
                else
                {
                    modalTitle.gameObject.SetActive(true);
                    contextSearch.gameObject.SetActive(false);
                    return;
                }
            }
            else
            {
                modalTitle.gameObject.SetActive(render);
                contextSearch.gameObject.SetActive(!render);
            }
        }
        
        // Reapplies the stripped look, because a rebuild restores links and green colouring.
        if (interactivityDisabled)
        {
            RemoveInteractivity(true);
        }
    }

    /// <summary>
    /// Passing true removes links, turns green to white and swaps arrow sprite 1 for 0 in the
    /// current text; passing false rebuilds the text.
    /// </summary>
    public void RemoveInteractivity(bool remove)
    {
        interactivityDisabled = remove;
        if (remove)
        {
            // Matches uppercase tags because BuildText uppercases the whole string before this
            // runs.
            string eText = Regex.Replace(text.text, @"<LINK=.*?>|<\/LINK>", string.Empty);
            eText = eText.Replace("#9CB83B", "#FFFFFF");
            eText = eText.Replace("<SPRITE=1>", "<SPRITE=0>");
            text.text = eText;
        }
        else
        {
            BuildText();
        }
    }

    /// <summary>
    /// With buildPosition false the trail is left as it is and only the title's visibility changes.
    /// </summary>
    internal void SetModalValue(string e, bool popupInfomation, bool buildPosition = true)
    {
        modalContent = e;
        if (buildPosition)
        {
            BuildText(popupInfomation);
        }
        else
        {
            bool render = (modalContent.Length > 0);
            modalTitle.gameObject.SetActive(render);
            contextSearch.gameObject.SetActive(false);
        }
    }
}

/// <summary>
/// Builds the rich-text pieces of the trail; the levels above the current one become green links
/// and the current level is white text.
/// </summary>
public class SystemStateDerived : MonoBehaviour
{
    protected string whiteArrow = "  <sprite=0>  ";
    protected string greenArrow = "  <sprite=1>  ";
    protected string colorGreenStart = "<color=#9CB83B>";
    protected string colorEnd = "</color>";

    protected string colorWhiteStart = "<color=#FFFFFF>";
    public static Position currentPosition = Position.Open;

    /// <summary>
    /// Link IDs are uppercase because the built text is uppercased; SystemStateTextLink matches
    /// clicks against these exact values.
    /// </summary>
    public static string LinkOpen = "LINKOPEN";
    public static string LinkSite = "LINKSITE";
    public static string LinkPlant = "LINKPLANT";
    public static string LinkAsset = "LINKASSET";
    private string LinkEnd = "</link>";
    public string modalContent = "";
    public TMPro.TMP_Text text;
    public string SearchClientOpenValue
    {
        get 
        {
            if (!searchIndexes.ContainsKey(Position.Open))
            {
                return "";
            }
            // A missing Open key gives an empty string; the other levels index directly and throw
            // when their key is missing.
            return (currentPosition == Position.Open ? (colorWhiteStart + "CLIENT SELECT" + colorEnd)
                : LinkValue(Position.Open) + colorGreenStart +
                searchIndexes[Position.Open] + colorEnd
                + greenArrow + LinkEnd); 
        }
    }

    public string SearchSiteValue
    {
        get => currentPosition == Position.Site ? (colorWhiteStart + "SITE SELECT" + colorEnd) :
                LinkValue(Position.Site) + colorGreenStart + 
                searchIndexes[Position.Site] + colorEnd
                + greenArrow + LinkEnd;
    }
    
    public string SearchPlantValue
    {
        get => currentPosition == Position.Plant ? (colorWhiteStart + "PLANT SELECT" + colorEnd) :
            LinkValue(Position.Plant) + colorGreenStart +
            searchIndexes[Position.Plant] + colorEnd
            + greenArrow + LinkEnd;
    }

    public string SearchAssetValue
    {
        get
        {
            if (currentPosition == Position.Asset)
            {
                InstrumentObject i = InspecRealm.instance.GetSelectedInstrument();
                if (i != null)
                {
                    string hretext = "<font=Avenir LT Std 65 Medium SDF><size=95%>   " + InstrumentUtil.HumanReadableDescriptive(i) + "</font></size>";
                    // An empty tag gives "ASSET INSPECT" in place of the tag and its description.
                    return colorWhiteStart + (((i.tagIdentifier.Length > 0) ? i.tagIdentifier + hretext : "ASSET INSPECT")) + colorEnd;
                }
                else
                {
                    return colorWhiteStart + "ASSET SEARCH" + colorEnd;
                }
            }
            else
            {
                return LinkValue(Position.Asset) + colorGreenStart + 
                    searchIndexes[Position.Asset] + colorEnd
                    + greenArrow + LinkEnd;
            }
        }
    }

    public string AssetInspectValue => colorWhiteStart + "ASSET INSPECTION" + colorEnd;

    void Awake()
    {
        text.enableAutoSizing = Constants.mobileBuild;
        modalContent = "";
    }

    /// <summary>
    /// A position outside the four linked levels yields "&lt;link=&gt;", an empty link ID.
    /// </summary>
    public string LinkValue(Position p)
    {
        string s = "<link=";
        if(p == Position.Open)
        {
            s += LinkOpen;
        }
        else if(p == Position.Plant)
        {
            s += LinkPlant;
        }
        else if(p == Position.Site)
        {
            s += LinkSite;
        }
        else if(p == Position.Asset)
        {
            s += LinkAsset;
        }
        s += ">";
        return s;
    }

    /// <summary>
    /// Recurses upward so the result always reads client first; for example, Plant gives client
    /// link, site link and then PLANT SELECT.
    /// </summary>
    public string BuildAtPosition(Position p, bool wArrow = false)
    {
        // Returns empty outside play mode, so the text never builds in the editor.
        if (!Application.isPlaying)
        {
            return "";
        }
        if (p == Position.AssetInspect)
        {
            string eText = AssetInspectValue;
            return BuildAtPosition(Position.Asset,false)  + eText;
        }
        if (p == Position.Asset)
        {
            string eText = SearchAssetValue;
            return BuildAtPosition(Position.Plant, false) + eText;
        }
        if (p == Position.Plant)
        {
            string eText = SearchPlantValue;
            return BuildAtPosition(Position.Site, false) + eText;
        }
        if (p == Position.Site)
        {
            string eText = SearchSiteValue;
            return BuildAtPosition(Position.Open, false) + eText;
        }
        return SearchClientOpenValue;
    }

    public Dictionary<Position, string> searchIndexes = new Dictionary<Position, string>();
}
