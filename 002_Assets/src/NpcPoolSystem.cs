/*
 * Pre-builds pools of inactive networked NPC instances at Awake and hands them to uLink's
 * NetworkInstantiator through per-prefab creator and destroyer callbacks. Awake resolves each
 * NpcNeeded entry's prefab name from the NPC list resource, then builds one NpcPool per entry,
 * keyed by that name in a dictionary. Each pool parents its instances under its own holder object
 * below this component. Creation pops a pooled instance or instantiates a fresh one, and
 * destruction deactivates it and pushes it back. Disabling unregisters the callbacks and empties
 * the stacks, while destroying removes the holder objects and everything still under them.
 */
using System.Collections.Generic;
using Logging;
using UnityEngine;
using uLink;
using NetworkView = uLink.NetworkView;

/// <summary>
/// This class will create pools of desired NPC's at Awake.
/// </summary>
[AddComponentMenu("Dratano/Npc/Npc Pool System")]
public class NpcPoolSystem : uLink.MonoBehaviour
{
    public List<NpcNeeded> npcNeeded = new List<NpcNeeded>();

    private readonly Dictionary<string, NpcPool> pools = new Dictionary<string, NpcPool>();

    [System.Serializable]
    public class NpcNeeded
    {
        /// <summary>
        /// The NPC id whose integer value selects the root name from the NPC list; PrefabName is
        /// overwritten from it in Awake.
        /// </summary>
        public WelreLia.NPC NpcUid;
        public string PrefabName;
        public int Count;
    }

    static string CONST_NPC_LIST_PATH = "NPC/NPCList";

    void Awake()
    {
        // Runs only when the component is enabled at Awake; Awake is not repeated, so a later
        // enable does not rebuild the pools.
        if (enabled)
        {
            GatherAllNpcNeededInfo();
            CreateNpcPools();
        }
    }

    void Start()
    {
    }

    void OnDisable()
    {
        // Unregisters every pool's callbacks and clears the stacks, but the instances stay under
        // their holders until OnDestroy.
        DestroyPools();
    }

    void OnDestroy()
    {
        foreach (NpcPool npcPool in pools.Values)
        {
            npcPool.DestroyHolder();
        }
    }

    private void GatherAllNpcNeededInfo()
    {
        NPCList npcList = GetNpcList();
        // Without the list no names are resolved, and the entries keep their serialized
        // PrefabName.
        if (npcList == null)
        {
            LogWarning("Failed to find NPC list which contains all the NPC prefab path.");
            return;
        }

        foreach (var n in npcNeeded)
        {
            n.PrefabName = npcList.GetNPCRootName((int)n.NpcUid);
            // The pool key, the Resources path and the registered instantiator name all become the
            // root name plus this suffix.
            n.PrefabName += "@Proxy";
        }
    }

    public void CreateNpcPools()
    {
        foreach (var npc in npcNeeded)
        {
            CreatePool(npc.PrefabName, npc.Count);
        }
    }

    public void CreatePool(string prefabName, int count)
    {
        // An entry whose name is null or empty gets no pool and no dictionary entry.
        if (string.IsNullOrEmpty(prefabName))
        {
            LogWarning("Skipping creating a pool - invalid prefab name.");
            return;
        }

        NpcPool npcPool = new NpcPool(prefabName, count, transform);
        bool success = npcPool.CreatePool();
        if (!success)
        {
            LogError("Failed to create NPC pool for '" + prefabName + "'");
        }
        // The pool is stored even when CreatePool returned false; a second pool with the same name
        // makes Dictionary.Add throw.
        pools.Add(prefabName, npcPool);
    }

    public void DestroyPools()
    {
        foreach (KeyValuePair<string, NpcPool> pair in pools)
        {
            pools[pair.Key].DestroyPool();
        }
    }

    #region Helpers

    private NPCList GetNpcList()
    {
        GameObject obj = Resources.Load(CONST_NPC_LIST_PATH) as GameObject;
        if (obj != null)
        {
            return obj.GetComponent<NPCList>();
        }

        return null;
    }

    #endregion

    #region Logging Wrapper

    protected static void LogWarning(string msg)
    {
        Logger.Warning(GameLog.NPC_SYSTEM, "NpcPool - " + msg);
    }

    protected static void Log(string msg)
    {
        Logger.Info(GameLog.NPC_SYSTEM, "NpcPool - " + msg);
    }

