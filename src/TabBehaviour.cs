using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Tab moves selection down the navigation graph and Shift+Tab moves it up, wrapping at the ends.
/// </summary>
public class TabBehaviour : MonoBehaviour
{
    EventSystem system;

    void Start()
    {
        system = EventSystem.current;
    }

    void Update()
    {
        if (system.currentSelectedGameObject != null && Input.GetKeyDown(KeyCode.Tab))
        {
            Selectable next;
            Selectable current = system.currentSelectedGameObject.GetComponent<Selectable>();

            // A focused object that is not a Selectable stops Tab handling.
            if (current == null)
                return;

            bool shiftTab = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

            if (shiftTab)
                next = current.FindSelectableOnUp();
            else
                next = current.FindSelectableOnDown();

            // At an end, walk as far as possible in the opposite direction to wrap around; a
            // navigation cycle would loop forever here.
            if (next == null)
            {
                next = current;
                Selectable edge;
                if (shiftTab)
                    while ((edge = next.FindSelectableOnDown()) != null)
                        next = edge;
                else
                    while ((edge = next.FindSelectableOnUp()) != null)
                        next = edge;
            }

            // Only the legacy InputField gets its caret placed; a TMP_InputField is just selected.
            InputField inputField = next.GetComponent<InputField>();
            if (inputField != null)
                inputField.OnPointerClick(new PointerEventData(system));  //if it's an input field, also set the text caret

            system.SetSelectedGameObject(next.gameObject);
        }
    }
}
