using System;
using Newtonsoft.Json;
using Realms;
using MongoDB.Bson.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.IdGenerators;

[Realms.Preserve(AllMembers = true)]
public class S3UploadFileInfomation : RealmObject
    {
        /// <summary>
        /// Stored as _id; each new instance gets a freshly generated ObjectId unless one is
        /// assigned.
        /// </summary>
        [Realms.PrimaryKey]
        [MapTo("_id")]
        [Preserve]
        public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
        [Preserve]
        [MapTo("localFilePath")]
        public string localFilePath { get; set; }

        [Preserve]
        [MapTo("s3Address")]
        public string s3Address { get; set; }

        [Preserve]
        [MapTo("retryTime")]
        public DateTimeOffset retryTime { get; set; }
    }
