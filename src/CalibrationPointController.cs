using Newtonsoft.Json.Bson;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Column of per-row remove buttons kept in step with the grid rows.
/// </summary>
public class CalibrationPointController : CalibrationElement
{
    [SerializeField] Button addField;
    [SerializeField] private CalibrationPointControllerRemoveField removeField;
    [SerializeField] LayoutElement buildPoint;

    List<CalibrationPointControllerRemoveField> collectionset = new List<CalibrationPointControllerRemoveField>();
    [SerializeField] CalibrationInputSet inputSet;

    private void OnDestroy()
    {

    }

    public override void AddIndex(int indexPoint)
    {
        base.AddIndex(indexPoint);
        CalibrationPointControllerRemoveField field = Instantiate(removeField, buildPoint.transform);
        field.Set(this);
        collectionset.Add(field);
        UpdateHeight();
    }

    public override void RemoveIndex(int indexPoint)
    {
        base.RemoveIndex(indexPoint);
        // Button at a given index must line up with the grid row of that index, since both lists
        // are removed by position.
        Destroy(collectionset[indexPoint].gameObject);
        collectionset.RemoveAt(indexPoint);
        UpdateHeight();
    }

    void UpdateHeight()
    {
        buildPoint.flexibleHeight = (float)(collectionset.Count + 1);
    }

    public void AddRow()
    {
        Debug.LogError("Clicked");
        // New rows are always announced at index 0, but CalibrationPoint appends the clone at the
        // end.
        CalibrationInputSet.onRowUpdate(true, 0);
    }

    public void Set(CalibrationInputSet inputSet, int numberOfFields)
    {
        this.inputSet = inputSet;

        // Clears existing children, but collectionset is not cleared, so a second Set leaves
        // destroyed entries in the list.
        Util.DestroyChildren(buildPoint.gameObject);

        Debug.LogError("number of fields " + numberOfFields);

        for (int i = 0; i < numberOfFields; i++)
        {
            CalibrationPointControllerRemoveField field = Instantiate(removeField, buildPoint.transform);

            field.Set(this);

            collectionset.Add(field);
        }

        UpdateHeight();
    }

    internal void DeleteRow(int indexValue)
    {
        Debug.LogError("calling delete on " + indexValue);
        CalibrationInputSet.onRowUpdate(false, indexValue);
    }
}
