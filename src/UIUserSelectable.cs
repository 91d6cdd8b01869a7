using MongoDB.Bson;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class UIUserSelectable : MonoBehaviour, IPointerClickHandler
{
    public delegate void UserObjectSelected(UserObject o);
    /// <summary>
    /// Starts with an empty handler so invoking it never hits a null delegate.
    /// </summary>
    public static UserObjectSelected onUserObjectSelected = (UserObject a) => { };

    public UserObject reference;

    public Button modify;

    [SerializeField] ProceduralImage backing;

    [SerializeField] TMP_Text title;

    [SerializeField] Color selectedBackingColor;
    [SerializeField] Color nonSelectedBackingColor;

    [SerializeField] Color selectedTextColor;
    [SerializeField] Color nonSelectedTextColor;

    void Start()
    {
        // Every selectable listens to the shared static event; one click recolours all of them,
        // only the matching ID as selected.
        onUserObjectSelected += OnSelect;
    }

    private void OnDestroy()
    {
        // Unsubscribing is needed because the static event outlives the object and would call into
        // a destroyed component.
        onUserObjectSelected -= OnSelect;
    }

    public void OnSelect(UserObject o)
    {
        // Compares by ID rather than by object, so two instances of the same user still match.
        OnSelect(o.ID == reference.ID);
    }

    public void OnSelect(bool selected)
    {
        title.color = selected ? selectedTextColor : nonSelectedTextColor;
        backing.color = selected ? selectedBackingColor : nonSelectedBackingColor;
    }

    internal void Set(UserObject item,CreateUserDialog d)
    {
        Debug.Log(item.fullName + item.ID.ToString());
        reference = item;
        title.text = item.fullName;
        // Adds a listener on each call, so calling Set twice makes one click open the dialog
        // twice.
        modify.onClick.AddListener(() => { d.ModifyUser(item); });
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log(reference == null);
        // Passes the stored user, which is null until Set has been called.
        onUserObjectSelected(reference);
    }
}
