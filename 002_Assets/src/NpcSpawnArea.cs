/*
 * Inspector data for an area that spawns NPCs. It covers point budgets scaled by player count,
 * caps on live NPCs, weighted entries for which NPCs may appear, timing, a leash and objective
 * links. The class holds no logic of its own; only NpcSpawnAreaEntry.NPCType computes anything.
 */
using UnityEngine;
using talneria;
using Logging;

public class NpcSpawnArea : MonoBehaviour, IVerifiable {

    [System.Serializable]
    public class NpcSpawnAreaEntry {
        public NPCTypes npcType;
        [talneria.UidSelector(typeof(WelreLia.NPC))]
        public int npc = 0;
        public float value = 0f;
        public int maxCount = 0;
        public float selectChanceWeight = 1.0f;
        public float spawnChanceWeight = 1.0f;
        
        /// <summary>
        /// Returns the npc uid when it lies in the NPC uid section, and otherwise the npcType enum
        /// as an int, so callers get one integer either way.
        /// </summary>
        public int NPCType {
            get {
                if (WelreLia.UidUtils.IsUidInSection<WelreLia.NPC>(npc)) {
                    return npc;
                }else{
                    return (int)npcType;
                }
            }
        }
    }

    public float basePoints;
    public float pointsPerPlayer;
    public float maxPoints;
    public int playerCap;
    public int maxNPCsAtOnceBase;
    public int maxNPCsAtOnceCap;
    public NpcSpawnAreaEntry[] npcEntires;
    public int typesPerSpawn;
    [talneria.UidSelector]
    public int groupDestroyedObjective = 0;
    public GameObject groupDestroyedActivate;
    public int numTimes = 1;
    public bool spawnDurationInfinite = false;
    public bool leashRangeInfinite = false;
    public float minInterval;
    public float maxInterval;
    public float initialDelay = 0.0f;
    public float repeatDelay = 0.0f;
    public bool spawnInSequentialSpots = false;
    public GameObject leashPosition;
    public bool despawnNPCsOnDeactiveate = false;
    public string overrideSpawnSpotTag;
    [talneria.UidSelector]
    public int deactivateAreaObjective = 0;
    [talneria.UidSelector]
    public int despawnNPCsOnObjective = 0;
    public int despawnObjectiveTarget = 1;
    public Route patrolRoute;
    public ScorebarObjectiveComponent_Waves wavesComponent;
    public bool queueSpawnsIfBlocked = true;


}
