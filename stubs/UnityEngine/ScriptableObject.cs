// Stand-in for the engine (UnityEngine): ScriptableObject, a script object outside the scene; CreateInstance calls
// its Awake and OnEnable.
using System;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(string className)
        {
            Type t = EngineHost.FindType(className);
            if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
            return null;
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineHost.Register(so);
            EngineHost.Message(so, "Awake", null, false);
            EngineHost.Message(so, "OnEnable", null, false);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }
}
