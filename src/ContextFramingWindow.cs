using System.Collections; using System.Threading;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Holds the scene references ContextOptions needs to set the modal title through SystemState.
/// </summary>
public class ContextFramingWindow : MonoBehaviour
{
    [SerializeField]
    public SystemStateSubview subview;

    [SerializeField]
    public SystemState systemState;
}
