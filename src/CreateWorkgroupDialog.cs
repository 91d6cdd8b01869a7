using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog to create or edit a workgroup and its member rows; a new blank row appears once the last
/// row has both names filled.
/// </summary>
public class CreateWorkgroupDialog : MonoBehaviour
{
    [SerializeField] private TMP_InputField workgroupName;
    [SerializeField] private TMP_InputField workgroupIdentifier;
    [SerializeField] private TMP_InputField workgroupSharedEmail;
    [SerializeField] private Button createWorkgroup;
    [SerializeField] private Button deleteWorkgroup;
    [SerializeField] private Button cancelCreation;
    [SerializeField] private Button cancelDeleteButton;

    [SerializeField] private CreateWorkgroupUserItem users;

    [SerializeField] private TMP_Text title;
    [SerializeField] private TMP_Text createWorkgroupText;

    [SerializeField] private TMP_Text deleteWorkgroupButtonText;

    [SerializeField] private GameObject ownerNoDeleteLabel;
    [SerializeField] private GameObject sharedAccountEmailParent;

    [SerializeField] private SettingsPanelWorkgroup settingsPanel;

    [SerializeField] private CanvasGroup canvas;
    public delegate void NewWorkgroupCreated();
    List<CreateWorkgroupUserItem> usersBelongingToWorkgroup;
    public NewWorkgroupCreated onNewWorkgroupCreated = () => { };
    [SerializeField] private Transform workgroupUserBuildPoint;
    private bool creating;

    private void Start()
    {
        createWorkgroup.onClick.AddListener(() => SaveWorkgroup());
        // Cancel closes the dialog through OpenDialog(false), which also resets the fields.
        cancelCreation.onClick.AddListener(() => OpenDialog(false));
        deleteWorkgroup.onClick.AddListener(() => DeletePressed());
    }

    private bool deleteFirstClick = false;
    public UserGroup currentUserGroup;
    private void DeletePressed()
    {

        Debug.Log("Delete pressed  " + deleteFirstClick);
        if (!deleteFirstClick)
        {
            deleteFirstClick = true;
            cancelDeleteButton.gameObject.SetActive(true);
            deleteWorkgroupButtonText.text = "CONFIRM DELETE";
            return;
        }

        deleteFirstClick = false;
        cancelDeleteButton.gameObject.SetActive(false);
        if (currentUserGroup != null)
        {
            // Deletes only when a group was loaded; a confirmed delete on a create dialog just
            // closes.
            InspecRealm.instance.RemoveUserGroup(currentUserGroup);

            settingsPanel.RefreshWorkgroup();
        }
        this.gameObject.SetActive(false);
        deleteWorkgroupButtonText.text = "DELETE";


    }

    public void OpenDialog(bool b)
    {
        deleteFirstClick = false;
        deleteWorkgroupButtonText.text = "DELETE";
        cancelDeleteButton.gameObject.SetActive(false);
        ownerNoDeleteLabel.SetActive(false);
        ShowCreateButtons(true);
        this.gameObject.SetActive(b);
        Util.EnableCanvasGroup(canvas, b);
        // Clears the name and identifier on close too, so stale text does not show on the next
        // open.
        workgroupName.text = workgroupIdentifier.text = "";

        if (b)
        {
            Util.DestroyChildren(workgroupUserBuildPoint);
            usersBelongingToWorkgroup = new List<CreateWorkgroupUserItem>();
            // Opening always starts with exactly one blank member row.
            CreateUserItem();
        }

    }

    private void CreateUserItem()
    {
        var item = Instantiate(users, workgroupUserBuildPoint);
        item.OnFilled += CreateNextUserItemIfLastFilled;

        item.onDelete += OnItemDeleted;
        usersBelongingToWorkgroup.Add(item);

        UpdateUserItemsDeleteButtonVisibility();
    }

    private void OnItemDeleted(CreateWorkgroupUserItem i)
    {
        if (usersBelongingToWorkgroup.Contains(i))
        {
            usersBelongingToWorkgroup.Remove(i);
        }
    }

    private void CreateNextUserItemIfLastFilled()
    {
        var lastItem = usersBelongingToWorkgroup.LastOrDefault();
        // A row is added only when the last row is filled, so filling an earlier row never adds
        // another.
        if (lastItem?.filledIn ?? false)
        {
            CreateUserItem();
        }
    }

    private void UpdateUserItemsDeleteButtonVisibility()
    {
        for (int itemIndex = 0; itemIndex < usersBelongingToWorkgroup.Count; ++itemIndex)
        {
            usersBelongingToWorkgroup[itemIndex].UpdateDeleteButtonVisibility(itemIndex, usersBelongingToWorkgroup.Count);
        }
    }

