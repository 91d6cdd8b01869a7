/*
 * Computes a sprite's width-to-height ratio from its texture size, logging an error and returning
 * zero when the sprite is null or the height is zero.
 */
using UnityEngine;

public class SpriteResizer : MonoBehaviour
{
    [SerializeField]
    private Sprite inputSprite;

    private const float targetAspectRatio = 2.3279133f;

    private void ProcessSprite()
    {
        if (inputSprite != null)
        {
            ProcessSprite(inputSprite);
        }
        else
        {
            Debug.LogError("Please select an input sprite.");
        }
    }

    public void ProcessSprite(Sprite sprite)
    {
    }
    public void ProcessSubSprite(Sprite subSprite)
    {
    }

    public float GetSpriteAspectRatio(Sprite sprite)
    {
        if (sprite == null)
        {
            Debug.LogError("Sprite is null. Cannot calculate aspect ratio.");
            return 0f;
        }

        // The ratio uses the whole texture, so an atlas sprite gives the atlas's ratio, and a 512
        // by 220 texture gives about 2.327.
        float width = sprite.texture.width;
        float height = sprite.texture.height;

        if (height == 0)
        {
            Debug.LogError("Sprite height is 0. Cannot calculate aspect ratio.");
            return 0f;
        }

        return width / height;
    }
}
