using System;
using MongoDB.Bson;
using Realms;
using System.Collections.Generic;

public class TaskObject : RealmObject
{
    /// <summary>
    /// A fresh id is generated on construction, so each new task is a distinct row unless ID is set
    /// before adding.
    /// </summary>
    [PrimaryKey] [MapTo("_id")] public ObjectId ID { get; set; } = ObjectId.GenerateNewId();

    [MapTo("creationPoint")] public DateTimeOffset taskCreated { get; set; }

    [MapTo("userGroup")] public string UserGroup { get; set; }

    [MapTo("taskOriginator")] public UserObject taskOriginator { get; set; }

    [MapTo("taskAssignee")] public UserObject taskAssignee { get; set; }

    [MapTo("taskDetail")] public string taskDetails { get; set; }

    [MapTo("taskPriorty")] public int taskPriortyValue { get; set; }

    [Ignored]
    public TaskOverviewPanel.TaskPriorty taskPriorty
    {
        // Priority is stored as its int value, so reordering or inserting TaskPriorty members
        // changes how existing stored tasks are read back.
        get => (TaskOverviewPanel.TaskPriorty)taskPriortyValue;
        set => taskPriortyValue = (int)value;
    }

    [MapTo("attachedTagIdentifier")] public ObjectId attachedTagIdentifier { get; set; }

    [MapTo("identifier")] public ObjectId identifier { get; set; } = ObjectId.GenerateNewId();

    /// <summary>
    /// Get-only lists are managed by Realm; add or remove items inside a write transaction instead
    /// of assigning a new list.
    /// </summary>
    [MapTo("s3AttachedPhotos")] public IList<S3UploadFileInfomation> uploadedImages { get; }

    [MapTo("comments")] public IList<TaskObjectAdditiveNode> comments { get; }
}
