// Stand-in for UnityEngine's RectTransform (the Unity engine can't be had here): anchors, pivot and size
// as plain values; rect, offsets and corners are computed from them and the parent's rect.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0 }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        Rect ParentRect => parentTransform is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        // The point in the parent's space that anchoredPosition is measured from.
        Vector2 AnchorReference()
        {
            var pr = ParentRect;
            var a = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
            return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference();
            set { var r = AnchorReference(); localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                float w = sizeDelta.x + pr.width * (anchorMax.x - anchorMin.x);
                float h = sizeDelta.y + pr.height * (anchorMax.y - anchorMin.y);
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var pr = ParentRect;
            var s = sizeDelta;
            if (axis == Axis.Horizontal) s.x = size - pr.width * (anchorMax.x - anchorMin.x);
            else s.y = size - pr.height * (anchorMax.y - anchorMin.y);
            sizeDelta = s;
        }

        /// <summary>Bottom left, top left, top right, bottom right, in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        /// <summary>
        /// Does nothing here, since rect and offsets are computed on each read, while Unity
        /// recomputes its cached rect data.
        /// </summary>
        public void ForceUpdateRectTransforms() { }
    }
}
