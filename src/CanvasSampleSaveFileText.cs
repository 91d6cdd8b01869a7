/*
 * Writes a fixed sample string to a .txt file chosen in the native save dialog when the attached
 * button is clicked; an empty returned path skips the write.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;
using System.IO;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileText : MonoBehaviour, IPointerDownHandler {

    public Text output;
    private string _data = "Example text created by StandaloneFileBrowser";

    public void OnPointerDown (PointerEventData eventData) {
    }

    private void Start () {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    public void OnClick () {
        var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "txt");
        if (!string.IsNullOrEmpty(path))
            File.WriteAllText(path, _data);
    }
}
