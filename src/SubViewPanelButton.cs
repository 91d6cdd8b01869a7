/*
 * Button that opens a SubPanel: through the shared click event, the clicked button shows its
 * subpanel, and every other interactable one hides its own.
 */
using UnityEngine;
using TMPro;
using Sirenix.OdinInspector;
using UnityEngine.EventSystems;

//for toggling UI panels

public class SubViewPanelButton : SubViewButton
{
    [SerializeField]
    public SubPanel subpanel;

    public void Set(SubpanelGroupSet t)
    {
        // Initalize runs first so title is found before the label is set, even if OnEnable has not
        // run yet.
        Initalize();
        subpanel = t.Subpanel;
        title.text = t.Title;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
    }

    public override void Selected(bool b)
    {
        base.Selected(b);
        if (interactable)
            subpanel.Show(b);
    }
}

/// <summary>
/// Title and subpanel pair passed to SubViewPanelButton.Set.
/// </summary>
public class SubpanelGroupSet
{
    public string Title;
    public SubPanel Subpanel;
}
