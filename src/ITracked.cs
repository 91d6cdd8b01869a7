using System;

/// <summary>
/// A synced record: the id, sync flag, originator and last-modified time let the local and cloud
/// copies be matched.
/// </summary>
public interface ITracked
{
    string id { get; set; }
    bool isSynced { get; set; }
    string orginator { get; set; }
    DateTime lastModified { get; set; }
}
