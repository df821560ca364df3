/*
 * Keeps a static registry of enabled instances, which are added in OnEnable and removed in
 * OnDisable. It can pick a random instance that is not a given one. Awake turns off any Camera on
 * the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CameraInterestPointComponent : MonoBehaviour
{
    public string m_autobotText = "Default Autobot Text";
    public string m_DecepticonText = "Default Decepticon Text";

    private static List<CameraInterestPointComponent> s_points = new List<CameraInterestPointComponent>();

    private void Awake()
    {
        Camera component = base.GetComponent<Camera>();
        if (component)
        {
            component.enabled = false;
        }
    }

    private static List<T> Shuffle<T>(List<T> list)
    {
        if (list.Count < 2)
        {
            return list;
        }
        // Does Count × 5 random swaps in place and returns the same list. Example: 4 points give
        // 20 attempts, and an attempt is skipped when both indices match.
        int num = list.Count * 5;
        for (int i = 0; i < num; i++)
        {
            int index = UnityEngine.Random.Range(0, list.Count);
            int index2 = UnityEngine.Random.Range(0, list.Count);
            if (index != index2)
            {
                T value = list[index2];
                list[index2] = list[index];
                list[index] = value;
            }
        }
        return list;
    }

    public static CameraInterestPointComponent GetRandomPoint(CameraInterestPointComponent notThisOne)
    {
        if (s_points.Count > 0)
        {
            if (s_points.Count == 1)
            {
                // With only one point, it is returned even when it equals notThisOne.
                return s_points.First<CameraInterestPointComponent>();
            }
            s_points = Shuffle<CameraInterestPointComponent>(s_points);
            // After the shuffle, the first entry that is not notThisOne is returned. The result is
            // null only when the registry is empty.
            foreach (CameraInterestPointComponent component2 in s_points)
            {
                if (component2 != notThisOne)
                {
                    return component2;
                }
            }
        }
        return null;
    }

    private void OnEnable()
    {
        s_points.Add(this);
    }

    private void OnDisable()
    {
        s_points.Remove(this);
    }
}
