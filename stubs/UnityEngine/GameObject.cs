// Stand-in for the engine (UnityEngine): GameObject, a scene object holding a Transform and components; activation
// drives OnEnable/OnDisable, messages are sent by name to its scripts, Find/FindWithTag search the live scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            EngineHost.Register(this);
            if (components != null) foreach (Type c in components) AddComponent(c);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)m_Components[0];
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity's setter raises an error for a tag
        /// that is not defined in the project's tag list.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }
        /// <summary>
        /// Any int is stored as the layer here, whereas Unity accepts only 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed) return false;
                Transform p = transform.m_Parent;
                return (object)p == null || p.gameObject.activeInHierarchy;
            }
        }
        [Obsolete("use activeSelf / SetActive")]
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            EngineHost.ChangeHierarchy(this, () => m_ActiveSelf = value);
        }
        [Obsolete("use SetActive")]
        public void SetActiveRecursively(bool state)
        {
            EngineHost.ChangeHierarchy(this, () =>
            {
                foreach (GameObject g in EngineHost.Subtree(this)) g.m_ActiveSelf = state;
            });
        }

        /// <summary>
        /// An undefined tag simply compares false here, whereas Unity logs an error for a tag that
        /// is not defined.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => EngineHost.AddComponent(this, componentType);
        /// <summary>The engine's component named by its class name (the engine's own, or the game's).</summary>
        public Component AddComponent(string className)
        {
            Type type = Type.GetType("UnityEngine." + className) ?? EngineHost.FindType(className);
            return type == null ? null : AddComponent(type);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public Component[] GetComponents(Type type) => Collect(type, false, false).ToArray();
        public T[] GetComponents<T>() => Collect(typeof(T), false, false).ConvertAll(c => (T)(object)c).ToArray();
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(Collect(typeof(T), false, false).ConvertAll(c => (T)(object)c));
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> found = Collect(type, true, includeInactive);
            return found.Count > 0 ? found[0] : null;
        }
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component[] GetComponentsInChildren(Type type) => Collect(type, true, false).ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => Collect(type, true, includeInactive).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => Collect(typeof(T), true, includeInactive).ConvertAll(c => (T)(object)c).ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; (object)t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if ((object)c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component[] GetComponentsInParent(Type type) => GetComponentsInParent(type, false);
        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            for (Transform t = transform; (object)t != null; t = t.m_Parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents(type));
            return list.ToArray();
        }
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive)
            => Array.ConvertAll(GetComponentsInParent(typeof(T), includeInactive), c => (T)(object)c);

        // This object's components of the type, then (if children) its descendants' depth first; inactive objects are
        // skipped unless asked for.
        List<Component> Collect(Type type, bool children, bool includeInactive)
        {
            var list = new List<Component>();
            if (!children)
            {
                foreach (Component c in m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
                return list;
            }
            foreach (GameObject g in EngineHost.Subtree(this))
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                foreach (Component c in g.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
            => EngineHost.SendMessage(new[] { this }, methodName, value, options);

        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            var chain = new List<GameObject>();
            for (Transform t = transform; (object)t != null; t = t.m_Parent) chain.Add(t.gameObject);
            EngineHost.SendMessage(chain, methodName, value, options);
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
            => EngineHost.SendMessage(EngineHost.Subtree(this).FindAll(g => g.activeInHierarchy), methodName, parameter, options);

        public static GameObject Find(string name) => EngineHost.FindGameObject(name);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// An undefined tag finds nothing and returns null here, unlike Unity, which throws for a
        /// tag missing from the tag list. A defined tag with no active match returns null in both.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in EngineHost.AllGameObjects())
                if (g.m_Tag == tag && g.activeInHierarchy) return g;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => EngineHost.AllGameObjects().FindAll(g => g.m_Tag == tag && g.activeInHierarchy).ToArray();
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }
}
