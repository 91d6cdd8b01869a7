using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A field cell that can be dragged from the home grid into the drop zone, turning vertical inside
/// it.
/// </summary>
public class UIDraggableCSVItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public FileCreationCSVDataValue targetValue;

    // Set upon display
    [SerializeField] private UICSVDragController dragControl;
    [SerializeField] private Button removeButton; // We use this for disabling the data usage
    [SerializeField] private TMP_Text written; // Our field name
    [SerializeField] public RectTransform self; // Self reference
    [SerializeField] public RectTransform rotorPoint; // Point we want to rotate things around so our end point is smooth
    [SerializeField] private Transform home;
    [SerializeField] private Transform dragPoint;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private GridLayoutGroup gridGroup;

    // Reference to where we are currently
    public UIOutputDropZone currentDropZone;

    // Flag to keep track if dragging is happening
    private bool isDragging = false;

    // Offset from the cursor to maintain consistent drag experience
    [SerializeField] private Vector3 offset;

    /// <summary>
    /// Turning raycasts off lets drop zones beneath receive pointer events while another cell is
    /// dragged.
    /// </summary>
    public void SetInteractivty(bool enable)
    {
        canvasGroup.blocksRaycasts = enable;
    }

    public void Set(UICSVDragController dragController, FileCreationCSVDataValue value, Transform home,
        Transform dragPoint, GridLayoutGroup g)
    {
        dragControl = dragController;
        written.text = value.humanReadable;
        this.home = home;
        this.dragPoint = dragPoint;
        this.gridGroup = g;
        this.targetValue = value;
    }

    // This is called when we first press down.
    public void OnPointerDown(PointerEventData eventData)
    {
        isDragging = false; // Reset when pressing down
        dragControl.UpdateInteractivyOfCellsInOperation(false);
        self.SetParent(dragPoint);
        canvasGroup.alpha = 0.6f;
        canvasGroup.blocksRaycasts = false;
        MoveItemWithMouse(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        MoveItemWithMouse(eventData);

        // Trigger the drop zone to update its pseudo-object based on our position
        if (currentDropZone != null)
        {
            currentDropZone.UpdatePseudoObjectPosition(eventData, this);
        }
    }

    /// <summary>
    /// Handles a press and release with no drag; after a real drag OnEndDrag does the drop and
    /// isDragging stays true here.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("On pointerup" + isDragging);
        // This is where the logic for if we made it one the element
        // We know we did this in a release action, not an end drag action.
        if (isDragging == false)
        {
            HandleDropLogic(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // This is where the logic for if we actually dragged the object
        HandleDropLogic(eventData);
    }

    // Operations for when we're actually placing our cell in the drop zone
    private void HandleDropLogic(PointerEventData eventData)
    {
        // If we’re over a drop zone, have it handle where things go.
        if (currentDropZone != null)
        {
            // Cells in the zone are 40 wide, matching the 40 unit slot width used by the drop
            // zone's index maths.
            self.sizeDelta = new Vector2(40, 200);
            rotorPoint.anchoredPosition = new Vector3(40, 0, 0);
            currentDropZone.TakePlaceOfPseudo(this);
        }
        else // Return to home position
        {
            transform.SetParent(home);
            transform.localPosition = Vector3.zero;
            // Back at home the cell lies flat at 200 by 40 with its rotation pivot at the origin.
            self.sizeDelta = new Vector2(200, 40);
            rotorPoint.anchoredPosition = new Vector3(0, 0, 0);
        }

        // Reset the visual state
        canvasGroup.alpha = 1f;
        canvasGroup.blocksRaycasts = true;
        dragControl.UpdateInteractivyOfCellsInOperation(true);

        isDragging = false;
        Debug.Log("At end");
    }

    // This function calculates the correct position for the item as it is dragged.
    private void MoveItemWithMouse(PointerEventData eventData)
    {
        // This will store the global point in the world that corresponds to the screen position of the cursor.
        Vector3 worldMousePosition;

        // Convert the screen position of the mouse to a global position in the world space.
        // The last parameter (out) will hold the result.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(
            (RectTransform)transform,
            eventData.position,
            eventData.pressEventCamera,
            out worldMousePosition
        );

        // Set the position of this GameObject's RectTransform to the global mouse position, but add the offset
        // This ensures that the item doesn't 'jump' to the center of the cursor, instead it keeps its relative position to the point where the dragging started.
        transform.position = worldMousePosition + offset;
    }


    /// <summary>
    /// Rotates the label by -90 degrees inside the zone, shifting the pivot 40 units so the turned
    /// cell stays in its slot.
    /// </summary>
    internal void EnteredDropZone(bool entered, UIOutputDropZone zone)
    {

        if (entered)
        {
            // We've entered the drop zone
            currentDropZone = zone;
            // figure out our rotation.
            rotorPoint.transform.rotation = Quaternion.Euler(0,0,-90);
            rotorPoint.anchoredPosition = new Vector3(40, 0, 0);
        }
        else
        {
            currentDropZone = null;
            rotorPoint.transform.rotation = Quaternion.Euler(0,0,0);
            rotorPoint.anchoredPosition = Vector3.zero;
        }
    }
}
