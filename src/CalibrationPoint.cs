using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// One column group of the grid: title, subtitles and one bridge per row.
/// </summary>
public class CalibrationPoint : CalibrationElement
{
    [SerializeField] private CalibrationPointBridge calibrationBridge;
    [SerializeField] CalibrationPointShard pointShard;
    [SerializeField] public LayoutElement title, subtitle, content;
    public LayoutElement self;
    public int childCount => content.transform.childCount;
    public List<CalibrationPointBridge> bridges = new List<CalibrationPointBridge>();

    public override void AddIndex(int indexPoint)
    {
        base.AddIndex(indexPoint);
        // New rows clone the last bridge, so the bridge list must never be empty when a row is
        // added.
        CalibrationPointBridge bridge = Instantiate(bridges[bridges.Count - 1], content.transform);
        bridges.Add(bridge);
        UpdateHeight();
    }

    public override void RemoveIndex(int indexPoint)
    {
        Debug.LogError("removing " + indexPoint);
        base.RemoveIndex(indexPoint);
        Destroy(bridges[indexPoint].gameObject);
        bridges.RemoveAt(indexPoint);
        UpdateHeight();
    }

    void UpdateHeight()
    {
        // Height is one unit per row plus one for the header.
        content.flexibleHeight = (float)(bridges.Count + 1);
    }

    internal int Set(InputTemplate.InputSetTemplate s, List<InputTablePresetValues[]> acrossWays, int indexPoint)
    {
        title.flexibleHeight = subtitle.flexibleHeight = 1;
        Instantiate(pointShard, title.transform).Set(s.title, s.weighting);

        foreach (string subtitle in s.subtitles)
        {
            CalibrationPointShard subtitleShard = Instantiate(pointShard, this.subtitle.transform);
            subtitleShard.Set(CalibrationPointShard.ShardType.subtitle);
            subtitleShard.Set(subtitle);
        }

        // Row count is taken from the first preset array; every array in acrossWays must be at
        // least that long, and it needs at least weighting arrays.
        for (int i = 0; i < acrossWays[0].Length; i++)
        {
            CalibrationPointBridge b = Instantiate(calibrationBridge, content.transform);
            b.width = s.weighting;
            bridges.Add(b);
            for (int j = 0; j <= s.weighting - 1; j++)
            {
                Instantiate(pointShard, b.transform).Set(s.subtitles[j], acrossWays[j][i]);
            }
        }

        // Returns the next free column index, advanced by this point's width.
        indexPoint += s.weighting;
        UpdateHeight();
        return indexPoint;
    }
}
