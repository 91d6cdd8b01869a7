using TMPro;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// Shared visual parts for an import preview cell.
/// </summary>
public class UIImportRowColumnItem : MonoBehaviour
{
    [SerializeField] public TMP_Text title;
    [SerializeField] public ProceduralImage borderBacking;
    [SerializeField] public ProceduralImage backing;
}
