using UnityEngine;
using TMPro;
using Sirenix.OdinInspector;
using UnityEngine.EventSystems;
using UnityEngine.UI.ProceduralImage;

public class SubViewInsetButton : SubViewButton
{
    [SerializeField]
    SubViewInsetTarget target;

    /// <summary>
    /// Does not broadcast on the shared event. The target handles selection within its own group,
    /// keyed by ID.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        target.OnTargetSelected(ID);
    }

    // Nor does it take the shared event's selections, which belong to the panel buttons.
    protected override void ButtonEvent(SubViewButton b)
    {
    }

    public override void Selected(bool selected)
    {
        base.Selected(selected);
    }
}
