using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row within a point; width is the number of shards it holds across.
/// </summary>
public class CalibrationPointBridge : MonoBehaviour
{
    public int width;
    CalibrationPointShard[] shards;

    public void SetWidth(int width)
    {
        this.width = width;
    }

    void Start()
    {
        shards = GetComponentsInChildren<CalibrationPointShard>();
        // Single-shard bridges get no edit listener.
        if (shards.Length > 1)
            foreach (CalibrationPointShard shard in shards)
                if (shard.shardType == CalibrationPointShard.ShardType.inputField)
                    shard.inputField.onEndEdit.AddListener(delegate (string e)
                    {
                        OnValueUpdated(shard, e);
                    });
    }

    void OnDestroy()
    {
        if (shards != null)
        {
            foreach (CalibrationPointShard shard in shards)
            {
                // Clears onValueChanged, while Start attached to onEndEdit, so those end-edit
                // listeners stay on the input fields.
                shard.inputField.onValueChanged.RemoveAllListeners();
            }
        }
    }

    void OnValueUpdated(CalibrationPointShard c, string e)
    {

    }
}
