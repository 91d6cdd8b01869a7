// Stand-in for OSA's SimpleDataHelper (Com.TheFallenGames.OSA.DataHelpers): the item list that tells its
// adapter what changed.
using System.Collections.Generic;
using Com.TheFallenGames.OSA.Core;
using UnityEngine;

namespace Com.TheFallenGames.OSA.DataHelpers
{
    public class SimpleDataHelper<T>
    {
        readonly IOSA adapter;
        readonly bool debugLogs;
        readonly List<T> list = new List<T>();

        public SimpleDataHelper(IOSA adapter, bool debugLogs = false) { this.adapter = adapter; this.debugLogs = debugLogs; }

        public int Count => list.Count;
        public T this[int index] => list[index];

        public void InsertItems(int index, IList<T> models)
        {
            list.InsertRange(index, models);
            Log($"insert {models.Count} at {index}");
            adapter.InsertItems(index, models.Count);
        }

        public void InsertItemsAtEnd(IList<T> models) => InsertItems(list.Count, models);

        public void RemoveItems(int index, int count)
        {
            list.RemoveRange(index, count);
            Log($"remove {count} at {index}");
            adapter.RemoveItems(index, count);
        }

        public void ResetItems(IList<T> models)
        {
            list.Clear();
            list.AddRange(models);
            Log($"reset to {models.Count}");
            adapter.ResetItems(list.Count);
        }

        void Log(string what) { if (debugLogs) Debug.Log($"SimpleDataHelper<{typeof(T).Name}>: {what}, now {list.Count} items"); }
    }
}
