using System;
using System.Collections.Generic;
using System.Xml.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Maps a click on the trail text to the level whose link was hit.
/// </summary>
public class SystemStateTextLink : ContextBase, IPointerClickHandler
{
    private TextMeshProUGUI m_TextMeshPro;
    private Canvas m_Canvas;
    private Camera m_Camera;

    private TMP_MeshInfo[] m_cachedMeshInfoVertexData;
    /// <summary>
    /// Filled in Start, so clicks before Start find no matching link.
    /// </summary>
    private Dictionary<string, SystemState.Position> positionsByStringValue = new Dictionary<string, SystemState.Position>();

    private void Awake()
    {
        m_TextMeshPro = gameObject.GetComponent<TextMeshProUGUI>();
        
        m_Canvas = gameObject.GetComponentInParent<Canvas>();

        // Get a reference to the camera if Canvas Render Mode is not ScreenSpace Overlay.
        if (m_Canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            m_Camera = null;
        else
            m_Camera = m_Canvas.worldCamera;
    }

    private void Start()
    {
        // Add throws if two link constants share a value.
        positionsByStringValue.Add(SystemStateDerived.LinkAsset, SystemState.Position.Asset);
        positionsByStringValue.Add(SystemStateDerived.LinkOpen, SystemState.Position.Open);
        positionsByStringValue.Add(SystemStateDerived.LinkPlant, SystemState.Position.Plant);
        positionsByStringValue.Add(SystemStateDerived.LinkSite, SystemState.Position.Site);
    }

    private void OnEnable()
    {
        // Subscribe to event fired when text object has been regenerated.
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
    }

    private void OnDisable()
    {
        // UnSubscribe to event fired when text object has been regenerated.
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
    }

    void  ON_TEXT_CHANGED(UnityEngine.Object obj)
    {
        if (obj == m_TextMeshPro)
            m_cachedMeshInfoVertexData = m_TextMeshPro.textInfo.CopyMeshInfoVertexData();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Uses the mouse position rather than eventData, so the hit test follows the mouse
        // pointer.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(m_TextMeshPro, Input.mousePosition, m_Camera);
        if(linkIndex != -1)
        {
            string s = m_TextMeshPro.textInfo.linkInfo[linkIndex].GetLinkID();
            // Unknown link IDs, such as the popup link, are logged and ignored.
            if (positionsByStringValue.ContainsKey(s))
            {
                SystemState.UpdatePosition?.Invoke(positionsByStringValue[s], true);
            }
            else
            {
                Debug.Log(s);
            }
        }
    }
}
