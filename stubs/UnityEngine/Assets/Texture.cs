// Stand-in for UnityEngine's Texture (the Unity engine can't be had here): the base of every image.
namespace UnityEngine
{
    public abstract class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
}
