/*
 * A clickable UI button that shares one static event among all instances: a click broadcasts the
 * clicked button, and each subscribed instance highlights itself if it is the sender and clears
 * its highlight otherwise. Initalize caches the child text and procedural image, which
 * SetAsInteractable and Selected use.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI.ProceduralImage;

public class SubViewButton : MonoBehaviour, IPointerClickHandler
{
    public bool interactable = true;

    public string ID;

    [SerializeField]
    public TMP_Text title;

    [SerializeField]
    Color selectedColor = Color.white;
    [SerializeField]
    Color deselectedColor = new Color(.03137255f, .1294118f, .172549f);
    [SerializeField]
    Color nonInteractableBGColor = new Color(.9f, .9f, .9f);
    [SerializeField]
    Color interactableBGColor = new Color(.772549f, .8509804f, .1764706f);

    [SerializeField]
    ProceduralImage i;

    public static Action<SubViewButton> OnButtonClicked;

    bool initalized;

    void OnEnable()
    {
        Initalize();
        // Removing before adding keeps one subscription per instance, because Initalize also
        // subscribes on the first enable.
        OnButtonClicked -= ButtonEvent;
        OnButtonClicked += ButtonEvent;
    }

    public void Initalize()
    {
        if (!initalized)
        {
            initalized = true;
            OnButtonClicked += ButtonEvent;

            title = GetComponentInChildren<TMP_Text>();
            i = GetComponentInChildren<ProceduralImage>();
        }
    }

    void OnDisable()
    {
        OnButtonClicked -= ButtonEvent;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
         OnButtonClicked(this);
    }

    protected virtual void ButtonEvent(SubViewButton b)
    {
        Selected(b == this);
    }

    public void SetAsInteractable(bool interacts)
    {
        interactable = interacts;
        i.color = (interacts) ? interactableBGColor : nonInteractableBGColor;

        Debug.Log("interacts " + interacts.ToString());
    }

    public virtual void Selected(bool selected)
    {
        // A non-interactable button keeps its current border and title color, so its background
        // color from SetAsInteractable stays as set.
        if (interactable)
        {
            // A 3-wide border marks the selected button, and 0 removes it.
            i.BorderWidth = (selected) ? 3 : 0;
            title.color = (selected) ? selectedColor : deselectedColor;
        }
    }
}
