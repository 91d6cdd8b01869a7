// Stand-in for UnityEngine's PlayerPrefs (the Unity engine can't be had here): key/value settings kept
// in persistentDataPath/PlayerPrefs.json, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static Store store;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (store != null) return store;
                try { store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : null; }
                catch (JsonException e) { Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message); }
                return store ??= new Store();
            }
        }

        internal static void Reload() { lock (gate) store = null; }

        public static int GetInt(string key, int defaultValue = 0) { lock (gate) return Data.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (gate) return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; }

        public static void SetInt(string key, int value) => Change(s => { Remove(s, key); s.ints[key] = value; });
        public static void SetString(string key, string value) => Change(s => { Remove(s, key); s.strings[key] = value ?? ""; });

        public static bool HasKey(string key) { lock (gate) return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }
        public static void Save() => Change(s => { });

        static void Remove(Store s, string key) { s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); }

        /// <summary>
        /// The file is written on every change here, while Unity writes only on Save() or when the
        /// application quits.
        /// </summary>
        static void Change(System.Action<Store> change)
        {
            lock (gate)
            {
                change(Data);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented));
            }
        }
    }
}
