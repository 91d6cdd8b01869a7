// Stand-in for UnityEngine.UI's layout and scrolling components: the Unity engine can't be had here.
// Nothing is laid out: the components keep the values they are given.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup { }
    public class ContentSizeFitter : UIBehaviour { }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1;
    }

    /// <summary>Layout is not computed here, so rebuilding does nothing.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        /// <summary>0 = bottom, 1 = top.</summary>
        public float verticalNormalizedPosition { get; set; } = 1;
    }
}
