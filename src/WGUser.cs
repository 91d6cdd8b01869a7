/*
 * Builds a user row with a bold name, a coloured privilege and the email or a fallback. It marks
 * the row active when the user's ID matches Constants' current signing user. Pressing bind reloads
 * that user from the realm, makes it current and broadcasts OnUserUpdate so the other rows switch
 * to available.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MongoDB.Bson;
using System;

public class WGUser : MonoBehaviour
{
    [SerializeField] TMP_Text title;
    [SerializeField] public Button edit;
    [SerializeField] public UserObject target;

    [SerializeField] private WGUserSetActive userSetActive;

    public void Set(UserObject u)
    {
        target = u;
        string title = $"<b>{u.fullName}</b>" + "\t\t\t\t";

        // The empty-privilege fallback is "user " with a trailing space, which differs from "user"
        // and so gets the default colour.
        string privilege = String.IsNullOrEmpty(u.Privilege) ? "user " : u.Privilege;
        // Only "admin" gets #00008B; every other value gets #444.
        string colorCode = privilege == "user" ? "#444" : privilege == "admin" ? "#00008B" : "#444";

        title += "\n" + $"<i><color={colorCode}>{privilege}</color></i>" + "\t";

        if (!String.IsNullOrEmpty(u.email))
        {
            title += "\t" + $"{u.email}";
        } else
		{
            title += "\tno connected email";
		}

        this.title.text = title;

        userSetActive.SetAsActive(Constants.instance.currentSigningUser.ID == u.ID);
        userSetActive.bindAsActive.onClick.AddListener(() => BindCurrentUser(u.ID));
    }

	void BindCurrentUser(ObjectId id)
	{
        // If the ID is not in the realm, the current user and markers stay unchanged.
        UserObject db = InspecRealm.instance.CurrentRealm.Find<UserObject>(id);
        if (db != null) 
		{
            Constants.instance.currentSigningUser = db;
            WGUserSetActive.OnUserUpdate.Invoke(userSetActive);
        }

    }
}
