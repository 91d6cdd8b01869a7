/*
 * Rounds every corner by half the shorter side, which gives a pill or a circle. For example, a 200
 * by 60 rect gives radius 30.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Round")]
public class RoundModifier : ProceduralImageModifier
{
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        float radius = Mathf.Min(imageRect.width, imageRect.height) * 0.5f;
        return new Vector4(radius, radius, radius, radius);
    }
}