    public void SaveWorkgroup()
    {
        if (creating)
        {
            if (workgroupName.text.Length > 0)
            {
                // Keeps only letters, digits, '_' and '&'; for example "North Team #2" becomes
                // "NorthTeam2". The Replace that follows therefore finds no spaces.
                var noSpaceAfterClean = new string(workgroupName.text.Where(c => char.IsLetterOrDigit(c) || c == '_' || c == '&').ToArray());
                noSpaceAfterClean = noSpaceAfterClean.Replace(" ", "");


                var userList = CreateUserListFromInput();
                InspecRealm.instance.CreateNewWorkgroup(noSpaceAfterClean, workgroupName.text, userList);
                onNewWorkgroupCreated?.Invoke();
                OpenDialog(false);
                settingsPanel.RefreshWorkgroup();
            }
        }
        else
        {
            // Edits rebuild the member list from the rows; rows without both names are dropped.
            var userList = CreateUserListFromInput();

            Debug.Log("Updating workgroup");
            InspecRealm.instance.UpdateWorkgroup(workgroupName.text,userList);
            OpenDialog(false);
            settingsPanel.RefreshUsers();
        }
    }

    private List<UserObject> CreateUserListFromInput()
    {
        List<UserObject> userList = new List<UserObject>();

        foreach (var item in usersBelongingToWorkgroup)
        {
            if (item.filledIn)
            {
                // Rows become new, unsaved UserObjects; a loaded member's row keeps its ID.
                UserObject newUser = new UserObject
                {
                    ID = item.userID ?? ObjectId.GenerateNewId(),
                    firstName = item.firstName.text,
                    lastName = item.lastName.text,
                    email = item.emailAddress.text
                };

                userList.Add(newUser);
            }
        }

        return userList;
    }

    private void ShowCreateButtons(bool create)
    {
        deleteWorkgroup.gameObject.SetActive(!create); //show when not creating
        createWorkgroup.gameObject.SetActive(true); //always show
        cancelCreation.gameObject.SetActive(true); //always show

    }

    internal void Set()
    {
        ShowCreateButtons(true);
        creating = true;
        title.text = "Create New Workgroup";
        createWorkgroupText.text = "CREATE";
        OpenDialog(true);

        // The name is editable only when creating; in edit mode it shows the identifier and is
        // locked.
        workgroupName.interactable = true;//set identifier only if from us
        sharedAccountEmailParent.gameObject.SetActive(false);
    }

    internal void Set(UserGroup u)
    {
        currentUserGroup = u;
        creating = false;
        OpenDialog(true);
        workgroupName.text = u.identifier;
        workgroupName.interactable = false; //set identifier only if from us
        ShowCreateButtons(false);

        title.text = "Edit Existing Workgroup";
        createWorkgroupText.text = "MODIFY";

        // The master client group cannot be deleted.
        if (u.identifier == Constants.masterClientIdentifier)
        {
            //turn off the edit properties

            ownerNoDeleteLabel.SetActive(true);
            deleteWorkgroup.gameObject.SetActive(false);



        }

        //turn off delete button for cal vendors
        if (InspecRealm.instance.GetUser().GetUserGroup().identifier != Constants.masterClientIdentifier)
        {
            ownerNoDeleteLabel.SetActive(true);
            deleteWorkgroup.gameObject.SetActive(false);
        }

        sharedAccountEmailParent.gameObject.SetActive(u.sharedAccount != null);
        if (u.sharedAccount != null)
        {
            workgroupSharedEmail.text = u.sharedAccount.email;
        }

        // Relies on usersBelongingToWorkgroup already existing, which OpenDialog(true) above
        // ensures.
        usersBelongingToWorkgroup.Clear();

        Util.DestroyChildren(workgroupUserBuildPoint);

        var sortedUsers = u.users.OrderBy(user => user.fullName);

        foreach (var user in sortedUsers.ToList())
        {
            var item = Instantiate(users, workgroupUserBuildPoint);
            usersBelongingToWorkgroup.Add(item);
            item.Set(user);
        }

        if (u.users.Count == 0)
        {
            Debug.Log("Reset to zero");
            usersBelongingToWorkgroup = new List<CreateWorkgroupUserItem>();

        }
        // A trailing blank row is always added after the existing members so another can be
        // entered.
        CreateUserItem();

        UpdateUserItemsDeleteButtonVisibility();

        // Handlers are attached to every row here; the row made by CreateUserItem just above
        // already had them, so that row gets them twice.
        foreach (var userObj in usersBelongingToWorkgroup)
        {
            userObj.OnFilled += CreateNextUserItemIfLastFilled;
            userObj.onDelete += OnItemDeleted;
        }
    }
}
