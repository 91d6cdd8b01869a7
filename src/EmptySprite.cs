/*
 * Loads the "procedural_ui_image_default_sprite" sprite from Resources on first use and caches it.
 * IsEmptySprite reports whether a sprite is that cached instance.
 */
using UnityEngine;

public static class EmptySprite
{
    static Sprite instance;
    public static Sprite Get()
    {
        if (instance == null)
        {
            instance = Resources.Load<Sprite>("procedural_ui_image_default_sprite");
        }
        return instance;
    }

    public static bool IsEmptySprite(Sprite s)
    { 
        if (Get() == s)
            return true; 
        return false;
    }
}
