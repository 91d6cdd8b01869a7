using System;
using MongoDB.Bson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One member row in the workgroup dialog; filled means both names are non-empty, and email is
/// optional.
/// </summary>
public class CreateWorkgroupUserItem : MonoBehaviour
{
    [SerializeField] public TMP_InputField firstName;
    [SerializeField] public TMP_InputField lastName;
    [SerializeField] public TMP_InputField emailAddress;
    [SerializeField] public Button deleteButton;
    public ObjectId? userID;

    public event Action OnFilled;
    public bool filledIn
    {
        get
        {
            return firstName.text.Length > 0 && lastName.text.Length > 0;
        }
    }

    public delegate void DeleteItem(CreateWorkgroupUserItem i);
    public DeleteItem onDelete = (CreateWorkgroupUserItem a) => { };
    bool init = false;
    void Start() {
        deleteButton.onClick.AddListener(() => Delete());
        firstName.onValueChanged.AddListener(CheckAndNotifyFilled);
        lastName.onValueChanged.AddListener(CheckAndNotifyFilled);
        // A row set up before Start keeps the delete state it was given; otherwise delete starts
        // disabled.
        if (!init)
        {
            deleteButton.interactable = false;
            init = true;
        }
    }

    public void Set(UserObject u)
    {
        userID = u.ID;
        firstName.text = u.firstName;
        lastName.text = u.lastName;
        emailAddress.text = u.email;
    }

    private void Delete()
    {
        onDelete?.Invoke(this);
        Destroy(gameObject);
    }

    private void CheckAndNotifyFilled(string a)
    {
        if (filledIn)
        {
            // Fires on each name change while both names are filled, not only on the first one.
            OnFilled?.Invoke();
        }

    }

    public void UpdateDeleteButtonVisibility( int itemIndex, int totalItems)
    {
        //if we're the second to last item and it is filled then allow delete
        var willAllowDelete = totalItems > 1 && (itemIndex < totalItems - 1)  && filledIn;
        init = true;
        deleteButton.interactable = willAllowDelete;
    }

}
