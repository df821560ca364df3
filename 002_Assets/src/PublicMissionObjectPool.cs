/*
 * Pre-instantiates inactive copies of networked prefabs for public missions and routes uLink
 * network instantiation through them. Awake builds one ObjectPool per objectsNeeded entry, keyed
 * by prefab name. Each pool registers its Creator and Destroyer with NetworkInstantiator, so a
 * network spawn pops a pooled view and a despawn pushes it back. OnDisable unregisters those
 * handlers and destroys the pool holders along with their instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using uLink;
using NetworkView = uLink.NetworkView;
using NetworkMessageInfo = uLink.NetworkMessageInfo;

public class PublicMissionObjectPool : uLink.MonoBehaviour
{
    [System.Serializable]
    public class PublicMissionObject
    {
        public GameObject prefab;
        public int count;
    }

    public List<PublicMissionObject> objectsNeeded = new List<PublicMissionObject>();

    private class ObjectPool
    {
        private string prefabName;
        private int count;
        private Transform poolHolder;
        private readonly Stack<NetworkView> pool = new Stack<NetworkView>();

        public ObjectPool(string prefabName, int count, Transform parentTransform)
        {
            this.prefabName = prefabName;
            this.count = count;
            // Each pool gets its own holder named after the prefab, under this component's
            // transform, so destroying the holder removes every instance parented to it.
            this.poolHolder = new GameObject(prefabName + "-Pool").transform;
            this.poolHolder.parent = parentTransform;
        }

        public bool CreatePool()
        {
            // prefabName is the GameObject's name, so the prefab must load from a Resources path
            // equal to that name.
            GameObject prefab = Resources.Load(prefabName) as GameObject;
            if (prefab == null)
            {
                PublicMissionObjectPool.LogWarning("Skipping creating a pool - failed to load '" + prefabName + "'");
                return false;
            }

            NetworkView prefabView = prefab.GetComponent<NetworkView>();
            if (prefabView == null)
            {
                PublicMissionObjectPool.LogWarning("Skipping creating a pool - failed to find uLink.NetworkView from '" + prefabName + "'");
                return false;
            }

            // Pooled copies need view ids assigned at spawn time, so a prefab with a nonzero
            // manual view id is rejected.
            if (prefabView._manualViewID != 0)
            {
                PublicMissionObjectPool.LogWarning("Skipping creating a pool - Prefab viewID must be set to Allocated or Unassigned in '" + prefabName + "'");
                return false;
            }

            // The prefab is deactivated while it is cloned so the copies start inactive and their
            // Awake waits until they are popped. It is reactivated afterwards.
            prefab.SetActive(false);
            {
                for (int i = 0; i < count; ++i)
                {
                    NetworkView instance = (NetworkView)Object.Instantiate(prefabView);
                    SetActive(instance, false);
                    instance.transform.parent = poolHolder;
                    pool.Push(instance);
                }
            }
            // From here on, network instantiation of this prefab name goes through Creator and
            // Destroyer.
            NetworkInstantiator.Add(prefabName, Creator, Destroyer);
            prefab.SetActive(true);

            return true;
        }

        public void DestroyPool()
        {
            // Unregisters first so Creator is no longer used for this prefab once the holder is
            // gone.
            NetworkInstantiator.Remove(prefabName);
            pool.Clear();

            if (poolHolder != null)
            {
                Destroy(poolHolder.gameObject);
                poolHolder = null;
            }
        }

        NetworkView Creator(string prefabName, NetworkInstantiateArgs args, NetworkMessageInfo info)
        {
            NetworkView networkView;
            // On a pool hit, the view gets the network arguments and is activated. When the pool
            // is empty, a new instance is built from the first NetworkView in the prefab and
            // parented to the holder, and Destroyer later pushes it into the pool like the others.
            if (pool.Count > 0)
            {
                networkView = pool.Pop();
                args.SetupNetworkView(networkView);
                SetActive(networkView, true);
            }
            else
            {
                GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
                List<NetworkView> networkViews = NetworkInstantiatorUtility.GetComponentsInChildren<NetworkView>(prefab.transform);
                if (networkViews.Count == 0)
                {
                    PublicMissionObjectPool.LogError("Instantiate new failed - Prefab '" + prefabName + "' must at least have one NetworkView");
                    return null;
                }

                networkView = NetworkInstantiatorUtility.Instantiate(networkViews[0], args);
                networkView.transform.parent = poolHolder;
            }

            NetworkInstantiatorUtility.BroadcastOnNetworkInstantiate(networkView, info);
            return networkView;
        }

        void Destroyer(NetworkView instance)
        {
            SetActive(instance, false);
            pool.Push(instance);
        }

        static void SetActive(NetworkView instance, bool value)
        {
            // OnPreEnable or OnPreDisable is sent before the active state changes; objects that do
            // not handle it are allowed.
            instance.gameObject.SendMessage(value ? "OnPreEnable" : "OnPreDisable", SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(value);
        }
    }

    readonly Dictionary<string, ObjectPool> pools = new Dictionary<string, ObjectPool>();

    /// <summary>
    /// Pools are built only if the component is enabled when Awake runs.
    /// </summary>
    void Awake()
    {
        if (enabled)
        {
            this.CreatePools();
        }
    }

    void Start()
    {

    }

    void OnDisable()
    {
        DestroyPools();
    }

    public void CreatePools()
    {
        foreach (PublicMissionObject pmObj in this.objectsNeeded)
        {
            this.CreatePool(pmObj.prefab, pmObj.count);
        }
    }

    public void CreatePool(GameObject prefab, int count)
    {
        if (prefab == null)
        {
            return;
        }

        ObjectPool pool = new ObjectPool(prefab.name, count, this.transform);
        bool success = pool.CreatePool();
        if (!success)
        {
            PublicMissionObjectPool.LogError("Failed to create public mission object pool for '" + prefab.name + "'");
        }

        // Added even when CreatePool returned false, so DestroyPools still removes its holder. A
        // second prefab with the same name makes Dictionary.Add throw.
        this.pools.Add(prefab.name, pool);
    }

    public void DestroyPools()
    {
        // Each pool unregisters its handlers and destroys its holder and pooled instances.
        foreach (KeyValuePair<string, ObjectPool> kvp in this.pools)
        {
            this.pools[kvp.Key].DestroyPool();
        }
    }

    /// <summary>
    /// Every log helper uses the public missions channel and prefixes messages with "PMObjectPool -
    /// ".
    /// </summary>
    protected static void LogWarning(string msg)
    {
        Logging.Logger.Warning(GameLog.PUBLIC__MISSIONS, "PMObjectPool - " + msg);
    }
    protected static void Log(string msg)
    {
        Logging.Logger.Info(GameLog.PUBLIC__MISSIONS, "PMObjectPool - " + msg);
    }
    protected static void LogError(string msg)
    {
        Logging.Logger.Error(GameLog.PUBLIC__MISSIONS, "PMObjectPool - " + msg);
    }

}
