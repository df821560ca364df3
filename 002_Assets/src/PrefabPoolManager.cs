/*
 * Routes object creation and disposal through one PrefabPool per prefab, keyed by the prefab
 * object itself. Each pooled instance carries a PrefabPoolComponent naming its prefab. That tag
 * lets Destroy find the right pool and lets Unity destruction remove the instance from the pool's
 * lists. When pooling is off, or an object has no known pool, plain Unity Instantiate and Destroy
 * are used. Each frame, Update drops pools that have become empty; all pools are cleared when
 * pooling is turned off or the client starts loading a game mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabPoolComponent : MonoBehaviour
{
    /// <summary>
    /// The prefab that produced this instance, used as the key into the pool dictionary.
    /// </summary>
    public GameObject m_PoolID;
    /// <summary>
    /// Called by Unity when the instance is actually destroyed, so its pool stops holding a
    /// reference to it.
    /// </summary>
    private void OnDestroy()
    {
        PrefabPoolManager.OnDestroy(this);
    }
}

public class PrefabPoolManager : RegistrySingleton<PrefabPoolManager>
{

    public PrefabPoolManager()
    {
        this.m_PoolDictionary = new Dictionary<GameObject, PrefabPool>();
        this.m_Active = true;
    }

    public static Dictionary<GameObject, PrefabPool> PoolDictionary
    {
        get
        {
            return RegistrySingleton<PrefabPoolManager>.instance.m_PoolDictionary;
        }
    }

    private static GameObject RootObject
    {
        get
        {
            // Unity's overloaded null check also catches a destroyed root, so the parking object
            // is recreated on demand.
            if (RegistrySingleton<PrefabPoolManager>.instance.m_RootObject == null)
            {
                RegistrySingleton<PrefabPoolManager>.instance.m_RootObject = new GameObject("_Prefab Pool");
            }
            return RegistrySingleton<PrefabPoolManager>.instance.m_RootObject;
        }
    }

    private static Transform RootTransform
    {
        get
        {
            GameObject rootObject = PrefabPoolManager.RootObject;
            if (rootObject != null)
            {
                return rootObject.transform;
            }
            return null;
        }
    }

    public static bool Active
    {
        get
        {
            return RegistrySingleton<PrefabPoolManager>.instance.m_Active;
        }
        set
        {
            // Clears only on a switch from on to off. Turning pooling on, or setting the same
            // value again, just stores the flag.
            if (!value && RegistrySingleton<PrefabPoolManager>.instance.m_Active)
            {
                PrefabPoolManager.Clear();
            }
            RegistrySingleton<PrefabPoolManager>.instance.m_Active = value;
        }
    }

    public static GameObject Instantiate(GameObject a, Vector3 b, Quaternion c)
    {
        if (PrefabPoolManager.Active)
        {
            PrefabPool pool;
            Dictionary<GameObject, PrefabPool> poolDictionary = PrefabPoolManager.PoolDictionary;
            // The first request for a prefab creates its pool.
            if (poolDictionary.ContainsKey(a))
            {
                pool = poolDictionary[a];
            }
            else
            {
                pool = new PrefabPool();
                poolDictionary.Add(a, pool);
            }
            GameObject gameObject = pool.Instantiate(a, b, c);
            if (gameObject != null)
            {
                // GetOrAddComponent keeps a single tag on reused instances, and the tag's prefab
                // is rewritten on each call.
                PrefabPoolComponent orAddComponent = GameObjectExtensions.GetOrAddComponent<PrefabPoolComponent>(gameObject);
                orAddComponent.m_PoolID = a;
            }
            return gameObject;
        }
        return UnityEngine.Object.Instantiate(a, b, c) as GameObject;
    }

    public static void Destroy(GameObject a)
    {
        // Unity's bool conversion returns early for null and for already-destroyed objects.
        if (!a)
        {
            return;
        }
        if (PrefabPoolManager.Active)
        {
            PrefabPoolComponent component = a.GetComponent<PrefabPoolComponent>();
            if (component != null)
            {
                Dictionary<GameObject, PrefabPool> poolDictionary = PrefabPoolManager.PoolDictionary;
                if (poolDictionary.ContainsKey(component.m_PoolID))
                {
                    PrefabPool pool = poolDictionary[component.m_PoolID];
                    pool.Destroy(a, PrefabPoolManager.RootTransform);
                    return;
                }
            }
        }
        // Reached when pooling is off, when the object has no tag, or when its pool has been
        // removed, for example after Clear.
        UnityEngine.Object.Destroy(a);
    }

    public static void OnDestroy(PrefabPoolComponent a)
    {
        // If the pool has already been removed, nothing is done.
        Dictionary<GameObject, PrefabPool> poolDictionary = PrefabPoolManager.PoolDictionary;
        if (poolDictionary.ContainsKey(a.m_PoolID))
        {
            PrefabPool pool = poolDictionary[a.m_PoolID];
            pool.OnDestroy(a.gameObject);
        }
    }

    public static void Clear()
    {
        Dictionary<GameObject, PrefabPool> poolDictionary = PrefabPoolManager.PoolDictionary;
        foreach (KeyValuePair<GameObject, PrefabPool> current in poolDictionary)
        {
            current.Value.Clear();
        }
        poolDictionary.Clear();
    }

    /// <summary>
    /// Empty pools are collected first and removed after the loop, because removing dictionary
    /// entries during foreach would throw.
    /// </summary>
    private void Update()
    {
        List<GameObject> list = null;
        Dictionary<GameObject, PrefabPool> poolDictionary = PrefabPoolManager.PoolDictionary;
        foreach (KeyValuePair<GameObject, PrefabPool> current in poolDictionary)
        {
            if (!current.Value.Update())
            {
                if (list == null)
                {
                    list = new List<GameObject>();
                }
                list.Add(current.Key);
            }
        }
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                poolDictionary.Remove(list[i]);
            }
        }
    }

    private void OnEnable()
    {
        ClientApplication.OnClientApplicationStateChanged += this.ClientStateChanged;
    }

    private void OnDisable()
    {
        ClientApplication.OnClientApplicationStateChanged -= this.ClientStateChanged;
    }

    /// <summary>
    /// When a game mode starts loading, every pool is emptied and its objects are destroyed.
    /// </summary>
    public void ClientStateChanged(ClientApplication.ClientState a)
    {
        if (a == ClientApplication.ClientState.LOADING_GAME_MODE)
        {
            PrefabPoolManager.Clear();
        }
    }

    private GameObject m_RootObject;

    private Dictionary<GameObject, PrefabPool> m_PoolDictionary = new Dictionary<GameObject, PrefabPool>();

    private bool m_Active = true;
}
