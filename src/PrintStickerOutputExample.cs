using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PrintStickerOutputExample : Sirenix.OdinInspector.SerializedMonoBehaviour
{
    public PrintStickerRadioFamily stickerProperties;
    public Dictionary<string, GameObject> observablePropertiesByFamilyMembers;
    [SerializeField] public TMP_Text calibrationDate;
    [SerializeField] TMP_InputField dateField;
    private void GatherOff()
    {
        foreach (var content in stickerProperties.familyContents)
        {
            observablePropertiesByFamilyMembers[content] = null;
        }
    }
    private void OnEnable()
    {
        PrintStickerRadio.RadioClickEvent += OnRadioButtonClicked;
        dateField.onValueChanged.AddListener((string e) => { UpdateDate(e); });
        Util.SetPlaceholderValue(dateField, DateTime.Now.ToString("dd/MM/yyyy"));
        dateField.text = DateTime.Now.ToString("dd/MM/yyyy");
    }
    private void UpdateDate(string s)
    {
        calibrationDate.text = "CAL: " + s;
    }
    private void OnDisable()
    {
        PrintStickerRadio.RadioClickEvent -= OnRadioButtonClicked;
    }
    private void OnRadioButtonClicked(PrintStickerRadio e)
    {
        if (e.familyID == stickerProperties.familyID)
        {
            StartCoroutine(SetObservableProperties(e));
        }
    }
    public IEnumerator SetObservableProperties(PrintStickerRadio e)
    {
        // Waiting until the end of the frame means every subscriber of the click event, including
        // the radio's own handler, has run before Selected is read.
        yield return new WaitForEndOfFrame();
        observablePropertiesByFamilyMembers[e.Value].gameObject.SetActive(e.Selected);
        var parent = observablePropertiesByFamilyMembers["E&I LOGO"].transform.parent.gameObject;
        parent.SetActive(observablePropertiesByFamilyMembers["E&I LOGO"].gameObject.activeSelf || observablePropertiesByFamilyMembers["IANZ LOGO"].gameObject.activeSelf);
    }
}
