using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SystemStateSubview : MonoBehaviour
{
    public Transform buildPoint;
    [SerializeField] private GameObject selectableViewButton;

    private void OnEnable()
    {
        SubViewButton.OnButtonClicked += ButtonClickEvent;
    }

    private void OnDisable()
    {
        SubViewButton.OnButtonClicked -= ButtonClickEvent;
    }

    /// <summary>
    /// Clicks the first button so the first view starts selected; with an empty list lastButton is
    /// null and this throws.
    /// </summary>
    public void Set(List<UIPanel.MobileViewButtons> buttons)
    {
        gameObject.SetActive(true);
        Util.DestroyChildren(buildPoint);
        SubViewButton lastButton = null;
        for (var i = 0; i < buttons.Count; i++)
        {
            SubViewMobileButton viewButton = Instantiate(selectableViewButton, buildPoint).AddComponent<SubViewMobileButton>();
            viewButton.Set(buttons[i].title);
            if (i == 0)
            {
                lastButton = viewButton;
            }
        }

        // Though named lastButton, this holds the button at index 0.
        lastButton.OnPointerClick(null);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Only the first group starts selected.
    /// </summary>
    public void Set(List<SubpanelGroupSet> Groupset)
    {
        gameObject.SetActive(true);
        Util.DestroyChildren(buildPoint);
        bool first = true;
        foreach (SubpanelGroupSet groupset in Groupset)
        {
            SubViewPanelButton viewButton = Instantiate(selectableViewButton, buildPoint).AddComponent<SubViewPanelButton>();
            viewButton.Set(groupset);
            viewButton.Selected(first);
            first = false;
        }
    }

    public void SetButtonsAsInteractable(bool interacts)
    {
        foreach (SubViewButton sv in buildPoint.GetComponentsInChildren<SubViewButton>())
        {
            sv.SetAsInteractable(interacts);
        }
    }

    /// <summary>
    /// Forwards the clicked button's ID as a string parameter.
    /// </summary>
    private void ButtonClickEvent(SubViewButton obj)
    {
        ContextTarget.SendStringParameter(obj.ID);
    }

    internal void SetOff()
    {
        gameObject.SetActive(false);
    }
}
