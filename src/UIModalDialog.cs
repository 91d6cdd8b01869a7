using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single confirm/cancel dialog reused for every prompt; only the latest actions are kept.
/// </summary>
public class UIModalDialog : MonoBehaviour
{
    [SerializeField] private Button buttonConfirm; // Button for confirming the dialog.
    [SerializeField] private Button buttonCancel; // Button for canceling the dialog.
    [SerializeField] private TMP_Text confirmationDialog; // Text field for displaying the confirmation message.
    [SerializeField] private TMP_Text cancel; // Text field for displaying the cancellation message.
    [SerializeField] private TMP_Text confirm; // Text field for displaying the confirm message.
    [SerializeField] private LayoutElement layoutElement; // Layout element to control layout within UI.

    private Action onConfirmAction; // Action to be executed when the user confirms the dialog.
    private Action onCancelAction; // Action to be executed when the user cancels the dialog.

    private static UIModalDialog instance; // Singleton instance reference

    public static UIModalDialog Instance
    {
        get
        {
            // If no instance has been set, attempt to find one in the scene.
            if (instance == null)
            {
                // Passing true also finds the dialog while its object is inactive, which is its
                // normal hidden state.
                instance = FindObjectOfType<UIModalDialog>(true);
                // If no instance can be found, log an error.
                if (instance == null)
                {
                    Debug.LogError("No UIModalDialog instance found in the scene. Please add one to the scene.");
                }
            }

            return instance;
        }
    }

    private void Start()
    {
        // Subscribe button click events to handling methods.
        buttonCancel.onClick.AddListener(OnCancelClicked);
        buttonConfirm.onClick.AddListener(OnConfirmClicked);
    }

    /// <summary>
    /// Each call overwrites the pending actions, so a second Show before answering drops the first
    /// callbacks. The dialog must exist in the scene or Instance is null and this throws.
    /// </summary>
    public static void Show(string message, Action onConfirm, Action onCancel = null)
    {
        Debug.LogError("Calling show");
        // Set the dialog message and actions for this instance of the dialog.
        Instance.confirmationDialog.text = message;
        // Sizes the layout to the message text plus 10 units of padding.
        Instance.layoutElement.minHeight = Instance.confirmationDialog.preferredHeight + 10;
        Instance.onConfirmAction = onConfirm;
        Instance.onCancelAction = onCancel;

        // Activate the dialog gameobject to make it visible in the scene.
        Instance.gameObject.SetActive(true);
    }

    private void Check()
    {
        Debug.LogError("!  " + Instance.confirmationDialog.minHeight + " " +
                       Instance.confirmationDialog.preferredHeight);
    }

    private void OnConfirmClicked()
    {
        // The dialog closes before the action runs, so an action that calls Show again stays visible.
        CloseDialog();
        // If an action is available for confirmation, invoke it.
        onConfirmAction?.Invoke();
    }

    private void OnCancelClicked()
    {
        // If an action is available for cancellation, invoke it.
        onCancelAction?.Invoke();
        CloseDialog();
    }

    private void CloseDialog()
    {
        // Deactivate the dialog gameobject to hide it from the scene.
        gameObject.SetActive(false);
    }
}
