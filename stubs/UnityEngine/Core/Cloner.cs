// Stand-in for Unity's Instantiate (the Unity engine can't be had here): clones a GameObject hierarchy
// with its components, copying what Unity's serializer would (all state of the stand-in's own components,
// the serialized fields of the project's); references into the original hierarchy point into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? place)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CreateObjects(sourceGo, null, map);
            root.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);

            if (parent != null) root.transform.SetParent(parent, worldSpace && place == null);
            if (place != null) { root.transform.position = place.Value.position; root.transform.rotation = place.Value.rotation; }
            root.SetActiveFlag(sourceGo.activeSelf);
            EngineCore.SyncHierarchy(root);
            return (Object)map[original];
        }

        // Builds the clone's objects, transforms and components (no messages: the clone's root is inactive).
        static GameObject CreateObjects(GameObject from, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(from.name);
            go.SetActiveFlag(parent == null ? false : from.activeSelf);
            go.tag = from.tag;
            if (from.transform is RectTransform) go.AddComponentInternal(typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            CopyTransform(from.transform, go.transform);
            map[from] = go;
            map[from.transform] = go.transform;
            foreach (var c in from.components.Where(c => !(c is Transform) && !c.destroyed).ToArray())
            {
                var copy = go.AddComponentInternal(c.GetType());
                map[c] = copy;
                EngineCore.ComponentAdded(copy);
            }
            foreach (var child in from.transform.children.ToArray()) CreateObjects(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyTransform(Transform from, Transform to)
        {
            if (from is RectTransform a && to is RectTransform b)
                (b.anchorMin, b.anchorMax, b.pivot, b.sizeDelta) = (a.anchorMin, a.anchorMax, a.pivot, a.sizeDelta);
            (to.localPosition, to.localRotation, to.localScale) = (from.localPosition, from.localRotation, from.localScale);
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
            foreach (var f in CopiedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        /// <summary>Copies a field's value: engine objects are remapped, collections and serializable holder
        /// classes are copied (as Unity's serializer does), delegates are re-bound to the clone.</summary>
        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Delegate d: return Rebind(d, map);
            }
            var type = value.GetType();
            // A struct is returned whole, so object references inside it still point into the
            // original hierarchy; Unity remaps references held in serializable structs.
            if (type.IsValueType || depth > 8) return value;
            if (map.TryGetValue(value, out var done)) return done;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            // Dictionaries are copied here, although Unity's serializer does not serialize them.
            if (value is IDictionary dict && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (var item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (SerializedData.IsPlainSerializableClass(type))
            {
                var copy = memberwiseClone.Invoke(value, null);
                // Because the copy is recorded in the map, an instance shared by two fields stays
                // shared in the clone; Unity serializes plain classes by value, which gives each
                // field its own copy.
                map[value] = copy;
                foreach (var f in CopiedFields(type)) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }

        // The stand-in's own types keep all their state; the project's scripts their serialized fields.
        static FieldInfo[] CopiedFields(Type type) => SerializedData.IsEngineType(type) ? SerializedData.AllFields(type) : SerializedData.SerializedFields(type);

        // A listener bound to an object of the original hierarchy is bound to its counterpart in the clone.
        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            var parts = d.GetInvocationList().Select(p => p.Target is Object t && map.TryGetValue(t, out var to)
                ? Delegate.CreateDelegate(p.GetType(), to, p.Method) : p);
            return Delegate.Combine(parts.ToArray());
        }

        // Assets (ScriptableObject, textures, ...) are copied field by field.
        static Object CloneAsset(Object original)
        {
            var copy = (Object)memberwiseClone.Invoke(original, null);
            copy.NewIdentity();
            copy.name = original.name + "(Clone)";
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            foreach (var f in CopiedFields(original.GetType())) f.SetValue(copy, CopyValue(f.GetValue(original), map, 0));
            if (copy is ScriptableObject) { EngineCore.Send(copy, "Awake"); EngineCore.Send(copy, "OnEnable"); }
            return copy;
        }
    }
}
