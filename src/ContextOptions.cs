using System.Collections; using System.Threading;
 using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Sirenix.OdinInspector;

/// <summary>
/// Shows or hides the toolbar's context items for the active panel and routes their clicks to
/// ContextTarget.
/// </summary>
public class ContextOptions : SerializedMonoBehaviour
{

    [SerializeField]
    public ContextFramingWindow framingWindow;
    public ContextTarget contextTarget;
    public PopupPanel popupPanel;
    /// <summary>
    /// Keyed by option, so each option maps to at most one item; Gather skips later duplicates.
    /// </summary>
    public Dictionary<ContextOption, ContextBase> ContextsOptionsByBase = new Dictionary<ContextOption, ContextBase>();

    private List<KeyValuePair<ContextButton, UnityEngine.Events.UnityAction>> addedListeners = new List<KeyValuePair<ContextButton, UnityEngine.Events.UnityAction>>();

    /// <summary>
    /// A listener is added on every enable and removed again in OnDisable, so each click makes one
    /// ContextSelect call.
    /// </summary>
    private void OnEnable()
    {
        foreach (KeyValuePair<ContextOption, ContextBase> item in ContextsOptionsByBase)
        {
            if (item.Value is ContextButton)
            {
                ContextButton buttonItem = (ContextButton)item.Value;
                UnityEngine.Events.UnityAction action = () =>
                {
                    contextTarget.ContextSelect(item.Key);
                };
                buttonItem.button.onClick.AddListener(action);
                addedListeners.Add(new KeyValuePair<ContextButton, UnityEngine.Events.UnityAction>(buttonItem, action));
            }
        }
    }

 
    private void OnDisable()
    {
        foreach (KeyValuePair<ContextButton, UnityEngine.Events.UnityAction> pair in addedListeners)
        {
            pair.Key.button.onClick.RemoveListener(pair.Value);
        }
        addedListeners.Clear();
    }


    /// <summary>
    /// Rebuilds the map in the editor whenever the inspector changes; Gather only adds missing
    /// keys, so existing entries are kept.
    /// </summary>
    private void OnValidate()
    {
        this.Gather();
    }

    /// <summary>
    /// Values are stored by position in serialized data, so new members go at the end and existing
    /// ones keep their place, including the _defunct slot.
    /// </summary>
    public enum ContextOption
    {
        CloseWindow,
        DiscardChanges,
        SaveChanges,
        Connection,
        CreateAccount,
        SearchWindow,
        SearchContext,
        _defunct,
        ScanQRCode,
        BulkFileManager,
        SendPayload,
        LogOut,
        ShowPopupHelp,
        SettingsPanel,
        ViewPDFPanel,
        Finalize,
        Tasks,
        Search,
        User,
        EditContext,
        Home,
        Delete,
        Attach,
        Back,
        BackToViewMode,
        ClearLinkingID,
    }





    [System.Serializable]
    public class ContextOptionAvailablility
    {
        public enum Availability
        {
            always,
            desktop,
            mobile,
            not
        }

        /// <summary>
        /// New entries start as not, so an option stays hidden until a platform is chosen.
        /// </summary>
        public ContextOptionAvailablility(ContextOption c)
        {
            contextOption = c;
            availability = Availability.not;
        }

        public ContextOption contextOption;

        public Availability availability;

        public bool available
        {
            get
            {
                // always shows on every build; desktop and mobile show only on the matching build;
                // not never shows.
                return (!Constants.mobileBuild && availability == Availability.desktop) || (Constants.mobileBuild && availability == Availability.mobile) || availability == Availability.always;
            }
        }


    }


    /// <summary>
    /// A panel's one-shot override wins only when it carries a non-empty title; otherwise the
    /// panel's own title and options are used.
    /// </summary>
    public void Set(UIPanel p)
    {

        if (p.overrideContext != null && !string.IsNullOrEmpty(p.overrideContext.overrideTitle))
        {
            HandleOverrideContext(p);
        }
        else
        {
            HandleRegularContext(p);
        }
    }

    public void Set(List<ContextOptionAvailablility> e)
    {
        UpdateContextOptions(e);
    }

    /// <summary>
    /// Everything is hidden first, so any option absent from the list ends up hidden.
    /// </summary>
    private void UpdateContextOptions(List<ContextOptionAvailablility> options)
    {
        DeactivateAllContextOptions();
        foreach (var item in options)
        {
            UpdateContextOptionAvailability(item);
        }
    }

    private void DeactivateAllContextOptions()
    {
        foreach (var item in ContextsOptionsByBase)
        {
            item.Value.gameObject.SetActive(false);
        }
    }

    private void HandleOverrideContext(UIPanel p)
    {
        Debug.Log("Calling handle override context");
        // The override always passes true as the third argument, unlike the regular path, which
        // passes false for login panels.
        framingWindow.systemState.SetModalValue(p.overrideContext.overrideTitle, p.popupDetail != null, true);
        UpdateContextOptions(p.overrideContext.availableOptions);

        // Photo-taking mode is switched on only for this exact title and only when the panel is a
        // ScanQRPanel.
        if (p.overrideContext.overrideTitle == "ATTACH PHOTO")
        {
            ScanQRPanel panel = p as ScanQRPanel;

            if(panel != null)
            {
                panel.takingPhotosMode = true;
            }
        }
       

        // Cleared after use, so the next Set on this panel falls back to the regular context.
        p.overrideContext = null; // consumed
        Debug.Log("Override context absorbed");
    }

    private void HandleRegularContext(UIPanel p)
    {

        // Exact type match, so subclasses of LoginPanel or CreateAccountPanel are not treated as
        // login panels.
        bool loginPanelActive = p.GetType() == typeof(LoginPanel) || p.GetType() == typeof(CreateAccountPanel);

        framingWindow.systemState.SetModalValue(p.ModalTitle, p.popupDetail != null, !loginPanelActive);
        UpdateContextOptions(p.contextOptions);
    }

    private void UpdateContextOptionAvailability(ContextOptionAvailablility item)
    {
        // Options with no matching child item are ignored instead of throwing.
        if (ContextsOptionsByBase.ContainsKey(item.contextOption))
        {
            ContextsOptionsByBase[item.contextOption].SetActive(item.available);
        }
    }

    private void SetContextOptionActiveAndEnabled(ContextOption option, bool isActive)
    {
        ContextsOptionsByBase[option].SetActive(isActive);
    }

    /// <summary>
    /// Throws KeyNotFoundException if no item was gathered for the option.
    /// </summary>
    public void UpdateContextButtonWithCustomParameter(ContextOption option, int parameter)
    {
        ContextsOptionsByBase[option].TakeParameter(parameter);
    }


}

[System.Serializable]
public class ContextOptionData
{
    public string title;
    public Sprite icon;
}
