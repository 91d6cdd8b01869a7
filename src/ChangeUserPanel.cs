using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable pr0003 // NA025481 - Signing user type is removed.

/// <summary>
/// Panel that lists users in the current user group and shows the initials and full name of the
/// selected signing user.
/// </summary>
public class ChangeUserPanel : UIPanel
{
    [SerializeField]
    private Transform buildPoint;
    [SerializeField]
    private UIUserSelectable userSelectable;
    [SerializeField]
    private CreateUserDialog newUserDialog;
    [SerializeField]
    private Button createNewUserButton;
    [SerializeField]
    private TMP_Text intials;
    [SerializeField]
    private TMP_Text fullName;

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        // Both handlers run after a new user is created, so the list is rebuilt first and the
        // header is refreshed afterward.
        newUserDialog.onNewUserCreated += BuildOutUsers;
        newUserDialog.onNewUserCreated += UpdateSigningUser;
        // The subscription is static, so OnDestroy removes it.
        UIUserSelectable.onUserObjectSelected += OnUserSelected;
        createNewUserButton.onClick.AddListener(() => CreateNewUser());
    }

    private void OnDestroy()
    {
        UIUserSelectable.onUserObjectSelected -= OnUserSelected;
    }

    public override void OnOpen()
    {
        base.OnOpen();
        BuildOutUsers();
        UpdateSigningUser();
    }

    private void UpdateSigningUser()
    {
        // Throws if no signing user is set yet, because the user is dereferenced without a null
        // check.
        UserObject user = Constants.instance.currentSigningUser;
        intials.text = user.initials;
        fullName.text = user.fullName;
    }

    private void CreateNewUser()
    {
        newUserDialog.OpenDialog(true);
    }

    /// <summary>
    /// Updates only the displayed name; the signing user itself is not changed.
    /// </summary>
    private void OnUserSelected(UserObject i)
    {
        UnityEngine.Debug.LogError("Signing user functionality removed");
        intials.text = i.initials;
        fullName.text = i.fullName;
    }

    private void BuildOutUsers()
    {
        // Clears the old entries so repeated opens do not create duplicate rows.
        Util.DestroyChildren(buildPoint,false);
        bool isFirst = true;

        foreach (UserObject user in InspecRealm.instance.GetUsersBelongingToUserGroup())
        {
            UIUserSelectable userSelectable = Instantiate(this.userSelectable, buildPoint);

            if (isFirst)
            {
                // The first listed user gets no modify control.
                userSelectable.modify.gameObject.SetActive(false);
            }

            userSelectable.Set(user, newUserDialog);

            // With no signing user set, only the first entry is selected; otherwise each entry is
            // given the current signing user, and only the matching one updates the header.
            if (Constants.instance.currentSigningUser == null)
            {
                userSelectable.OnSelect(isFirst == true);
            }
            else
            {
                if (Constants.instance.currentSigningUser != null)
                {
                    userSelectable.OnSelect(Constants.instance.currentSigningUser);
                }

                if (Constants.instance.currentSigningUser == user)
                {
                    intials.text = user.initials;
                    fullName.text = user.fullName;
                }
            }
            isFirst = false;
        }
    }
}
#pragma warning restore pr0003
