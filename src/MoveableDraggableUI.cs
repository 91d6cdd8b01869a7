/*
 * Lets a UI element be dragged out of a vertical list and dropped somewhere else. When a drag
 * starts, it records its parent and turns off its image raycasting, the parent list's layout and
 * its sorting group. It then moves under the drop zone singleton's RectTransform and follows the
 * pointer. When the drag ends under the drop zone, it goes back to the recorded parent and turns
 * those parts back on; otherwise the event goes to a DropZone above the recorded parent.
 * MoveableDraggableUIDropZone.instance must be set before any drag starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using DG.Tweening;

public class MoveableDraggableUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private ContentSizeFitter _contentSizeFitter;
    [SerializeField]
    public ContentSizeFitter ContentSizeFitter
    {
        get
        {
            // Searches from this object upward on every read and overwrites the cached field each
            // time.
            _contentSizeFitter = GetComponentInParent<ContentSizeFitter>();
            return _contentSizeFitter;
        }
    }

    [SerializeField] Image i;
    [SerializeField] SortingGroup sortGroup;
    [SerializeField] RectTransform self;
    public Transform startingPoint;
    [SerializeField]public VerticalLayoutGroup layoutGroup;

    public VerticalLayoutGroup LayoutGroup
    {
        set => layoutGroup = value;
        get => layoutGroup;
    }

    public void Set(VerticalLayoutGroup g)
    {
        layoutGroup = g;
    }
    
    public static MoveableDraggableUI lastHeld;
    public static MoveableDraggableUI currentlyHeld;
    
    int openingIndex;
    public void OnBeginDrag(PointerEventData eventData)
    {
        // currentlyHeld is static, so one item is tracked at a time across all instances.
        currentlyHeld = this;
        startingPoint = transform.parent;
        // This must run before the reparent below, so that SetState(false) finds the
        // VerticalLayoutGroup of the list being left. Turning off raycastTarget lets pointer
        // events reach whatever lies under the dragged item.
        SetState(false);

        openingIndex = transform.GetSiblingIndex();
        
        self.SetParent(MoveableDraggableUIDropZone.instance.self);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Assigns the screen-space pointer position as the world position, which tracks the
        // pointer on a screen-space overlay canvas.
        transform.position = eventData.position;
    }

    public void EndDrag(PointerEventData eventData)
    {
        LayoutGroup.enabled = true;
        
        SetState(true);
    }

    public void SetState(bool enableTarget)
    {
        if (enableTarget == false)
        {
            // Only the disable path refreshes layoutGroup, so enabling later reuses the group
            // found when the drag began.
            layoutGroup = GetComponentInParent<VerticalLayoutGroup>();
        }

        i.raycastTarget = enableTarget;
        layoutGroup.enabled = enableTarget;
        sortGroup.enabled = enableTarget;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Still being under the drop zone means nothing reparented the item during the drop, so it
        // returns to its recorded parent.
        if (transform.parent == MoveableDraggableUIDropZone.instance.transform)
        {
            transform.SetParent(startingPoint.transform);
            SetState(true);
        }
        else
        {
            // Otherwise the event is handed to a DropZone found from the original parent upward,
            // if there is one.
            var dropZone = startingPoint.GetComponentInParent<DropZone>();
            if (dropZone != null)
            {
                dropZone.OnDrop(eventData);
            }
        }
    }
}
