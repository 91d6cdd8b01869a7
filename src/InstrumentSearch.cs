using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sirenix.OdinInspector;
using UnityEngine;

public class InstrumentSearch : SerializedMonoBehaviour
{
    private bool dictionaryLoaded = false;

    //search are basic queries that are not sensetive to fuzzy/regex
    //this is just a double check to make sure the data is there before delivering the searched object
    public bool Query(string id)
    {
        // Case and punctuation are ignored on both sides, so "pt-101" and "PT 101" match; an id
        // with no letters or digits matches any tag that also sanitizes to empty.
        string sanitizedId = Regex.Replace(id.ToUpper(), "[^a-zA-Z0-9]", "");

        // This is a full scan of every instrument, re-running the regex per tag on each call.
        var results = InspecRealm.instance.CurrentRealm.All<InstrumentObject>();
        foreach (InstrumentObject requestedInstrumentObject in results)
        {
            if (requestedInstrumentObject != null)
            {
                if (requestedInstrumentObject.tagIdentifier != null)
                {
                    string sanitizedTag = Regex.Replace(requestedInstrumentObject.tagIdentifier.ToUpper(), "[^a-zA-Z0-9]", "");
                    if (sanitizedTag == sanitizedId)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same matching rule as Query, but returns every instrument whose tag matches rather than
    /// stopping at the first; an empty list means no match.
    /// </summary>
    public List<InstrumentObject> FetchObject(string id)
    {
        // Sanitize the input id
        string sanitizedId = Regex.Replace(id.ToUpper(), "[^a-zA-Z0-9]", "");

        var results = InspecRealm.instance.CurrentRealm.All<InstrumentObject>();
        List<InstrumentObject> matchingInstruments = new List<InstrumentObject>();

        foreach (InstrumentObject requestedInstrumentObject in results)
        {
            if (requestedInstrumentObject != null)
            {
                if (requestedInstrumentObject.tagIdentifier != null)
                {
                    string sanitizedTag = Regex.Replace(requestedInstrumentObject.tagIdentifier.ToUpper(), "[^a-zA-Z0-9]", "");
                    if (sanitizedTag == sanitizedId)
                    {
                        matchingInstruments.Add(requestedInstrumentObject);
                    }
                }
            }
        }

        return matchingInstruments;
    }
}
