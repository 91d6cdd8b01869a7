/*
 * A procedural image modifier that returns four separately set corner radii exactly as stored. The
 * editor's OnValidate clamps each radius to zero or more, and setting Radius marks the graphic's
 * vertices dirty so the shape is rebuilt.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Free")]
public class FreeModifier : ProceduralImageModifier
{
    [SerializeField] Vector4 radius;
    public Vector4 Radius
    {
        get { return radius; }
        set { radius = value; _Graphic.SetVerticesDirty(); }
    }
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        return radius;
    }
    protected void OnValidate()
    {
        radius.x = Mathf.Max(0, radius.x);
        radius.y = Mathf.Max(0, radius.y);
        radius.z = Mathf.Max(0, radius.z);
        radius.w = Mathf.Max(0, radius.w);
    }
}
