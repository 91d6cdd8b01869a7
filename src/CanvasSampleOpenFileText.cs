/*
 * Lets a button load one chosen .txt file into a UI Text through a native file dialog and a
 * coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileText : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        var paths = SFB.StandaloneFileBrowser.OpenFilePanel("Title", "", "txt", false);
        if (paths.Length != 0)
        {
            StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
        }
    }

    private IEnumerator OutputRoutine(string url)
    {
        var loader = new WWW(url);
        // Yielding the WWW pauses the coroutine until the read finishes, so the text is complete
        // before it is shown.
        yield return loader;
        output.text = loader.text;
    }
}
