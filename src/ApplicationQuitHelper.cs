using System.Diagnostics;
using UnityEngine;

public class ApplicationQuitHelper : MonoBehaviour
{
    /// <summary>
    /// Outside the editor the process is killed on quit; in the editor it is skipped so play mode
    /// ends normally.
    /// </summary>
    void OnApplicationQuit()
    {
        if (!Application.isEditor) Process.GetCurrentProcess().Kill();
    }
}
