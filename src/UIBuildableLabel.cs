using TMPro;
using UnityEngine;

/// <summary>
/// Read-only string widget; the value is whatever text the child label currently shows.
/// </summary>
public class UIBuildableLabel : MonoBehaviour, IBuildable<string>
{
    [SerializeField] private TMP_Text _label;

    private void Reset()
    {
        _label = GetComponentInChildren<TMP_Text>();
    }

    public string GetValue()
    {
        return _label.text;
    }

    public void SetValue(string value)
    {
        _label.text = value;
    }

    
}
