using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

// https://forum.unity.com/threads/simple-drag-and-drop-ui-element-script.497496/
public class DropZone : MonoBehaviour, IDropHandler {

    [SerializeField] ScrollRect scrollView;

    void Awake() {
        // Falls back to the nearest ScrollRect above this object when none is assigned.
        if (scrollView == null)
            scrollView = GetComponentInParent<ScrollRect>();
    }

    /// <summary>
    /// Only objects carrying MoveableDraggableUI are handled; other drops are logged and ignored.
    /// </summary>
    public void OnDrop(PointerEventData eventData) {
        MoveableDraggableUI d = eventData.pointerDrag.GetComponent<MoveableDraggableUI>();
        Debug.Log("Drop");
        if (d != null) {
            // Index is computed before EndDrag so it reflects the drop position.
            int newIndex = GetNewIndex(d.GetComponent<RectTransform>());
            d.EndDrag(eventData);
            // has been dropped in new container
            if (d.startingPoint != scrollView.content) {
                d.transform.SetParent(scrollView.content);
                d.LayoutGroup = GetComponentInParent<VerticalLayoutGroup>();
            } else { 
                // moved within same container
                d.transform.SetSiblingIndex(newIndex);
            }

            // Re-enables layout after the drop so the list re-stacks; in the cross-container case
            // this is the new parent's layout group.
            d.LayoutGroup.enabled = true;
        }
    }

    /// <summary>
    /// Returns the first child whose y is below the dragged item; if none is lower, the index is
    /// the end of the content.
    /// </summary>
    int GetNewIndex(RectTransform target) {
        int newIndex = scrollView.content.transform.childCount;

        // Scans this transform's children while the default count uses the scroll content, so both
        // must be the same list for the index to line up.
        for (int i = 0; i < transform.childCount; i++) {
            if (target.position.y > transform.GetChild(i).position.y) {
                newIndex = i;
                break;
            }
        }
        return newIndex;
    }
}
