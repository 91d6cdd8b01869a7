/*
 * Makes one UIPanel the shown one by passing true to its EditorTimeShow and false to every other
 * UIPanel on active objects below this one.
 */
using UnityEngine;

public class PanelController : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    public void ShowPanel(UIPanel panel)
    {
        var panels = GetComponentsInChildren<UIPanel>();

        foreach (var p in panels)
        {
            p.EditorTimeShow(p == panel);
        }
    }
}
