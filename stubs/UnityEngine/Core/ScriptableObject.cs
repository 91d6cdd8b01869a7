// Stand-in for UnityEngine's ScriptableObject (the Unity engine can't be had here): a data asset;
// CreateInstance sends Awake and OnEnable as Unity does.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => Create(type, null);

        /// <summary>Creates the object, lets `fill` set its data (as a loaded asset has it), then Awake/OnEnable.</summary>
        internal static ScriptableObject Create(Type type, Action<ScriptableObject> fill)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            fill?.Invoke(so);
            EngineCore.Send(so, "Awake");
            EngineCore.Send(so, "OnEnable");
            return so;
        }
    }
}
