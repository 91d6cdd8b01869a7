// Stand-in for Odin Inspector / Odin Serializer (Sirenix): editor attributes and the serialized bases, plain.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    /// <summary>Shows a method as a button in the editor's inspector; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public string Name;
        public ButtonAttribute() { }
        public ButtonAttribute(string name) { Name = name; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowIfAttribute : Attribute
    {
        public string Condition;
        public ShowIfAttribute(string condition) { Condition = condition; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HideIfAttribute : Attribute
    {
        public string Condition;
        public HideIfAttribute(string condition) { Condition = condition; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class ShowInInspectorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class IncludeMyAttributesAttribute : Attribute { }

    /// <summary>An entry of an inspector value dropdown: a shown name and its value.</summary>
    public struct ValueDropdownItem
    {
        public string Text;
        public object Value;
        public ValueDropdownItem(string text, object value) { Text = text; Value = value; }
    }

    /// <summary>A MonoBehaviour whose fields Odin serializes (dictionaries, interfaces ...); here it is a plain MonoBehaviour.</summary>
    public abstract class SerializedMonoBehaviour : MonoBehaviour { }

    /// <summary>A ScriptableObject serialized by Odin; here a plain ScriptableObject.</summary>
    public abstract class SerializedScriptableObject : ScriptableObject { }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OdinSerializeAttribute : Attribute { }
}
