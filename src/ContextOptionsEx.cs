using System.Collections; using System.Threading;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public static class ContextOptionsEx{

    /// <summary>
    /// Collects every ContextBase under the toolbar, inactive children excluded, keyed by
    /// OptionType; the first item found for a key wins.
    /// </summary>
    public static void Gather(this ContextOptions e)
    {
        ContextBase[] elements = e.GetComponentsInChildren<ContextBase>();

        foreach (var item in elements)
        {
            if (e.ContextsOptionsByBase.ContainsKey(item.OptionType))
            {
                Debug.LogWarning("Duplicate context option" + item.OptionType);
                continue;
            }
            else
            {
                e.ContextsOptionsByBase.Add(item.OptionType, item);
            }
        }
    }
}
