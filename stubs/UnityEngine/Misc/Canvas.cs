// Stand-in for UnityEngine's Canvas, CanvasGroup and RectTransformUtility (the Unity engine can't be had
// here): nothing is drawn. A screen-space canvas maps world space to screen pixels one to one.
using System;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }

        /// <summary>Raised before canvases are brought up to date (layout rebuilds hook here).</summary>
        public static event Action willRenderCanvases;

        public static void ForceUpdateCanvases() => willRenderCanvases?.Invoke();
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get => a; set => a = Mathf.Clamp01(value); }
        float a = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point in rect's local space (on its plane); true as the screen always meets the canvas.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}
