/*
 * Builds a 100x100 solid red PNG once in Awake; when the button is clicked, it asks for a save
 * location and writes those bytes there, and an empty path from the dialog writes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;
using System.IO;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler {

    public Text output;
    private byte[] _textureBytes;

    void Awake () {
        int x = 100;
        int y = 100;
        Texture2D tex = new Texture2D(x, y, TextureFormat.RGB24, false);
        for (int i = 0; i < x; i++) {
            for (int j = 0; j < y; j++) {
                tex.SetPixel(i, j, Color.red);
            }
        }

        tex.Apply();
        // Only the encoded bytes are kept, so the texture can be destroyed right away and every
        // save reuses the same PNG.
        _textureBytes = tex.EncodeToPNG();
        Destroy(tex);
    }

    public void OnPointerDown (PointerEventData eventData) {
    }

    private void Start () {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    public void OnClick () {
        var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "png");
        if (!string.IsNullOrEmpty(path))
            File.WriteAllBytes(path, _textureBytes);
    }
}
