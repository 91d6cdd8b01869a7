using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UIProjectClientElement : MonoBehaviour
{
    [SerializeField] TMP_Text site;

    /// <summary>
    /// The instrument list is accepted but not used; only the capitals and digits of the name are
    /// shown.
    /// </summary>
    public void Set(string s, List<InstrumentObject> o)
    {
        site.text = Util.GetCapitalLettersAndNumbers(s);
    }
}
