/*
 * A value scaled by player count and clamped between min and max.
 */
using System;
using UnityEngine;

[Serializable]
public class NPCSpawnSequenceScale
{
    public bool Enabled
    {
        get
        {
            return max != 0;
        }
    }

    public int ScaleFrom16Players(int players)
    {
        // Adding 0.5 before truncating rounds to the nearest int: 1.5 per player with 5 players
        // gives 7.5, which becomes 8, before the clamp to [min,max].
        return Mathf.Clamp((int)(scalePerPlayer * (players) + 0.5f), min, max);
    }

    [SerializeField]
    [RangeGenericProperty(1, 32)]
    public int min;

    [HideInInspector]
    [SerializeField]
    public int max = 0;

    [SerializeField]
    [Range(0.0f,4.0f)]
    public float scalePerPlayer = 1.0f;
};
