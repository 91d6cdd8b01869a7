using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One row in the asset list; it subscribes to instrument selection only while it is the clicked
/// row, so unselected rows ignore selection events.
/// </summary>
public class UIAssetSelector : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] TMP_Text title;
    [SerializeField] TMP_Text shutIndicator;
    [SerializeField] Image selectedIcon;
    Tweener selectedTween;

    [SerializeField] bool clicked;

    public InstrumentObject boundInstrumentObject;

    public void OnPointerClick(PointerEventData eventData)
    {

        clicked = true;
        // The bound values are written before the events are raised, so listeners read the new
        // asset.
        SystemState.boundValues[SystemState.Position.Asset] = boundInstrumentObject.tagIdentifier;
        SystemState.selectedAssetID = boundInstrumentObject.ID;
        // Subscribes before invoking, so this row receives its own selection and animates its icon
        // in.
        SystemState.OnInstrumentObjectSelected += OnInstrumentObjectClicked;
        SystemState.OnInstrumentObjectSelected(boundInstrumentObject);
        SystemState.OnDomainUpdated(boundInstrumentObject.tagIdentifier, SystemState.Position.Asset);
    }

    public void ResetClickedState() {
        clicked = false;
        if (selectedTween != null) {
            selectedTween.Kill();
        }
        // The X scale is zero, which collapses the selection icon horizontally without a tween.
        selectedIcon.transform.localScale = new Vector3(0, 1, 1);
    }

    /// <summary>
    /// Each branch that unsubscribes also clears clicked, so HardSet and the next click can
    /// subscribe again.
    /// </summary>
    void OnInstrumentObjectClicked(InstrumentObject i)
    {

        if (selectedTween != null)
        {
            selectedTween.Kill();
        }
        if (i == null) {
            if (this != null && selectedIcon != null) {
                selectedTween =  selectedIcon.transform.DOScaleX(0,0.2f);
            }
            SystemState.OnInstrumentObjectSelected -= OnInstrumentObjectClicked;
            clicked = false;
            return;
        }
        // Guards against the event firing after the row has been destroyed, since Unity objects
        // then compare equal to null.
        if (this == null || selectedIcon == null) {
            SystemState.OnInstrumentObjectSelected -= OnInstrumentObjectClicked;
            clicked = false;
            return;
        }
        selectedTween = selectedIcon.transform.DOScaleX(i.ID == boundInstrumentObject.ID?1:0, 0.2f);
        if (i.ID != boundInstrumentObject.ID) {
            SystemState.OnInstrumentObjectSelected -= OnInstrumentObjectClicked;
            clicked = false;
        }
    }

    void OnInstrumentClicked(InstrumentObject i, bool domainUpdate)
    {
        Debug.Log("On instrument clicked "+(i.ID == boundInstrumentObject.ID)+ i.tagIdentifier);
        if (selectedTween != null) {
            selectedTween.Kill();
        }
        selectedTween = selectedIcon.transform.DOScaleX(i.ID == boundInstrumentObject.ID?1:0, 0.2f);
        if (i.ID != boundInstrumentObject.ID) {
            SystemState.OnInstrumentSelect -= OnInstrumentClicked;
            clicked = false;
        }
    }

    /// <summary>
    /// Subscribes only when selected, so calling it with true twice adds the handler twice.
    /// </summary>
    public void HardSet(bool selected) {
        if (clicked && !selected) {
            SystemState.OnInstrumentObjectSelected -= OnInstrumentObjectClicked;
            clicked = false;
        }else if (selected) {
            SystemState.OnInstrumentObjectSelected += OnInstrumentObjectClicked;
            clicked = true;
        }
        if (selectedTween != null) {
            selectedTween.Kill();
        }
        selectedIcon.transform.localScale = new Vector3(selected?1:0, 1, 1);
    }

}
