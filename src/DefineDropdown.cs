using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Empty component; it attaches to a GameObject but does nothing yet.
/// </summary>
public class DefineDropdown : MonoBehaviour
{
}
