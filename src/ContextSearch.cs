using Com.TheFallenGames.OSA.Core;
using Realms;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Search field in the toolbar; splash panes come from ContextSearchOpen and quick results from
/// miniResults.
/// </summary>
public class ContextSearch : ContextBase
{
    [SerializeField]
    private TMP_Text searchInputFieldPlaceholderText;
    [SerializeField]
    private TMP_InputField searchInputField;
    [SerializeField]
    private Button clearButton;
    public ContextSearchOpen searchPanel;

    [SerializeField]
    private Transform Context;

    [SerializeField]
    private ContextSearchMiniResults miniResults;

    private void Start()
    {
        searchInputField.onValueChanged.AddListener((string e) =>
        {
            OnSearchValueUpdated(e);
        });

        // The handler is subscribed twice, so AssetCreated runs twice for each new instrument.
        Constants.OnNewInstrumentCreated += AssetCreated;

        Constants.OnNewInstrumentCreated += AssetCreated;
        clearButton.onClick.AddListener(() =>
        {
            OnClearButtonPressed();
        });
    }

    public void OnDomainUpdated(SystemState.Position p, SystemState s)
    {
        // The text is cleared without notify, so no search runs while the domain changes.
        searchInputField.SetTextWithoutNotify("");
        if (p == SystemState.Position.Open)
        {
            searchInputFieldPlaceholderText.text = $"Enter a client, site or asset ID";
        }
        else if (p == SystemState.Position.AssetInspect)
        {
            searchInputFieldPlaceholderText.text = $"Search {SystemState.Position.Asset.ToString()}";
        }
        else
        {
            searchInputFieldPlaceholderText.text = $"Search {p.ToString()}";
        }

        searchPanel.CreateSplash(this, p);
        Debug.Log("Domain is " + p.ToString());
    }

    /// <summary>
    /// Resets the search view, then scrolls the asset list to the new instrument's tag.
    /// </summary>
    private void AssetCreated(InstrumentObject i)
    {
        RefreshView();
        Constants.instance.searchPanelListAdapter.GetComponentInChildren<Snapper8>();
        Constants.instance.searchPanelListAdapter.ScrollToAsset(i.tagIdentifier);
    }

    public void RefreshView()
    {
        searchInputField.text = "";
        clearButton.gameObject.SetActive(false);
        searchPanel.CreateSplash(this,SystemStateDerived.currentPosition);
        Context.gameObject.SetActive(true);
        // A null list hides the mini results panel.
        miniResults.BuildResults(null);
    }

    private void OnClearButtonPressed()
    {
        searchInputField.text = "";
        this.OnSearchValueUpdated("");
    }

