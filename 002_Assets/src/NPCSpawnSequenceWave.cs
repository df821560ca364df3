/*
 * Holds one wave's spawn state: its sequence and wave definition, cached spawn spots, spawned
 * NPCs, spawn and death counts, and completion flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCSpawnSequenceWave : MonoBehaviour {

    public NPCSpawnSequence npcSpawnSequence;
    public NPCSpawnSequence.Wave wave;
    public NpcSpawnSpot[] cachedSpawnSpots;
    public List<GameObject> spawnedNPCs = new List<GameObject>();
    public int spawns;
    public int deaths;
    public bool completedSpawns = false;
    public bool completedDeaths = false;
    public int numSpawnSpots;
}
