using UnityEngine;

/// <summary>
/// logoVersion is a value type, so a sync always overwrites it, including with 0.
/// </summary>
public class ClientDetailEntity : TrackedEntity
{
    public int logoVersion { get; set; }
}
