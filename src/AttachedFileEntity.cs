using System;
using Sirenix.OdinInspector;

/// <summary>
/// A file attached to a calibration record.
/// </summary>
public class AttachedFileEntity : TrackedEntity
{
    public String urlLink {get;set;}
    /// <summary>
    /// Kept with the file so it can be shown at the same rotation later.
    /// </summary>
    public float rotation { get; set; }
    public string comment { get; set; }
}
