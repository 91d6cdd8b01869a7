using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TaskCell : MonoBehaviour
{
    public Button button;

    /// <summary>
    /// Runs in the editor when the component is added or reset, filling button automatically.
    /// </summary>
    public virtual void Reset()
    {
        button = GetComponent<Button>();
        if(button == null)
        {
            gameObject.AddComponent<Button>();
        }
        button = GetComponent<Button>();
    }
}

public class TaskCellText : TaskCell
{
    public TMP_Text label;

    public override void Reset()
    {
        base.Reset();
        label = GetComponentInChildren<TMP_Text>();
    }
}

public class TaskCellDropdown : TaskCell
{
    [SerializeField] public TMP_Dropdown dropdown;
}

public class TaskCellDetail : TaskCell
{
    public TMP_Text detail;
    public TMP_Text comment;
    public TMP_Text attachment;

    public void Set(TaskObject t)
    {
        detail.text = t.taskDetails;
        // A null list shows a bare "0" without the word "Comments".
        comment.text = t.comments == null ? "0" : t.comments.Count.ToString() + " Comments";
        attachment.text = t.uploadedImages == null ? "0" : t.uploadedImages.Count.ToString() + " Attachments";
    }
}

public class TaskColumn : MonoBehaviour
{
    private TaskObject givenTask;
    [SerializeField] private TaskCellText date, tag;
    [SerializeField] private TaskCellDetail detail;
    
    [SerializeField] private TaskCellDropdown assignee, status;

    private List<TaskCell> cells = new List<TaskCell>();

    private void Start()
    {
        cells.Add(date);
        cells.Add(tag);
        cells.Add(detail);
        cells.Add(assignee);
        cells.Add(status);
        // Button listeners are attached only once, in Start.
        CycleCells();
    }

    private void CycleCells()
    {
        foreach (TaskCell cell in cells)
        {
            // The lambda captures cell as it loops; with C# 5 and later foreach semantics each
            // lambda gets its own cell.
            cell.button.onClick.AddListener(() => { ClickEvent(cell); });
        }
    }

    public void Set(TaskObject t)
    {
        Debug.Log("calling set");
        givenTask = t;

        Debug.Log(false);

        date.label.text = Util.ToLocalDate(t.taskCreated,false);
        // Throws if the task's instrument cannot be found.
        tag.label.text = InspecRealm.instance.GetInstrument(t.attachedTagIdentifier).tagIdentifier;
        detail.Set(t);
        Util.Set(assignee.dropdown, InspecRealm.instance.GetUsersBelongingToUserGroup().SetToStringList(), t.taskAssignee.fullName);
        Util.Set(status.dropdown, t.taskPriorty);

        // Listeners are attached after the dropdowns are filled, so filling them does not write to
        // the task; each further Set call adds another pair.
        assignee.dropdown.onValueChanged.AddListener(UpdateAssignee);
        status.dropdown.onValueChanged.AddListener(UpdateStatus);
    }
    private void UpdateAssignee(int i)
    {
        InspecRealm.instance.CurrentRealm.Write(() =>
        {
            givenTask.taskAssignee = UserObject.GetUserData(assignee.dropdown);            
        });
        Debug.Log(givenTask.taskAssignee);

    }
    private void UpdateStatus(int i)
    {
        InspecRealm.instance.CurrentRealm.Write(() =>
        {
            givenTask.taskPriortyValue = status.dropdown.value;
        });
        Debug.Log("Task status has been set to " + givenTask.taskPriorty.ToString());
        // Requires a TaskOverviewPanel above this column; the task list is rebuilt after a
        // priority change.
        GetComponentInParent<TaskOverviewPanel>().RebuildTasks();
    }

    private void ClickEvent(TaskCell t)
    {
        Debug.Log("Click event " + t.gameObject.name);
        ContextTarget.ShowPanel<TaskCreationPanel>().Set(givenTask);
    }
}
