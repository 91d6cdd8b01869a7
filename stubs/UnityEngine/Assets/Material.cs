// Stand-in for UnityEngine's Material and Shader (the Unity engine can't be had here): nothing is drawn, values are kept.
namespace UnityEngine
{
    public class Material : Object
    {
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Shader : Object { }
}