    /// <summary>
    /// Asset positions show the full results pane; Site and Plant keep the splash and list matches
    /// in the mini results; empty text shows only the splash.
    /// </summary>
    private void OnSearchValueUpdated(string searchText)
    {
        bool shouldUnclearButton = !string.IsNullOrEmpty(searchText);
        clearButton.gameObject.SetActive(shouldUnclearButton);

        SearchResults currentMatchingResults = SearchForMatchingElements(searchText, SystemStateDerived.currentPosition, advancedSearch: true);
        Debug.Log("Matching elements count > " + currentMatchingResults.matchingEquipmentObjects.Count.ToString());
        if (shouldUnclearButton)
        {

            if (SystemStateDerived.currentPosition == SystemState.Position.Asset || SystemStateDerived.currentPosition == SystemState.Position.AssetInspect)
            {
                searchPanel.CreateResultsPane(SystemStateDerived.currentPosition, currentMatchingResults);
            }
            else
            {
                searchPanel.CreateSplash(this, SystemStateDerived.currentPosition);

            }
        }
        else
        {
            searchPanel.CreateSplash(this, SystemStateDerived.currentPosition);
        }

        if (shouldUnclearButton && (SystemStateDerived.currentPosition == SystemState.Position.Plant || SystemStateDerived.currentPosition == SystemState.Position.Site))
        {
            miniResults.BuildResults(currentMatchingResults.matchingEquipmentObjects);
        }
        else
        {
            miniResults.BuildResults(null);
        }
    }

/// <summary>
/// Asset positions match exactly on all three bound identifiers, so an unbound level matches only
/// an empty stored value. Other positions filter only on levels that are bound.
/// </summary>
public SearchResults SearchForMatchingElements(string inputString, SystemState.Position p, bool advancedSearch = true)
{
    SearchResults currentMatchingResults = new SearchResults();

    // Build the scope filter string
    string scopeFilterString = "clientIdentifier == $0 AND " +
                               "siteIdentifier == $1 AND " +
                               "plantIdentifier == $2";
    RealmValue[] scopeArguments =
    {
        SystemState.boundValues[SystemState.Position.Open] ?? string.Empty,
        SystemState.boundValues[SystemState.Position.Site] ?? string.Empty,
        SystemState.boundValues[SystemState.Position.Plant] ?? string.Empty
    };

    if (p == SystemState.Position.Asset || p == SystemState.Position.AssetInspect)
    {
        var instruments = InspecRealm.instance.CurrentRealm.All<InstrumentObject>();
        var scopedInstruments = instruments.Filter(scopeFilterString, scopeArguments);

        if (advancedSearch)
        {
            string advancedSearchPattern = BuildAdvancedSearchPattern(inputString);
            // The pattern matches the input anywhere in the tag, e.g. "ab" becomes *ab*.
            string wildcardPattern = $"*{EscapeRealmQueryString(inputString.ToLowerInvariant())}*";

            // Input goes into the query as a quoted literal, so matches depend on
            // EscapeRealmQueryString, which also escapes single quotes.
            var matchingEquipmentObjects = scopedInstruments
                .Filter($"tagIdentifier LIKE[c] '{advancedSearchPattern}' OR tagIdentifier LIKE[c] '{wildcardPattern}'")
                .ToList<InstrumentObject>();

            currentMatchingResults.matchingEquipmentObjects = matchingEquipmentObjects;
            Debug.Log("Advanced Matching equipment objects: " + currentMatchingResults.matchingEquipmentObjects.Count.ToString());
        }
        else
        {
            var matchingEquipmentObjects = scopedInstruments.CaseInsensitiveContains(inputString, "tagIdentifier").ToList<InstrumentObject>();
            currentMatchingResults.matchingEquipmentObjects = matchingEquipmentObjects;
            Debug.Log("Matching equipment objects: " + currentMatchingResults.matchingEquipmentObjects.Count.ToString());
        }
    }
    else
    {
        Debug.Log("In else");
        // Filter instruments based on the current scope
        var instruments = InspecRealm.instance.CurrentRealm.All<InstrumentObject>();
        List<string> filterConditions = new List<string>();
        List<RealmValue> filterArguments = new List<RealmValue>();

        if (!string.IsNullOrEmpty(SystemState.boundValues[SystemState.Position.Open]))
        {
            // The placeholder index is the argument count before the add, so $0, $1, $2 stay
            // aligned with filterArguments even when a level is skipped.
            filterConditions.Add($"clientIdentifier == ${filterArguments.Count}");
            filterArguments.Add(SystemState.boundValues[SystemState.Position.Open]);
        }
        if (!string.IsNullOrEmpty(SystemState.boundValues[SystemState.Position.Site]))
        {
            filterConditions.Add($"siteIdentifier == ${filterArguments.Count}");
            filterArguments.Add(SystemState.boundValues[SystemState.Position.Site]);
        }
        if (!string.IsNullOrEmpty(SystemState.boundValues[SystemState.Position.Plant]))
        {
            filterConditions.Add($"plantIdentifier == ${filterArguments.Count}");
            filterArguments.Add(SystemState.boundValues[SystemState.Position.Plant]);
        }

        string combinedFilter = string.Join(" AND ", filterConditions);
        // With no bound level, every instrument in the realm is searched.
        var filteredInstruments = string.IsNullOrEmpty(combinedFilter) ? instruments : instruments.Filter(combinedFilter, filterArguments.ToArray());

        Debug.Log("Pre filtered instruments " + filteredInstruments.Count().ToString());

        List<InstrumentObject> matchingInstruments;
        if (!string.IsNullOrEmpty(inputString))
        {
            string escapedInputString = EscapeRealmQueryString(inputString.ToLowerInvariant());
            string wildcardPattern = $"*{escapedInputString}*";
            filteredInstruments = filteredInstruments.Filter($"tagIdentifier LIKE[c] '{wildcardPattern}'");
        }
        // Only the non-asset branch drops inactive instruments; the asset branches keep them.
        filteredInstruments = filteredInstruments.Filter($"isActive == true");
        {
            matchingInstruments = filteredInstruments.ToList();
        }

        // Distinct client, site and plant values of the matches; these are set only here, so they
        // stay null for asset positions.
        currentMatchingResults.clients = new HashSet<string>(matchingInstruments.Select(i => i.clientIdentifier));
        currentMatchingResults.sites = new HashSet<string>(matchingInstruments.Select(i => i.siteIdentifier));
        currentMatchingResults.plants = new HashSet<string>(matchingInstruments.Select(i => i.plantIdentifier));
        currentMatchingResults.matchingEquipmentObjects = matchingInstruments;
    }

    // Remove instruments with tagIdentifier "placeholder"
    if (currentMatchingResults.matchingEquipmentObjects != null)
    {
        // Applied after both branches, so placeholder rows never reach any result list.
        currentMatchingResults.matchingEquipmentObjects = currentMatchingResults.matchingEquipmentObjects
            .Where(i => i.tagIdentifier != "placeholder")
            .ToList();
    }

    return currentMatchingResults;
}

    /// <summary>
    /// Matches the typed characters in order with anything between them, e.g. "ab1" becomes a*b*1*.
    /// </summary>
    private string BuildAdvancedSearchPattern(string inputString)
    {
        // Escape each character to handle any special characters, then join with wildcards
        string wildcardPattern = string.Join("*", inputString.ToLowerInvariant().Select(c => EscapeRealmQueryString(c.ToString()))) + "*";

        return wildcardPattern;
    }

    /// <summary>
    /// Backslash must be replaced first, or the backslashes added by later replacements would be
    /// doubled.
    /// </summary>
    private string EscapeRealmQueryString(string query)
    {
        // Escape special characters used in Realm queries

        // backslash first
        return query.Replace("\\", "\\\\")
                    .Replace("*", "\\*")
                    .Replace("?", "\\?")
                    .Replace("[", "\\[")
                    .Replace("]", "\\]")
                    .Replace("(", "\\(")
                    .Replace(")", "\\)")
                    .Replace("{", "\\{")
                    .Replace("}", "\\}")
                    .Replace("^", "\\^")
                    .Replace("$", "\\$")
                    .Replace(".", "\\.")
                    .Replace("+", "\\+")
                    .Replace("-", "\\-")
                    .Replace("|", "\\|")
                    .Replace("'", "\\'");
    }
}
