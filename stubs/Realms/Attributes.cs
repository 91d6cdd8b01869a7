// Replacement for the Realm .NET SDK: the attributes the model classes carry.
using System;

namespace Realms
{
    /// <summary>Stores the property (or class) under another name in the database.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public sealed class MapToAttribute : Attribute
    {
        public MapToAttribute(string mapping) { Mapping = mapping; }
        public string Mapping { get; }
    }

    /// <summary>Marks the primary key property; its values are unique within the class.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute { }

    /// <summary>The property is not stored.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IgnoredAttribute : Attribute { }

    /// <summary>Keeps a member from being stripped by a linker; no effect here.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public PreserveAttribute() { }
        public PreserveAttribute(bool allMembers, bool conditional) { AllMembers = allMembers; Conditional = conditional; }
        public bool AllMembers;
        public bool Conditional;
    }

    /// <summary>The class was processed by the weaver; the helper type copies it into a realm.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WovenAttribute : Attribute
    {
        public WovenAttribute(Type helperType) { HelperType = helperType; }
        public Type HelperType { get; }
    }

    /// <summary>The property was processed by the weaver and is stored.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WovenPropertyAttribute : Attribute { }
}
