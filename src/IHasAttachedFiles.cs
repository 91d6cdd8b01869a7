using System.Collections.Generic;

/// <summary>
/// A record that holds attached photographs or files.
/// </summary>
public interface IHasAttachedFiles
{
    IList<AttachedFileObject> attachedFileObjects { get; }
}
