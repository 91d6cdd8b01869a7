using UnityEngine;
using TMPro;

public class UITagSearchOvertitle : MonoBehaviour
{
    [SerializeField] TMP_Text overTitle;
    [SerializeField] CanvasGroup canvasGroup;

    public void Show(string title)
    {
        // Text is set after enabling; both happen in the same frame so no stale title shows.
        Util.EnableCanvasGroup(canvasGroup);
        overTitle.text = title;
    }

    public void Hide()
    {
        // Hides through the canvas group so the object stays active and can be shown again.
        Util.EnableCanvasGroup(canvasGroup, false);
    }
}
