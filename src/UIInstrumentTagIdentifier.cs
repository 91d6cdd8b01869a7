using TMPro;
using UnityEngine;

/// <summary>
/// Shows tag, type and description of the instrument chosen in SystemState.
/// </summary>
public class UIInstrumentTagIdentifier : MonoBehaviour
{
    [SerializeField] private TMP_Text tagID;
    [SerializeField] private TMP_Text objetType;
    [SerializeField] private TMP_Text description;

    /// <summary>
    /// Clears on every enable, so stale text from an earlier selection does not show.
    /// </summary>
    public void OnEnable()
    {
        OnDeselect();
    }

    private void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so the static event does not keep a reference to this
        // object.
        SystemState.OnInstrumentObjectSelected += OnInstrumentObject;
    }

    private void OnDestroy()
    {
        SystemState.OnInstrumentObjectSelected -= OnInstrumentObject;
    }

    // Show the details of the selected instrument
    private void OnInstrumentObject(InstrumentObject i)
    {
        tagID.text = i.tagIdentifier;
        objetType.text = i.genericDescription;
        description.text = i.description;
    }

    // Clear all fields
    private void OnDeselect()
    {
        tagID.text = objetType.text = description.text = "";
    }
}
