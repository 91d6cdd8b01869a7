using System.Collections; using System.Threading;
 using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Save button that stays disabled while any problem index is outstanding.
/// </summary>
public class ContextSave: ContextButton
{
    private HashSet<int> problemIndices = new HashSet<int>();

    /// <summary>
    /// 9999 clears all, a positive value reports problem n, -n resolves problem n, and 0 only
    /// re-evaluates. Example: 3, 5, -3 leaves {5}, so the button is disabled.
    /// </summary>
    public override void TakeParameter(int parameter)
    {
        if (parameter == 9999)
        {
            problemIndices.Clear();
            Debug.Log("All problems cleared via special parameter.");
        }
        else if (parameter > 0)
        {
            problemIndices.Add(parameter);
        }
        else if (parameter < 0)
        {
            int problemIndex = Mathf.Abs(parameter);
            problemIndices.Remove(problemIndex);
        }

        button.interactable = problemIndices.Count == 0;
    }
}
