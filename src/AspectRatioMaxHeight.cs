using UnityEngine;

/// <summary>
/// Each frame moves the container's left and right edges so its width shifts by the height
/// difference between the two rects.
/// </summary>
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(UnityEngine.UI.AspectRatioFitter))]
public class AspectRatioMaxHeight : MonoBehaviour
{
    [SerializeField] private RectTransform rectTransform1;  // The RectTransform of the container.
    [SerializeField] private RectTransform rectTransform2;  // The RectTransform of elements being added to the container.

    void Update()
    {
        float difference = rectTransform1.rect.height - rectTransform2.rect.height;

        //Calc half difference to apply to each side
        float halveDifference = Mathf.Abs(difference) / 2;

        // Starting from the current offsets makes the adjustment cumulative frame to frame until
        // the heights match.
        Vector2 newOffsetMin = rectTransform1.offsetMin;
        Vector2 newOffsetMax = rectTransform1.offsetMax;

        // Adjust offsetMin and offsetMax to move the left and right edges of the parent container.
        if (difference > 0)
        {
            // If the parent container is too large, shrink it horizontally.
            newOffsetMin.x += halveDifference;  // Moves the left edge inward.
            newOffsetMax.x -= halveDifference;  // Moves the right edge inward.
        }
        else if (difference < 0)
        {
            // If the parent container is too small, expand it horizontally.
            newOffsetMin.x -= halveDifference;  // Moves the left edge outward.
            newOffsetMax.x += halveDifference;  // Moves the right edge outward.
        }

        // Apply the new offsets to the parent RectTransform.
        rectTransform1.offsetMin = newOffsetMin;
        rectTransform1.offsetMax = newOffsetMax;
    }

}
