using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Column header in the import preview that maps an incoming header to a known property through a
/// dropdown.
/// </summary>
public class UIImportRowColumnHeader : UIImportRowColumnItem
{
    public TMP_Dropdown dropdown;

    public UIClientImportPreview.MapProperties property; // What we're actually representing here

    public List<UIClientImportPreview.MapProperties> allProperties; // All properties to draw from

    /// <summary>
    /// The omit property wins over any header; a header is fuzzy-matched next; otherwise the
    /// content's own name is selected. "Omit" must exist among the names for the fallback to select
    /// it.
    /// </summary>
    public void Set(List<UIClientImportPreview.MapProperties> s, UIClientImportPreview.MapProperties content,
        string incomingHeader = "")
    {
        property = content;
        allProperties = s;

        List<string> humanReadableNames = UIClientImportPreview.GetHumanReadableNames(allProperties);

        // If its our omit property just set to 0
        if (content.propertyType == UIClientImportPreview.MapProperties.PropertyType.omit)
        {
            Util.Set(dropdown, humanReadableNames, "Omit");
        }
        else if (!string.IsNullOrEmpty(incomingHeader))
        {
            // This could be loaded up from a remote context
            int suggestedIndex = SuggestDropdownIndex(incomingHeader, allProperties);
            if (suggestedIndex != -1)
            {
                // We found a match!
                string match = allProperties[suggestedIndex].humanReadable;
                Util.Set(dropdown, humanReadableNames, match);
            }
            else
            {
                // No match found, set to 'Omit'
                Util.Set(dropdown, humanReadableNames, "Omit");
            }
        }
        else
        {
            // This is typically from local context of the user
            Util.Set(dropdown, humanReadableNames, content.humanReadable);
        }
    }


    /// <summary>
    /// Every property with its score, sorted best first after each SuggestDropdownIndex call.
    /// </summary>
    public List<(string match, double score)> potentialMatches = new List<(string, double)>();

    /// <summary>
    /// Returns -1 only when every score is 0 or less; on ties the earliest property wins because
    /// the comparison is strict.
    /// </summary>
    private int SuggestDropdownIndex(string incomingHeader, List<UIClientImportPreview.MapProperties> allProperties)
    {
        int bestMatchIndex = -1;
        double bestMatchScore = 0;

        potentialMatches.Clear(); // Clear on each call to reset

        // Normalize and clean the incoming header for better matching
        string cleanedIncomingHeader = NormalizeHeaderName(incomingHeader);

        for (int i = 0; i < allProperties.Count; i++)
        {
            string normalizedPropName = NormalizeHeaderName(allProperties[i].humanReadable);

            double similarity = CalculateStringSimilarity(cleanedIncomingHeader, normalizedPropName);
            potentialMatches.Add((allProperties[i].humanReadable, similarity));

            if (similarity > bestMatchScore)
            {
                bestMatchScore = similarity;
                bestMatchIndex = i;
            }
        }

        // Rank the matches in descending order based on similarity score
        potentialMatches = potentialMatches.OrderByDescending(match => match.Item2).ToList();

        return bestMatchIndex;
    }

    /// <summary>
    /// For example "Input_ (mA)" becomes "input(ma)", so underscores and spaces do not count
    /// against a match.
    /// </summary>
    private string NormalizeHeaderName(string headerName)
    {
        // Convert to lowercase, remove spaces, and other normalizations as needed
        if (headerName == null) return "";
        return headerName.ToLowerInvariant().Replace(" ", string.Empty).Replace("_", string.Empty);
    }

    /// <summary>
    /// Scores 1 for identical strings down to 0 or less; "abcd" against "abxd" gives (4 - 1) / 4 =
    /// 0.75. Two empty strings divide 0 by 0 and give NaN, which never beats the best score.
    /// </summary>
    private double CalculateStringSimilarity(string str1, string str2)
    {
        int editDistance = Util.ComputeLDistance(str1, str2);
        int maxLength = Mathf.Max(str1.Length, str2.Length);

        return (double)(maxLength - editDistance) / maxLength;
    }
}
