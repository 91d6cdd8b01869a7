/*
 * Menu tab button that forwards clicks to the MA_PageController above it. It plays one of two
 * prebuilt DOTween sequences when the controller selects or deselects it. Both sequences are built
 * once in Start, kept alive and paused, then replayed by Set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class MA_MenuButton : MonoBehaviour, IPointerClickHandler
{
    public enum MenuType
    {
        Scan,
        Directory
    }
    [SerializeField] private Color selectedColor, unselectedColor;
    [SerializeField] private Image backing;
    /// <summary>
    /// Filled in Start by GetComponentInParent, so the button must sit under a controller.
    /// </summary>
    [HideInInspector, SerializeField] private MA_PageController pageController;

    private Sequence clickedSequence, unclickedSequence;

    public bool currentlySelected;
    void Start()
    {
        pageController = GetComponentInParent<MA_PageController>();
        // SetAutoKill(false) keeps the sequence after it completes, so Set can restart it on every
        // selection.
        clickedSequence = DOTween.Sequence().SetAutoKill(false);
        clickedSequence.Insert(0, backing.DOColor(selectedColor, 0.15f));
        clickedSequence.Insert(0, transform.DOPunchScale(0.1f * Vector3.one, 0.15f, 2, 0f));
        clickedSequence.Pause();
    
        unclickedSequence = DOTween.Sequence().SetAutoKill(false);
        unclickedSequence.Insert(0, backing.DOColor(unselectedColor, 0.1f));
        unclickedSequence.Insert(0, transform.DOPunchScale(-0.1f * Vector3.one, 0.1f, 1, 0.5f));
        unclickedSequence.Pause();
    
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        pageController.ClickEvent(this);
    }
    public void Set(bool match)
    {
        currentlySelected = match;
        if(match)
        {
            // Rewinding the opposite sequence first resets its colour and scale, so the two
            // animations never run together.
            unclickedSequence.Rewind(true);
            clickedSequence.Restart(true, -1);
        }
        else
        {
            clickedSequence.Rewind(true);
            unclickedSequence.Restart(true, -1);
        }
    }
}
