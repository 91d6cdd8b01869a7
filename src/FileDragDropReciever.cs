/*
 * Keeps the Win32 drag-and-drop hook installed only while this component is enabled.
 */
using UnityEngine;
using B83.Win32;

public class FileDragDropReciever : MonoBehaviour
{
    private void OnEnable()
    {
        UnityDragAndDropHook.InstallHook();
    }

    private void OnDisable()
    {
        UnityDragAndDropHook.UninstallHook();
    }
}
