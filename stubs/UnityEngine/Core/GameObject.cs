// Stand-in for UnityEngine's GameObject (the Unity engine can't be had here): a named node holding a
// Transform and components; activation sends the Awake/OnEnable/OnDisable messages through EngineCore.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal int sceneHandle;
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddComponentInternal(typeof(Transform));
            EngineCore.Register(this);
            foreach (var t in components ?? Type.EmptyTypes) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken as a tag here, while Unity throws for a tag that isn't defined in
        /// the Tags and Layers settings.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            active = value;
            EngineCore.SyncHierarchy(this);
        }

        // Sets the flag without sending messages (the caller syncs).
        internal void SetActiveFlag(bool value) => active = value;

        public bool CompareTag(string tag) => this.tag == tag;

        // ---- Components

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // A destroyed object gives null here, while Unity throws a MissingReferenceException
            // when a destroyed GameObject is used.
            if (destroyed) return null;
            if (type == typeof(Transform)) return transform;
            foreach (var required in EngineCore.RequiredComponents(type))
                if (GetComponent(required) == null) AddComponent(required);
            if (type == typeof(RectTransform) && transform is RectTransform) return transform;
            var c = AddComponentInternal(type);
            EngineCore.ComponentAdded(c);
            return c;
        }

        internal Component AddComponentInternal(Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException($"Can't add component of type {type.Name}: it is abstract or not a Component.");
            Component c;
            Component.constructingOwner = this;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { Component.constructingOwner = null; }
            c.owner = this;
            if (c is Transform t)
            {
                if (components.Count > 0 && components[0] is Transform old) { t.TakeOver(old); components[0] = t; }
                else components.Insert(0, t);
            }
            else components.Add(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)InChildren(typeof(T), includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)InParents(typeof(T), includeInactive).FirstOrDefault();

        // Depth first over this object and its descendants, skipping inactive objects unless asked.
        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in GetComponents(type)) yield return c;
            foreach (var child in transform.children.ToArray())
                foreach (var c in child.gameObject.InChildren(type, includeInactive)) yield return c;
        }

        IEnumerable<Component> InParents(Type type, bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.GetComponents(type)) yield return c;
        }

        // ---- Static searches

        /// <summary>Finds an active object by name, or by a path "a/b/c" ("/a/b" anchors at a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split('/', 2);
                foreach (var root in EngineCore.Roots().Where(r => r.name == parts[0]))
                {
                    var t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                if (name.StartsWith("/")) return null;
                var tail = name.Split('/');
                foreach (var go in EngineCore.AllObjects().Where(g => g.name == tail[0] && g.activeInHierarchy))
                {
                    var t = go.transform.Find(string.Join("/", tail.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return EngineCore.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}
