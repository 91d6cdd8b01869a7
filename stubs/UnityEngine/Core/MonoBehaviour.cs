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

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = FindMethod(methodName);
            if (method == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started: no such method on {GetType().Name}."); return null; }
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            return StartCoroutine((IEnumerator)method.Invoke(this, args));
        }

        public void StopCoroutine(Coroutine routine) => CoroutineRunner.Stop(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => CoroutineRunner.Stop(this, c => c.Root == routine);
        public void StopCoroutine(string methodName) => CoroutineRunner.Stop(this, c => c.MethodName == methodName);
        public void StopAllCoroutines() => CoroutineRunner.Stop(this, c => true);

        // ---- Invoke by method name after a delay (scaled time), optionally repeating.

        public void Invoke(string methodName, float time) => CoroutineRunner.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => CoroutineRunner.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => CoroutineRunner.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => CoroutineRunner.CancelInvokes(this, methodName);
        public bool IsInvoking() => CoroutineRunner.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => CoroutineRunner.IsInvoking(this, methodName);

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
