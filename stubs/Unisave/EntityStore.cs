// Stand-in for the Unisave back end's database (the cloud service can't be had here): entities are
// JSON files, one folder per collection ("e_" + entity type name), one file per entity, in the folder
// named by INSPEC_BACKEND_DIR (default: <persistentDataPath>/backend). Two processes may share it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Unisave.Entities;

namespace Unisave
{
    /// <summary>
    /// Stand-in-only: where the back end keeps its data, and the JSON form that every value takes when
    /// it crosses between client and server or goes to disk.
    /// </summary>
    public static class EntityStore
    {
        static readonly object Gate = new object();

        /// <summary>Read on every call, so a test may point it elsewhere between runs.</summary>
        public static string Directory
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("INSPEC_BACKEND_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(UnityEngine.Application.persistentDataPath, "backend") : dir;
            }
        }

        public static string CollectionOf(Type entityType) => "e_" + entityType.Name;

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffffffK",
            DateParseHandling = DateParseHandling.None,
            ContractResolver = new StoredMembersResolver(),
        };

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        /// <summary>Serializes and deserializes, so the receiver never shares an object with the sender.</summary>
        internal static object RoundTrip(object value, Type type)
        {
            if (type == typeof(void)) return null;
            string json = JsonConvert.SerializeObject(value, type, Settings);
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        internal static T FromDocument<T>(JToken doc) => doc.ToObject<T>(Serializer);

        internal static void Save(Entity entity)
        {
            lock (Gate)
            {
                string folder = Path.Combine(Directory, CollectionOf(entity.GetType()));
                System.IO.Directory.CreateDirectory(folder);
                if (string.IsNullOrEmpty(entity.EntityId))
                {
                    entity.EntityId = Guid.NewGuid().ToString("N");
                    entity.CreatedAt = DateTime.UtcNow;
                }
                entity.UpdatedAt = DateTime.UtcNow;
                WriteAtomically(Path.Combine(folder, entity.EntityId + ".json"), JsonConvert.SerializeObject(entity, Formatting.Indented, Settings));
            }
        }

        internal static void Delete(Entity entity)
        {
            if (string.IsNullOrEmpty(entity.EntityId)) return;
            File.Delete(Path.Combine(Directory, CollectionOf(entity.GetType()), entity.EntityId + ".json"));
            entity.EntityId = null;
        }

        /// <summary>Every document of a collection, in key order; a missing collection is empty.</summary>
        internal static List<JObject> LoadDocuments(string collection)
        {
            return Files(collection).Select(ReadDocument).Where(d => d != null).ToList();
        }

        static IEnumerable<string> Files(string collection)
        {
            string folder = Path.Combine(Directory, collection);
            if (!System.IO.Directory.Exists(folder)) return new string[0];
            return System.IO.Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal);
        }

        static string ReadText(string path)
        {
            try { return File.ReadAllText(path); }
            catch (FileNotFoundException) { return null; } // deleted by another process meanwhile
        }

        internal static List<T> LoadAll<T>() where T : Entity
            => Files(CollectionOf(typeof(T))).Select(ReadText).Where(t => t != null)
                .Select(t => JsonConvert.DeserializeObject<T>(t, Settings)).OrderBy(e => e.CreatedAt).ToList();

        internal static JObject ReadDocument(string path)
        {
            string text = ReadText(path);
            if (text == null) return null;
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        /// <summary>Writes a temporary file and renames it over the target, so readers never see half a file.</summary>
        internal static void WriteAtomically(string path, string text)
        {
            string temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(temp, text);
            File.Move(temp, path, true);
        }

        /// <summary>Stores public fields and the properties that can be written back; computed properties are left out.</summary>
        class StoredMembersResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
                => base.CreateProperties(type, memberSerialization).Where(p => p.Writable).ToList();
        }
    }
}
