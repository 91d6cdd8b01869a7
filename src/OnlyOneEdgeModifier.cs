/*
 * A procedural image modifier that rounds only the two corners along one chosen edge. Both of
 * those corners get the same radius and the other two stay square.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Only One Edge")]
public class OnlyOneEdgeModifier : ProceduralImageModifier
{
    public enum ProceduralImageEdge
    {
        Top,
        Bottom,
        Left,
        Right
    }

    [SerializeField] private float radius;
    [SerializeField] private ProceduralImageEdge side;

    public float Radius
    {
        get { return radius; }
        set { radius = value; _Graphic.SetVerticesDirty(); }
    }

    public ProceduralImageEdge Side
    {
        get { return side; }
        set { side = value; }
    }

    /// <summary>
    /// The cases imply that the Vector4 corners run clockwise from top-left: Top sets x and y, and
    /// Right sets y and z. So radius 10 with Side Right gives (0, 10, 10, 0).
    /// </summary>
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        switch (side)
        {
            case ProceduralImageEdge.Top:
                return new Vector4(radius, radius, 0, 0);
            case ProceduralImageEdge.Right:
                return new Vector4(0, radius, radius, 0);
            case ProceduralImageEdge.Bottom:
                return new Vector4(0, 0, radius, radius);
            case ProceduralImageEdge.Left:
                return new Vector4(radius, 0, 0, radius);
            // An enum value outside the four named edges leaves every corner square.
            default:
                return new Vector4(0, 0, 0, 0);
        }
    }
}
