using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Every panel needs a CanvasGroup, because showing, hiding and the Showing and ActiveInEditor
/// checks all go through it.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UIPanel : SerializedMonoBehaviour
{
    [SerializeField]  [Sirenix.OdinInspector.ShowInInspector]
    public bool exclusivePanel = false;
    public bool panelDisablesSearchContextInteractivity;
    [SerializeField, ShowIf(nameof(exclusivePanel))] private bool ShowPanelDetails = true;
    public string ModalTitle = "";
    public List<SubpanelGroupSet> Subpanels = new List<SubpanelGroupSet>();

    /// <summary>
    /// Rebuilds Subpanels from the SubPanel components under this panel, skipping any with
    /// disableVisability set, so hand edits to the list do not survive OnValidate.
    /// </summary>
    private void RefreshSubpanels()
    {
        List<SubPanel> sub = GetComponentsInChildren<SubPanel>().ToList();
        Subpanels = new List<SubpanelGroupSet>();
        foreach (SubPanel panel in sub)
        {
            // Guards against the same SubPanel being listed twice.
            if (!Subpanels.Any(item => item.Subpanel == panel))
            {
                if (!panel.disableVisability)
                {
                    var p = new SubpanelGroupSet()
                    {
                        Title = panel.gameObject.name,
                        Subpanel = panel
                    };
                    Subpanels.Add(p);
                }
            }
        }
    }

    /// <summary>
    /// False when Subpanels is null or empty, so callers can index Subpanels[0] only after checking
    /// this.
    /// </summary>
    public bool ContainsSubPanels => Subpanels != null && Subpanels.Count > 0;

    [SerializeField] public UIPanelTarget panelTarget;


    public ContextTarget contextTarget;

    public class MobileViewButtons
    {
        public string title;
        public GameObject target;
    }

    public List<MobileViewButtons> mobilebuttons;

    [Sirenix.OdinInspector.ShowInInspector, Sirenix.Serialization.OdinSerializeAttribute]
    [SerializeReference]
    [SerializeField]
    [HideIf(nameof(IsSpecialPanelType))]
    public PopupMessage popupDetail;

    [SerializeField, ReadOnly] public CanvasGroup canvasGroup;

    [Serializable]
    public class OverrideContext
    {
        public string overrideTitle;
        public List<ContextOptions.ContextOptionAvailablility> availableOptions;

        public bool viewOnly = false;
        
        [Button("Build Contexts" )]
        public void BuildContexts()
        {
            Util.BuildContexts(this, true);
        }
    }

    public OverrideContext overrideContext;
    public List<ContextOptions.ContextOptionAvailablility> contextOptions;

    /// <summary>
    /// Reset runs when the component is added or reset in the editor; it adds a CanvasGroup if
    /// missing and caches it.
    /// </summary>
    private void Reset()
    {
        if (GetComponent<CanvasGroup>() == null)
        {
            gameObject.AddComponent<CanvasGroup>();
        }

        canvasGroup = GetComponent<CanvasGroup>();
    }

    private bool IncludesSystemPosition()
    {
        // Returns true only if a SearchContext entry is marked available; an empty contextOptions
        // list gives false.
        foreach (var contextOption in contextOptions)
        {
            if (contextOption.contextOption == ContextOptions.ContextOption.SearchContext && contextOption.available)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A panel counts as showing when it blocks raycasts, which Show sets together with
    /// interactable.
    /// </summary>
    public bool Showing => canvasGroup.blocksRaycasts;


    public ContextOptions controller => Constants.instance.contextOptions;

    [Button("Set As Starting Panel")]
    void SetAsStarter()
    {
        if (panelTarget != null)
        {
            panelTarget.currentPanel = this;
        }


    }

    [Button("Set Active in Editor")]
    public virtual void SetActiveInEditor()
    {
        foreach (var c in transform.parent.GetComponentsInChildren<CanvasGroup>())
        {
            c.EnableCanvasGroup(false);
        }

        canvasGroup.EnableCanvasGroup(true);
        controller.popupPanel.Show(false);
        var controllers = (ContextOptions) FindObjectOfType(typeof(ContextOptions));
        controllers.Set(this);
        controllers.contextTarget.PollForMobileButtonsOrSubpanels(this);

        // Opens the first listed subpanel, so list order decides which subpanel appears first.
        if (ContainsSubPanels)
        {
            Subpanels[0].Subpanel.Show(true);
        }
    }

    public bool ActiveInEditor => canvasGroup.interactable;

    public void ShowPopupHelp()
    {
        if (popupDetail != null)
        {
            controller.popupPanel.Set(this);
            
        } else
        {
            Debug.LogError("No popup help");
        }
    }

    public virtual void SendAction(ContextOptions.ContextOption option)
    {
        Debug.Log("UNDER ACTION");
    }

    public virtual void SendStringParameter(string s)
    {
    }

    public bool Starter => panelTarget != null && panelTarget.currentPanel == this;

    /// <summary>
    /// Adds one availability entry for each ContextOption value that has none yet, so every option
    /// appears in the inspector and existing settings are kept.
    /// </summary>
    private void OnValidate()
    {
        var options = Util.GetValues<ContextOptions.ContextOption>();
        if (contextOptions == null)
        {
            contextOptions = new List<ContextOptions.ContextOptionAvailablility>();
        }

        foreach (var option in options)
        {
            if (!contextOptions.Any(cont => cont.contextOption == option))
            {
                contextOptions.Add(new ContextOptions.ContextOptionAvailablility(option));
            }
        }

        if (contextTarget == null)
        {
            contextTarget = (ContextTarget) FindObjectOfType(typeof(ContextTarget));
        }

        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        RefreshSubpanels();
    }

    static IEnumerable AvailableContexts()
    {
        var enumValues = Util.GetValues<ContextOptions.ContextOption>();
        var c = new List<ContextOptions.ContextOptionAvailablility>();
        foreach (var item in enumValues)
        {
            c.Add(new ContextOptions.ContextOptionAvailablility(item));
        }

        return c;
    }

    /// <summary>
    /// Routes closing through the context target as a CloseWindow selection instead of hiding the
    /// panel directly.
    /// </summary>
    public virtual void ClosePanel()
    {
        Debug.Log("Close panel called direct");
        Constants.instance.contextOptions.contextTarget.ContextSelect(ContextOptions.ContextOption.CloseWindow);
        Constants.instance.systemState.RemoveInteractivity(false);
    }

    /// <summary>
    /// Only the panel that its panelTarget names as current starts visible; every other panel
    /// starts with its CanvasGroup disabled.
    /// </summary>
    public virtual void Start()
    {
        if (Starter)
        {
            Show();
        }

        canvasGroup.EnableCanvasGroup(Starter);
    }


    public virtual void Show(bool show = true)
    {
        // The fade lasts 0.08 seconds, but interactable and blocksRaycasts change at once, so a
        // hiding panel stops taking input before it finishes fading.
        var fadeTime = 0.08f;
        canvasGroup.DOFade(show ? 1 : 0, fadeTime);
        canvasGroup.interactable = canvasGroup.blocksRaycasts = show;
        // A view-only override keeps the panel blocking raycasts while still refusing input.
        if (overrideContext != null && overrideContext.viewOnly)
        {
            canvasGroup.interactable = false;
        }

        if (show)
        {
            OnOpen();
        }
        else
        {
            // Hiding a panel also hides every SubPanel beneath it, including nested ones.
            foreach (var subpanel in GetComponentsInChildren<SubPanel>().ToList())
            {
                subpanel.Show(false);
            }
        }
    }

    public virtual void OnOpen()
    {
        controller.Set(this);
        var controllers = (ContextOptions) FindObjectOfType(typeof(ContextOptions));
        controllers.contextTarget.PollForMobileButtonsOrSubpanels(this);
        // Login and create-account panels leave the system state's interactivity unchanged; every
        // other panel updates it on open.
        if (!IsSpecialPanelType())
        {
            var state = Constants.instance.systemState;

            state.RemoveInteractivity(panelDisablesSearchContextInteractivity);
        }
    }

    /// <summary>
    /// Compares the exact runtime type, so subclasses of these two panels do not count as special.
    /// </summary>
    private bool IsSpecialPanelType()
    {
        var type = GetType();
        return type == typeof(LoginPanel) || type == typeof(CreateAccountPanel);
    }

    public void EditorTimeShow(bool b)
    {
        canvasGroup.EnableCanvasGroup(b);
        transform.position = Vector3.zero;
    }
}
