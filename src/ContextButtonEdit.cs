using System;
using TMPro;
using UnityEngine;

public class ContextButtonEdit : ContextButton
{
    [SerializeField]
    private TMP_Text text;

    private void Start() {
        SystemState.UpdatePosition += UpdatePosition;
        text.text = $"EDIT CLIENT";
    }

    private void OnDestroy() {
        SystemState.UpdatePosition -= UpdatePosition;
    }
    /// <summary>
    /// Labels the edit button with the level above the current position, e.g. Plant shows "EDIT
    /// SITE" and Asset shows "EDIT PLANT".
    /// </summary>
    private void UpdatePosition(SystemState.Position p, bool updateDomain)
    {
        string positionText = "";
        switch (p) {
            // Both Open and Site map to Client, so the top two positions share one label.
            case SystemState.Position.Open: //client
                positionText = "Client"; break;
            case SystemState.Position.Site:
                positionText = "Client"; break;
            case SystemState.Position.Plant:
                positionText = "Site"; break;
            case SystemState.Position.Asset:
            case SystemState.Position.AssetInspect:
                positionText = "Plant"; break;
            // Any position not listed falls back to the Plant label.
            default:
                positionText = "Plant"; break;
        }
        text.text = $"EDIT {positionText.ToUpper()}";

    }
}
