using System.Collections;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopupPanel : MonoBehaviour
{
    [SerializeField]
    private TMP_Text title;            // The title text field
    [SerializeField]
    private TMP_Text content;          // The content text field
    [SerializeField]
    private CanvasGroup canvas;
    [SerializeField]
    private string actionOutcomeColorPositive;
    [SerializeField]
    private string actionOutcomeColorNegative;
    [SerializeField]
    private string actionOutcomeColorClose;
    public Button breakCaseReplay;
    public Button closeWindowButton;

    // Called when the component is made active
    void OnEnable()
    {
        // Listener is added on every enable and removed on disable, so it is never added twice.
        closeWindowButton.onClick.AddListener(() => { Show(false); });
        Show(false);
    }
    void OnDisable()
    {
        closeWindowButton.onClick.RemoveAllListeners();
    }
    public void Show(bool show)
    {
        Util.EnableCanvasGroup(canvas, show);
        // Every show or hide hides the retry button until a failed check shows it again.
        if (breakCaseReplay)
        {
            breakCaseReplay.gameObject.SetActive(false);
        }
        if (show && Application.isPlaying)
        {
            // Stylish punch tween effect when the panel is shown, but only in play mode
            transform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 1, 0);  // Punch the panel with a little scale effect
        }
    }
    public void Set(UIPanel panel)
    {

        Show(true);
        StartCoroutine(SetSequence(panel));
    }
    IEnumerator SetSequence(UIPanel panel)
    {
        // Text reveals character by character; the visible count starts at zero.
        title.text = "Infomation - " + panel.gameObject.name;
        content.text = "";
        content.maxVisibleCharacters = 0;
        bool breakCase = false;
        foreach (var item in panel.popupDetail.infomation)
        {
            var boolActionOutcome = new Tuple<bool, Action>(true, null);
            if (item is PopupMessageDataCopy)
            {
                content.text += item.copy;
            }
            else if (item is PopupMessageDataBooleanQuery)
            {
                var castedItem = (PopupMessageDataBooleanQuery)item;
                boolActionOutcome = castedItem.actionTarget.Query(castedItem.actionQuery);
                // The colour strings wrap the chosen copy as rich-text tags opened and closed
                // around it.
                content.text += boolActionOutcome.Item1 ? actionOutcomeColorPositive : actionOutcomeColorNegative;
                content.text += boolActionOutcome.Item1 ? castedItem.copy : castedItem.negativeOutcomeCopy;
                content.text += actionOutcomeColorClose;
                if (boolActionOutcome.Item1 == false)
                {
                    breakCase = true;
                }
            }
            content.text += "\n\n";
            // Waits a frame so textInfo.characterCount reflects the newly appended text.
            yield return new WaitForEndOfFrame();
            while (content.maxVisibleCharacters <= content.textInfo.characterCount)
            {
                content.maxVisibleCharacters++;
                yield return new WaitForEndOfFrame();
            }
            // Stops at the first failed check; later entries are not shown.
            if (breakCase)
            {

                // Old listeners are cleared so replays do not stack handlers.
                breakCaseReplay.onClick.RemoveAllListeners();
                breakCaseReplay.gameObject.SetActive(true);
                if (boolActionOutcome != null)
                {
                    breakCaseReplay.onClick.AddListener(() => { boolActionOutcome.Item2?.Invoke(); });
                }
                // Retry runs the offered action, then restarts the whole sequence from the start.
                breakCaseReplay.onClick.AddListener(() => { Set(panel); });
                breakCaseReplay.onClick.AddListener(() => { breakCaseReplay.gameObject.SetActive(false); });
                break;
            }
        }

    }
    void Query()
    {
        var startPointer = content.maxVisibleCharacters;
        Debug.LogError(startPointer.ToString() + "<" + content.textInfo.characterCount.ToString());
        while (content.maxVisibleCharacters <= content.textInfo.characterCount)
        {
            content.maxVisibleCharacters++;
        }
    }
}
