using Sirenix.OdinInspector;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

[System.Serializable]
public class CalibrationModalData
{
    public Button button;
    public CanvasGroup canvas;
    public ProceduralImage imageSet;
    public TMP_Text title;
}



/// <summary>
/// Tabbed panel: exactly one tab's canvas is shown and its button drawn in the selected style.
/// </summary>
public class CalibrationModal : SerializedMonoBehaviour
{
    public enum ModalIndex
    {
        inspection,
        testGearUsed,
        notes
    }

    public ModalIndex currentIndex;
    public Dictionary<ModalIndex, CalibrationModalData> modalDataByIndex;

    private void OnEnable()
    {
        foreach (var kvp in modalDataByIndex)
        {
            // Listeners are added on each enable and removed in OnDisable, so one click runs
            // ClickEvent once.
            kvp.Value.button.onClick.AddListener(() => ClickEvent(kvp.Key));
        }
        // Opens on the inspection tab every time the panel is enabled.
        ClickEvent(ModalIndex.inspection);
    }

    private void OnDisable()
    {
        foreach (var kvp in modalDataByIndex)
        {
            kvp.Value.button.onClick.RemoveAllListeners();
        }
    }

    private void ClickEvent(ModalIndex key)
    {
        foreach (var kvp in modalDataByIndex)
        {
            bool disableState = key == kvp.Key;
            Util.UpdateGroupButtonState(kvp.Value.imageSet, kvp.Value.title, disableState);
            Util.EnableCanvasGroup(kvp.Value.canvas, disableState);
        }
    }
}
