/*
 * A list entry for a UserGroup that shows its identifier and user count. A click is broadcast
 * through the static GroupClick, so each enabled entry updates its palette, and only the clicked
 * entry is marked as selected.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WGGroup : MonoBehaviour, IPointerClickHandler
{
    public delegate void WCGroupClick(WGGroup g);
    /// <summary>
    /// Starts with a no-op handler so Invoke works with no subscribers.
    /// </summary>
    public static WCGroupClick GroupClick = (WGGroup a) => { };

    [SerializeField] SelectablePalette palette;
    [SerializeField] TMP_Text mainText;

    [SerializeField] public UserGroup target;
    [SerializeField] public Button edit;

    private void OnEnable()
    {
        // Paired with the removal in OnDisable so disabled entries stop reacting to clicks.
        GroupClick += GroupClickEvent;
    }
    private void OnDisable()
    {
        GroupClick -= GroupClickEvent;
    }

    public void Set(UserGroup u)
    {
        target = u;
        mainText.text = $"<b>{u.identifier}</b> - {u.users.Count().ToString()} users";
    }

    void GroupClickEvent(WGGroup g)
    {
        palette.Click(g == this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        GroupClick.Invoke(this);
    }

    internal void RefreshView()
    {
        // Looks up the group again by identifier in the current realm; target must already be set
        // through Set.
        UserGroup found = InspecRealm.instance.CurrentRealm.Find<UserGroup>(target.identifier);
        if (found != null)
        {
            mainText.text = $"<b>{found.identifier}</b> - {found.users.Count()} users";
        }
        else
        {
            Debug.LogError($"Group with identifier {target.identifier} not found in the database. It might have been deleted.");
        }
    }
}
