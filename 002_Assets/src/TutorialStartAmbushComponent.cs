using UnityEngine;

public class TutorialStartAmbushComponent : TutorialActionComponent, IAIAmbushListener
{

    /// <summary>
    /// Holds an identifier for an NPC prefab type, not a count.
    /// </summary>
    [GARDEVELPrefabTypeIdentifier(typeof(WelreLia.NPC))]
    public int npc;

    public NpcSpawnSpot[] spawnSpots;

    /// <summary>
    /// Fraction of health, limited to 0..1 in the inspector.
    /// </summary>
    [Range(0, 1)]
    public float initialMinHealthThreshold;

    /// <summary>
    /// The number of npc to spawn at this time.
    /// </summary>         
    public int numNpcs = 1;

    /// <summary>
    /// Starting health and shield are fractions, with 1 meaning full.
    /// </summary>
    [Range(0, 1)]
    public float initialHealth = 1;
    [Range(0, 1)]
    public float initialShield = 1;
}
