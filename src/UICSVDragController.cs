using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds draggable field cells in a home grid and reads or restores which ones sit in the drop
/// zone.
/// </summary>
public class UICSVDragController : SerializedMonoBehaviour
{
    [SerializeField] private UIDraggableCSVItem csvItem;
    [SerializeField] private Transform home;
    [SerializeField] private Transform dragPoint; // Provides us a layer to go over everything 
    [SerializeField] private GridLayoutGroup gridGroup;
    [SerializeField] private UIOutputDropZone dropZone;

    //  Data sets that are available to us. If we add more we only need to add them to this dictionary with a new ExportType key.
    public Dictionary<UICSVCelloutput.ExportTypes, List<FileCreationCSVDataValue>> csvCells;

    // Actual cells built uip
    // Contains references so we can rebuild
    public List<UIDraggableCSVItem> cellsInOperation;

    /// <summary>
    /// Each cell's field is tagged "NotInUse" or "InUse"; in-use items follow drop zone child
    /// order, which is the export column order.
    /// </summary>
    public List<DefinitionItem> GetDefinitionItems()
    {
        List<DefinitionItem> toReturn = new List<DefinitionItem>();

        var notInUse = home.GetComponentsInChildren<UIDraggableCSVItem>();
        var inUse = dropZone.GetComponentsInChildren<UIDraggableCSVItem>();

        foreach (var item in notInUse)
        {
            toReturn.Add(new DefinitionItem(item.targetValue.fieldValue, "NotInUse"));
        }

        foreach (var item in inUse)
        {
            toReturn.Add(new DefinitionItem(item.targetValue.fieldValue, "InUse"));
        }

        return toReturn;
    }

    /// <summary>
    /// Restores a saved layout by field name; unnamed or unknown entries are ignored and any value
    /// other than "NotInUse" counts as in use.
    /// </summary>
    public void SetLayup(IList<ProjectDefinitionItem> loadedupMakeup)
    {
        foreach (var item in loadedupMakeup)
        {
            foreach (var itemInOperation in cellsInOperation)
            {
                if (item.name == itemInOperation.targetValue.fieldValue)
                {
                    if (item.value == "NotInUse")
                    {
                        // Reset go back into home
                        itemInOperation.transform.SetParent(home);
                        itemInOperation.transform.localPosition = Vector3.zero;
                        
                        // Treat like we popped out of the zone
                        itemInOperation.EnteredDropZone(false, null);
                    }
                    else
                    {
                        // Reset into dropzone
                        itemInOperation.transform.SetParent(dropZone.transform);
                        itemInOperation.transform.localPosition = Vector3.zero;
                        
                        // Treat just for our pivot logic
                        itemInOperation.EnteredDropZone(true, dropZone);
                        // Swaps to the 40 by 200 size that HandleDropLogic gives cells dropped in
                        // the zone.
                        itemInOperation.self.sizeDelta = new Vector2(40, 200);
                        itemInOperation.rotorPoint.anchoredPosition = new Vector3(40, 0, 0);
                    }
                }
            }
        }
    }

    private void DisableAllDataItems(bool disableAll)
    {
        foreach (var item in csvCells[UICSVCelloutput.ExportTypes.instrumentObject])
        {
            item.isEnabled = !disableAll;
        }
    }

    /// <summary>
    /// Whilst using we don't want to alter the cells.
    /// </summary>
    /// <param name="interactable"></param>
    public void UpdateInteractivyOfCellsInOperation(bool interactable)
    {
        foreach (var item in cellsInOperation)
        {
            item.SetInteractivty(interactable);
        }
    }

    /// <summary>
    /// Puts all our items back into the home area
    /// </summary>
    public void MakeFresh()
    {
        // Only reparents; rotation, size and drop zone state of each cell stay as they were.
        foreach (var item in cellsInOperation)
        {
            item.transform.SetParent(home);
        }
    }

    /// <summary>
    /// Destroys home's children and the current cells, then spawns one cell per enabled field;
    /// cellsInOperation is rebuilt on each call.
    /// </summary>
    public void CreateSet()
    {
        MakeFresh();
        cellsInOperation.Clear();
        Util.DestroyChildren(home, false);
        
        //  Check enabled state of our items
        foreach (var item in csvCells[UICSVCelloutput.ExportTypes.instrumentObject])
        {
            if (item.isEnabled)
            {
                // If it's enabled spawn it.
                var o = Instantiate(csvItem, home);
                o.Set(this, item, home, dragPoint, gridGroup);
                cellsInOperation.Add(o);
            }
        }
        
        ForceLayoutRebuild();
    }
    
    
    private void ForceLayoutRebuild()
    {
        // Find the RectTransform component associated with the content container
        var contentContainerRectTransform = home.GetComponent<RectTransform>();

        // Check that the content container RectTransform is not null before calling ForceRebuildLayoutImmediate
        if (contentContainerRectTransform != null)
        {
            // Force an immediate rebuild of the content container's layout
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentContainerRectTransform);
        }
    }
}
