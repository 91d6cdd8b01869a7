/*
 * Applies one stored radius to all four corners. Setting Radius marks the graphic's vertices dirty
 * so the shape is redrawn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Uniform")]
public class UniformModifier : ProceduralImageModifier
{
    [SerializeField] private float radius;
    public float Radius
    {
        get { return radius; }
        set { radius = value; _Graphic.SetVerticesDirty(); }
    }
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        return new Vector4(radius, radius, radius, radius);
    }
}
