using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty base.
/// </summary>
public abstract class ContextSearchBase : MonoBehaviour
{

}
/// <summary>
/// Matches for one search; the three sets are filled only for non-asset positions.
/// </summary>
[System.Serializable]
public class SearchResults
{
    public HashSet<string> clients;
    public HashSet<string> plants;
    public HashSet<string> sites;
    public List<InstrumentObject> matchingEquipmentObjects = new List<InstrumentObject>();
}
