using UnityEngine;
using TMPro;

public class EditorUpdateTextBoxes : MonoBehaviour
{
    /// <summary>
    /// Sets every dropdown caption, item and nested text under this object to font size 11.
    /// </summary>
    void UpdateAllInputBoxes() {
        var dds = GetComponentsInChildren<TMP_Dropdown>();

        foreach (var d in dds) {
            d.captionText.fontSize = d.itemText.fontSize = 11;
            var a = d.GetComponentsInChildren<TMP_Text>();
            foreach (var m in a)
                m.fontSize = 11;
        }
    }
}
