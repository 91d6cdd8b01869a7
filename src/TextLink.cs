using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// Main script that drives the link handling of the Text Mesh Pro objects.
/// </summary>
public class TextLink : MonoBehaviour, IPointerClickHandler // Multiple Interfaces
{
    [SerializeField]
    private TextMeshProUGUI m_TextMeshPro;
    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private Camera m_Camera;
    [SerializeField]
    private TMP_MeshInfo[] m_cachedMeshInfoVertexData;
    [SerializeField]
    private ContextTarget contextTarget;

    void Awake()
    {
        // Get a reference to the text object
        m_TextMeshPro = gameObject.GetComponent<TextMeshProUGUI>();
        // A Canvas must exist among the parents, or the render mode check throws. These lookups
        // replace any references set in the inspector.
        m_Canvas = gameObject.GetComponentInParent<Canvas>();

        // Get a reference to the camera if Canvas Render Mode is not ScreenSpace Overlay.
        if (m_Canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            m_Camera = null;
        else
            m_Camera = m_Canvas.worldCamera;
    }

    private void OnEnable()
    {
        // Get notification any time the text changes
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
    }

    private void OnDisable()
    {
        // Stop notifications of text changes
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
    }

    void ON_TEXT_CHANGED(Object obj)
    {
        // The event fires for every TMP text, so only changes to this object refresh the cache.
        if (obj == m_TextMeshPro)
            m_cachedMeshInfoVertexData = m_TextMeshPro.textInfo.CopyMeshInfoVertexData();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.LogError("Click event");
        // The camera is null for overlay canvases, as FindIntersectingLink expects there. A result
        // of -1 means no link is under the pointer.
        int linkInde = TMP_TextUtilities.FindIntersectingLink(m_TextMeshPro, Input.mousePosition, m_Camera);

        if(linkInde != -1)
        {
            string linkId = m_TextMeshPro.textInfo.linkInfo[linkInde].GetLinkID();
            // Every link opens the same help popup, whatever its id.
            contextTarget.ContextSelect(ContextOptions.ContextOption.ShowPopupHelp);
            
        }
    }
}
