/*
 * Radio button in a file-browser list that can stand for a client, a site, a plant or a
 * calibration record. Each Set method writes the label text, stores its key, and sets familyID to
 * a fixed group name, which it also returns. Only the calibration variant shows the icon; the
 * other three hide it. A click runs the base radio handling first and then OnClickEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FilesRadioButton : PrintStickerRadio
{
   

    public string client;
    public string plant;
    public string site;
    public InstrumentObject instrument;
    public ICalibrationDataObject calibrationData;

    [SerializeField] Image icon;

    [SerializeField] Sprite pdfExistingSprite, fieldDataSprite;

    /// <summary>
    /// Starts as an empty delegate, so Invoke in OnPointerClick works even when nothing has
    /// subscribed.
    /// </summary>
    public System.Action OnClickEvent = delegate { };


    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        OnClickEvent.Invoke();
    }

    public string SetClient(string c, string textValue)
    {
        icon.gameObject.SetActive(false);
        content.text = textValue;
        client = c;
        familyID = "client";

        return familyID;
    }

    public string SetSite(string site, string textValue)
    {
        icon.gameObject.SetActive(false);
        content.text = textValue;
        this.site = site;
        this.familyID = "site";
        return familyID;
    }

    public string SetPlant(string p, string textValue)
    {
        icon.gameObject.SetActive(false);
        content.text = textValue;
        plant = p;
        this.familyID = "plant";

        return familyID;
    }

    public string Set(InstrumentObject i, ICalibrationDataObject c, string textValue)
    {
        // A PDFCalibrationDataObject gets the existing-PDF sprite, and any other calibration data
        // gets the field-data sprite.
        icon.sprite = c is PDFCalibrationDataObject ? pdfExistingSprite : fieldDataSprite;
        icon.gameObject.SetActive(true);

        content.text = textValue;
        instrument = i;
        calibrationData = c;
        familyID = "calibration";

        return familyID;
    }
}
