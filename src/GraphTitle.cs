using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds serialized references only; it has no behaviour of its own.
/// </summary>
public class GraphTitle : MonoBehaviour
{
    [SerializeField] private TMP_Text title;
    [SerializeField] private LayoutElement layoutElement;

    [SerializeField] private Image lhsImage;
    [SerializeField] private Image rhsImage;
}
