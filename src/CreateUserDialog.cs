using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Realms;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// Dialog to create a user inside the targeted workgroup or edit an existing one, including the
/// drawn signature.
/// </summary>
public class CreateUserDialog : MonoBehaviour
{
    [SerializeField] private SettingsPanelWorkgroup panelWorkgroup;

    [SerializeField] private CanvasGroup canvas;

    [SerializeField] private TMP_Text title;
    [SerializeField] private TMP_Text createSave;
    [SerializeField] private TMP_Text deleteButtonText;

    [SerializeField] private TMP_Text addOrEditSignature;

    [SerializeField] public TMP_InputField firstName;
    [SerializeField] public TMP_InputField lastName;
    [SerializeField] public TMP_InputField emailAddress;
    public TMP_Dropdown privledgeLevel;
    [SerializeField] private Button cancelButton, createButton, deleteButton, cancelDeleteButton;

    private bool creating;

    [SerializeField]
    private TestGearSetDetail incoming;

    [SerializeField]
    private SettingsPanelWorkgroup settingsPanelWorkgroup;

    //New Signature awarness
    [SerializeField]
    private CanvasGroup noSignatureOnFile;
    [SerializeField]
    private CanvasGroup signatureView;

    [SerializeField]
    private CanvasGroup editSignatureCanvas;

    [SerializeField]
    private CanvasGroup editInProgressButtons;

    [SerializeField]
    private Button editSignatureButton;
    [SerializeField]
    private Button clearSignatureButton, discardSignatureChangesButton, saveSignatureChangesButton;

    [SerializeField]
    private SignaturePad signaturePad;

    [SerializeField]
    private ProceduralImage showSignatureAsEditable;

    //Current in production info
    private UserObject currentUser;

    public delegate void NewUserCreated();
    public NewUserCreated onNewUserCreated = () => { };

    void Start()
    {
#pragma warning disable
        cancelButton.onClick.AddListener(() => Cancel());
        createButton.onClick.AddListener(() => Create());
        deleteButton.onClick.AddListener(() => DeletePressed());
        cancelDeleteButton.onClick.AddListener(() => CancelDelete());

        firstName.onValueChanged.AddListener(_ => UpdateCreateButtonState());
        lastName.onValueChanged.AddListener(_ => UpdateCreateButtonState());

        editSignatureButton.onClick.AddListener(GotoEditSignature);

        // The dialog starts outside signature edit mode, with the edit buttons hidden and the
        // signature controls shown.
        Util.EnableCanvasGroup(editInProgressButtons, false);
        Util.EnableCanvasGroup(editSignatureCanvas, true);

        saveSignatureChangesButton.onClick.AddListener(SaveSignature);
        discardSignatureChangesButton.onClick.AddListener(DiscardSignature);
#pragma warning restore
    }

    private void SaveSignature()
    {
        // The pad's current content decides both the view and the button label, since currentUser
        // may not have a stored signature yet.
        SetSignatureView(signaturePad.HasSignature);
        EditSignatureMode(false, signaturePad.HasSignature);
        UpdateCreateButtonState();
    }

    private void DiscardSignature()
    {
        // Discarding restores the stored signature only when editing a user who has one; otherwise
        // the pad is emptied.
        if (!creating && currentUser != null && currentUser.HasSignature)
        {
            signaturePad.SetSignature(currentUser.signatureData);
        }
        else
        {
            signaturePad.ClearSignature();
        }

        EditSignatureMode(false);
        SetSignatureView(currentUser != null && currentUser.HasSignature);
    }

    private void GotoEditSignature()
    {
        Util.EnableCanvasGroup(noSignatureOnFile, false);
        Util.EnableCanvasGroup(signatureView, true);

        //set the signature view to be editable
        EditSignatureMode(true);

        //set the signatureview to be visible
        showSignatureAsEditable.gameObject.SetActive(true);
        // Editing starts from a blank pad rather than the stored signature, so a save replaces it
        // completely.
        signaturePad.ClearSignature();
    }

    private void SetSignatureView(bool hasSignature)
    {
        //turn off drawable signature
        showSignatureAsEditable.gameObject.SetActive(false);

        Util.EnableCanvasGroup(noSignatureOnFile, !hasSignature);
        Util.EnableCanvasGroup(signatureView, hasSignature);
    }

    private void EditSignatureMode(bool editMode, bool overrideToSignatureExists = false)
    {
        Util.EnableCanvasGroup(editInProgressButtons, editMode);
        Util.EnableCanvasGroup(editSignatureCanvas, !editMode);
        signaturePad.signaturePadInteractable = editMode;

        // The label reads EDIT when a signature is known to exist, either passed in or stored on
        // currentUser, and ADD otherwise.
        addOrEditSignature.text = (overrideToSignatureExists || (currentUser != null && currentUser.HasSignature) ? "EDIT" : "ADD") + " SIGNATURE";
    }

