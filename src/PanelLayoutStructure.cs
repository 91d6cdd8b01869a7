using UnityEngine;

/// <summary>
/// The parent toggles the pane's visibility; buildPoint receives the spawned selectors.
/// </summary>
[System.Serializable]
public class PanelLayoutStructure
{
    public GameObject onOffParent;
    public GameObject buildPoint;
}
