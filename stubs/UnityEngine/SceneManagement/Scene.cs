// Stand-in for UnityEngine.SceneManagement.Scene (the Unity engine can't be had here): a handle to a
// loaded scene; its root objects are the root GameObjects built into it.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int handle;
        internal Scene(int handle) { this.handle = handle; }

        public string name => SceneManager.Data(handle)?.name;

        public override bool Equals(object obj) => obj is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }
}
