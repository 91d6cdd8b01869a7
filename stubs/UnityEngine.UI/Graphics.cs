// Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Image, RawImage, legacy Text, Outline): the Unity engine can't be had here.
// Nothing is drawn: each graphic keeps the values it is given.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Material material_;

        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        /// <summary>The graphic's material; a graphic that was given none gets its own on first use.</summary>
        public virtual Material material { get => material_ ??= new Material(); set => material_ = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetVerticesDirty() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        float fill = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    /// <summary>The legacy UI text.</summary>
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Outline : UIBehaviour { }
}
