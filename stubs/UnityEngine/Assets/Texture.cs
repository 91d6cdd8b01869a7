// Stand-in for UnityEngine's Texture (the Unity engine can't be had here): the base of every image.
namespace UnityEngine
{
    public abstract class Texture : Object
    {
        public abstract int width { get; }
        public abstract int height { get; }
    }
}
