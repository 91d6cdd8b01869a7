// Stand-in for the rules of Unity's serializer (the Unity engine can't be had here): which fields of a
// script are serialized, and which types can be. Used by Instantiate, scene loading and Resources.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedData
    {
        static readonly Dictionary<Type, FieldInfo[]> serializedCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> allCache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<string> serializeAttributes = new HashSet<string> { "SerializeField", "SerializeReference", "OdinSerializeAttribute" };

        /// <summary>True for the stand-in's own types (engine, UI, ...), false for the project's (App, tests).</summary>
        internal static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly;

        static bool IsCoreBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);

        /// <summary>Odin's Serialized* bases also serialize dictionaries, interfaces and the like.</summary>
        internal static bool IsOdin(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Namespace != null && t.Namespace.StartsWith("Sirenix")) return true;
            return false;
        }

        /// <summary>Every instance field declared below the engine's base classes.</summary>
        internal static FieldInfo[] AllFields(Type type)
        {
            if (allCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !IsCoreBase(t); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return allCache[type] = list.ToArray();
        }

        /// <summary>The fields Unity (or Odin) would serialize: public or [SerializeField], not readonly or [NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (serializedCache.TryGetValue(type, out var cached)) return cached;
            bool odin = IsOdin(type);
            return serializedCache[type] = AllFields(type).Where(f => IsSerialized(f, odin)).ToArray();
        }

        static bool IsSerialized(FieldInfo f, bool odin)
        {
            if (f.IsInitOnly || f.IsNotSerialized) return false;
            var attrs = f.GetCustomAttributes(true).Select(a => a.GetType().Name).ToList();
            bool marked = attrs.Any(serializeAttributes.Contains);
            if (!f.IsPublic && !marked) return false;
            return IsSerializableType(f.FieldType, odin || attrs.Contains("OdinSerializeAttribute") || attrs.Contains("SerializeReference"));
        }

        internal static bool IsSerializableType(Type t, bool odin)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType(), odin);
            if (IsList(t)) return IsSerializableElement(t.GetGenericArguments()[0], odin);
            if (odin) return true;
            if (IsSystemType(t) || t.IsAbstract || t.IsInterface) return false;
            return t.IsSerializable || IsEngineType(t) && t.IsValueType;
        }

        static bool IsSerializableElement(Type t, bool odin) => odin || !t.IsArray && !IsList(t) && IsSerializableType(t, false);

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static bool IsSystemType(Type t) => t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."));

        /// <summary>A plain [Serializable] holder class (not an engine object, not a System type); under
        /// Odin any such class, [Serializable] or not.</summary>
        internal static bool IsPlainSerializableClass(Type t, bool odin = false) =>
            t.IsClass && !t.IsAbstract && (t.IsSerializable || odin) && !typeof(Object).IsAssignableFrom(t) && !IsSystemType(t)
            && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string);
    }
}