    protected static void LogError(string msg)
    {
        Logger.Error(GameLog.NPC_SYSTEM, "NpcPool - " + msg);
    }

    #endregion

    /// <summary>
    /// The NpcPool helps linking prefabs together that together is the intended usage.
    /// </summary>
    private class NpcPool
    {
        private string prefabName;
        private int count;

        private Transform poolHolder;
        private readonly Stack<NetworkView> pool = new Stack<NetworkView>();

        public NpcPool(string prefabName, int count, Transform parentTransform)
        {
            this.prefabName = prefabName;
            this.count = count;
            poolHolder = new GameObject(prefabName + "-Pool").transform;
            poolHolder.parent = parentTransform;
        }

        public bool CreatePool()
        {
            GameObject prefabObj = Resources.Load(prefabName) as GameObject;
            if (prefabObj == null)
            {
                NpcPoolSystem.LogWarning("Skipping creating a pool - failed to load '" + prefabName + "'");
                return false;
            }
            NetworkView networkView = prefabObj.GetComponent<NetworkView>();
            if (networkView == null)
            {
                NpcPoolSystem.LogWarning("Skipping creating a pool - failed to find uLink.NetworkView from '" + prefabName + "'");
                return false; 
            }
            if (networkView._manualViewID != 0)
            {
                NpcPoolSystem.LogWarning("Skipping creating a pool - Prefab viewID must be set to Allocated or Unassigned in '" + prefabName + "'");
                return false; 
            }

            // Prefab is valid
            prefabObj.SetActive(false);
            // The prefab was just deactivated, so each clone starts inactive and does not run
            // Awake until it is handed out; the prefab is reactivated once all count copies exist.
            for (int i = 0; i < count; i++)
            {
                NetworkView instance = (NetworkView)Object.Instantiate(networkView);
                SetActive(instance, false);
                instance.transform.parent = poolHolder;
                pool.Push(instance);
            }
            // From here on, uLink network instantiation of this prefab name is routed through
            // Creator and Destroyer.
            NetworkInstantiator.Add(prefabName, Creator, Destroyer);
            prefabObj.SetActive(true);

            return true;
        }

        public void DestroyPool()
        {
            NetworkInstantiator.Remove(prefabName);
            pool.Clear();
        }

        /// <summary>
        /// Only on destroy: the NPCs handed out still sit under the holder while the system is disabled.
        /// </summary>
        public void DestroyHolder()
        {
            if (poolHolder != null)
            {
                // Destroying the holder also destroys every instance still parented under it,
                // whether pooled or handed out.
                Destroy(poolHolder.gameObject);
                poolHolder = null;
            }
        }

        private NetworkView Creator(string prefabName, NetworkInstantiateArgs args, uLink.NetworkMessageInfo info)
        {
            NetworkView networkView;
            // A pooled instance gets its network setup from args and is activated; when the stack
            // is empty, a new instance is built from the first NetworkView found in the prefab's
            // children.
            if (pool.Count > 0)
            {
                networkView = pool.Pop();

                args.SetupNetworkView(networkView);
                SetActive(networkView, true);
            }
            else
            {
                GameObject prefabObj = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
                var views = NetworkInstantiatorUtility.GetComponentsInChildren<NetworkView>(prefabObj.transform);
                if (views.Count == 0)
                {
                    NpcPoolSystem.LogError("Instantiate new failed - Prefab '" + prefabName + "' must at least have one NetworkView");
                    return null;
                }
                networkView = NetworkInstantiatorUtility.Instantiate(views[0], args);
                // Fresh instances also go under the holder, and Destroyer later pushes them onto
                // the stack, so the pool can grow past its initial count.
                networkView.transform.parent = poolHolder;
            }

            NetworkInstantiatorUtility.BroadcastOnNetworkInstantiate(networkView, info);
            return networkView;
        }

        private void Destroyer(NetworkView instance)
        {
            SetActive(instance, false);
            pool.Push(instance);
        }

        private static void SetActive(NetworkView instance, bool value)
        {
            // Sends OnPreEnable or OnPreDisable before the active state changes;
            // DontRequireReceiver keeps objects without such a handler from logging an error.
            instance.gameObject.SendMessage(value ? "OnPreEnable" : "OnPreDisable", SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(value);
        }
    }
}
