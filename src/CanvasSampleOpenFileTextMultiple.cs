/*
 * Lets the user pick one or more .txt files in the native open dialog, turns each chosen path into
 * a file URI, then loads them in a coroutine and shows their joined text in the output label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileTextMultiple : MonoBehaviour, IPointerDownHandler {

    public Text output;

    public void OnPointerDown (PointerEventData eventData) {
    }

    private void Start () {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick () {
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Open File", "", "txt", true);
        // Only a non-empty selection starts loading.
        if (paths.Length > 0) {
            List<string> paths2 = new List<string>(paths.Length);
            for (int i = 0; i < paths.Length; i++) {
                paths2.Add(new System.Uri(paths[i]).AbsoluteUri);
            }

            StartCoroutine(OutputRoutine(paths2.ToArray()));
        }
    }

    private IEnumerator OutputRoutine (string[] urlArr) {
        string outputText = "";
        for (int i = 0; i < urlArr.Length; ++i) {
            var loader = new WWW(urlArr[i]);
            // Each file finishes loading before the next starts, so the texts are joined in
            // selection order with no separator.
            yield return loader;
            outputText += loader.text;
        }
        output.text = outputText;
    }
}
