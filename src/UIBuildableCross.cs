using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Two-flag mark widget: the cross and the circle images are shown or hidden independently, and the
/// pair is read and written as one tuple.
/// </summary>
public class UIBuildableCross : MonoBehaviour, IPointerClickHandler, IBuildable<Tuple<bool, bool>>
{
    [SerializeField] private Image _crossToggle;
    [SerializeField] private UnityEngine.UI.ProceduralImage.ProceduralImage _circleToggle;

    private void Reset()
    {
        _crossToggle = this.GetComponentInChildren<Image>();
    }

    public Tuple<bool, bool> GetValue()
    {
        return new Tuple<bool, bool>(_crossToggle.enabled, _circleToggle.enabled);
    }

    public void SetValue(Tuple<bool, bool> crosscircle)
    {
        _crossToggle.enabled = crosscircle.Item1;
        _circleToggle.enabled = crosscircle.Item2;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click toggles only the circle; the cross changes only through SetValue.
        _circleToggle.enabled = !_circleToggle.enabled;
    }
}
