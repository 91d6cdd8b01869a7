using UnityEngine;

/// <summary>
/// One task group: the header shows with at least one task, otherwise the empty-list note shows.
/// </summary>
public class TaskGroupset : MonoBehaviour
{
    [SerializeField] private Transform header;
    [SerializeField] private Transform buildPoint;
    [SerializeField] private Transform zeroListComment;
    [SerializeField] private TaskColumn column;

    public void SetFresh()
    {
        // Clears existing columns; the caller is expected to call SetTask for each task afterward.
        header.gameObject.SetActive(false);
        zeroListComment.gameObject.SetActive(true);
        Util.DestroyChildren(buildPoint);
    }

    public void SetTask(TaskObject t)
    {
        zeroListComment.gameObject.SetActive(false);
        header.gameObject.SetActive(true);
        TaskColumn col = Instantiate(column, buildPoint);
        col.Set(t);
    }

  
}