    private void OnEnable()
    {
        // Rechecks the button on each reopen, since the fields may have been refilled while the
        // dialog was inactive.
        UpdateCreateButtonState();
    }

    private void UpdateCreateButtonState()
    {
        // Both names must hold non-whitespace text; email and signature are optional.
        createButton.interactable = !(string.IsNullOrWhiteSpace(firstName.text) || string.IsNullOrWhiteSpace(lastName.text));
    }


    private void Create()
    {
        //turn the dialog uninteractable
        canvas.interactable = false;

        if (creating)
        {
            InspecRealm repository = InspecRealm.instance;

            var realm = repository.CurrentRealm;

            realm.Write(() =>
            {
                var newUser = new UserObject();
                newUser.firstName = firstName.text;
                newUser.lastName = lastName.text;
                newUser.email = emailAddress.text;

                if (signaturePad.HasSignature)
                {
                    newUser.signatureData = signaturePad.GetSignature();
                }
                else
                {
                    newUser.signatureData = null;
                }

                // A missing group is only logged; the new user is then not attached to any group.
                UserGroup group = realm.Find<UserGroup>(panelWorkgroup.currentlyTargetedGroup.target.identifier);

                if (group != null)
                {
                    group.users.Add(newUser);
                }
                else
                {
                    Debug.LogError("Workgroup does not exist " + panelWorkgroup.currentlyTargetedGroup.target.identifier);
                }
            });
            onNewUserCreated();

        }
        else
        {
            InspecRealm repository = InspecRealm.instance;
            repository.CurrentRealm.Write(() =>
            {
                // The user is looked up again inside the write, and a user that no longer exists
                // is skipped without error.
                var userToModify = InspecRealm.instance.CurrentRealm.Find<UserObject>(currentUser.ID);
                if (userToModify != null)
                {
                    userToModify.firstName = firstName.text;
                    userToModify.lastName = lastName.text;
                    userToModify.email = emailAddress.text;


                    // An empty pad clears any stored signature on save.
                    if (signaturePad.HasSignature)
                    {
                        userToModify.signatureData = signaturePad.GetSignature();
                    }
                    else
                    {
                        userToModify.signatureData = null;
                    }
                }
            });

        }

        //restore interactability
        canvas.interactable = true;
        this.gameObject.SetActive(false);
        settingsPanelWorkgroup.RefreshUsers();
    }

    private void CancelDelete()
    {
        deleteFirstClick = false;
        cancelDeleteButton.gameObject.SetActive(false);
        deleteButtonText.text = "DELETE";
    }

    private bool deleteFirstClick = false;
    private void DeletePressed()
    {

        Debug.Log("Delete pressed  " + deleteFirstClick);
        if (!deleteFirstClick)
        {
            deleteFirstClick = true;
            cancelDeleteButton.gameObject.SetActive(true);
            deleteButtonText.text = "CONFIRM DELETE";
            return;
        }

        deleteFirstClick = false;
        cancelDeleteButton.gameObject.SetActive(false);
        if (currentUser != null)
        {
            // Skipped when no user was loaded, so a confirmed delete in that state only closes the
            // dialog.
            InspecRealm.instance.RemoveUserFromUseGroup(currentUser);
        }
        this.gameObject.SetActive(false);
        deleteButtonText.text = "DELETE";
        settingsPanelWorkgroup.RefreshUsers();
    }

    private void Cancel() => this.gameObject.SetActive(false);

    public void OpenDialog(bool b)
    {
        if (b) Set(); else Cancel();
    }

    public void ModifyUser(UserObject t) => Set(t);

    public void Set()
    {
        creating = true;

        Util.EnableCanvasGroup(canvas, true);
        this.gameObject.SetActive(true);
        deleteButton.gameObject.SetActive(false);
        cancelDeleteButton.gameObject.SetActive(false);
        title.text = "Create New User";
        createSave.text = "CREATE";
        firstName.text = lastName.text = emailAddress.text = "";
        // The privilege level is reset here but not written by Create.
        privledgeLevel.value = 0;
        signaturePad.ClearSignature();
        EditSignatureMode(false);
        SetSignatureView(false);
    }

    public void Set(UserObject t)
    {
        // currentUser is only assigned here; the parameterless Set leaves the previous value in
        // place.
        currentUser = t;
        creating = false;
        Util.EnableCanvasGroup(canvas, true);
        this.gameObject.SetActive(true);
        deleteButton.gameObject.SetActive(true);
        cancelDeleteButton.gameObject.SetActive(false);
        deleteFirstClick = false;
        deleteButtonText.text = "DELETE";

        SetSignatureView(t.HasSignature);

        title.text = "Modify Existing User";
        createSave.text = "SAVE";

        firstName.text = t.firstName;
        lastName.text = t.lastName;
        emailAddress.text = t.email;

        signaturePad.ClearSignature();
        if (t.HasSignature)
        {
            signaturePad.SetSignature(t.signatureData);
        }

        EditSignatureMode(false);
    }
}
