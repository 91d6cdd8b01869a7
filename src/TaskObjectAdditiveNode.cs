using System;
using MongoDB.Bson;
using Realms;

public class TaskObjectAdditiveNode : RealmObject
{
    /// <summary>
    /// Each comment gets its own generated id, so identical text or author never collides as a
    /// duplicate key.
    /// </summary>
    [PrimaryKey] [MapTo("_id")] public ObjectId ID { get; set; } = ObjectId.GenerateNewId();

    [MapTo("createdTime")] public DateTimeOffset createdTime { get; set; }

    [MapTo("content")] public string content { get; set; }

    [MapTo("author")] public string author { get; set; }
}
