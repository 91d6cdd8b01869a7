/*
 * Animated on/off switch: a button slides between two marker transforms while its backing and
 * button images change color and a label reads ON or OFF. OnEnable snaps to the current state
 * without animation; each click flips the state, tweens to it, then notifies StateChange
 * subscribers.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class ToggleElement : MonoBehaviour
{
    [SerializeField]
    public Button toggleButton;    

    [SerializeField]
    Image adminAccessButtonBacking;

    [SerializeField]
    Image adminAccesBacking;

    [SerializeField]
    Color adminAccessButtonDisabled;

    [SerializeField]
    Color adminAccessButtonEnabled;

    [SerializeField]
    Color adminAccessBackingDisabled;

    [SerializeField]
    Color adminAcessBackingEnabled;

    [SerializeField]
    Transform onPosition;

    [SerializeField]
    Transform offPosition;

    [SerializeField]
    TMP_Text adminAccessLabel;
    Tweener moveToTween;
    Tweener backingTween;
    Tweener buttonTween;

    public delegate void OnStateChange(bool b);
    /// <summary>
    /// Starts as an empty delegate so ToggleState can call it without a null check.
    /// </summary>
    public OnStateChange StateChange = (b) => { };

    public bool enabled=false;
    
    private void OnEnable()
    {
        Set(enabled);
        // Removing first keeps repeated enable cycles from registering ToggleState twice, which
        // would flip the state back on a single click.
        toggleButton.onClick.RemoveListener(ToggleState);
        toggleButton.onClick.AddListener(ToggleState);
    }
  
    public void ToggleState()
    {
        enabled = !enabled;
        UpdateState(enabled);
        // Subscribers receive the new value, so a click from OFF reports true.
        StateChange(enabled);
    }

    void Set(bool on)
    {
        enabled = on;

        toggleButton.transform.position = on ? onPosition.position : offPosition.position;
        adminAccesBacking.color = on ? adminAcessBackingEnabled : adminAccessBackingDisabled;
        adminAccessButtonBacking.color = on ? adminAccessButtonEnabled : adminAccessButtonDisabled;
        adminAccessLabel.text = enabled ? "ON" : "OFF";
    }

    /// <summary>
    /// Position moves over 0.15 s and colors over 0.3 s, while the label changes at once.
    /// </summary>
    void UpdateState(bool adminAccessState)
    {
        if (moveToTween != null)
        {
            moveToTween.Kill();
        }

        if (backingTween != null)
        {
            backingTween.Kill();
        }

        if (buttonTween != null)
        {
            buttonTween.Kill();
        }


    //Moving the toggle around
    toggleButton.transform.DOMove(adminAccessState ? onPosition.transform.position : offPosition.transform.position, 0.15f, false);

        //Changing the backing and button color
        adminAccessButtonBacking.DOColor(adminAccessState ? adminAccessButtonEnabled : adminAccessButtonDisabled, 0.3f);
        adminAccesBacking.DOColor(adminAccessState ? adminAcessBackingEnabled : adminAccessBackingDisabled, 0.3f);

        //Simple Enabled and Disabled label
        adminAccessLabel.text = adminAccessState ? "ON" : "OFF";
    }

}
