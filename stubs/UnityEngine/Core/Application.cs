// Stand-in for UnityEngine's Application (the Unity engine can't be had here): the Windows player this
// code is built for; data folders come from settings (INSPEC_DATA_DIR, INSPEC_STREAMING_DIR).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
    public enum UserAuthorization { WebCam = 1 }

    public static class Application
    {
        static Application() { Reload(); }

        /// <summary>INSPEC_DATA_DIR, default ~/.inspec/data (created).</summary>
        public static string persistentDataPath { get; private set; }
        /// <summary>INSPEC_STREAMING_DIR, default dataPath/StreamingAssets (the program's, copied there from src/StreamingAssets).</summary>
        public static string streamingAssetsPath { get; private set; }
        /// <summary>The folder of the running program (a player's *_Data folder).</summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string version { get; private set; }
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        internal static void Reload()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            persistentDataPath = Env("INSPEC_DATA_DIR") ?? Path.Combine(home, ".inspec", "data");
            Directory.CreateDirectory(persistentDataPath);
            streamingAssetsPath = Env("INSPEC_STREAMING_DIR") ?? Path.Combine(dataPath, "StreamingAssets");
            version = Env("INSPEC_VERSION") ?? "1.0.0";
        }

        static string Env(string name)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(v) ? null : v;
        }

        /// <summary>Ends the host loop (EngineLoop.QuitRequested) after sending OnApplicationQuit.</summary>
        public static void Quit() => EngineLoop.RequestQuit();

        /// <summary>Nothing opens a browser here: the URL is logged.</summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }
    }
}
