using Realms;
using System.Collections.Generic;
using UnityEngine;


public class TaskOverviewPanel : UIPanel
{
    public enum TaskPriorty
    {
        /// <summary>
        /// Order matters: urgent is 0, upcoming 1, archived 2, matching the int stored on each
        /// task.
        /// </summary>
        urgent, upcoming, archived
    }

    [SerializeField] ContextUserButton contextUserButton;

    [SerializeField] RectTransform self;

    public Dictionary<TaskPriorty, TaskGroupset> taskGroupsetsByPriorty;

    [SerializeField] ShutProgressUI shut;

    public override void OnOpen()
    {
        base.OnOpen();
        BuildOutCurrentTasks();
        contextUserButton.Refresh();
        shut.UpdateUI();
    }


    public void RebuildTasks()
    {
        BuildOutCurrentTasks();
        Debug.Log($"Rebuild triggered");
    }

    void BuildOutCurrentTasks()
    {
        // Every group is reset before refilling, so rebuilding does not duplicate tasks already
        // shown.
        foreach(var v in taskGroupsetsByPriorty)
        {
            v.Value.SetFresh();
        }

        List<TaskObject> tasks = InspecRealm.instance.GetTaskObjects();
        Debug.Log($"Task count: {tasks.Count}");
        foreach(TaskObject taskObject in tasks)
        {
            Debug.Log($" > {taskObject.taskPriorty}");
            // The indexer throws if a stored priority has no entry in taskGroupsetsByPriorty, for
            // example a value outside the enum.
            taskGroupsetsByPriorty[taskObject.taskPriorty].SetTask(taskObject);
        }

        // Layout is forced after all groups are filled so sizes reflect the new task count in this
        // frame.
        self.ForceUpdateRectTransforms();
        Canvas.ForceUpdateCanvases();
    }
}
