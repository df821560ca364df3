/*
 * Holds the configuration for a sequence of NPC spawn waves: sequence-wide and per-wave limits
 * given as player-scaled values, weighted NPC entries, timing, leash ranges and behaviour flags.
 * It also holds objective uids that start, stop or despawn the sequence or are incremented on
 * completion. Each scaled value sits beside a hidden int with the same name minus the 2 suffix.
 * The only behaviour here is drawing the object's box collider as a yellow gizmo.
 */
using UnityEngine;
using WelreLia;

public class NPCSpawnSequence : MonoBehaviour, ITrackedEntity, IMapIconData
{
	//----------------------------------------------------------------
	// Data classes

	[System.Serializable]
	public class Wave 
	{		
		[System.Serializable]
		public class NPCEntry
		{
			public NPC npc;
            public int weight;

            public float relicsToAwardOnNPCDeath = 0;

            public TextID DisplayNameOverride;

            [UidSection.Uid]
            public int SpawnEffectModule;
		}

		/// <summary>
		/// Each NPCSpawnSequenceScale below pairs with the hidden int after it, and that int is not
		/// edited in the inspector.
		/// </summary>
		public NPCSpawnSequenceScale	maxNPCsInWaveAtOnce2 = new NPCSpawnSequenceScale();
		[HideInInspector] public int maxNPCsInWaveAtOnce;
	
		public NPCSpawnSequenceScale	spawnsTillWaveCompletion2 = new NPCSpawnSequenceScale();
		[HideInInspector] public int spawnsTillWaveCompletion;
		
		public NPCSpawnSequenceScale	deathsTillWaveCompletion2 = new NPCSpawnSequenceScale();
		[HideInInspector] public int deathsTillWaveCompletion;
		
		[UidSection.Uid]
		public int						objectiveIncrementedOnWaveCompletion;	
		
		public float					startDelay;
		
		[RangeGenericProperty(0f, 60f)]
        public float                    spawnIntervalMin;
		[HideInInspector] public float spawnIntervalMax;
		
		[Range(0,60)]
		public float					spawnIntervalDeath;
			
		public NPCEntry[]				npcs;
        public GameObject[]             clusters;

		[HideInInspector]
		public NPCSpawnSequenceWave		npcSpawnSequenceWave;
	}

	[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	public enum Flags
	{		
		/// <summary>
		/// Each value is one bit, so flags combine with | and are tested by masking; 0x000100 has
		/// no member.
		/// </summary>
		RandomiseWaves			= 0x000001,
		InfiniteLeashRange		= 0x000002,
		InfiniteSpawnDuaration	= 0x000004,
		LoopWaves				= 0x000008,
		SequentialSpawnSpots	= 0x000010,
		DespawnWhenAbandoned	= 0x000020,
        OverrideWanderLeashRange = 0x000040,
        DespawnNPCsWhenDestroyed = 0x000080,
        OverrideAttackLeashRange = 0x000200,
		SpawnWithMinimalHealth	= 0x000400,
        WeightsAreAbsolute      = 0x000800,
		ReduceHealthAndShield	= 0x001000,
		NoLootAndXp				= 0x002000,
        UseNavMeshReachableToFindThread = 0x004000,
	}

	/// <summary>
	/// Equals 0x000026: infinite leash range, infinite spawn duration and despawn when abandoned.
	/// It is the initial value of flags.
	/// </summary>
	private const NPCSpawnSequence.Flags defaultFlags = Flags.InfiniteLeashRange | Flags.InfiniteSpawnDuaration | Flags.DespawnWhenAbandoned;
	
	//----------------------------------------------------------------

	public NPCSpawnSequenceScale	maxNPCsInSequenceAtOnce2 = new NPCSpawnSequenceScale();
	
	[HideInInspector] public int maxNPCsInSequenceAtOnce;

	public NPCSpawnSequenceScale	totalNPCSpawnsInSequence2 = new NPCSpawnSequenceScale();
	
	[HideInInspector] public int totalNPCSpawnsInSequence;
	public NPCSpawnSequenceScale	totalNPCDeathsInSequence2 = new NPCSpawnSequenceScale();
	
	[HideInInspector] public int totalNPCDeathsInSequence;
	[UidSection.Uid]
	public int						objectivePercentageScalar;
	
	[UidSection.Uid]
	public int						objectiveIncrementedOnSequenceCompletion;
	public GameObject				activatedOnSequenceCompletion;	
	
	[UidSection.Uid]
	public int 						objectiveToStart;	
    public int objectiveToStartThreshold = 1;
	[UidSection.Uid]
	public int 						objectiveToStop;
    public int objectiveToStopThreshold = 1;

	[UidSection.Uid]
	public int 						objectiveToDespawn;	
    public int objectiveToDespawnThreshold = 1;

	public TextID					relicRewardTextOverride;

	public bool						autoStart;
	
	public NPCSpawnSequence.Flags	flags = defaultFlags;

	public float					wanderLeshRange;
	public float					attackLeashRangeOverride = 0;

	public Wave[]					waves;	
	
	[HideInInspector]
	public ScorebarObjectiveComponent_Waves	wavesComponent;

	public GameObject initialTarget;

	public float	initialTargetThreat;
	public float	npcDamageResistancePercent;

	//----------------------------------------------------------------

    void OnDrawGizmos()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        // The matrix makes box.center and box.size draw in local space, matching how a BoxCollider
        // defines them; without a BoxCollider nothing is drawn.
        if (box != null)
        {
            Gizmos.color = Color.yellow;
            Gizmos.matrix = this.transform.localToWorldMatrix;
            Gizmos.DrawWireCube(box.center, box.size);
        }
    }
}
