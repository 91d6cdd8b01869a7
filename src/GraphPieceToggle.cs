using UnityEngine;
using UnityEngine.UI;

public class GraphPieceToggle : MonoBehaviour
{
    public Toggle toggle;

    public void Set(bool b)
    {
        // Changing isOn raises the toggle's onValueChanged.
        toggle.isOn = b;
    }
}
