// Stand-in for UnityEngine's Resources (the Unity engine can't be had here): assets are data files under
// the program's Resources folder (copied there from src/Resources): a ScriptableObject from JSON of its
// serialized fields, a TextAsset from any file, a Texture2D/Sprite from an image (blank if not one).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

        /// <summary>Stand-in only: the folder searched (default: Resources next to the running program).</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            var file = FindFile(path, type);
            bool art = type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type);
            // A Sprite or Texture that isn't found gives a blank placeholder here, while Unity
            // returns null for a path that isn't found.
            if (file == null && !art) return null;
            var key = file ?? Path.Combine(Root, path ?? "");
            if (loaded.TryGetValue((key, type), out var cached) && cached) return cached;
            var asset = file != null ? LoadFile(file, type) : Art(type, Path.GetFileName(key));
            if (asset != null) loaded[(key, type)] = asset;
            return asset;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfTypeAll(Type type) =>
            EngineCore.FindObjects(type, true).Concat(loaded.Values.Where(a => a && type.IsInstanceOfType(a))).Distinct().ToArray();

        internal static void Clear() => loaded.Clear();

        static string FindFile(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            // A name given with its file extension also matches here, while Unity expects the path
            // without the extension.
            var files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta") && Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name)
                .OrderBy(f => f, StringComparer.Ordinal).ToList();
            bool wantsImage = typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite);
            return files.FirstOrDefault(f => wantsImage == imageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())) ?? files.FirstOrDefault();
        }

        static Object LoadFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file), ext = Path.GetExtension(file).ToLowerInvariant();
            if (type == typeof(Object) || type == typeof(ScriptableObject)) type = Guess(file, name, ext) ?? type;
            Object asset;
            if (type == typeof(TextAsset)) asset = new TextAsset(File.ReadAllBytes(file));
            else if (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type)) asset = Art(type, name, Image(file, ext));
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) asset = FromJson(File.ReadAllText(file), type);
            else
            {
                Debug.LogWarning($"Resources.Load: {Path.GetFileName(file)} can't be loaded as {type.Name} here.");
                return null;
            }
            asset.name = name;
            return asset;
        }

        // Non-generic Load: a JSON file names its type by "$type", or is named after a ScriptableObject type.
        static Type Guess(string file, string name, string ext)
        {
            if (imageExtensions.Contains(ext)) return typeof(Texture2D);
            string typeName = name;
            if (ext == ".json" || ext == ".asset")
            {
                try { typeName = (string)JObject.Parse(File.ReadAllText(file))["$type"] ?? name; }
                catch (JsonException) { }
            }
            var t = FindScriptableType(typeName);
            return t ?? typeof(TextAsset);
        }

        static Type FindScriptableType(string name) => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
            .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract);

        // Art isn't kept under src/Resources: a missing image is a blank placeholder, as if the art were there.
        static Object Art(Type type, string name, Texture2D tex = null)
        {
            tex ??= new Texture2D(2, 2);
            Object asset = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
            asset.name = name;
            return asset;
        }

        static Texture2D Image(string file, string ext)
        {
            var tex = new Texture2D(2, 2);
            if (imageExtensions.Contains(ext)) tex.LoadImage(File.ReadAllBytes(file));
            return tex;
        }

        // ---- ScriptableObject data: a JSON object of its serialized fields (by field name).

        internal static ScriptableObject FromJson(string json, Type type) =>
            ScriptableObject.Create(type, so => JsonConvert.PopulateObject(json, so, JsonSettings));

        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            Converters = { new AssetReferenceConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
        };

        // Unity's serialized fields of scripts (the public properties of other classes, as usual).
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                if (!typeof(Object).IsAssignableFrom(type) && !SerializedData.IsPlainSerializableClass(type))
                    return base.CreateProperties(type, memberSerialization);
                return SerializedData.SerializedFields(type).Select(f =>
                {
                    var p = CreateProperty(f, memberSerialization);
                    p.Readable = p.Writable = true;
                    return p;
                }).GroupBy(p => p.PropertyName).Select(g => g.First()).ToList();
            }
        }

        // A field holding an asset: a string is a Resources path; an object is an embedded ScriptableObject.
        sealed class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (token.Type == JTokenType.String) return Load((string)token, t);
                if (token is JObject o && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
                    return ScriptableObject.Create(t, so => serializer.Populate(o.CreateReader(), so));
                return null;
            }
        }
    }
}
