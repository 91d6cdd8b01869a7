using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;

/// <summary>
/// Stores the last panel by GameObject name so the reference can be found again after the cached
/// component is lost, since only the name is serialized.
/// </summary>
[ExecuteInEditMode]
public class UIPanelTarget : SerializedScriptableObject
{
    [SerializeField] private string lastSet;

    private UIPanel panel;

    private void GotoLastOpenedPanel()
    {
        GameObject g = GameObject.Find(lastSet);

        if(g == null)
        {
            Debug.LogError("Was unable to find gameobject " + lastSet);
            return;
        }

        Debug.Log("Jump to " + lastSet);
        currentPanel = g.GetComponent<UIPanel>();
    }

    public UIPanel currentPanel
    {
        get
        {
            // Resolves lazily by name; returns null when no active object with that name exists.
            if(panel == null)
            {
                GameObject g = GameObject.Find(lastSet);

                if(g != null)
                {
                    panel = g.GetComponent<UIPanel>();
                }
            }

            return panel;
        }

        set
        {
            // Null assignments are ignored, so the last good name is never cleared.
            if (value == null)
                return;

            panel = value;
            lastSet = value.gameObject.name;
        }
    }
}
