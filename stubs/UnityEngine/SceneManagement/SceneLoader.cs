// Stand-in for what Unity's serialized scene data does on load (scene files don't exist here): the
// serialized fields of the project's components that the scene left null are filled, then OnValidate runs.
//  - a component type the owner's class requires ([RequireComponent]) gets the owner's own one;
//  - an engine component type (Image, Button, TMP_Text, Transform, ...) gets a fresh one on a new child
//    object named after the field (abstract types: a concrete stand-in, see Concrete);
//  - a GameObject gets a new child object;
//  - one of the project's component types gets the scene's object of that type, else a new child with it;
//  - a [Serializable] holder class (under Odin any class) gets a new instance (its null fields filled too),
//    a list or array an empty one, a string "" (Unity never leaves a serialized string null);
//  - a ScriptableObject of the project's gets CreateInstance; other assets stay null.
// A new child with one of the project's components is filled in turn; past MaxDepth levels of those,
// such fields stay null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    internal static class SceneLoader
    {
        const int MaxDepth = 4, MaxHolderDepth = 3;

        // Concrete stand-ins for abstract engine component types.
        static readonly Dictionary<string, string> concreteNames = new Dictionary<string, string>
        {
            ["TMP_Text"] = "TextMeshProUGUI", ["Graphic"] = "Image", ["MaskableGraphic"] = "Image",
            ["Selectable"] = "Button", ["LayoutGroup"] = "VerticalLayoutGroup",
            ["HorizontalOrVerticalLayoutGroup"] = "VerticalLayoutGroup",
        };

        /// <summary>Fills every component under the roots, then calls OnValidate where a component has one.</summary>
        internal static void Fill(IEnumerable<GameObject> roots)
        {
            var rootList = roots.Where(r => r != null).ToList();
            var filled = new HashSet<Component>();
            foreach (var root in rootList) FillTree(root, 0, filled);
            foreach (var root in rootList)
                foreach (var b in root.GetComponentsInChildren<MonoBehaviour>(true))
                    EngineCore.Send(b, "OnValidate");
        }

        static void FillTree(GameObject go, int depth, HashSet<Component> filled)
        {
            foreach (var c in go.components.ToArray()) FillComponent(c, depth, filled);
            foreach (var child in go.transform.children.ToArray()) FillTree(child.gameObject, depth, filled);
        }

        static void FillComponent(Component c, int depth, HashSet<Component> filled)
        {
            if (!filled.Add(c) || SerializedData.IsEngineType(c.GetType())) return;
            FillFields(c, c, depth, 0, filled);
        }

        static void FillFields(object target, Component owner, int depth, int holderDepth, HashSet<Component> filled)
        {
            foreach (var f in SerializedData.SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var value = Make(f.FieldType, f.Name, owner, depth, holderDepth, filled);
                if (value != null) f.SetValue(target, value);
            }
        }

        static object Make(Type type, string name, Component owner, int depth, int holderDepth, HashSet<Component> filled)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (SerializedData.IsList(type)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return NewChild(owner, name).gameObject;
            if (typeof(Component).IsAssignableFrom(type)) return MakeComponent(type, name, owner, depth, filled);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return SerializedData.IsEngineType(type) || type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type)) return null;
            if (SerializedData.IsPlainSerializableClass(type, SerializedData.IsOdin(owner.GetType())) && holderDepth < MaxHolderDepth && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var holder = Activator.CreateInstance(type);
                FillFields(holder, owner, depth, holderDepth + 1, filled);
                return holder;
            }
            if (SerializedData.IsOdin(owner.GetType()) && !type.IsAbstract && !type.IsInterface && type.IsGenericType
                && type.Namespace == "System.Collections.Generic" && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            return null;
        }

        static Component MakeComponent(Type type, string name, Component owner, int depth, HashSet<Component> filled)
        {
            var own = EngineCore.RequiredComponents(owner.GetType()).Any(type.IsAssignableFrom) ? owner.GetComponent(type) : null;
            if (own != null) return own;
            if (!SerializedData.IsEngineType(type))
            {
                var existing = EngineCore.FindObjects(type, true).OfType<Component>()
                    .FirstOrDefault(c => c != owner && c.gameObject.sceneHandle == owner.gameObject.sceneHandle);
                if (existing != null || type.IsAbstract || depth >= MaxDepth) return existing;
                var added = NewChild(owner, name).gameObject.AddComponent(type);
                FillComponent(added, depth + 1, filled);
                return added;
            }
            var concrete = Concrete(type);
            if (concrete == null) return null;
            var t = NewChild(owner, name);
            if (concrete == typeof(RectTransform)) return t.gameObject.AddComponent<RectTransform>();
            if (concrete == typeof(Transform)) return t;
            return t.gameObject.AddComponent(concrete);
        }

        static Type Concrete(Type type)
        {
            if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            if (!type.IsAbstract) return type;
            var candidates = type.Assembly.GetTypes().Where(t => !t.IsAbstract && type.IsAssignableFrom(t)).OrderBy(t => t.Name).ToList();
            return concreteNames.TryGetValue(type.Name, out var n) ? candidates.FirstOrDefault(t => t.Name == n) ?? candidates.FirstOrDefault()
                : candidates.FirstOrDefault();
        }

        // A new child of the owner's object, with a RectTransform under UI (a RectTransform parent).
        static Transform NewChild(Component owner, string name)
        {
            var go = new GameObject(name);
            if (owner.transform is RectTransform) go.AddComponent<RectTransform>();
            go.transform.SetParent(owner.transform, false);
            return go.transform;
        }
    }
}
