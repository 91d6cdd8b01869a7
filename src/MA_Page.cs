/*
 * Page whose visibility is switched through its CanvasGroup, which OnValidate fetches from the
 * same GameObject in the editor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MA_Page : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;
    private void OnValidate() {
        canvasGroup = GetComponent<CanvasGroup>();
    }
    internal void Set(bool match)
    {
        Util.EnableCanvasGroup(canvasGroup, match);
    }
}
