using Sirenix.Serialization;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Builds the editable calibration grid; x counts shard columns across all points, y counts bridge
/// rows within a point.
/// </summary>
public class CalibrationInputSet : MonoBehaviour
{
    [SerializeField] private CanvasGroup calibrationCanvas;
    [SerializeField] private CalibrationPointController pointController;
    [SerializeField] private CalibrationPoint point;
    [SerializeField] Transform creationPoint;
    [SerializeField] List<CalibrationElement> calibrationPoints = new List<CalibrationElement>();
    public int dimensionsX;
    /// <summary>
    /// Row count comes from the first CalibrationPoint found in the children, so all points are
    /// expected to hold the same number of rows.
    /// </summary>
    public int dimensionsY => GetComponentInChildren<CalibrationPoint>().childCount;
    public delegate void RowUpdate(bool add, int index);
    /// <summary>
    /// Static and shared by every instance, so one add or remove reaches every subscribed grid at
    /// once.
    /// </summary>
    public static RowUpdate onRowUpdate = (add, index) => { };
    public InputTablePresetValues[,] inputValues;

    private void OnEnable()
    {
        // Subscribes on every enable; OnDisable removes the handler again.
        onRowUpdate += UpdateColumn;
    }

    private void OnDisable()
    {
        onRowUpdate -= UpdateColumn;
    }

    void UpdateColumn(bool add, int index)
    {
        foreach (CalibrationElement point in calibrationPoints)
        {
            if (add) point.AddIndex(index);
            else point.RemoveIndex(index);
        }
    }

    /// <summary>
    /// Finds which point owns column x by accumulating bridge widths; e.g. widths 2 and 3 put x=3
    /// in the second point at local column 1.
    /// </summary>
    public void SetPosition(int x, int y, InputTablePresetValues value)
    {
        int oldX = 0;

        foreach (CalibrationPoint component in creationPoint.GetComponentsInChildren<CalibrationPoint>())
        {

            CalibrationPointBridge bridge = component.GetComponentInChildren<CalibrationPointBridge>();

            if (x <= bridge.width + oldX)
            {
                for (int i = oldX; i < bridge.width + oldX; i++)
                {
                    if (i == x)
                    {
                        component.GetComponentsInChildren<CalibrationPointBridge>()[y].GetComponentsInChildren<CalibrationPointShard>()[i - oldX].Set(value);
                    }
                }
            }

            oldX += bridge.width;
        }

    }

    /// <summary>
    /// Same column walk as SetPosition; returns null when x lies beyond the total width.
    /// </summary>
    public CalibrationPointShard GetPosition(int x, int y)
    {
        int oldX = 0;

        foreach (CalibrationPoint component in creationPoint.GetComponentsInChildren<CalibrationPoint>())
        {

            CalibrationPointBridge bridge = component.GetComponentInChildren<CalibrationPointBridge>();

            if (x <= bridge.width + oldX)
            {
                for (int i = oldX; i < bridge.width + oldX; i++)
                {
                    if (i == x)
                    {
                        return component.GetComponentsInChildren<CalibrationPointBridge>()[y].GetComponentsInChildren<CalibrationPointShard>()[i - oldX];
                    }
                }
            }

            oldX += bridge.width;
        }
        return null;
    }

    void UpdateCanvases()
    {
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Array size comes from dimensionsX and the current row count, so dimensionsX must equal the
    /// summed point widths or indexing overflows.
    /// </summary>
    public InputTablePresetValues[,] ReadValues()
    {
        int xDimensions = creationPoint.GetComponentInChildren<CalibrationPoint>().bridges.Count;

        InputTablePresetValues[,] values = new InputTablePresetValues[dimensionsX, dimensionsY];

        int x = 0;
        int y = 0;

        foreach (CalibrationPoint component in creationPoint.GetComponentsInChildren<CalibrationPoint>())
        {
            foreach (CalibrationPointBridge bridge in component.bridges)
            {
                CalibrationPointShard[] shards = bridge.GetComponentsInChildren<CalibrationPointShard>();
                int i = 0;
                foreach (CalibrationPointShard shard in shards)
                {
                    values[x + i, y] = shard.GetAsInputValue();
                    i++;
                }
                y++;
            }
            y = 0;
            // Column offset advances by the point's flexibleWidth, which therefore has to match
            // the number of shards in each of its bridges.
            x += (int)component.self.flexibleWidth;
        }

        inputValues = values;
        return inputValues;
    }

}
