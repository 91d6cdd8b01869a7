using TMPro;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

public class SelectablePalette : MonoBehaviour
{
    /// <summary>
    /// Highlight colours are default values; the inspector can override them.
    /// </summary>
    [SerializeField] private Color backingHighlight = new Color(0.67f,.79f,.85f,1f);
    [SerializeField] private Color targetTextHighlight = new Color(1,1,1,1);
    
    private ProceduralImage _backing;
    [SerializeField]
    private ProceduralImage backing
    {
        get
        {
            if (_backing == null)
            {
                _backing = GetComponentInChildren<ProceduralImage>();
            }

            return _backing;
        }
    }
    
    [SerializeField] private TMP_Text targetText;
    
    [SerializeField]
    private Color backNonHighlight;
    
    [SerializeField]
    private Color targetTextNonHighlight;

    private void Reset()
    {
        GatherElements();

    }

    /// <summary>
    /// Saves the current colours as the non-highlight state, so the components must already show
    /// their resting colours when this runs.
    /// </summary>
    private void GatherElements()
    {
        targetText = GetComponentInChildren<TMP_Text>();
        targetTextNonHighlight = targetText.color;
        backNonHighlight = backing.color;
    }

    public void Click(bool highlight)
    {
        // A highlighted item gets a 5-unit border and a non-highlighted one gets none.
        backing.BorderWidth = highlight ? 5 : 0;
        targetText.color = highlight ? targetTextHighlight : targetTextNonHighlight;
        backing.color = highlight ? backingHighlight : backNonHighlight;
    }
    
}
