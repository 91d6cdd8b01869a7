/*
 * Runs a Unity panel that creates a task for an instrument or edits a stored one, filling its
 * labels and dropdowns from that task. One of the two Set overloads must run first, because saving
 * and the upload callbacks all write to the task it holds. On the SaveChanges option, the detail
 * text, assignee and priority are copied into the task inside a Realm write transaction. Photo
 * upload callbacks record an S3 address on the task, and a failed upload also writes the image
 * bytes to a local folder.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TaskCreationPanel : UIPanel
{
    [SerializeField] private TMP_Text title;
    [SerializeField] private TMP_Text taskOriginator;
    [SerializeField] private TMP_Text taskCreationDate;
    [SerializeField] private TMP_Dropdown assignee;
    [SerializeField] private TMP_Dropdown taskStatus;
    [SerializeField] private TMP_InputField taskDetail;

    [SerializeField] private Button attachPhotograph;

    [SerializeField] private OverrideContext qrOverride;

    /// <summary>
    /// Holds the task being built or edited; it is null until a Set overload runs.
    /// </summary>
    private TaskObject _currentTask;

    [SerializeField] private Transform photoBuildPoint;
    [SerializeField] private TaskPhotoFrame photoFrame;

    public override void Start()
    {
        attachPhotograph.onClick.AddListener(() => AttachNewPhotograph());
    }

    public override void SendAction(ContextOptions.ContextOption option)
    {
        // SaveChanges and DiscardChanges close the panel after their own step, and any other
        // option falls through to the base panel.
        if(option == ContextOptions.ContextOption.SaveChanges)
        {
            SaveTask();
            ClosePanel();
        }
        else if (option == ContextOptions.ContextOption.DiscardChanges)
        {
            DiscardTask();
            ClosePanel();
        }
        else
        {
            base.SendAction(option);
        }
    }

    private void SaveTask()
    {
        SaveCurrentTask();
    }

    private void DiscardTask()
    {
        
    }

    /// <summary>
    /// Starts a new, unsaved task for instrument i, stamped with the creator, the creator's group
    /// identifier and the current local time; photos left from a previous task are cleared.
    /// </summary>
    public void Set(InstrumentObject i, UserObject taskCreator)
    {
        TaskObject t = new TaskObject();

        t.attachedTagIdentifier = i.ID;
        t.UserGroup = taskCreator.GetUserGroup().identifier;
        t.taskOriginator = taskCreator;
        t.taskCreated = DateTimeOffset.Now;

        _currentTask = t;

        title.text = i.siteIdentifier + " " + i.plantIdentifier + " " + i.tagIdentifier;
        taskDetail.text = string.Empty;

        //only change after everything is set for current Task.
        Util.Set(assignee, InspecRealm.instance.GetUsersBelongingToUserGroup().SetToStringList(), "");
        Util.Set(taskStatus, t.taskPriorty);

        SetDate(t.taskCreated.Date);
        SetTaskOriginator(taskCreator.fullName);

        Util.DestroyChildren(photoBuildPoint);
    }

    /// <summary>
    /// Loads a stored task, looking its instrument up by attachedTagIdentifier to rebuild the
    /// title.
    /// </summary>
    public void Set(TaskObject t)
    {
        _currentTask = t;
        InstrumentObject i = InspecRealm.instance.GetInstrument(t.attachedTagIdentifier);

        title.text = i.siteIdentifier + " " + i.plantIdentifier + " " + i.tagIdentifier;
        SetDate(t.taskCreated.LocalDateTime);
        SetTaskOriginator(t.taskOriginator.fullName);
        taskDetail.text = t.taskDetails;
        InstrumentUtil.SetDropdownOptions(assignee, InspecRealm.instance.GetUsersBelongingToUserGroup(), t.taskAssignee);
        Util.Set(taskStatus, t.taskPriorty);

        Util.DestroyChildren(photoBuildPoint);
    }

    /// <summary>
    /// Shows only the date part, in the current culture's short format, so callers passing Date or
    /// LocalDateTime show the same day.
    /// </summary>
    private void SetDate(DateTime t)
    {
        taskCreationDate.text = "<font=AvenirLTStd-Black SDF>TASK CREATED:</font>\n" +  t.Date.ToShortDateString();
    }

    private void SetTaskOriginator(string t)
    {
        taskOriginator.text = "<font=AvenirLTStd-Black SDF>TASK ORIGINATOR:</font>\n" + t;
    }

    private void AttachNewPhotograph()
    {
        ContextTarget.ShowPanel<ScanQRPanel>(qrOverride);
    }

    private void UploadFile(Texture2D photo, string s3address)
    {
        byte[] pngPhoto = photo.EncodeToJPG();

        Action actionSuccess = delegate 
        {
            UploadSuccess(true);

            InspecRealm.instance.CurrentRealm.Write(() =>
            {
                S3UploadFileInfomation file = new S3UploadFileInfomation();
                file.s3Address = s3address;
                _currentTask.uploadedImages.Add(file);
            });
        };

        // The bytes are written under Constants.s3FailedUploads, named by the S3 address, before
        // the entry is added, so a failing file write throws before anything is recorded.
        Action actionFailed = delegate 
        {
            InspecRealm.instance.CurrentRealm.Write(() =>
            {
                S3UploadFileInfomation file = new S3UploadFileInfomation();
                file.localFilePath = Constants.s3FailedUploads + "\\" + s3address;
                file.s3Address = s3address;
                File.WriteAllBytes(file.localFilePath, pngPhoto);
                _currentTask.uploadedImages.Add(file);
            });

            UploadSuccess(false);

        };

        string siteName = "QUADARO_Mandurah";
        string docType = "";

        StartCoroutine(AWSFileUploader.UploadFileCoroutine(siteName, docType, actionSuccess, actionFailed));
    }

    void UploadSuccess(bool b)
    {
        Debug.Log("Upload success: " + b);
    }

    /// <summary>
    /// Existence is checked on every save, so the first save of a new task adds it and later saves
    /// find it and only update its fields.
    /// </summary>
    private void SaveCurrentTask()
    {
        Realms.Realm realm = InspecRealm.instance.CurrentRealm;
        var existsInRealm = realm.Find<TaskObject>(_currentTask.identifier) != null;

        realm.Write(() =>
        {
            _currentTask.taskDetails = taskDetail.text;
            _currentTask.taskAssignee = UserObject.GetUserData(assignee);
            // Stores the dropdown's selected index, not its label, as the priority value.
            _currentTask.taskPriortyValue = taskStatus.value;

            if (!existsInRealm)
                realm.Add(_currentTask);
        });
    }
}
