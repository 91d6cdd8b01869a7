// Stand-in for the Unity engine's native object registry (the Unity engine can't be had here): the live
// GameObjects and root order, sending messages by reflection, activation state and destruction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class EngineCore
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, double time)> pendingDestroy = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        // ---- Registry and roots (roots keep their sibling order; each root belongs to a scene)

        internal static void Register(GameObject go)
        {
            go.sceneHandle = SceneManager.CreationHandle;
            objects.Add(go);
            roots.Add(go);
        }

        // Prefabs (see SceneManager.CreatePrefab) are assets: not listed, not found, no messages.
        static bool Listed(GameObject g) => !g.destroyed && g.sceneHandle != SceneManager.PrefabHandle;

        internal static IEnumerable<GameObject> AllObjects() => objects.Where(Listed).ToArray();
        internal static IEnumerable<GameObject> Roots() => roots.Where(Listed).ToArray();
        internal static IEnumerable<GameObject> RootsOf(int sceneHandle) => roots.Where(g => !g.destroyed && g.sceneHandle == sceneHandle).ToArray();

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        internal static int RootIndex(GameObject go) => RootsOf(go.sceneHandle).ToList().IndexOf(go);

        internal static void SetRootIndex(GameObject go, int index)
        {
            roots.Remove(go);
            var same = RootsOf(go.sceneHandle).ToList();
            if (index < 0) index = 0;
            if (index >= same.Count) roots.Add(go);
            else roots.Insert(roots.IndexOf(same[index]), go);
        }

        internal static void SetScene(GameObject go, int handle)
        {
            go.sceneHandle = handle;
            foreach (var child in go.transform.children) SetScene(child.gameObject, handle);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject go) => SetScene(go.transform.root.gameObject, SceneManager.DontDestroyHandle);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in objects.ToArray())
            {
                if (!Listed(go) || !includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static IEnumerable<Type> RequiredComponents(Type type)
        {
            foreach (var a in type.GetCustomAttributes(true).Where(a => a.GetType().Name == "RequireComponent"))
                foreach (var p in a.GetType().GetFields().Cast<MemberInfo>().Concat(a.GetType().GetProperties()))
                {
                    var value = p is FieldInfo f ? f.GetValue(a) : ((PropertyInfo)p).GetValue(a);
                    if (value is Type t && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != type) yield return t;
                }
        }

        // ---- Messages

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messageCache[(type, name)] = m;
        }

        /// <summary>Sends a message if the object has it; an exception is logged and the caller goes on.</summary>
        internal static object Send(Object target, string message)
        {
            var m = FindMessage(target.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return null;
        }

        // ---- Activation: brings a behaviour's Awake/OnEnable/OnDisable state in line with its object.

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour b) { behaviours.Add(b); SyncBehaviour(b); }
        }

        internal static void SyncBehaviour(MonoBehaviour b)
        {
            var go = b.gameObject;
            if (b.destroyed || go == null || go.sceneHandle == SceneManager.LoadingHandle || go.sceneHandle == SceneManager.PrefabHandle) return;
            if (go.activeInHierarchy && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
            bool wanted = !b.destroyed && b.enabled && go.activeInHierarchy;
            if (wanted && !b.live) { b.live = true; Send(b, "OnEnable"); }
            else if (!wanted && b.live) { b.live = false; Send(b, "OnDisable"); }
            if (!go.activeInHierarchy) CoroutineRunner.Stop(b, c => true);
        }

        internal static void SyncHierarchy(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b) SyncBehaviour(b);
            foreach (var child in go.transform.children.ToArray()) SyncHierarchy(child.gameObject);
        }

        // ---- Destruction

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroy.Add((obj, Time.timeAsDouble + Math.Max(0f, delay)));

        /// <summary>Destroys what is due (end of frame).</summary>
        internal static void ProcessDestroys()
        {
            var due = pendingDestroy.Where(p => p.time <= Time.timeAsDouble + 1e-6).ToList();
            pendingDestroy.RemoveAll(p => p.time <= Time.timeAsDouble + 1e-6);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so: Send(so, "OnDisable"); Send(so, "OnDestroy"); so.destroyed = true; break;
                default: obj.destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            void Collect(GameObject g) { all.Add(g); foreach (var t in g.transform.children) Collect(t.gameObject); }
            Collect(go);
            var dying = all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in dying.Where(b => b.live)) { b.live = false; Send(b, "OnDisable"); }
            foreach (var b in dying.Where(b => b.awoken)) { CoroutineRunner.Forget(b); Send(b, "OnDestroy"); }
            if (go.destroyed) return;
            var parent = go.transform.parent;
            if (parent != null) parent.children.Remove(go.transform);
            else roots.Remove(go);
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var c in g.components) { c.destroyed = true; if (c is MonoBehaviour b) CoroutineRunner.Forget(b); }
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.live) { b.live = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
                CoroutineRunner.Forget(b);
                behaviours.Remove(b);
            }
            c.gameObject?.components.Remove(c);
            c.destroyed = true;
        }

        /// <summary>Destroys every object (with their messages) and forgets all engine state.</summary>
        internal static void DestroyAll()
        {
            foreach (var go in roots.ToArray()) DestroyNow(go);
            objects.Clear();
            roots.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
        }

        // ---- Frame phases (called by EngineLoop)

        internal static void RunStarts()
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.live || b.started || b.destroyed) continue;
                b.started = true;
                if (Send(b, "Start") is System.Collections.IEnumerator routine) CoroutineRunner.Start(b, routine);
            }
        }

        internal static void RunMessage(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.live && b.started && !b.destroyed && FindMessage(b.GetType(), message) != null) Send(b, message);
        }

        internal static void SendToAll(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed) Send(b, message);
        }
    }
}
