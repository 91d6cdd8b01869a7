// Stand-in for UnityEngine's Sprite (the Unity engine can't be had here): a rectangle of a texture.
using System;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; }
        public Rect rect { get; }
        public Rect textureRect => rect;

        Sprite(Texture2D texture, Rect rect)
        {
            this.texture = texture;
            this.rect = rect;
        }

        /// <summary>Nothing is drawn, so the pivot and pixels per unit are not kept.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException($"Sprite.Create: rect {rect} is outside the {texture.width}x{texture.height} texture");
            return new Sprite(texture, rect);
        }
    }
}
