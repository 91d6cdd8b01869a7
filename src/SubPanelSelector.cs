/*
 * Tab-like selector: a click shows its target SubPanel, hides the other listed SubPanels, and
 * highlights only this selector among its siblings. Reset wires it from the parent UIPanel by
 * pairing selectors and SubPanels by their order in the hierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.EventSystems;

//toggle selection
    
public class SubPanelSelector : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    SubPanel target;

    [SerializeField]
    List<SubPanel> subpanels;
    [SerializeField]
    List<SubPanelSelector> selectors;
    [SerializeField]
    ProceduralImage backing;
    [SerializeField]
    TMP_Text titleText;

    [SerializeField]
    Color textSelectedColor = new Color(.772549f, .8509804f, .1764706f);
    [SerializeField]
    Color textNonSelectedColor = new Color(.03137255f, .1294118f, .172549f);

    void Reset()
    {
        UIPanel u = GetComponentInParent<UIPanel>();

        subpanels = u.GetComponentsInChildren<SubPanel>().ToList();
        selectors = u.GetComponentsInChildren<SubPanelSelector>().ToList();

        backing = GetComponent<ProceduralImage>();
        titleText = GetComponentInChildren<TMP_Text>();
        // Pairing by position means the nth selector targets the nth SubPanel, so the hierarchy
        // must keep both in the same order, with at least as many SubPanels as selectors.
        int i = selectors.IndexOf(this);

        target = subpanels[i];

        name = target.gameObject.name + " selector";
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        foreach (SubPanel p in subpanels)
        {
            // The selectors loop below sets the final highlight of every selector, including this
            // one.
            SetSelected(target == p);
            p.Show(target == p);
        }

        foreach (SubPanelSelector sel in selectors) 
            sel.SetSelected( sel == this);
    }

    /// <summary>
    /// Has the same effect as a pointer click, for triggering the selection from code.
    /// </summary>
    public void MockClick()
    {
        foreach (SubPanel p in subpanels)
        {
            SetSelected(target == p);
            p.Show(target == p);
        }

        foreach (SubPanelSelector sel in selectors)
            sel.SetSelected(sel == this);
    }

    public void SetSelected(bool selected)
    {
        // A border width of 1 and the selected text colour mark the chosen selector.
        backing.BorderWidth = (selected) ? 1 : 0;
        titleText.color = (selected) ? textSelectedColor : textNonSelectedColor;
    }
}
