using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Orders dropped cells left to right and shows a placeholder where the dragged cell would land.
/// </summary>
public class UIOutputDropZone : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private RectTransform pseudoObject;

    [SerializeField] private float bumpStrength = 0.5f;
    [SerializeField] private float bumpDuration = 0.5f;
    private Tween currentTween;

    // Called when the UI component is pointer enters
    public void OnPointerEnter(PointerEventData eventData)
    {
        Debug.Log("Drop enter");
        UIDraggableCSVItem draggableItem = eventData.pointerDrag?.GetComponent<UIDraggableCSVItem>();

        // If the pointer has a UIDraggableItem, mark it to know if it will be dropped here
        if (draggableItem != null)
        {
            draggableItem.EnteredDropZone(true, this);
            UpdatePseudoObjectPosition(eventData, draggableItem);
            pseudoObject.gameObject.SetActive(true); // Show the pseudo-object
        }
    }

    // Called when the UI component is pointer exits
    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("Drop exit");
        UIDraggableCSVItem draggableItem = eventData.pointerDrag?.GetComponent<UIDraggableCSVItem>();

        // If the pointer has a UIDraggableItem that was marked, clear this mark so nothing happens
        if (draggableItem != null)
        {
            draggableItem.EnteredDropZone(false, this);
            pseudoObject.gameObject.SetActive(false); // Hide the pseudo-object
            // Clears the zone again after EnteredDropZone, so the item is out of the zone
            // whichever path runs.
            draggableItem.currentDropZone = null;
            Debug.Log("setting draggable item drop zone to null");
        }
    }

    // Update the sibling index of the pseudo-object based on the pointer's position
    public void UpdatePseudoObjectPosition(PointerEventData eventData, UIDraggableCSVItem draggableItem)
    {
        int newSiblingIndex = GetClosestSiblingIndex(eventData);

        // Bumps only when the slot changes, so the animation does not restart on every drag event.
        if (pseudoObject.GetSiblingIndex() != newSiblingIndex)
        {
            pseudoObject.SetSiblingIndex(newSiblingIndex);
            PlayScaleBump();
        }
    }
    

    /// <summary>
    /// Kills the running punch and resets scale first, or bumps overlap and the scale drifts.
    /// </summary>
    private void PlayScaleBump()
    {
        // Kill the existing tween if it's still playing
        if (currentTween != null && currentTween.IsActive())
        {
            currentTween.Kill();
        }

        // Reset the pseudoObject's scale to its original size before playing the bump
        pseudoObject.transform.localScale = Vector3.one;

        // Now play the bump tween
        currentTween = pseudoObject.DOPunchScale(new Vector3(bumpStrength, 0, 0), bumpDuration, 10, 0.5f);
    }
    
    // Determine which sibling index is closest to the pointer's X position
    private int GetClosestSiblingIndex(PointerEventData eventData)
    {
        Vector2 localMousePosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            transform as RectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out localMousePosition);

        // Convert local mouse position to the coordinate space of the RectTransform container
        var rectTransform = transform as RectTransform;
        // Shifts by the pivot so x counts from the left edge; a centred 400 wide zone maps local
        // -200 to 0.
        Vector2 mousePositionInContainer = new Vector2(
            localMousePosition.x + rectTransform.rect.width * rectTransform.pivot.x,
            localMousePosition.y + rectTransform.rect.height * rectTransform.pivot.y); // Adjust as needed

        // Calculate the closest index based on the mouse's position within the container
        float itemSize = 40; // Assuming a fixed width for child items
        // Each 40 unit slot maps to one index, so x 95 gives index 2; the clamp keeps the index
        // within the current children, placeholder included.
        int close = Mathf.Clamp(Mathf.FloorToInt(mousePositionInContainer.x / itemSize), 0, rectTransform.childCount - 1);
        return close;
    }

    // Replaces pseudo-object with actual object
    // This is called when we let go in the area.
    public void TakePlaceOfPseudo(UIDraggableCSVItem draggableItem)
    {
        Debug.Log("Take place! ");
        // Parent the dragged object as a child of the drop zone container
        draggableItem.transform.SetParent(transform);
        // Set its sibling index based on the current position of the pseudo-object
        draggableItem.transform.SetSiblingIndex(pseudoObject.GetSiblingIndex());

        // Hide the pseudo-object
        pseudoObject.gameObject.SetActive(false);
    }
}
