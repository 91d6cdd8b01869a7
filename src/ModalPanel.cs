/*
 * Single two-button dialog reached through the static instance, which the most recently enabled
 * panel claims while hiding itself. ShowModal fills in the texts, replaces the button listeners
 * and shows the canvas. Each button runs its action and then hides the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ModalPanel : MonoBehaviour {
    [SerializeField] private TMP_Text mainContent, leftBox, rightBox;
    [SerializeField] private CanvasGroup canvas;

    [SerializeField] private Button leftButton, rightButton;
    public delegate void ButtonPress(bool leftButton);

    public static ModalPanel instance;
    private void OnEnable() {
        instance = this; 
        Util.EnableCanvasGroup(canvas, false);
    }
    public void ShowModal(string content, string left, Action leftAction, string right, Action rightAction) {
        mainContent.text = content;
        leftBox.text = left;
        rightBox.text = right;
        Util.EnableCanvasGroup(canvas, true);

        // Old listeners are removed first, so actions from an earlier ShowModal do not fire again.
        leftButton.onClick.RemoveAllListeners();
        rightButton.onClick.RemoveAllListeners();
        
        leftButton.onClick.AddListener(() => leftAction());
        rightButton.onClick.AddListener(() => rightAction());
        
        leftButton.onClick.AddListener(() => HideModal());
        rightButton.onClick.AddListener(() => HideModal());

    }

    private void HideModal() {
        Util.EnableCanvasGroup(canvas, false);
    }
}
