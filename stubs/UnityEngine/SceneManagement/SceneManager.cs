// Stand-in for UnityEngine.SceneManagement.SceneManager (the Unity engine can't be had here): scene files
// don't exist, so the host/tests register a builder per scene name; loading runs it (see SceneLoader).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int handle;
            public string name;
            public bool loaded;
        }

        internal const int DontDestroyHandle = 1, PrefabHandle = -2;
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly Queue<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new Queue<(string, LoadSceneMode, AsyncOperation)>();
        static int nextHandle, activeHandle;

        /// <summary>The scene being built right now (0: none); its objects get no messages until it is loaded.</summary>
        internal static int LoadingHandle { get; private set; }
        internal static int CreationHandle => buildingPrefab > 0 ? PrefabHandle : LoadingHandle != 0 ? LoadingHandle : activeHandle;
        static int buildingPrefab;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() { ResetScenes(); }

        /// <summary>Stand-in only: registers the code that builds the named scene (kept across EngineLoop.Reset).</summary>
        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
        }

        /// <summary>Stand-in only: fills the serialized references left null under root as a scene load does,
        /// then calls OnValidate where the components have one (see SceneLoader).</summary>
        public static void FillSerializedReferences(GameObject root) => SceneLoader.Fill(new[] { root });

        /// <summary>Stand-in only: makes a prefab, as an asset: objects created during `build` (the root is
        /// passed in) live outside every scene, get no messages, aren't found by searches and outlive scene
        /// loads. Instantiate it to get a live copy in the active scene.</summary>
        public static GameObject CreatePrefab(string name, Action<GameObject> build = null)
        {
            buildingPrefab++;
            try
            {
                var root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally { buildingPrefab--; }
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);

        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            if (name == null || !builders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings (no builder registered).");
                return null;
            }
            var op = new AsyncOperation();
            pending.Enqueue((name, mode, op));
            return op;
        }

        internal static SceneData Data(int handle) => scenes.FirstOrDefault(s => s.handle == handle);

        internal static void ResetScenes()
        {
            pending.Clear();
            scenes.Clear();
            scenes.Add(new SceneData { handle = DontDestroyHandle, name = "DontDestroyOnLoad", loaded = true });
            scenes.Add(new SceneData { handle = 2, name = "Untitled", loaded = true });
            activeHandle = 2;
            nextHandle = 3;
            LoadingHandle = 0;
            buildingPrefab = 0;
        }

        /// <summary>Loads the scenes asked for before this frame (called by EngineLoop.Frame).</summary>
        internal static void ProcessPendingLoads()
        {
            for (int n = pending.Count; n > 0; n--)
            {
                var (name, mode, op) = pending.Dequeue();
                Load(name, mode);
                op.SetDone();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var old in scenes.Where(s => s.handle != DontDestroyHandle).ToList())
                {
                    foreach (var root in EngineCore.RootsOf(old.handle)) EngineCore.DestroyNow(root);
                    scenes.Remove(old);
                }
            var data = new SceneData { handle = nextHandle++, name = name };
            scenes.Add(data);
            if (mode == LoadSceneMode.Single) activeHandle = data.handle;
            LoadingHandle = data.handle;
            try
            {
                builders[name]();
                SceneLoader.Fill(EngineCore.RootsOf(data.handle));
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { LoadingHandle = 0; }
            data.loaded = true;
            foreach (var root in EngineCore.RootsOf(data.handle)) EngineCore.SyncHierarchy(root);
            try { sceneLoaded?.Invoke(new Scene(data.handle), mode); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
