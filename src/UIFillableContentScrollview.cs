using UnityEngine;

/// <summary>
/// Holds only an anchor transform for building content.
/// </summary>
public class UIFillableContentScrollview : MonoBehaviour
{
    // USED FOR FOR THE TESTING FORM. POTENTIALLY OUTDATED
    [SerializeField] public Transform builtPoint; // Where we're building it off to
}
