using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanelWorkgroup : SubPanel
{
    [SerializeField] private Transform workgroupBuildPoint;
    [SerializeField] private Transform userBuildPoint;
    [SerializeField] private WGGroup group;
    [SerializeField] private WGUser user;
    [SerializeField] private WGSharedUser sharedUser;
    
    [SerializeField] public WGGroup currentlyTargetedGroup;

    [SerializeField] private Button addUsers;
    [SerializeField] private Button addWorkGroup;

    [SerializeField] private CreateUserDialog newUserDialog;
    [SerializeField] private CreateWorkgroupDialog newWorkGroupDialog;

    /// <summary>
    /// Subscribes to the static GroupClick event; OnDestroy unsubscribes.
    /// </summary>
    public void Start()
    {
        WGGroup.GroupClick += GroupClick;
        addUsers.onClick.AddListener(ShowUserDialog);
        addWorkGroup.onClick.AddListener(ShowWorkgroupDialog);
    }

    private void OnDestroy()
    {
        WGGroup.GroupClick -= GroupClick;
    }

    public override void OnOpen()
    {
        base.OnOpen();
        
        // The add-workgroup button is shown only when the user's group identifier is "E&I" or
        // "EI".
        addWorkGroup.gameObject.SetActive(InspecRealm.instance.GetUser().GetUserGroup().identifier == "E&I" || InspecRealm.instance.GetUser().GetUserGroup().identifier == "EI");


        RefreshWorkgroup();


        // The bool cast is Unity's check that the object still exists, so a destroyed group is
        // skipped here.
        if ((bool) currentlyTargetedGroup && currentlyTargetedGroup.target.sharedAccount != null && userBuildPoint.GetComponentInChildren<WGSharedUser>(true) == null)
        {
            WGSharedUser shared = Instantiate(this.sharedUser, userBuildPoint);
            shared.Set(currentlyTargetedGroup.target.sharedAccount);
            shared.transform.SetAsFirstSibling();
        }


        newUserDialog.gameObject.SetActive(false);
        newWorkGroupDialog.gameObject.SetActive(false);


    }

    /// <summary>
    /// Hiding this subpanel also closes both of its dialogs.
    /// </summary>
    public override void Show(bool show = true)
    {
        base.Show(show);
        if (!show)
        {
            newUserDialog.gameObject.SetActive(false);
            newWorkGroupDialog.gameObject.SetActive(false);


        }
    }

    /// <summary>
    /// Rebuilds the list of active workgroups. Whether or not the previous target is still present,
    /// the first active group becomes the target and is clicked. If no group is active, the target
    /// becomes null.
    /// </summary>
    public void RefreshWorkgroup()
    {
        bool itemSelected = false;
        workgroupBuildPoint.DestroyChildren();
        WGGroup firstGroup = null;
        Debug.Log("calling refresh on workgroups..");
        foreach (var wg in InspecRealm.instance.GetUserGroup_GetWorkGroup())
        {
            if (wg.isActive == true)
            {
                var p = Instantiate(group, workgroupBuildPoint);

                p.Set(wg);
                
                if (firstGroup == null)
                {
                    firstGroup = p;
                    if (currentlyTargetedGroup == null)
                    {
                        currentlyTargetedGroup = firstGroup;
                    }

                }
                // Clears any listeners already on the edit button before adding this row's
                // handler.
                p.edit.onClick.RemoveAllListeners();
                
                p.edit.onClick.AddListener(()=>EditGroup(wg));
                
                if (currentlyTargetedGroup != null && wg.identifier == currentlyTargetedGroup.target.identifier)
                {
                    itemSelected = true;
                }

            }
        }

        if (itemSelected)
        {
            currentlyTargetedGroup = firstGroup;
            // Invoke throws if GroupClick has no subscribers, so Start must have run before this
            // point.
            WGGroup.GroupClick.Invoke(firstGroup);
        }
        else if (firstGroup != null)
        {
            currentlyTargetedGroup = firstGroup;
            WGGroup.GroupClick.Invoke(firstGroup);
        }
        else
        {
            currentlyTargetedGroup = null;
        }

        // Runs after GroupClick has already rebuilt the user list; RefreshUsers rebuilds it again
        // and adds the shared account.
        RefreshUsers();
    }


    public void RefreshUsers()
    {
        userBuildPoint.DestroyChildren();
        if (currentlyTargetedGroup == null)
        {
            Debug.LogWarning("nothing here.");
            return;
        }

        //sorted list
        foreach (UserObject p in currentlyTargetedGroup.target.users.OrderBy(user => user.fullName).ToList())
        {
            var userPanel = Instantiate(user, userBuildPoint);

            userPanel.Set(p);

            userPanel.edit.onClick.AddListener(() => { EditUser(userPanel.target); });
        }


        // Always true here because of the early return above.
        if (currentlyTargetedGroup != null)
        {
            currentlyTargetedGroup.RefreshView();


            if (currentlyTargetedGroup.target.sharedAccount != null)
            {
                WGSharedUser shared = Instantiate(this.sharedUser, userBuildPoint);
                shared.Set(currentlyTargetedGroup.target.sharedAccount);
                shared.transform.SetAsFirstSibling();
            }
        }
    }

    private void EditGroup(UserGroup u)
    {
        newWorkGroupDialog.Set(u);
    }

    private void ShowWorkgroupDialog()
    {
        newWorkGroupDialog.Set();
    }

    private void ShowUserDialog()
    {
        newUserDialog.Set();
    }

    private void EditUser(UserObject target)
    {
        newUserDialog.Set(target);
    }

    public void RefreshSelectedUserList()
    {
        if (currentlyTargetedGroup != null)
        {
            GroupClick(currentlyTargetedGroup);
        }
    }

    /// <summary>
    /// Rebuilds only the sorted user rows and adds no shared-account row.
    /// </summary>
    private void GroupClick(WGGroup g)
    {
        currentlyTargetedGroup = g;


        List<UserObject> sorted = g.target.users.OrderBy(user => user.fullName).ToList();

        userBuildPoint.DestroyChildren();
        foreach (UserObject p in sorted)
        {
            var userPrefab = Instantiate(this.user, userBuildPoint);


            userPrefab.Set(p);

            userPrefab.edit.onClick.AddListener(() => { EditUser(userPrefab.target); });
        }
    }
}
