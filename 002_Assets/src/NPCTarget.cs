/*
 * Component carrying a per-object threat multiplier, defaulting to 1.
 */
using UnityEngine;

public class NPCTarget : MonoBehaviour
{
    public float threatMultiplier = 1.0f;
}
