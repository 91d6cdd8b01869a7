// Stand-in for UnityEngine's Camera (the Unity engine can't be had here): nothing is rendered; it covers the screen.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera", as in Unity; null when there is none.</summary>
        public static Camera main =>
            FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
    }
}
