// Stand-in for the engine (UnityEngine): the player's loop. Not an engine class: the start program and the tests use
// it to boot a game folder and run frames. It keeps the scene (every live GameObject), calls the scripts' messages
// (Awake/OnEnable on AddComponent, Start before the first Update, Update, LateUpdate, OnGUI, OnDisable/OnDestroy),
// steps coroutines and Invokes, destroys objects at the end of the frame and applies level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly List<PendingLoad> s_PendingLoads = new List<PendingLoad>();

        /// <summary>Set once Application.Quit was called.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>Every level name asked for by LoadLevel / LoadLevelAdditive (Async), in order.</summary>
        public static readonly List<string> LoadedLevels = new List<string>();

        /// <summary>Every address Application.OpenURL was given, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Resets the scene and lays out the game folder: data path, persistent and cache paths, PlayerPrefs.</summary>
        public static void Boot(string gameFolder, string productName = "TFU")
        {
            Reset();
            string folder = Path.GetFullPath(gameFolder);
            Directory.CreateDirectory(folder);
            Application.s_ProductName = productName;
            Application.s_DataPath = Path.Combine(folder, productName + "_Data").Replace('\\', '/');
            // Persistent data and the temporary cache are placed inside the game folder here,
            // whereas Unity's player keeps persistentDataPath and temporaryCachePath in per-user
            // locations outside the game folder.
            Application.s_PersistentDataPath = Path.Combine(folder, "PersistentData").Replace('\\', '/');
            Application.s_TemporaryCachePath = Path.Combine(folder, "Temp").Replace('\\', '/');
            Directory.CreateDirectory(Application.s_DataPath);
            Directory.CreateDirectory(Application.s_PersistentDataPath);
            Directory.CreateDirectory(Application.s_TemporaryCachePath);
            PlayerPrefs.Open(Path.Combine(folder, "PlayerPrefs.json"));
        }

        /// <summary>Destroys every object and clears the engine's state (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject g in s_GameObjects.ToArray())
                if (!g.m_Destroyed && (object)g.transform.m_Parent == null) DestroyNow(g);
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) DestroyNow(so);
            s_GameObjects.Clear();
            s_ScriptableObjects.Clear();
            s_PendingDestroy.Clear();
            s_PendingLoads.Clear();
            LoadedLevels.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            Time.Reset();
            Application.Reset();
            PlayerPrefs.Open(null);
        }

        /// <summary>One frame: Start, FixedUpdate, Update, Invokes, coroutines, LateUpdate, OnGUI, end-of-frame
        /// coroutines, deferred destroys, level loads (with OnLevelWasLoaded).</summary>
        public static void Frame()
        {
            Time.BeginFrame();
            RunStarts();
            Time.s_InFixedStep = true;
            // FixedUpdate runs exactly once per Frame call here, with Time.s_InFixedStep set only
            // around that pass, whereas Unity runs it zero or more times per rendered frame to
            // keep pace with its fixed timestep.
            foreach (MonoBehaviour b in Behaviours()) if (Runs(b)) Call(b, "FixedUpdate");
            Time.s_InFixedStep = false;
            foreach (MonoBehaviour b in Behaviours()) if (Runs(b)) Call(b, "Update");
            RunInvokes();
            foreach (Coroutine c in Coroutines()) if (!c.m_Done && c.Ready()) c.Advance();
            foreach (MonoBehaviour b in Behaviours()) if (Runs(b)) Call(b, "LateUpdate");
            // OnGUI gets a single call per frame here, whereas Unity may call it several times in
            // one frame, once for layout, once for repaint and once for each input event.
            foreach (MonoBehaviour b in Behaviours()) if (Runs(b)) Call(b, "OnGUI");
            foreach (Coroutine c in Coroutines())
                if (!c.m_Done && c.m_Waiting is WaitForEndOfFrame) c.Advance();
            RunDestroys();
            RunLoads();
        }

        /// <summary>Holds a key down from the next frame on (Input.GetKeyDown is true in that frame only), until ReleaseKey.</summary>
        public static void PressKey(KeyCode key) => Input.Hold(key, true);

        /// <summary>Lets the key go: Input.GetKeyUp is true in the next frame only.</summary>
        public static void ReleaseKey(KeyCode key) => Input.Hold(key, false);

        /// <summary>Runs frames (with a short sleep) until done() or the timeout; true if done.</summary>
        public static bool RunUntil(Func<bool> done, double seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                if (done()) return true;
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                Frame();
                Thread.Sleep(5);
            }
        }

        // ---- the scene ----

        internal static void Register(GameObject go) => s_GameObjects.Add(go);
        internal static void Register(ScriptableObject so) => s_ScriptableObjects.Add(so);

        internal static List<GameObject> AllGameObjects() => s_GameObjects.FindAll(g => !g.m_Destroyed);

        // The object and its descendants, parents before children.
        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            AddSubtree(root.transform, list);
            return list;
        }
        static void AddSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform c in t.m_Children) AddSubtree(c, list);
        }

        /// <summary>The build's resources, by path, for Resources.Load (the host hands them in; there are none by default).</summary>
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>A class of that (full) name in any loaded assembly, the game's included.</summary>
        internal static Type FindType(string name)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null) return type;
            }
            return null;
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (GameObject g in AllGameObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                foreach (Component c in g.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            foreach (ScriptableObject so in s_ScriptableObjects)
                if (!so.m_Destroyed && type.IsInstanceOfType(so)) found.Add(so);
            return found;
        }

        // Name, or a path "a/b/c" ("/a/b" from a root); only active objects.
        internal static GameObject FindGameObject(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            foreach (GameObject g in AllGameObjects())
            {
                if (!g.activeInHierarchy || g.name != parts[0]) continue;
                if (rooted && (object)g.transform.m_Parent != null) continue;
                if (parts.Length == 1) return g;
                Transform t = g.transform.Find(rest);
                if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        // ---- life cycle ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.m_Destroyed) throw new InvalidOperationException("The GameObject has been destroyed.");
            if (type == typeof(Transform)) return go.transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component that can be added.");
                return null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb && go.activeInHierarchy) Activate(mb);
            return c;
        }

        // Awake once, then OnEnable if enabled (the object has just become active in the hierarchy).
        static void Activate(MonoBehaviour b)
        {
            if (b.m_Destroyed) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                Call(b, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour b)
        {
            if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || !b.m_Awoken || b.m_Destroyed) return;
            if (b.enabled && b.gameObject.activeInHierarchy) Activate(b);
            else if (!b.enabled) Deactivate(b);
        }

        // Runs a change of activation or parenting, then sends OnEnable/OnDisable (Awake first) to the scripts whose
        // object changed its active-in-hierarchy state; coroutines of deactivated objects stop.
        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            List<GameObject> tree = Subtree(go);
            var before = tree.ConvertAll(g => g.activeInHierarchy);
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject g = tree[i];
                bool now = g.activeInHierarchy;
                if (now == before[i]) continue;
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour b)) continue;
                    if (now) Activate(b);
                    else
                    {
                        Deactivate(b);
                        foreach (Coroutine co in b.m_Coroutines.ToArray()) co.Stop();
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (s_PendingDestroy.Exists(p => ReferenceEquals(p.Key, obj))) return;
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (var p in s_PendingDestroy.ToArray())
            {
                if (p.Value > Time.time) continue;
                s_PendingDestroy.RemoveAll(x => ReferenceEquals(x.Key, p.Key));
                if (!p.Key.m_Destroyed) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    List<GameObject> tree = Subtree(go);
                    foreach (GameObject g in tree)
                        foreach (Component c in g.m_Components.ToArray()) if (c is MonoBehaviour b) EndBehaviour(b);
                    Transform t = go.transform;
                    t.m_Parent?.m_Children.RemoveAll(x => ReferenceEquals(x, t));
                    t.m_Parent = null;
                    foreach (GameObject g in tree)
                    {
                        foreach (Component c in g.m_Components) c.m_Destroyed = true;
                        s_GameObjects.RemoveAll(x => ReferenceEquals(x, g));
                        g.m_Destroyed = true;
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour mb) EndBehaviour(mb);
                    comp.m_GameObject?.m_Components.RemoveAll(x => ReferenceEquals(x, comp));
                    comp.m_Destroyed = true;
                    break;
                case ScriptableObject so:
                    Call(so, "OnDisable");
                    Call(so, "OnDestroy");
                    s_ScriptableObjects.RemoveAll(x => ReferenceEquals(x, so));
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void EndBehaviour(MonoBehaviour b)
        {
            Deactivate(b);
            foreach (Coroutine co in b.m_Coroutines.ToArray()) co.Stop();
            b.m_Invokes.Clear();
            if (b.m_Awoken) Call(b, "OnDestroy");
        }

        // ---- frames ----

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in s_GameObjects.ToArray())
            {
                if (g.m_Destroyed) continue;
                foreach (Component c in g.m_Components) if (c is MonoBehaviour b) list.Add(b);
            }
            return list;
        }

        static bool Runs(MonoBehaviour b) => b.m_Started && !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.m_Started || !b.m_Awoken || b.m_Destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                    b.m_Started = true;
                    any = true;
                    Call(b, "Start");
                }
                if (!any) return;
            }
        }

        internal sealed class InvokeEntry
        {
            internal readonly string MethodName;
            internal readonly float Rate;
            internal float Due;
            internal InvokeEntry(string methodName, float delay, float rate)
            {
                MethodName = methodName;
                Due = Time.time + Math.Max(0f, delay);
                Rate = rate;
            }
        }

        static void RunInvokes()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.m_Invokes.Count == 0 || b.m_Destroyed || !b.gameObject.activeInHierarchy) continue;
                foreach (InvokeEntry e in b.m_Invokes.ToArray())
                {
                    if (e.Due > Time.time || !b.m_Invokes.Contains(e)) continue;
                    if (e.Rate < 0f) b.m_Invokes.Remove(e);
                    else e.Due += Math.Max(e.Rate, 0.0001f);
                    if (!Message(b, e.MethodName, null, false))
                        Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + e.MethodName + " couldn't be called.");
                }
            }
        }

        static List<Coroutine> Coroutines()
        {
            var list = new List<Coroutine>();
            foreach (MonoBehaviour b in Behaviours()) list.AddRange(b.m_Coroutines);
            return list;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            owner.m_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        // ---- levels and quitting ----

        sealed class PendingLoad
        {
            internal string Name;
            internal bool Additive;
            internal AsyncOperation Operation;
        }

        internal static AsyncOperation RequestLoad(string name, bool additive)
        {
            LoadedLevels.Add(name);
            Console.WriteLine("[engine] load level '" + name + "'" + (additive ? " (additive)" : ""));
            var op = new AsyncOperation();
            s_PendingLoads.Add(new PendingLoad { Name = name, Additive = additive, Operation = op });
            return op;
        }

        internal static bool LoadPending => s_PendingLoads.Count > 0;

        /// <summary>
        /// A level is only a name and an index here: a non-additive load destroys every root object
        /// not marked DontDestroyOnLoad and records the level, but no objects are built from the
        /// level as Unity would build them. Every request, async or not, completes the next time
        /// RunLoads runs at the end of a Frame, with progress set straight to 1, whereas Unity's
        /// async loads advance over later frames.
        /// </summary>
        static void RunLoads()
        {
            while (s_PendingLoads.Count > 0)
            {
                PendingLoad load = s_PendingLoads[0];
                s_PendingLoads.RemoveAt(0);
                int index = Application.LevelIndex(load.Name);
                if (!load.Additive)
                {
                    foreach (GameObject g in AllGameObjects())
                        if (!g.m_Destroyed && (object)g.transform.m_Parent == null && !g.m_DontDestroyOnLoad) DestroyNow(g);
                    Application.s_LoadedLevel = index;
                    Application.s_LoadedLevelName = load.Name;
                    Time.LevelLoaded();
                }
                load.Operation.m_Progress = 1f;
                load.Operation.m_Done = true;
                foreach (MonoBehaviour b in Behaviours())
                    if (!b.m_Destroyed && b.gameObject.activeInHierarchy) Message(b, "OnLevelWasLoaded", index, true);
            }
        }

        /// <summary>
        /// Quitting sets QuitRequested, sends OnApplicationQuit to every MonoBehaviour on a live
        /// object, enabled or not, and saves PlayerPrefs. Frame still runs normally afterwards, so
        /// stopping the loop is left to the host, whereas Unity's player shuts down.
        /// </summary>
        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour b in Behaviours()) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // ---- messages ----

        internal static void SendMessage(List<GameObject> targets, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject g in targets)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour b && !b.m_Destroyed && Message(b, methodName, value, value != null)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        internal static void SendMessage(GameObject[] targets, string methodName, object value, SendMessageOptions options)
            => SendMessage(new List<GameObject>(targets), methodName, value, options);

        static void Call(object target, string methodName) => Message(target, methodName, null, false);

        // A message: the named method is called; a returned IEnumerator runs as a coroutine, as the engine does.
        internal static bool Message(object target, string methodName, object arg, bool hasArg)
        {
            if (!CallMethod(target, methodName, arg, hasArg, out object result)) return false;
            if (result is IEnumerator routine && target is MonoBehaviour b && !b.m_Destroyed && b.gameObject.activeInHierarchy)
                StartCoroutine(b, routine, methodName);
            return true;
        }

        // Calls the named method (any access level, the most derived first) with no argument or the one given; an
        // exception is logged as the engine does and the caller goes on.
        internal static bool CallMethod(object target, string methodName, object arg, bool hasArg, out object result)
        {
            result = null;
            MethodInfo method = FindMethod(target.GetType(), methodName, hasArg);
            if (method == null) return false;
            ParameterInfo[] ps = method.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { hasArg ? arg : DefaultOf(ps[0].ParameterType) };
            try
            {
                result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
            }
            return true;
        }

        static object DefaultOf(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        static MethodInfo FindMethod(Type type, string name, bool hasArg)
        {
            MethodInfo[] candidates;
            lock (s_Methods)
            {
                if (!s_Methods.TryGetValue((type, name), out candidates))
                {
                    var list = new List<MethodInfo>();
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
                    candidates = list.ToArray();
                    s_Methods[(type, name)] = candidates;
                }
            }
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in candidates)
            {
                if (m.GetParameters().Length == 0) { if (none == null) none = m; }
                else if (one == null) one = m;
            }
            return hasArg ? one ?? none : none ?? one;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if ((object)original == null || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if ((object)go == null)
            {
                Object copy = original.CopyObject();
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) Register(so);
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(go, map);
            root.name = go.name + "(Clone)";
            foreach (Object o in map.Values) if (o is Component c && !(c is Transform)) Remap(c, map);
            Transform rt = root.transform;
            if ((object)parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
            }
            if (position.HasValue) rt.position = position.Value;
            if (rotation.HasValue) rt.rotation = rotation.Value;
            foreach (GameObject g in Subtree(root))
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.m_Components.ToArray()) if (c is MonoBehaviour b) Activate(b);
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var cc = (Component)c.CopyObject();
                cc.m_GameObject = copy;
                if (cc is MonoBehaviour b)
                {
                    b.m_Awoken = b.m_Started = b.m_OnEnableCalled = false;
                    b.m_Coroutines = new List<Coroutine>();
                    b.m_Invokes = new List<InvokeEntry>();
                }
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in st.m_Children)
            {
                if (child.m_Destroyed) continue;
                Transform cc = CopyTree(child.gameObject, map).transform;
                cc.m_Parent = ct;
                ct.m_Children.Add(cc);
            }
            return copy;
        }

        // A copied script's fields that point into the copied hierarchy point at the copies; arrays and lists are
        // copied so the two objects don't share them.
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    object v = f.GetValue(c);
                    if (v is Object o)
                    {
                        if (map.TryGetValue(o, out Object m)) f.SetValue(c, m);
                    }
                    else if (v is Array arr && f.FieldType.IsArray)
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) copy.SetValue(me, i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object me) ? me : e);
                        f.SetValue(c, copy);
                    }
                }
            }
        }
    }
}
