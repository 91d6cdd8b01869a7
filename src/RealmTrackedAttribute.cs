using System;

/// <summary>
/// Applies to classes only. highLevel defaults to false.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class RealmTrackedAttribute : Attribute
{
    public bool highLevel { get; }

    public RealmTrackedAttribute(bool highLevel = false)
        { this.highLevel = highLevel; }
    
}
