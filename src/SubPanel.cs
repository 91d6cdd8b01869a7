/*
 * Base for a panel section whose visibility is driven by its CanvasGroup. Show toggles the group
 * and calls the overridable OnOpen hook when showing. SetActiveInEditor activates the parent
 * UIPanel, hides every SubPanel under it, including this one, then enables this one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class SubPanel : SerializedMonoBehaviour
{
    [SerializeField]
    public CanvasGroup canvasGroup;
    
    public bool disableVisability;

    public virtual void SetActiveInEditor()
    {
        var panel = GetComponentInParent<UIPanel>();

        panel.SetActiveInEditor();
        var otherPanel = panel.gameObject.GetComponentsInChildren<SubPanel>();

        foreach (SubPanel p in otherPanel)
            p.Show(false);

        Util.EnableCanvasGroup(canvasGroup);
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset, filling canvasGroup from the same
    /// object.
    /// </summary>
    void Reset()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public virtual void OnOpen()
    {

    }

    public virtual void Show(bool show = true)
    {
        Debug.Log("Show: " + this.gameObject.name + " " + show);
        
        Util.EnableCanvasGroup(canvasGroup, show);

        if (show)
            OnOpen();
    }
}
