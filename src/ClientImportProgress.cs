using TMPro;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// Progress overlay shown while clients are imported; hidden until a process starts.
/// </summary>
public class ClientImportProgress : MonoBehaviour
{
    [SerializeField]
    CanvasGroup entire;

    [SerializeField]
    TMP_Text progress;

    [SerializeField] ProceduralImage image;


    // Start is called before the first frame update
    void Start()
    {
        Util.EnableCanvasGroup(entire, false);
    }

    /// <summary>
    /// current is zero-based: current 0 of total 4 shows "Processing 1 of 4" and fills 0.25.
    /// </summary>
    public void UpdateProgress(int current, int total)
    {
        Util.EnableCanvasGroup(entire, true);
        progress.text = string.Format("Processing {0} of {1}", current +1, total);
        image.fillAmount = ((float)current+1) / ((float)total);
    }

    /// <summary>
    /// Also blocks panel input until CompleteProcess releases it.
    /// </summary>
    public void StartProcess()
    {
        Util.EnableCanvasGroup(entire, true);
        Util.BlockPanelInteractivity(true);
    }
    public void CompleteProcess()
    {
        Util.EnableCanvasGroup(entire, false);
        Util.BlockPanelInteractivity(false);
    }

}
