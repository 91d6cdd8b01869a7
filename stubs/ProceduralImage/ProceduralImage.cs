// Stand-in for the Procedural UI Image asset (UnityEngine.UI.ProceduralImage): plain, no mesh is built;
// it keeps the values the code sets.
using System;
using UnityEngine;

namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
        [SerializeField] float borderWidth;

        /// <summary>0 fills the shape; more draws only an outline this wide.</summary>
        public float BorderWidth { get => borderWidth; set { borderWidth = value; SetVerticesDirty(); } }
    }

    /// <summary>Base of the corner-radius modifiers that sit next to a ProceduralImage.</summary>
    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        Graphic graphic;
        protected Graphic _Graphic => graphic != null ? graphic : (graphic = GetComponent<Graphic>());

        /// <summary>Corner radii (top-left, top-right, bottom-right, bottom-left) for the image's rect.</summary>
        public abstract Vector4 CalculateRadius(Rect imageRect);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ModifierID : Attribute
    {
        public string Name { get; }
        public ModifierID(string name) { Name = name; }
    }
}
