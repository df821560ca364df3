// Stand-in for the engine (UnityEngine): Object, the base of every engine object: name, instance id, the "destroyed
// object equals null" comparison, Destroy (deferred to the end of the frame), Instantiate (a copy of the hierarchy
// with references inside it pointing at the copies) and the FindObjectOfType searches over the live scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_NextId;
        int m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceID;
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => CompareBaseObjects(this, other as Object);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsAlive(Object o) => (object)o != null && !o.m_Destroyed;
        static bool CompareBaseObjects(Object a, Object b)
        {
            bool aAlive = IsAlive(a), bAlive = IsAlive(b);
            if (!aAlive && !bAlive) return true;
            if (!aAlive || !bAlive) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
        public static implicit operator bool(Object exists) => IsAlive(exists);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            EngineHost.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored here, and any live object is destroyed at once; Unity
        /// refuses, with an error, to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            EngineHost.DestroyNow(obj);
        }
        public static void DestroyObject(Object obj) => Destroy(obj, 0f);
        public static void DestroyObject(Object obj, float t) => Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            if (!IsAlive(target)) return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if ((object)go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineHost.FindObjects(type, false)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        // The array is of the type asked for, so `as Projector[]` and the like work as in the engine.
        public static Object[] FindObjectsOfType(Type type) => OfType(type, EngineHost.FindObjects(type, false));
        internal static Object[] OfType(Type type, System.Collections.Generic.List<Object> found)
        {
            Object[] array = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(array);
            return array;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
            => EngineHost.FindObjects(typeof(T), false).ConvertAll(o => (T)o).ToArray();

        public static Object Instantiate(Object original) => EngineHost.Clone(original, null, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => EngineHost.Clone(original, position, rotation, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
            => EngineHost.Clone(original, position, rotation, parent);
        public static Object Instantiate(Object original, Transform parent) => EngineHost.Clone(original, null, null, parent);
        public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)EngineHost.Clone(original, position, rotation, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)EngineHost.Clone(original, null, null, parent);

        // A copy keeps its fields (a member-wise copy), gets its own id and is alive.
        internal Object CopyObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
            copy.m_Destroyed = false;
            return copy;
        }
    }
}
