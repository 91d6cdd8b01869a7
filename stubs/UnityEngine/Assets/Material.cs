// Stand-in for UnityEngine's Material and Shader (the Unity engine can't be had here): nothing is drawn, values are kept.
namespace UnityEngine
{
    public class Material : Object
    {
        public Material() { }

        public Texture mainTexture { get; set; }
    }
}
