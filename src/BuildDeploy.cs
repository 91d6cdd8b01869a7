using UnityEngine;

/// <summary>
/// Has no members; it only lets the type be attached to a GameObject.
/// </summary>
public class BuildDeploy : MonoBehaviour
{
}
