using System.Collections;
using System.Collections.Generic;


using MongoDB.Bson;
using Realms;

public partial class PrintingDiagnosticObject : RealmObject
{
    /// <summary>
    /// A new ObjectId is generated per object, used as the Realm primary key mapped to _id.
    /// </summary>
    [PrimaryKey]
    [MapTo("_id")]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
    /// <summary>
    /// Getter-only lists are managed by Realm; items are appended, not assigned.
    /// </summary>
    public IList<StringRealmObject> diagnosticStatus { get; }
    public IList<StringRealmObject> computerInfomation { get; }

}
