// Stand-in for UnityEngine's MonoBehaviour (the Unity engine can't be had here): the script base class.
// Its messages (Awake, Start, Update, ...) are found by reflection and sent by EngineCore/EngineLoop.
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        // ---- Coroutines (run by Coroutines.cs): stop when the object is destroyed or deactivated.

        public Coroutine StartCoroutine(IEnumerator routine) => CoroutineRunner.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => CoroutineRunner.Stop(this, c => c == routine);
        public void StopAllCoroutines() => CoroutineRunner.Stop(this, c => true);

        // ---- Invoke by method name after a delay (scaled time), optionally repeating.

        public void Invoke(string methodName, float time) => CoroutineRunner.AddInvoke(this, methodName, time, -1f);

        public static void print(object message) => Debug.Log(message);

        internal MethodInfo FindMethod(string methodName)
        {
            for (var t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == methodName && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                if (m != null) return m;
            }
            return null;
        }
    }
}
