using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Offers the last-used date as a quick fill for a date field, swapping with today on click.
/// </summary>
public class UILastUsedDate : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TMP_InputField targetField; // Our target input field
    [SerializeField] private TMP_Text currentlyShowingDate; // What we're showing
    [SerializeField] private CanvasGroup entire; // Whole thing

    /// <summary>
    /// Guards so the first check runs once, after a user exists; later refreshes come from the
    /// field's listener.
    /// </summary>
    private bool inititalized = false; // Have we been made our our first check yet?

    private string lastUsedDate = ""; // Date we're checking against

    private void OnEnable()
    {
        if (InspecRealm.instance && InspecRealm.instance.GetUser() != null && !inititalized)
        {
            OnCheck();
            inititalized = true;
        }
    }

    private void Start()
    {
        targetField.onEndTextSelection.AddListener((a, b, c) => OnCheck());
    }

    /// <summary>
    /// Show our field if have a date are it's not today and we have
    /// </summary>
    public void OnCheck()
    {
        lastUsedDate = InspecRealm.instance.GetLastSelectedDate();

        if (!string.IsNullOrEmpty(lastUsedDate))
        {
            // The stored date and today's date must both be "dd/MM/yy" strings for this comparison
            // to work.
            if (lastUsedDate != System.DateTime.Now.ToString("dd/MM/yy"))
            {
                Debug.Log("Last used date is valid and not today's date. Enabling Canvas Group.");
                Util.EnableCanvasGroup(entire, true);

                // Set our date to check to "Today" if this matches.
                currentlyShowingDate.text = targetField.text == lastUsedDate
                    ? System.DateTime.Now.ToString("dd/MM/yy")
                    : lastUsedDate;
                return;
            }
        }

        Util.EnableCanvasGroup(entire, false);
    }

    /// <summary>
    /// Save the input at the time of save.
    /// Do we not request this before the user leaves..
    /// </summary>
    private void SaveCurrentInput()
    {
        InspecRealm.instance.UpdateLastSelectedDate(Util.ParseDate(targetField.text).ToString("dd/MM/yy"));
    }

    /// <summary>
    /// Update our field
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // If our dates are equal then set to today instead
        targetField.text = targetField.text == lastUsedDate ? System.DateTime.Now.ToString("dd/MM/yy") : lastUsedDate;
        currentlyShowingDate.text = targetField.text == lastUsedDate
            ? System.DateTime.Now.ToString("dd/MM/yy")
            : lastUsedDate;
    }
}
