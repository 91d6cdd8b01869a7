/*
 * Shows or hides a CSV information panel as radio buttons in one family are clicked. The handler
 * is subscribed to a static click event on enable and removed on disable.
 */
using System;
using TMPro;
using UnityEngine;

public class FileRadioCSVSelection : MonoBehaviour
{
    [SerializeField]
    private FileRadioFamily radioFamily;
    
    [SerializeField]
    private TMP_Text csvExportOption;
    [SerializeField]
    private GameObject csvInfo;


    public void OnEnable()
    {
        PrintStickerRadio.RadioClickEvent += OnRadioSelected;
    }
    
    public void OnDisable()
    {
        PrintStickerRadio.RadioClickEvent -= OnRadioSelected;
    }


    private void OnRadioSelected(PrintStickerRadio e)
    {
        // Clicks from radio buttons of other families are ignored, so the panel only follows this
        // family's choice.
        if (e.familyID == radioFamily.familyID)
        {
            // The panel is shown when the clicked value equals the CSV option object and hidden
            // for any other value.
            csvInfo.SetActive(e.Value.Equals(csvExportOption));
        }
    }
}
