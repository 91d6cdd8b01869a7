// Stand-in for UnityEngine's Object (the Unity engine can't be had here): identity, names,
// Unity's null semantics for destroyed objects, Instantiate/Destroy and the FindObjectOfType searches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int instanceId = Interlocked.Increment(ref lastId);
        string objectName = "";
        internal bool destroyed;

        /// <summary>
        /// Reading or setting name on a destroyed object still works in this stub, unlike Unity,
        /// which throws a MissingReferenceException.
        /// </summary>
        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => instanceId;
        internal void NewIdentity() => instanceId = Interlocked.Increment(ref lastId);

        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        // ---- Instantiate: clones a GameObject hierarchy (see Cloner), or an asset by a shallow copy.

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null);

        // ---- Destroy: takes effect at the end of the frame (or after t seconds); DestroyImmediate now.

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineCore.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so an asset is destroyed like any other
        /// object; Unity refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            EngineCore.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) EngineCore.MoveToDontDestroyOnLoad(go);
        }

        // ---- Searches over the loaded objects (active only unless includeInactive).

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => EngineCore.FindObjects(type, includeInactive).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            EngineCore.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();

    }
}
