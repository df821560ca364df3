// Stand-in for the engine (UnityEngine): Resources. There are no assets in this build: loads find only what the
// host put in EngineHost.Assets (path -> object, as the build's Resources folder would hold it; a prefab asked for
// by a component type gives that component; LoadAll gives those at or under a path); FindObjectsOfTypeAll searches
// the live scene, inactive objects included.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Resources
    {
        public static Object Load(string path) => Find(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance) => Find(path, systemTypeInstance);
        public static T Load<T>(string path) where T : Object => (T)Find(path, typeof(T));

        static Object Find(string path, Type type)
        {
            Object asset;
            if (!EngineHost.Assets.TryGetValue(path, out asset) || asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            GameObject prefab = asset as GameObject;
            return prefab != null && typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
        }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        /// <summary>The handed-in assets at that path or under it (a folder) that are of that type.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var found = new List<Object>();
            foreach (string name in EngineHost.Assets.Keys)
            {
                if (name != path && !name.StartsWith(path.TrimEnd('/') + "/")) continue;
                Object asset = Find(name, systemTypeInstance);
                if (asset != null) found.Add(asset);
            }
            return found.ToArray();
        }
        public static T[] LoadAll<T>(string path) where T : Object => Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest();
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest();
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest();
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_Done = true, m_Progress = 1f };
        public static void UnloadAsset(Object assetToUnload) { }
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.OfType(type, EngineHost.FindObjects(type, true));
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
            => EngineHost.FindObjects(typeof(T), true).ConvertAll(o => (T)o).ToArray();
    }

    public class ResourceRequest : AsyncOperation
    {
        public ResourceRequest() { m_Done = true; m_Progress = 1f; }
        public Object asset => null;
    }

    // A background operation (level load, resource request); done when the engine finished it.
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_Done;
        internal float m_Progress;

        public bool isDone => m_Done;
        public float progress => m_Progress;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
