// Stand-in for Unisave's Env facade (the back end's environment variables; the back end can't be had
// here): kept in env.json in the EntityStore folder, so every process sharing the store sees them.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Unisave.Facades
{
    public static class Env
    {
        static readonly object Gate = new object();

        static string FilePath => Path.Combine(EntityStore.Directory, "env.json");

        public static string GetString(string key, string defaultValue = null)
            => Read().TryGetValue(key, out string value) ? value : defaultValue;

        public static void Set(string key, string value)
        {
            lock (Gate)
            {
                var values = Read();
                values[key] = value;
                Directory.CreateDirectory(EntityStore.Directory);
                EntityStore.WriteAtomically(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        static Dictionary<string, string> Read()
            => File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
    }
}
