/*
 * Recycles instances of one prefab: Instantiate reuses a parked inactive object when one exists,
 * and Destroy parks an object instead of destroying it. Two lists track the objects handed out and
 * the objects parked. Whenever 30 seconds pass without an Instantiate, Update trims the parked
 * list by half. It also reports whether the pool still holds anything, so its owner can drop an
 * empty pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool
{
    public PrefabPool()
    {
        this.m_Active = new List<GameObject>();
        this.m_Inactive = new List<GameObject>();
    }

    public int ActiveCount
    {
        get
        {
            return this.m_Active.Count;
        }
    }

    public int InactiveCount
    {
        get
        {
            return this.m_Inactive.Count;
        }
    }

    public int TotalCount
    {
        get
        {
            return this.ActiveCount + this.InactiveCount;
        }
    }

    public GameObject Instantiate(GameObject a, Vector3 b, Quaternion c)
    {
        GameObject gameObject;
        if (this.m_Inactive.Count == 0)
        {
            gameObject = (UnityEngine.Object.Instantiate(a, b, c) as GameObject);
        }
        else
        {
            // A reused object is taken from the front of the inactive list and reset to match a
            // fresh instance: particle systems are restarted with emission on, rendering is
            // re-enabled, the transform is set, and the object is activated.
            gameObject = this.m_Inactive[0];
            this.m_Inactive.Remove(gameObject);
            ParticleSystem[] componentsInChildren = gameObject.GetComponentsInChildren<ParticleSystem>(true);
            ParticleSystem[] array = componentsInChildren;
            for (int i = 0; i < array.Length; i++)
            {
                ParticleSystem particleSystem = array[i];
                particleSystem.Simulate(0f, false, true);
                particleSystem.enableEmission = true;
            }
            GameObjectExtensions.SetRenderState(gameObject, true);
            gameObject.transform.position = b;
            gameObject.transform.rotation = c;
            // Scale is reset to the prefab's own scale, matching a fresh instance.
            gameObject.transform.localScale = a.transform.localScale;
            gameObject.SetActive(true);
        }
        // Only Instantiate refreshes this timestamp, so the idle clock that Update checks restarts
        // with each request.
        this.m_LastAccessedTime = Time.time;
        this.m_Active.Add(gameObject);
        return gameObject;
    }

    /// <summary>
    /// Deactivates the object and parents it under b, keeping it for the next Instantiate.
    /// </summary>
    public void Destroy(GameObject a, Transform b)
    {
        this.m_Active.Remove(a);
        this.m_Inactive.Add(a);
        a.SetActive(false);
        a.transform.parent = b;
    }

    public void OnDestroy(GameObject a)
    {
        if (!this.m_Active.Remove(a))
        {
            this.m_Inactive.Remove(a);
        }
    }

    public void Clear()
    {
        for (int i = 0; i < this.m_Active.Count; i++)
        {
            UnityEngine.Object.Destroy(this.m_Active[i]);
        }
        for (int j = 0; j < this.m_Inactive.Count; j++)
        {
            UnityEngine.Object.Destroy(this.m_Inactive[j]);
        }
        this.m_Active.Clear();
        this.m_Inactive.Clear();
    }

    public bool Update()
    {
        // Example: with 9 parked objects idle past 30 s, 4 are destroyed (9 / 2). The timer then
        // restarts, so later idle periods leave 5, 3, 2, 1 and 0. The Max with 1 makes sure the
        // last object also goes.
        if (Time.time - this.m_LastAccessedTime > HalfLife && this.InactiveCount != 0)
        {
            int num = Mathf.Max(this.InactiveCount / 2, 1);
            for (int i = 0; i < num; i++)
            {
                UnityEngine.Object.Destroy(this.m_Inactive[i]);
            }
            this.m_Inactive.RemoveRange(0, num);
            this.m_LastAccessedTime = Time.time;
        }
        return this.TotalCount != 0;
    }

    private const float HalfLife = 30f;

    private float m_LastAccessedTime;

    private List<GameObject> m_Active;

    private List<GameObject> m_Inactive;
}
