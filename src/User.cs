using Unisave.Entities;
using Unisave.Facets;
using System;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
public class ReplaceEntireListAttribute : Attribute { }

/// <summary>
/// Base for synced records: the id, sync flag, originator and last-modified time let the local and
/// cloud copies be matched.
/// </summary>
public class TrackedEntity : Entity, ITracked
{
    public string id { get; set; }
    public bool isSynced { get; set; }
    public string orginator { get; set; }
    public DateTime lastModified { get; set; }
}


/// <summary>
/// A key/value pair stored as an entity so that lists of plain strings can be held on an entity.
/// </summary>
public class StringUnisaveObject : Entity
{
    public string key { get; set; }
    public string value { get; set; }
}
