using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for the user subpanels, sharing the canvas group show/hide and the two access toggles.
/// </summary>
public class AdminUserSubpanel : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;

    [SerializeField] private ToggleElement adminAccess;
    [SerializeField] private ToggleElement fullSiteAccess;

    // Virtual, as the engine calls only the most derived OnEnable and OnDisable; subpanels call these.
    protected virtual void OnEnable()
    {
        // Subscribed on each enable and unsubscribed in OnDisable, so handlers never repeat.
        adminAccess.StateChange += OnAdminChange;
        fullSiteAccess.StateChange += OnFullSiteChange;
    }

    protected virtual void OnDisable()
    {
        adminAccess.StateChange -= OnAdminChange;
        fullSiteAccess.StateChange -= OnFullSiteChange;
    }

    /// <summary>
    /// Reacts only when admin access turns off; turning it on leaves full site access untouched.
    /// </summary>
    public virtual void OnAdminChange(bool enabled)
    {
        if (!enabled)
        {
            //If has full site access we must toggle this off as companies can not be admins
            if (fullSiteAccess.enabled) fullSiteAccess.ToggleState();
        }
    }

    public virtual void OnFullSiteChange(bool enabled)
    {
        
    }

    /// <summary>
    /// Visibility goes through the canvas group rather than activating the object, so OnEnable is
    /// not re-run by Show.
    /// </summary>
    public virtual void Show(bool show)
    {
        Util.EnableCanvasGroup(canvasGroup, show);
    }
}
