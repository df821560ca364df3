/*
 * Drives one fired shot, from spawning and configuring it through moving it each frame, detecting
 * what it hits, and playing impact effects, to tearing it down. One of the static Launch methods
 * instantiates a prefab and copies owner, module and VFX settings onto its Projectile component.
 * Start then sets the faction, travelling VFX, terrain layer mask and homing registration.
 * LateUpdate counts down m_Life and dispatches on m_Type to a Handle method before pushing the
 * object forward, while FixedUpdate moves Parabolic and FollowTerrain shots. Ending a shot goes
 * through ShutdownParticlesAndDestroy, which sets m_WaitingToDestroy so later frames only wait for
 * child VisualEffects to finish before destroying the object.
 */
using UnityEngine;
using uLink;
using WelreLia;
using Jboy;
using Logging;
using Network = uLink.Network;
using NetworkView = uLink.NetworkView;

/// <summary>
/// Per-shot component. The Launch methods fill most fields right after Instantiate, and the Unity
/// callbacks read them, so Launch values must be in place before Start runs.
/// </summary>
public class Projectile : UnityEngine.MonoBehaviour
{
    // Movement Variables
    public float m_Life = 5.0f;					// Projectile lifetime.
    /// <summary>
    /// Acceleration, initial speed and max speed combine as m_CurrentSpeed = min(speed +
    /// m_Acceleration * dt, m_MaxSpeed). With the defaults of 10/10/10 the speed stays at 10. With
    /// initial 10, acceleration 20, max 30 and dt 0.1, one step gives 12.
    /// </summary>
    public float m_Acceleration = 10.0f;		// Projectile acceleration.
    public float m_InitialSpeed = 10.0f;		// Projectile initial speed.
    public float m_MaxSpeed = 10.0f;			// Max speed projectile can achieve.
    /// <summary>
    /// Fraction passed to Quaternion.Slerp each homing frame, multiplied by the homing capability.
    /// HandleHoming raises it toward 1 near the target, and 1 snaps straight to the target
    /// direction.
    /// </summary>
    public float m_TurnRate = 0.1f;				// Projectile turn rate.
    /// <summary>
    /// Seconds during which HandleHoming still tracks distance and abort state but does not rotate.
    /// It counts down to exactly zero and is then left there.
    /// </summary>
    public float m_TimeBeforeTurnRateApplies = 0;
    /// <summary>
    /// Added per second to m_TurnRate, capped at 1, while the target is closer than
    /// m_WithinDistanceToTargetToIncreaseTurnRate.
    /// </summary>
    public float m_TurnRateIncreasePerSecond = 0;
    
    /// <summary>
    /// Start of the segment covered in the last move. Hit tests sweep from here to the current
    /// position, and the impact raycast in PlayImpactFX starts just behind it.
    /// </summary>
    private Vector3 m_LastPosition = Vector3.zero;
	/// <summary>
	/// Heading used by the Parabolic update. In the non-aligned case it is kept apart from
	/// transform.rotation, so the mesh can spin while the path keeps its own direction.
	/// </summary>
	private Quaternion m_LastDirection = Quaternion.identity;	// Last direction
    /// <summary>
    /// Set to m_InitialSpeed in Start, grown by acceleration each move, and zeroed by HandleTracer
    /// on a hit.
    /// </summary>
    private float m_CurrentSpeed = 0.0f;		// Current speed of projectile.

	/// <summary>
	/// Shooter. Collisions with it or its direct children are ignored, its faction is copied onto
	/// the shot, and its WeaponControl turns on debug logging.
	/// </summary>
	private GameObject m_Owner = null;
    /// <summary>
    /// Target and capability for homing. A null value or a null target demotes a Homing shot to
    /// StraightLine.
    /// </summary>
    private HomingInfo m_HomingInfo = null;

    // Track projectile
    private GameObject m_TracerTarget = null;
	
    // Death Attributes
	public Vector3 m_ImpactPosition = Vector3.zero;

	/// <summary>
	/// Travelling effect played attached to the shot on clients in Start. The first two Launch
	/// overloads may replace it with a module override or the module's own prefab.
	/// </summary>
	[Asset(0)]
	public GameObject m_ProjectileVFXPrefab	= null;

	[Asset(0)]
	public GameObject m_ImpactVFXPrefab = null;

	// ImpactDecal is a decal omitted when an item hits something
	[Asset(0)]
	public GameObject m_ImpactDecal = null;

	// Extra vfx components added on to the additional vfx templates
	[Asset(0)]
	public GameObject[] m_AdditionalProjectileVFXPrefabs = null;

	/// <summary>
	/// Played alongside m_ImpactVFXPrefab at the impact point with the same rotation and parent
	/// object.
	/// </summary>
	[Asset(0)]
	public GameObject[] m_AdditionalImpactVFXPrefabs = null;
	[Asset(0)]
	public GameObject[] m_AdditionalImpactDecals = null;

	/// <summary>
	/// How the shot moves. StraightLine, Homing and Tracer are handled in LateUpdate and then
	/// pushed forward. Parabolic moves only in FixedUpdate. FollowTerrain is placed in FixedUpdate
	/// and also pushed forward in LateUpdate.
	/// </summary>
	public enum Type
	{
		StraightLine,
		Homing,
		Tracer,
		Parabolic,
		FollowTerrain,
	}
	/// <summary>
	/// Serialized on the prefab. The WeaponData Launch overload sets FollowTerrain, and Start and
	/// HandleHoming fall back from Homing to StraightLine.
	/// </summary>
	public Type m_Type = Type.StraightLine;

    /// <summary>
    /// Key for ModuleManager.GetModule in the Launch methods. Debug logs print it both as an
    /// Ability_Effects name and in hex, so 255 logs as "(0xFF)".
    /// </summary>
    public int m_uid = 0;
    public bool m_SpecialAttack = false;
    public int m_SpecialIndex = 0;
    public string m_WeaponTag = null;
    public float m_CriticalChance = 0f;
    public float m_ChargeFactor = 1f;
    public float m_HitChance = 1f;
    /// <summary>
    /// Closest distance to the homing target reached so far. Starting at infinity makes the first
    /// homing frame always record a new minimum and reset the abort timer.
    /// </summary>
    private float m_MinDistanceToTarget = System.Single.PositiveInfinity;	// Closest Distance from projectile to target
    /// <summary>
    /// Distance from the previous homing frame, used to tell whether the shot is now moving away.
    /// </summary>
    private float m_LastDistanceToTarget = System.Single.PositiveInfinity;
    /// <summary>
    /// Cached by RegisterHomingWithTarget. When it is null, CheckTargetValidity treats any existing
    /// target as valid.
    /// </summary>
    private HealthComponent m_HomingTargetHealth = null;
	public float m_HomingAbortRadius = 5.0f;					// distance in meters that the target has to be within for this projectile to actually abort
	/// <summary>
	/// Seconds spent flying away from the target after a close pass. More than 0.1 s ends the shot.
	/// </summary>
	private float m_AbortTimer = 0.0f;
	/// <summary>
	/// Turn rate starts growing inside this range. Inside m_WithinDistanceToTargetForFullTurn it
	/// jumps to 1 at once.
	/// </summary>
	public float m_WithinDistanceToTargetToIncreaseTurnRate = 10.0f;
    public float m_WithinDistanceToTargetForFullTurn = 5.0f;
    /// <summary>
    /// Set only by the WeaponData Launch overload.
    /// </summary>
    public WeaponData m_WeaponData = null;
	
    // Security for Parabolic Flight
    public bool m_ParabolicFlightAligned;
	/// <summary>
	/// Downward pull per second used by HandleParabolic, as a velocity change in the m_UseVelocity
	/// case and as a tilt of the heading otherwise.
	/// </summary>
	public float m_ParabolicFallFactor = 0.1f;
	/// <summary>
	/// Euler degrees per second added to the mesh rotation in the non-aligned parabolic case.
	/// </summary>
	public Vector3 m_ParabolicProjectileRotation = Vector3.zero;
	
    // Time Stamp
    public float m_StartTime = 0f;
    public Vector3 m_StartPosition = Vector3.zero;

    /// <summary>
    /// NonSerialized, so Instantiate does not copy it from the prefab. Each instance starts false
    /// unless set after Launch.
    /// </summary>
    [System.NonSerialized]
    public bool m_UseVelocity = false;
    [System.NonSerialized]
    public Vector3 m_Velocity = Vector3.zero;
	
	/// <summary>
	/// Built in Start as every layer except four weapon and player layers, and used only by the
	/// terrain raycast in HandleFollowTerrain.
	/// </summary>
	private int m_ProjectileLayerMask;
	
    /// <summary>
    /// When true, OnTriggerEnter ignores every collider and HandleHoming also counts being within
    /// 2.5 m of the target as a hit.
    /// </summary>
    public bool m_IgnoreCollisions = false;
    /// <summary>
    /// Makes DoDamageAndCleanUp skip any health owner tagged "Player".
    /// </summary>
    public bool m_IgnorePlayerCollisions = false;
    /// <summary>
    /// Set once by ShutdownParticlesAndDestroy. After that, LateUpdate only waits to destroy the
    /// object, and FixedUpdate and OnTriggerEnter return at once.
    /// </summary>
    private bool m_WaitingToDestroy = false;

    /// <summary>
    /// Forced on in Launch and Start when the owner's WeaponControl reports debug projectiles; it
    /// gates the Logger.Info calls.
    /// </summary>
    public bool m_Debug = false;
    public bool m_VisualDebug = false;

    /// <summary>
    /// True for damaging shots and false for healing ones, set in Launch from the module's damage
    /// type. DoDamageAndCleanUp uses it to choose which faction to ignore.
    /// </summary>
    private bool m_DamageType = true;
    /// <summary>
    /// Skips module VFX setup in Launch and every impact effect in PlayImpactFX.
    /// </summary>
    private bool m_DisableVFX = false;
    /// <summary>
    /// Only the first Launch overload can set this. It limits impacts on a homing shot to its
    /// homing target.
    /// </summary>
    private bool m_CollisionWithTargetOnly = false;

    /// <summary>
    /// Posts the looping travel sound at this object. It asks AudioManager.FirstExisting for an
    /// event name from the module's projectile audio names and posts only a non-blank result; an
    /// empty name list does nothing.
    /// </summary>
    void PlayTravellingSFX(ModuleData data)
    {
        // Reads the array's Length directly, so data.m_NamesForAudioProjectile must not be null.
        if (data.m_NamesForAudioProjectile.Length > 0)
        {
            string effectName = AudioManager.FirstExisting(data, this.gameObject, "Weapons/", data.m_NamesForAudioProjectile, "/Projectile_Loop");
            if (!effectName.IsNullOrWhiteSpace())
            {
                AudioManager.PostEvent(effectName, this.gameObject);
            }
        }
    }
    /// <summary>
    /// Spawns projectilePrefab at pos/dir and configures it, returning the new object, or null when
    /// the prefab has no Projectile component. Unlike the WeaponData overload, it does not set
    /// m_WeaponData, m_DisableVFX or impact decals, and it is the only overload that can set
    /// m_CollisionWithTargetOnly.
    /// </summary>
    public static GameObject Launch(GameObject owner, int damageModID, GameObject projectilePrefab, Vector3 pos, Quaternion dir, int uid = 0, bool specialAttack = false, int specialIndex = 0, float criticalChance = 0f, float chargeFactor = 1f, float hitChance = 1f, bool useTracer = false, string weaponTag = null, HomingInfo homingInfo = null, bool collideWithTarget = false)
    {
		GameObject projectile = Instantiate(projectilePrefab, pos, dir) as GameObject;

        Projectile projectileScript = projectile.GetComponent<Projectile>();
		
		// Removes the spawned object right away, so a prefab without the component leaves nothing
		// in the scene.
		if (!projectileScript) {
			Logger.Error(GameLog.GAME_COMPONENTS, "Failed to find Projectile component on " + projectilePrefab.name, projectile);
			DestroyImmediate(projectile);
			return null;
		}
        projectileScript.m_Debug = false;
        // The owner must be non-null here, because GetComponent is called on it directly.
        WeaponControl WC = owner.GetComponent<WeaponControl>();
        if(WC != null && WC.GetDebugProjectiles())
            projectileScript.m_Debug = true;

        projectileScript.m_Owner = owner;
		projectileScript.m_HomingInfo = homingInfo;
		// Seeds the first hit-test segment at the muzzle, so the first move sweeps from the spawn
		// point.
		projectileScript.m_LastPosition = pos;
        projectileScript.m_LastDirection = dir;
        projectileScript.m_uid = uid;
        projectileScript.m_SpecialAttack = specialAttack;
        projectileScript.m_SpecialIndex = specialIndex;
        projectileScript.m_WeaponTag = weaponTag;
        projectileScript.m_CriticalChance = criticalChance;
        projectileScript.m_ChargeFactor = chargeFactor;
        projectileScript.m_HitChance = hitChance;
        projectileScript.m_StartPosition = pos;
        projectileScript.m_StartTime = Time.time;
        projectileScript.m_CollisionWithTargetOnly = collideWithTarget;

        // Module data for this uid. The whole VFX and healing block below runs only when a module
        // exists and the instance's m_DisableVFX is false; this overload never sets that flag.
        ModuleData damageMod = ModuleManager.GetModule(uid);
        if (damageMod && !projectileScript.m_DisableVFX)
        {
            ModuleController VFXMods = owner.GetComponentInChildren<ModuleController>();
            // A damageModID of -1 skips the mod-card lookups, leaving the additional VFX arrays as
            // the prefab had them.
            if (VFXMods != null && damageModID != -1)
            {
                projectileScript.m_AdditionalProjectileVFXPrefabs = VFXMods.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ProjectileVFXPrefab, damageModID, specialAttack);
                projectileScript.m_AdditionalImpactVFXPrefabs = VFXMods.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, damageModID, specialAttack);
            }
            // Healing modules flip m_DamageType, which makes DoDamageAndCleanUp ignore other
            // factions instead of the shooter's own.
            if (damageMod.m_DamageType == ModuleEffect.DamageType.Healing)
                projectileScript.m_DamageType = false;

            bool projectileVFXOverridenByModCard = false;
            bool impactVFXOverrideByModCard = false;
            // If the weapon VFX have been modified, use the updated prefab instead
            if (VFXMods != null && damageModID != -1)
            {
                // With a ModuleController present, this assignment replaces the prefab's own VFX
                // even when the override is null. The module's prefab below then fills it only if
                // it has one. Without a ModuleController, the prefab's value stays unless the
                // module supplies one.
                projectileScript.m_ProjectileVFXPrefab = VFXMods.GetWeaponVFXOverride(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ProjectileVFXPrefab, damageModID, specialAttack);
                if (projectileScript.m_ProjectileVFXPrefab != null)
                    projectileVFXOverridenByModCard = true;
                projectileScript.m_ImpactVFXPrefab = VFXMods.GetWeaponVFXOverride(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, damageModID, specialAttack);
                if (projectileScript.m_ImpactVFXPrefab != null)
                    impactVFXOverrideByModCard = true;
            }

            // Quick fix to fix vfx bleeding through mod overrides
            if (!projectileVFXOverridenByModCard && damageMod.m_ProjectileVFXPrefab)
            {
                projectileScript.m_ProjectileVFXPrefab = damageMod.m_ProjectileVFXPrefab;
            }
            if (!impactVFXOverrideByModCard && damageMod.m_ImpactVFXPrefab)
            {
                projectileScript.m_ImpactVFXPrefab = damageMod.m_ImpactVFXPrefab;
            }

            projectileScript.PlayTravellingSFX(damageMod);
        }

        // Debug-only dump of the launch parameters and resolved VFX; it has no effect on
        // behaviour.
        if (projectileScript.m_Debug)
        {
            if (NetworkView.Get(projectileScript.m_Owner) != null)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile Launch: " + projectile.ToString() + " Owner ViewID: " + NetworkView.Get(projectileScript.m_Owner).viewID.ToString() + " m_Owner: " + projectileScript.m_Owner.ToString());
            }
            else
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile Launch: " + projectile.ToString() + " m_Owner: " + projectileScript.m_Owner.ToString());
            }
            if (projectileScript.m_ProjectileVFXPrefab)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_ProjectileVFXPrefab: " + projectileScript.m_ProjectileVFXPrefab.ToString());
            }
            if (projectileScript.m_ImpactVFXPrefab)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_ImpactVFXPrefab: " + projectileScript.m_ImpactVFXPrefab.ToString());
            }

            string weaponTagForLogging = projectileScript.m_WeaponTag;
            // Swaps a null or blank tag for an empty string before it is concatenated into the log
            // line.
            if (weaponTagForLogging.IsNullOrWhiteSpace())
                weaponTagForLogging = string.Empty;
            Logger.Info(GameLog.GAME_COMPONENTS, "m_uid: " + ((Ability_Effects)projectileScript.m_uid).ToString() + "(0x" +
                projectileScript.m_uid.ToString("X") + ") m_SpecialAttack: " + projectileScript.m_SpecialAttack.ToString() + " m_SpecialIndex: " +
                projectileScript.m_SpecialIndex.ToString() + " m_WeaponTag: " + weaponTagForLogging +
                " m_CriticalChance: " + projectileScript.m_CriticalChance.ToString() +
                " m_ChargeFactor: " + projectileScript.m_ChargeFactor.ToString() +
                " m_HitChance: " + projectileScript.m_HitChance.ToString());

            Logger.Info(GameLog.GAME_COMPONENTS, "StartPos: " + pos.ToString() + " Direction: " + dir.ToString());

            // Logs the homing target and, when it has a network view, its view ID.
            if (projectileScript.m_HomingInfo != null)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_HomingInfo Target: " + projectileScript.m_HomingInfo.m_Target.ToString() +
                    " m_HomingCapability: " + projectileScript.m_HomingInfo.m_HomingCapability.ToString());
                if (NetworkView.Get(projectileScript.m_HomingInfo.m_Target) != null)
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "m_HomingInfo Target viewID: " + NetworkView.Get(projectileScript.m_HomingInfo.m_Target).viewID.ToString());
                }
            }
        }

        return projectile;
    }

    /// <summary>
    /// Spawns a shot for a weapon, picking the module's projectile prefab first and the weapon's
    /// second, and returns silently when neither exists. It otherwise matches the prefab overload,
    /// but also stores weaponData, honours disableVFX, can switch to FollowTerrain and sets impact
    /// decals. It returns nothing, so callers cannot reach the spawned object.
    /// </summary>
    public static void Launch(GameObject owner, int damageModID, WeaponData weaponData, Vector3 pos, Quaternion dir, int uid = 0, bool specialAttack = false, int specialIndex = 0, float criticalChance = 0f, float chargeFactor = 1f, float hitChance = 1f, bool disableVFX = false, string weaponTag = null, HomingInfo homingInfo = null)
    {
        GameObject projectilePrefab = null;
        // Looked up once and reused both for prefab choice and for VFX setup.
        ModuleData damageMod = ModuleManager.GetModule(uid);
        if (damageMod)
        {
            projectilePrefab = damageMod.m_ProjectilePrefab;
        }

        // Default to weapon data
        if (projectilePrefab == null)
            projectilePrefab = weaponData.m_ProjectilePrefab;

        // No projectile, this code assumes we need a projectile
        if (projectilePrefab == null)
            return;

        GameObject projectile = Instantiate(projectilePrefab, pos, dir) as GameObject;

        Projectile projectileScript = projectile.GetComponent<Projectile>();

        // On failure the spawned object is destroyed immediately and the call returns with nothing
        // launched.
        if (!projectileScript)
        {
            Logger.Error(GameLog.GAME_COMPONENTS, "Failed to find Projectile component on " + projectilePrefab.name.ToString());
            DestroyImmediate(projectile);
            return;
        }
        projectileScript.m_Debug = false;
        WeaponControl WC = owner.GetComponent<WeaponControl>();
        if (WC != null && WC.GetDebugProjectiles())
            projectileScript.m_Debug = true;

        projectileScript.m_Owner = owner;
        projectileScript.m_HomingInfo = homingInfo;
        projectileScript.m_LastPosition = pos;
        projectileScript.m_LastDirection = dir;
        projectileScript.m_uid = uid;
        projectileScript.m_SpecialAttack = specialAttack;
        projectileScript.m_SpecialIndex = specialIndex;
        projectileScript.m_WeaponTag = weaponTag;
        projectileScript.m_WeaponData = weaponData;
        projectileScript.m_CriticalChance = criticalChance;
        projectileScript.m_ChargeFactor = chargeFactor;
        projectileScript.m_HitChance = hitChance;
        projectileScript.m_StartPosition = pos;
        projectileScript.m_StartTime = Time.time;
        // Set before the VFX block below, so disableVFX suppresses module VFX and later impact
        // effects.
        projectileScript.m_DisableVFX = disableVFX;
        projectileScript.m_CollisionWithTargetOnly = false;

        // Overrides whatever m_Type the prefab held; FixedUpdate then places the shot along the
        // ground.
        if(weaponData.m_FollowTerrain)
        {
            projectileScript.m_Type = Type.FollowTerrain;
        }

        // Module-driven VFX, decals and sound, skipped when there is no module or VFX are
        // disabled.
        if (damageMod && !projectileScript.m_DisableVFX)
        {
            ModuleController VFXMods = owner.GetComponentInChildren<ModuleController>();
            if (VFXMods != null && damageModID != -1)
            {
                projectileScript.m_AdditionalProjectileVFXPrefabs = VFXMods.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ProjectileVFXPrefab, damageModID, specialAttack);
                projectileScript.m_AdditionalImpactVFXPrefabs = VFXMods.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, damageModID, specialAttack);
                // Decal additions come only from mod cards in this overload.
                projectileScript.m_AdditionalImpactDecals = VFXMods.GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, damageModID, specialAttack);
            }
            if (damageMod.m_DamageType == ModuleEffect.DamageType.Healing)
                projectileScript.m_DamageType = false;

            bool projectileVFXOverridenByModCard = false;
            bool impactVFXOverrideByModCard = false;
            // If the weapon VFX have been modified, use the updated prefab instead
            if (VFXMods != null && damageModID != -1)
            {
                projectileScript.m_ProjectileVFXPrefab = VFXMods.GetWeaponVFXOverride(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ProjectileVFXPrefab, damageModID, specialAttack);
                if (projectileScript.m_ProjectileVFXPrefab != null)
                    projectileVFXOverridenByModCard = true;
                projectileScript.m_ImpactVFXPrefab = VFXMods.GetWeaponVFXOverride(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, damageModID, specialAttack);
                if (projectileScript.m_ImpactVFXPrefab != null)
                    impactVFXOverrideByModCard = true;
            }

            // Quick fix to fix vfx bleeding through mod overrides
            if (!projectileVFXOverridenByModCard && damageMod.m_ProjectileVFXPrefab)
                projectileScript.m_ProjectileVFXPrefab = damageMod.m_ProjectileVFXPrefab;
            // Always taken from the module, so a module without a decal clears any decal set on
            // the prefab.
            projectileScript.m_ImpactDecal = damageMod.m_ImpactDecal;
            if (!impactVFXOverrideByModCard && damageMod.m_ImpactVFXPrefab)
                projectileScript.m_ImpactVFXPrefab = damageMod.m_ImpactVFXPrefab;

            projectileScript.PlayTravellingSFX(damageMod);
        }

        // Debug-only launch dump, the same as in the prefab overload.
        if (projectileScript.m_Debug)
        {
            if (NetworkView.Get(projectileScript.m_Owner) != null)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile Launch: " + projectile.ToString() + " Owner ViewID: " + NetworkView.Get(projectileScript.m_Owner).viewID.ToString() + " m_Owner: " + projectileScript.m_Owner.ToString());
            }
            else
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile Launch: " + projectile.ToString() + " m_Owner: " + projectileScript.m_Owner.ToString());
            }
            if (projectileScript.m_ProjectileVFXPrefab)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_ProjectileVFXPrefab: " + projectileScript.m_ProjectileVFXPrefab.ToString());
            }
            if (projectileScript.m_ImpactVFXPrefab)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_ImpactVFXPrefab: " + projectileScript.m_ImpactVFXPrefab.ToString());
            }

            string weaponTagForLogging = projectileScript.m_WeaponTag;
            if (weaponTagForLogging.IsNullOrWhiteSpace())
                weaponTagForLogging = string.Empty;

            Logger.Info(GameLog.GAME_COMPONENTS, "m_uid: " + ((Ability_Effects)projectileScript.m_uid).ToString() + "(0x" +
                projectileScript.m_uid.ToString("X") + ") m_SpecialAttack: " + projectileScript.m_SpecialAttack.ToString() + " m_SpecialIndex: " +
                projectileScript.m_SpecialIndex.ToString() + " m_WeaponTag: " + weaponTagForLogging +
                " m_CriticalChance: " + projectileScript.m_CriticalChance.ToString() +
                " m_ChargeFactor: " + projectileScript.m_ChargeFactor.ToString() +
                " m_HitChance: " + projectileScript.m_HitChance.ToString());

            Logger.Info(GameLog.GAME_COMPONENTS, "StartPos: " + pos.ToString() + " Direction: " + dir.ToString());

            // Also checks m_Target for null before logging it.
            if (projectileScript.m_HomingInfo != null && projectileScript.m_HomingInfo.m_Target != null)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_HomingInfo Target: " + projectileScript.m_HomingInfo.m_Target.ToString() +
                    " m_HomingCapability: " + projectileScript.m_HomingInfo.m_HomingCapability.ToString());
                if (NetworkView.Get(projectileScript.m_HomingInfo.m_Target) != null)
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "m_HomingInfo Target viewID: " + NetworkView.Get(projectileScript.m_HomingInfo.m_Target).viewID.ToString());
                }
            }
        }
    }
    /// <summary>
    /// Spawns a tracer aimed at a fixed point distance ahead of the muzzle and remembers target for
    /// hit tests. Life is the time the tracer needs to cover distance at the prefab's
    /// m_InitialSpeed; with distance 40 and speed 10 it lives 4 s. m_Type comes from the prefab, so
    /// the snap to m_ImpactPosition at expiry and HandleTracer run only when that is Tracer.
    /// </summary>
    public static void Launch(GameObject owner, GameObject tracerPrefab, Vector3 pos, Quaternion dir, float distance, GameObject target, int uid = 0, bool specialAttack = false, bool showImpact = true,
                                GameObject projectileVFX = null, GameObject[] projectileVFXAdditions = null, GameObject impactVFX = null, GameObject[] impactVFXAdditions = null, UnityEngine.Object decal = null, string[] decalAdditions = null, GameObject impactDecal = null, GameObject[] impactDecalAdditions = null)
    {
        GameObject tracer = Instantiate(tracerPrefab, pos, dir) as GameObject;
        Projectile projectile = tracer.GetComponent<Projectile>();
        
        // On failure the spawned object is destroyed immediately and the call returns with nothing
        // launched.
        if (!projectile)
        {
            Logger.Error(GameLog.GAME_COMPONENTS, "Failed to find Projectile component on " + tracerPrefab.name.ToString());
            DestroyImmediate(tracer);
            return;
        }

        projectile.m_Debug = false;
        WeaponControl WC = owner.GetComponent<WeaponControl>();
        if (WC != null && WC.GetDebugProjectiles())
            projectile.m_Debug = true;

        projectile.m_Owner = owner;
        projectile.m_TracerTarget = target;
        projectile.m_LastPosition = pos;
        projectile.m_LastDirection = dir;
        projectile.m_uid = uid;
        projectile.m_SpecialAttack = specialAttack;
        // Not needed for tracers
        projectile.m_SpecialIndex = 0;
        projectile.m_WeaponTag = null;
        projectile.m_CriticalChance = 0f;
        projectile.m_ChargeFactor = 1f;
        projectile.m_HitChance = 1f;
        // Divides by m_InitialSpeed, so the prefab must have a non-zero initial speed.
        projectile.m_Life = distance / projectile.m_InitialSpeed;
        // Rotating Vector3.forward by dir gives the aim direction, so the impact point is pos plus
        // that unit vector times distance.
        projectile.m_ImpactPosition = (pos + dir * Vector3.forward * distance);		// Determine impact position
        projectile.m_StartPosition = pos;
        projectile.m_StartTime = Time.time;
        // The array arguments are stored as given, and null clears what the prefab held.
        projectile.m_AdditionalImpactVFXPrefabs = impactVFXAdditions;
        projectile.m_AdditionalProjectileVFXPrefabs = projectileVFXAdditions;
        projectile.m_AdditionalImpactDecals = impactDecalAdditions;
        projectile.m_CollisionWithTargetOnly = false;

        // Single VFX and decal arguments replace the prefab's values only when supplied.
        if (projectileVFX)
            projectile.m_ProjectileVFXPrefab = projectileVFX;

        if (impactVFX)
            projectile.m_ImpactVFXPrefab = impactVFX;

        if ( impactDecal )
            projectile.m_ImpactDecal = impactDecal;

        // Suppresses impact VFX only; impact decals set above remain.
        if (showImpact == false)
        {
            projectile.m_ImpactVFXPrefab = null;
            projectile.m_AdditionalImpactVFXPrefabs = null;
        }

        // Debug-only launch dump, which also logs the impact decal.
        if (projectile.m_Debug)
        {
            if (NetworkView.Get(projectile.m_Owner) != null)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile Launch: " + tracer.ToString() + " Owner ViewID: " + NetworkView.Get(projectile.m_Owner).viewID.ToString() + " m_Owner: " + projectile.m_Owner.ToString());
            }
            else
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile Launch: " + tracer.ToString() + " m_Owner: " + projectile.m_Owner.ToString());
            }
            if (projectile.m_ProjectileVFXPrefab)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_ProjectileVFXPrefab: " + projectile.m_ProjectileVFXPrefab.ToString());
            }
            if (projectile.m_ImpactVFXPrefab)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_ImpactVFXPrefab: " + projectile.m_ImpactVFXPrefab.ToString());
            }
            if (projectile.m_ImpactDecal)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_ImpactDecal: " + projectile.m_ImpactDecal.ToString());
            }

            string weaponTagForLogging = projectile.m_WeaponTag;
            if (weaponTagForLogging.IsNullOrWhiteSpace())
                weaponTagForLogging = string.Empty;
            Logger.Info(GameLog.GAME_COMPONENTS, "m_uid: " + ((Ability_Effects)projectile.m_uid).ToString() + "(0x" +
                projectile.m_uid.ToString("X") + ") m_SpecialAttack: " + projectile.m_SpecialAttack.ToString() + " m_SpecialIndex: " +
                projectile.m_SpecialIndex.ToString() + " m_WeaponTag: " + weaponTagForLogging +
                " m_CriticalChance: " + projectile.m_CriticalChance.ToString() +
                " m_ChargeFactor: " + projectile.m_ChargeFactor.ToString() +
                " m_HitChance: " + projectile.m_HitChance.ToString());

            Logger.Info(GameLog.GAME_COMPONENTS, "StartPos: " + pos.ToString() + " Direction: " + dir.ToString());

            if (projectile.m_HomingInfo != null)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_HomingInfo Target: " + projectile.m_HomingInfo.m_Target.ToString() +
                    " m_HomingCapability: " + projectile.m_HomingInfo.m_HomingCapability.ToString());
                if (NetworkView.Get(projectile.m_HomingInfo.m_Target) != null)
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "m_HomingInfo Target viewID: " + NetworkView.Get(projectile.m_HomingInfo.m_Target).viewID.ToString());
                }
            }
        }
    } 
	/// <summary>
	/// Same as the tracer overload with a target, but m_TracerTarget is null. HandleTracer then
	/// does nothing, and the tracer ends only by life expiry (snapping to m_ImpactPosition) or by a
	/// trigger hit.
	/// </summary>
	public static void LaunchTracerNoTarget(GameObject owner, GameObject tracerPrefab, Vector3 pos, Quaternion dir, float distance, int uid = 0, bool specialAttack = false, bool showImpact = true,
        GameObject projectileVFX = null, GameObject[] projectileVFXAdditions = null, GameObject impactVFX = null, GameObject[] impactVFXAdditions = null, UnityEngine.Object decal = null, string[] decalAdditions = null, GameObject impactDecal = null, GameObject[] impactDecalAdditions = null)
    {
        GameObject tracer = Instantiate(tracerPrefab, pos, dir) as GameObject;
        Projectile projectile = tracer.GetComponent<Projectile>();

        if (!projectile)
        {
            Logger.Error(GameLog.GAME_COMPONENTS, "Failed to find Projectile component on " + tracerPrefab.name.ToString());
            DestroyImmediate(tracer);
            return;
        }

        projectile.m_Debug = false;
        WeaponControl WC = owner.GetComponent<WeaponControl>();
        if (WC != null && WC.GetDebugProjectiles())
            projectile.m_Debug = true;

        projectile.m_Owner = owner;
        // With no target, PlayImpactFX attaches impact effects to the tracer itself.
        projectile.m_TracerTarget = null;
        projectile.m_LastPosition = pos;
        projectile.m_LastDirection = dir;
        projectile.m_uid = uid;
        projectile.m_SpecialAttack = specialAttack;
        // Not needed for tracers
        projectile.m_SpecialIndex = 0;
        projectile.m_WeaponTag = null;
        projectile.m_CriticalChance = 0f;
        projectile.m_ChargeFactor = 1f;
        projectile.m_HitChance = 1f;
        // Time to cover distance at the prefab's m_InitialSpeed, matching the timed snap to
        // m_ImpactPosition.
        projectile.m_Life = distance / projectile.m_InitialSpeed;
        projectile.m_ImpactPosition = (pos + dir * Vector3.forward * distance);		// Determine impact position
        projectile.m_StartPosition = pos;
        projectile.m_StartTime = Time.time;
        projectile.m_AdditionalImpactVFXPrefabs = impactVFXAdditions;
        projectile.m_AdditionalProjectileVFXPrefabs = projectileVFXAdditions;
        projectile.m_AdditionalImpactDecals = impactDecalAdditions;
        projectile.m_CollisionWithTargetOnly = false;

        if (projectileVFX)
            projectile.m_ProjectileVFXPrefab = projectileVFX;

        if (impactVFX)
            projectile.m_ImpactVFXPrefab = impactVFX;

        if (impactDecal)
            projectile.m_ImpactDecal = impactDecal;

        // Unlike the targeted overload, this also removes decals when impacts are hidden.
        if (showImpact == false)
        {
            projectile.m_ImpactVFXPrefab = null;
            projectile.m_AdditionalImpactVFXPrefabs = null;
            projectile.m_ImpactDecal = null;
            projectile.m_AdditionalImpactDecals = null;
        }

        // Debug-only launch dump under the LaunchTracerNoTarget label.
        if (projectile.m_Debug)
        {
            if (NetworkView.Get(projectile.m_Owner) != null)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile LaunchTracerNoTarget: " + tracer.ToString() + " Owner ViewID: " + NetworkView.Get(projectile.m_Owner).viewID.ToString() + " m_Owner: " + projectile.m_Owner.ToString());
            }
            else
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile LaunchTracerNoTarget: " + tracer.ToString() + " m_Owner: " + projectile.m_Owner.ToString());
            }
            if (projectile.m_ProjectileVFXPrefab)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_ProjectileVFXPrefab: " + projectile.m_ProjectileVFXPrefab.ToString());
            }
            if (projectile.m_ImpactVFXPrefab)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_ImpactVFXPrefab: " + projectile.m_ImpactVFXPrefab.ToString());
            }
            if (projectile.m_ImpactDecal)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_ImpactDecal: " + projectile.m_ImpactDecal.ToString());
            }

            string weaponTagForLogging = projectile.m_WeaponTag;
            if (weaponTagForLogging.IsNullOrWhiteSpace())
                weaponTagForLogging = string.Empty;
            Logger.Info(GameLog.GAME_COMPONENTS, "m_uid: " + ((Ability_Effects)projectile.m_uid).ToString() + "(0x" +
                projectile.m_uid.ToString("X") + ") m_SpecialAttack: " + projectile.m_SpecialAttack.ToString() + " m_SpecialIndex: " +
                projectile.m_SpecialIndex.ToString() + " m_WeaponTag: " + weaponTagForLogging +
                " m_CriticalChance: " + projectile.m_CriticalChance.ToString() +
                " m_ChargeFactor: " + projectile.m_ChargeFactor.ToString() +
                " m_HitChance: " + projectile.m_HitChance.ToString());

            Logger.Info(GameLog.GAME_COMPONENTS, "StartPos: " + pos.ToString() + " Direction: " + dir.ToString());

            if (projectile.m_HomingInfo != null)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "m_HomingInfo Target: " + projectile.m_HomingInfo.m_Target.ToString() +
                    " m_HomingCapability: " + projectile.m_HomingInfo.m_HomingCapability.ToString());
                if (NetworkView.Get(projectile.m_HomingInfo.m_Target) != null)
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "m_HomingInfo Target viewID: " + NetworkView.Get(projectile.m_HomingInfo.m_Target).viewID.ToString());
                }
            }
        }
    }
    // Use this for initialization
    public void Start()
    {
        // Re-checks the owner's debug flag for shots placed without Launch or whose flag was
        // cleared.
        if (!m_Debug && m_Owner != null)
        {
            WeaponControl WC = m_Owner.GetComponent<WeaponControl>();
            if (WC != null && WC.GetDebugProjectiles())
                m_Debug = true;
        }
		
        // Setup it's faction provider.
        SimpleFactionProvider sfp = gameObject.GetComponent<SimpleFactionProvider>();
        // Adds a SimpleFactionProvider when missing and gives it the owner's faction, so
        // DoDamageAndCleanUp can compare the target's faction with this shot's own.
        if (!sfp)
            sfp = gameObject.AddComponent<SimpleFactionProvider>();
        if (sfp)
        {
            Faction factionOwner = FactionProvider.GetFaction(m_Owner, true);
            sfp.SetFaction(factionOwner);
        }

        // Unity raises trigger events only when one side has a rigidbody, so a collider without
        // one is logged as an error.
        Collider col = gameObject.GetComponent<Collider>();
        if (col && gameObject.rigidbody == null)
        {
            Logger.Error(GameLog.PLAYER, "Missing rigid body on " + gameObject.name );
        }
		
		// Set current speed to initial speed
        m_CurrentSpeed = m_InitialSpeed;

        if (m_Debug)
        {
            if (m_Owner && (NetworkView.Get(m_Owner) != null))
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile Start: Owner ViewID: " + NetworkView.Get(m_Owner).viewID.ToString() + " m_Owner: " + m_Owner.ToString());
            }

            // sfp is always present at this point because it was added above when missing.
            Logger.Info(GameLog.GAME_COMPONENTS, "Projectile Start: faction: " + sfp.GetFaction().ToString() + " m_CurrentSpeed: " + m_CurrentSpeed.ToString());
            if (col)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "has collider: " + col.ToString());
            }
        }
		
		// Travelling VFX are played only when this instance is not the network server.
		if (Network.isServer == false )
	    {		// Play projectile VFX
	        if (m_ProjectileVFXPrefab)
	        {
                GameObject vfx = VisualEffect.Play(m_ProjectileVFXPrefab, gameObject).gameObject;
                // Puts the spawned effect on the shot's layer so layer-based checks treat it like
                // the shot.
                vfx.SetLayerRecursive(gameObject.layer);
	        }

            if (m_AdditionalProjectileVFXPrefabs != null && m_AdditionalProjectileVFXPrefabs.Length > 0)
            {
                for (int i = 0; i < m_AdditionalProjectileVFXPrefabs.Length; i++)
                {
                    GameObject vfx = VisualEffect.Play(m_AdditionalProjectileVFXPrefabs[i], gameObject).gameObject;
                    vfx.SetLayerRecursive(gameObject.layer);
                }
            }
        }

        // Demotes Homing to StraightLine before RegisterHomingWithTarget runs, when there is no
        // homing info, no target, or zero capability. Zero capability would make the Slerp in
        // HandleHoming a no-op.
        if ((m_HomingInfo == null) || ((m_HomingInfo != null) && ((m_HomingInfo.m_HomingCapability == 0f) || (m_HomingInfo.m_Target == null))))
        {
            if (m_Type == Type.Homing)
                m_Type = Type.StraightLine;
        }
        if (m_Debug)
        {
            Logger.Info(GameLog.GAME_COMPONENTS, "m_Type: " + m_Type.ToString());
        }
		// Mask out weapon and player layers for the terrain following raycast
		m_ProjectileLayerMask = 1 << LayerMask.NameToLayer("AutobotWeapon");
		// C# masks an int shift count to its low five bits, so "& 31" keeps the same result. A
		// missing layer (-1 from NameToLayer) sets bit 31 on every line.
		m_ProjectileLayerMask = m_ProjectileLayerMask | (1 << (LayerMask.NameToLayer("DecepticonWeapon") & 31));
		m_ProjectileLayerMask |= 1 << (LayerMask.NameToLayer("DecepticonPlayer") & 31);
		m_ProjectileLayerMask |= 1 << (LayerMask.NameToLayer("AutobotPlayer") & 31);
		// Inverting turns the four layer bits into an exclude list; the terrain raycast hits every
		// other layer.
		m_ProjectileLayerMask = ~m_ProjectileLayerMask;
		
        // Subscribe to target to determine when target has been lost.
        RegisterHomingWithTarget();
    }

	/// <summary>
	/// Per-frame driver. It ages the shot, finishes a pending destroy, handles expiry, runs the
	/// type handler, then moves the shot forward. Handlers run before the move, so each one tests
	/// the segment covered in the previous frame, from m_LastPosition to the current position.
	/// </summary>
	public void LateUpdate()
	{
		// handled destruction
        m_Life -= Time.deltaTime;

        if (m_Debug)
        {
            if (m_Owner && (NetworkView.Get(m_Owner) != null))
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile LateUpdate: Owner ViewID: " + NetworkView.Get(m_Owner).viewID.ToString() + " m_Owner: " + m_Owner.ToString());
            }
            else if (m_Owner)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile LateUpdate: m_Owner: " + m_Owner.ToString());
            }

            Logger.Info(GameLog.GAME_COMPONENTS, "m_Life: " + m_Life.ToString() + " m_Type: " + m_Type.ToString() + " m_WaitingToDestroy: " + m_WaitingToDestroy.ToString());
        }
		
        // After shutdown, the object is destroyed once no VisualEffect remains among its children,
        // or once m_Life falls below -30 (30 s past the original lifetime).
        if (m_WaitingToDestroy)
        {
            VisualEffect[] vfx = GetComponentsInChildren<VisualEffect>();
            if (vfx.Length == 0)
                Destroy(gameObject);

            // Added safety in case VisualEffect.Stop doesn't get processed early enough and it hangs around forever.
            if (m_Life < -30f)
            {
                Destroy(gameObject);
            }
            return;
        }
        // Expiry. A Tracer jumps to its precomputed impact point and plays impact effects with no
        // collider, which makes PlayImpactFX raycast the world for a surface normal.
        if (m_Life <= 0)
        {
            // Snap to target projectile.
            if (m_Type == Type.Tracer)
            {
                transform.position = m_ImpactPosition;
                PlayImpactFX(null);
            }
            ShutdownParticlesAndDestroy();
            return;
        }
        // Type dispatch. Parabolic returns because FixedUpdate moves it. FollowTerrain falls
        // through to the forward move below.
        switch (m_Type)
        {
            case Type.StraightLine:
				{
					HandleStraightLine();
				}
				break;

            case Type.Homing:
                {
                    HandleHoming();
                }
                break;

            case Type.Tracer:
                {
                    HandleTracer();
                }
                break;
			
			case Type.Parabolic:
				{
					return;
				}
			
			case Type.FollowTerrain:
				{
					break;	
				}

            default:
                break;
        }
		
		// Update current speed
        m_CurrentSpeed = Mathf.Min(m_CurrentSpeed + m_Acceleration * Time.deltaTime, m_MaxSpeed);
		// Records the segment start before moving, so the next frame's handler sweeps exactly this
		// step.
		m_LastPosition = transform.position;
        // Moves along the shot's own forward axis; homing steers only by rotating the transform.
        Vector3 velocity = (transform.rotation * (Vector3.forward * m_CurrentSpeed));
		transform.position = transform.position + (velocity * Time.deltaTime);

        if (m_Debug)
        {
            Logger.Info(GameLog.GAME_COMPONENTS, "m_CurrentSpeed: " + m_CurrentSpeed.ToString() + " position: " + transform.position.ToString() + " velocity: " + velocity.ToString());
        }
		
        // Parabolic breadcrumbs are spawned from FixedUpdate instead.
        if (m_VisualDebug && m_Type != Type.Parabolic)
            SpawnBreadCrumb();
    }
	void SpawnBreadCrumb()
	{
    }

    /// <summary>
    /// Lets a homing target drop this shot from its registry when the object is destroyed.
    /// </summary>
    void OnDestroy()
    {

        ClearHomingWithTarget();
    }
	
	/// <summary>
	/// Physics-step movement for Parabolic and FollowTerrain. Inside FixedUpdate, Time.deltaTime
	/// returns the fixed step, so their per-second values scale by it.
	/// </summary>
	void FixedUpdate()
	{
		if( m_WaitingToDestroy == true )
		{
			return;
		}
		// Control physical behavior.
		if( m_Type == Type.Parabolic )
		{
			HandleParabolic();
		}
		if (m_Type == Type.FollowTerrain)
		{
			HandleFollowTerrain();
		}
		if (m_VisualDebug && m_Type == Type.Parabolic)
			SpawnBreadCrumb();
	}

    /// <summary>
    /// Decides whether a collider counts as an impact and, if so, plays impact effects and starts
    /// shutdown. Early returns leave the shot flying. The health owner is searched in the
    /// collider's parents, and friendly-fire and heal rules apply only to objects tagged Player,
    /// NPC or TargetableBuilding.
    /// </summary>
    private void DoDamageAndCleanUp(Collider other)
    {
        HealthComponent hc;

        if (other != null && other.gameObject != null)
        {
            // Looks for the health owner upward from the collider, so hitting a child part still
            // resolves to the character.
            hc = other.gameObject.GetComponentInParents<HealthComponent>(true);
        }
        else
        {
            hc = null;
        }

        if (hc)
        {
            // for the analytic emitter
            if (m_IgnorePlayerCollisions)
            {
                if (hc.gameObject.tag == "Player")
                    return;
            }

            // Quick hack to avoid friendly fire on weapons
            Faction targetFaction = FactionProvider.GetFaction(hc.gameObject, true);
            // Reads this shot's own faction, which Start copied from the owner.
            Faction ownerFaction = FactionProvider.GetFaction(gameObject, true);

            // Non-healing ammoMod and Same faction
            if (m_DamageType && targetFaction == ownerFaction)
            {
                // Target is a player/npc/targetable building
                if (hc.gameObject.tag == "Player" || hc.gameObject.tag == "NPC" || hc.gameObject.tag == "TargetableBuilding")
                    return;			// Ignore as friendly fire not allowed.
            }
            // healing ammomod and not the same faction, healing seems to not do anything to the targetBox, which is the target that gets damage
            if (!m_DamageType && targetFaction != ownerFaction)
            {
                // Target is a player/npc/targetable building
                if (hc.gameObject.tag == "Player" || hc.gameObject.tag == "NPC" || hc.gameObject.tag == "TargetableBuilding")
                    return;		// Ignore as you should only be able to heal your own faction
            }

            // Only a homing shot with a live target is filtered. The hit's health component must
            // be the one found under the target.
            if (m_CollisionWithTargetOnly)
            {
                if (m_Type == Type.Homing && m_HomingInfo != null && m_HomingInfo.m_Target)
                {
                    HealthComponent targetHC = m_HomingInfo.m_Target.GetComponentInChildren<HealthComponent>();
                    if (targetHC != hc)
                    {
                        return;
                    }
                }
            }
        }
        else if (m_CollisionWithTargetOnly)
        {
            // With no health component, the collider's own object must be the homing target
            // itself.
            if (m_Type == Type.Homing && m_HomingInfo != null && m_HomingInfo.m_Target)
            {
                if (other != null && m_HomingInfo.m_Target != other.gameObject)
                {
                    return;
                }
            }
        }


        if (m_Debug)
        {
            if (m_Owner && (NetworkView.Get(m_Owner) != null))
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile DoDamageAndCleanUp: Owner ViewID: " + NetworkView.Get(m_Owner).viewID.ToString() + " m_Owner: " + m_Owner.ToString());
            }
            else if (m_Owner)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile DoDamageAndCleanUp: m_Owner: " + m_Owner.ToString());
            }
            Logger.Info(GameLog.GAME_COMPONENTS, "collider: " + other.ToString());
        }
        // Effects come before shutdown, because ShutdownParticlesAndDestroy hides renderers and
        // stops child effects.
        PlayImpactFX(other);
        ShutdownParticlesAndDestroy();
    }
	
    /// <summary>
    /// Physics trigger hits. Triggers, the owner, the owner's direct children, and colliders on the
    /// shot's own layer are skipped before DoDamageAndCleanUp applies faction and target rules.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
		if( m_WaitingToDestroy == true )
		{
			return;
		}

        if (m_Debug)
        {
            if (m_Owner && (NetworkView.Get(m_Owner) != null))
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile OnTriggerEnter: Owner ViewID: " + NetworkView.Get(m_Owner).viewID.ToString() + " m_Owner: " + m_Owner.ToString());
            }
            else if (m_Owner)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile OnTriggerEnter: m_Owner: " + m_Owner.ToString());
            }
            Logger.Info(GameLog.GAME_COMPONENTS, "collider: " + other.ToString() + " m_IgnoreCollisions: " + m_IgnoreCollisions.ToString());
        }

        if (m_IgnoreCollisions)
        {
            return;
        }
		
        // Only a direct parent is compared with the owner below; deeper owner children are not
        // excluded here.
        if (other.isTrigger ||
			(m_Owner != null && m_Owner == other.gameObject))
        {
            // Ignore collision.
            if (m_Debug)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "collider.isTrigger: " + other.isTrigger.ToString() + " or hit owner - ignore");
            }
            return;
        } 
		Transform parent = other.gameObject.transform.parent;
        if (parent && m_Owner != null && m_Owner == parent.gameObject)
       {
            if (m_Debug)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "hit owner - ignore");
            }
            return;
        }
		// Shots on the same layer pass through each other; this line logs even with debug off.
		if(other.gameObject.layer == gameObject.layer)
		{
            Logger.Info(GameLog.GAME_COMPONENTS, "hit something on same layer - ignore");
            return;
		}

        DoDamageAndCleanUp(other);
    }

    /// <summary>
    /// Plays impact VFX and decals at the current position. The rotation starts as the reverse of
    /// the flight direction and is replaced by the surface normal when a raycast along the last
    /// movement hits. The ray starts one unit behind m_LastPosition and reaches six times the last
    /// step; a 2 m step gives a 12 m ray. Decals are placed only inside the VFX branch.
    /// </summary>
    void PlayImpactFX(Collider other)
    {
        if (m_DisableVFX)
            return;


        if (m_Debug)
        {
            if (m_Owner && (NetworkView.Get(m_Owner) != null))
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile PlayImpactFX: Owner ViewID: " + NetworkView.Get(m_Owner).viewID.ToString() + " m_Owner: " + m_Owner.ToString());
            }
            else if (m_Owner)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile PlayImpactFX: m_Owner: " + m_Owner.ToString());
            }
            Logger.Info(GameLog.GAME_COMPONENTS, "m_ImpactVFXPrefab: " + m_ImpactVFXPrefab.ToString());
        }
        // Play VFX
        if ( m_ImpactVFXPrefab != null || m_AdditionalImpactVFXPrefabs != null )
        {
            // Default orientation faces back toward the shooter, used when neither raycast finds a
            // surface.
            Vector3 velocity = transform.forward * -1.0f;
            // vfx must be aligned to direction of attack so it must be aligned to instead of the impact surface normal to approximate this for marker based hits.
            Quaternion projectileRotation = velocity.AlignToDir();
            velocity = transform.position - m_LastPosition;
            // if raycast fails to find a collider it defaults here
            Ray ray;
            ray = new Ray();
            ray.direction = velocity.normalized;
            ray.origin = m_LastPosition - ray.direction;
            RaycastHit hit;
            // this is used for destruction events
            GameObject whoToAttachTo = null;
            if (other != null)
            {
                whoToAttachTo = other.gameObject;
                // Effects hitting the active terrain are attached to the tracer target or to the
                // shot, instead of to the terrain.
                if ((Terrain.activeTerrain != null) && (other == Terrain.activeTerrain.collider))
                {
                    // ground attached vfx doesn't spin with objects and anyway we don't care about baking the impact VFX and they won't get removed.
                    if (m_Type == Type.Tracer && m_TracerTarget != null)	// allow impacts to hit tracers as well
                    {
                        whoToAttachTo = m_TracerTarget;
                    }
                    else
                    {
                        whoToAttachTo = gameObject;
                    }
                }
                // Raycasts only against the collider that was hit, so nearby geometry cannot
                // supply the normal.
                if (other.Raycast(ray, out hit, velocity.magnitude * 6.0f))
                {
                    projectileRotation = Quaternion.FromToRotation(Vector3.forward, hit.normal);
                }
            }
            else
            {
                if (m_Type == Type.Tracer && m_TracerTarget != null)	// allow impacts to hit tracers as well
                {
                    whoToAttachTo = m_TracerTarget;
                }
                else
                {
                    whoToAttachTo = gameObject;
                }
                // With no collider, as on tracer expiry or homing abort, the whole scene is
                // raycast.
                if (Physics.Raycast(ray, out hit, velocity.magnitude * 6.0f))
                {
                    projectileRotation = Quaternion.FromToRotation(Vector3.forward, hit.normal);
                }
            }
            if (m_ImpactVFXPrefab != null)
            {
                VisualEffect.Play(m_ImpactVFXPrefab, transform.position, projectileRotation, 0U, whoToAttachTo, m_Owner, null );
            }

            if (m_AdditionalImpactVFXPrefabs != null && m_AdditionalImpactVFXPrefabs.Length > 0)
            {
                for (int i = 0; i < m_AdditionalImpactVFXPrefabs.Length; i++)
                    VisualEffect.Play(m_AdditionalImpactVFXPrefabs[i], transform.position, projectileRotation, 0U, whoToAttachTo, m_Owner, null );
            }

            // Uses the RaycastHit from whichever raycast ran above, including when that raycast
            // missed.
            if (m_ImpactDecal != null)
            {
                DecalManager.AddDecal(m_ImpactDecal, hit);
            }


            if (m_AdditionalImpactDecals != null && m_AdditionalImpactDecals.Length > 0)
            {
                for (int i = 0; i < m_AdditionalImpactDecals.Length; i++)
                    DecalManager.AddDecal(m_AdditionalImpactDecals[i], hit);
            }
        }

    }

    /// <summary>
    /// True while homing should continue: a target exists, and it either has no cached health
    /// component or that component reports alive.
    /// </summary>
    private bool CheckTargetValidity()
    {
        if (m_Debug)
        {
            if (m_Owner && (NetworkView.Get(m_Owner) != null))
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile CheckTargetValidity: Owner ViewID: " + NetworkView.Get(m_Owner).viewID.ToString() + " m_Owner: " + m_Owner.ToString());
            }
            else if (m_Owner)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile CheckTargetValidity: m_Owner: " + m_Owner.ToString());
            }
        }
        if (m_HomingInfo == null || m_HomingInfo.m_Target == null)
        {
            if (m_Debug)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "target lost return false");
            }
            return false;
        }
        if (m_HomingTargetHealth == null)
        {
            if (m_Debug)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "no health component return true");
            }
            return true;
        }
        if (m_Debug)
        {
            Logger.Info(GameLog.GAME_COMPONENTS, "returning: " + m_HomingTargetHealth.IsAlive.ToString());
        }

        return m_HomingTargetHealth.IsAlive;
    }

    /// <summary>
    /// Sweeps the segment moved since the last update for hits, ignoring the shot's own collider
    /// and passing the owner's faction to the raycast. A zero-length segment is skipped. Hits on
    /// other projectiles are skipped, and every other hit in the array goes to DoDamageAndCleanUp,
    /// so crossing two colliders processes both.
    /// </summary>
    private void HandleStraightLine()
    {
        Vector3 line = transform.position - m_LastPosition;
        // no need to check for range
        if (line.magnitude != 0)
        {
            RaycastHit[] hit;
            Ray r = new Ray(m_LastPosition, line.normalized);
            float maxDistance = line.magnitude;

            Faction faction = Faction.UNKNOWN;
            Collider ignoreCollider = gameObject.collider;

            if (m_Owner)
            {
                faction = FactionProvider.GetFaction(m_Owner, true);
            }

            bool bHit = PhysicsExtension.RaycastReturnAllIgnoreFaction(r, maxDistance, faction, out hit, ignoreCollider);
            if (bHit)
            {
                for (int i = 0; i < hit.Length; i++)
                {
                    // Searches the hit collider's parents, so any part of another projectile is
                    // skipped.
                    Projectile hitProj = hit[i].collider.gameObject.GetComponentInParents<Projectile>(true);
                    if (hitProj == null)
                        DoDamageAndCleanUp(hit[i].collider);
                }
            }
        }
    }
	
	/// <summary>
	/// Steers toward the homing target. It first finds an aim point, then tests the last segment
	/// against a 1 m sphere around it. After that it adjusts the turn rate by distance and ends the
	/// shot when it has passed close and is flying away. Finally it slerps the rotation toward the
	/// aim point. An invalid target switches the shot to StraightLine for later frames.
	/// </summary>
	private void HandleHoming()
	{
		// Force target to be valid so we don't chase after target's parent
        bool validTarget = CheckTargetValidity();

        // Change type to straight line if target is invalid.
        if (!validTarget)
        {
            if (m_Type == Type.Homing)
				m_Type = Type.StraightLine;
            return;
        }

        if (m_Debug)
        {
            if (m_Owner && (NetworkView.Get(m_Owner) != null))
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile HandleHoming: Owner ViewID: " + NetworkView.Get(m_Owner).viewID.ToString() + " m_Owner: " + m_Owner.ToString());
            }
            else if (m_Owner)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile HandleHoming: m_Owner: " + m_Owner.ToString());
            }
        }
        bool hit = false;

        // Calculate desired vector
        Vector3 vLine = transform.position - m_LastPosition;




        if (m_Debug)
        {
            Logger.Info(GameLog.GAME_COMPONENTS, "m_IgnoreCollisions: " + m_IgnoreCollisions.ToString() + " vLine.magnitude: " + vLine.magnitude.ToString());
        }
        // Aim point fallback chain: an enabled CharacterController center, then an enabled child
        // BoxCollider center, then a child tagged TargetBox (its TargetHandler point, box or
        // collider), then the target's collider bounds. The default is one metre above the
        // target's origin.
        Vector3 targetPos = m_HomingInfo.m_Target.transform.position + Vector3.up * 1.0f;
        CharacterController cc = m_HomingInfo.m_Target.GetComponentInChildren<CharacterController>();
        if (cc && cc.enabled)
        {
            targetPos = m_HomingInfo.m_Target.transform.position + cc.center;
        }
        else
        {
            BoxCollider box = m_HomingInfo.m_Target.GetComponentInChildren<BoxCollider>();
            if (box && box.enabled)
            {
                targetPos = m_HomingInfo.m_Target.transform.position + box.center;
            }
            else
            {
                GameObject target = m_HomingInfo.m_Target.FindChildGameObjectByTag("TargetBox", true);
                if (target)
                {
                    targetPos = target.transform.position + Vector3.up * 1.0f;
                    TargetHandler th = target.GetComponent<TargetHandler>();
                    if (th)
                    {
                        targetPos = th.TargetPoint();
                    }
                    else
                    {
                        box = target.GetComponentInChildren<BoxCollider>();
                        if (box && box.enabled)
                        {
                            // This offset uses the target root's position with the TargetBox
                            // child's box center, not the child's own position.
                            targetPos = m_HomingInfo.m_Target.transform.position + box.center;
                        }
                        else if (target.collider)
                        {
                            targetPos = target.collider.bounds.center;
                        }
                    }
                }
                else if (m_HomingInfo.m_Target.collider)
                {
                    targetPos = m_HomingInfo.m_Target.collider.bounds.center;
                }
            }
        }
        // Shifts the segment so the aim point is the origin. A result from RaySphereIntersection
        // that is non-negative and shorter than the segment means the 1 m sphere was entered
        // during the last step.
        if (vLine.sqrMagnitude != 0)
        {
            // transform to sphere local space
            Vector3 vLineLocalStart = m_LastPosition - targetPos;
            vLine = transform.position - targetPos - vLineLocalStart;

            Vector3 iPoint = Vector3.zero;

            float fVal = PhysicsExtension.RaySphereIntersection(vLineLocalStart, vLine.normalized, 1f, out iPoint);
            if (fVal >= 0 && fVal < vLine.magnitude)
            {
                if (m_Debug)
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "PhysicsExt.RaySphereIntersection returned fVal: " + fVal.ToString());
                }
                //
                hit = true;
            }
        }
        // With collisions ignored, trigger hits never arrive, so a proximity check within 2.5 m
        // also counts as a hit.
        if (m_IgnoreCollisions)
        {
            if (hit == false)
            {
                float fDistance = (targetPos - transform.position).magnitude;
                if (m_Debug)
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "fDistance: " + fDistance.ToString());
                }
                if (fDistance < 2.5f)
                {
                    hit = true;
                }

            }
            if (m_Debug)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "bHit: " + hit.ToString());
            }
            if (hit)
            {
                // Passes the target's own collider, which may be null; DoDamageAndCleanUp then
                // skips its health and faction checks.
                DoDamageAndCleanUp(m_HomingInfo.m_Target.collider);
                return;
            }
        }
        else
        {
            if (m_Debug)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "homing bHit: " + hit.ToString());
            }
            if (hit)
            {
                DoDamageAndCleanUp(m_HomingInfo.m_Target.collider);
                return;
            }
        }

        // Added to prevent pitch from trying to rotate the projectile due to projectile rotation rounding issues
        Vector3 toTarget = targetPos - transform.position;
        // Drops roll from the current rotation before measuring the angle to the target, so roll
        // drift does not add to it.
        Vector3 lookDir = transform.rotation.eulerAngles.WithZ(0);
        Quaternion lookRot = Quaternion.Euler(lookDir);
        Quaternion desiredRot = toTarget.AlignToDir();
        float angle = Mathx.WrapAngleDegreesSigned(Quaternion.Angle(lookRot, desiredRot));

        // distance
        float distanceToTarget = toTarget.magnitude;
        if (m_Debug)
        {
            Logger.Info(GameLog.GAME_COMPONENTS, "distanceToTarget: " + distanceToTarget.ToString() + " m_MinDistanceToTarget: " + m_MinDistanceToTarget.ToString() + " m_HomingAbortRadius: " + m_HomingAbortRadius.ToString() + " m_AbortTimer: " + m_AbortTimer.ToString());
        }
        // Within 5 m (the default) the turn rate snaps to 1. Within 10 m it grows by
        // m_TurnRateIncreasePerSecond times dt; for example, 0.1 plus 2/s times 0.05 s gives 0.2.
        // It never exceeds 1.
        if (distanceToTarget < m_WithinDistanceToTargetForFullTurn && m_TurnRate < 1.0f )
        {
            m_TurnRate = 1.0f;
        }
        else if (distanceToTarget < m_WithinDistanceToTargetToIncreaseTurnRate && m_TurnRate < 1.0f)
        {
            m_TurnRate += m_TurnRateIncreasePerSecond * Time.deltaTime;
            if (m_TurnRate > 1.0f)
            {
                m_TurnRate = 1.0f;
            }
        }
        
        //
        // check stuff to abort
        if (distanceToTarget < m_MinDistanceToTarget)
        {
            m_MinDistanceToTarget = distanceToTarget;
            m_AbortTimer = 0f;
        }
        // if we are getting further away
        else if (m_MinDistanceToTarget < m_HomingAbortRadius)
        {
            if (distanceToTarget > m_LastDistanceToTarget && Mathf.Abs(angle) > 60.0f)
            {
                m_AbortTimer += Time.deltaTime;
                if (m_AbortTimer > 0.1f)
                {
                    if (m_Debug)
                    {
                        Logger.Info(GameLog.GAME_COMPONENTS, "impact");
                    }
                    PlayImpactFX(null);
                    ShutdownParticlesAndDestroy();
                    return;
                }
            }
            else
            {
                m_AbortTimer = 0f;
            }
        }
        // Kept for the next frame's moving-away test; it is updated even during the turn delay
        // below.
        m_LastDistanceToTarget = distanceToTarget;
        //
        if (m_TimeBeforeTurnRateApplies != 0)
        {
            m_TimeBeforeTurnRateApplies -= Time.deltaTime;
            if (m_TimeBeforeTurnRateApplies < 0)
            {
                m_TimeBeforeTurnRateApplies = 0;
            }
            return;
        }
		// Slerp fraction is turn rate times capability and is applied per frame. For example, 0.5
		// times 0.5 moves a quarter of the way each frame, so the turn pace depends on frame rate.
		transform.rotation = Quaternion.Slerp(transform.rotation, desiredRot, m_TurnRate * m_HomingInfo.m_HomingCapability);

        if (m_Debug)
        {
            Logger.Info(GameLog.GAME_COMPONENTS, "transform.rotation: " + transform.rotation.ToString());
        }
	}
	
	/// <summary>
	/// Stops a tracer once its last step enters a 0.5 m sphere around the target's collider center,
	/// or its position when it has no collider. Zeroing speed, acceleration, max speed and life
	/// freezes it, and the next LateUpdate sees life at or below zero and snaps it to
	/// m_ImpactPosition with impact effects.
	/// </summary>
	private void HandleTracer()
	{
        if (m_Debug)
        {
            if (m_Owner && (NetworkView.Get(m_Owner) != null))
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile HandleTracer: Owner ViewID: " + NetworkView.Get(m_Owner).viewID.ToString() + " m_Owner: " + m_Owner.ToString());
            }
            else if (m_Owner)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile HandleTracer: m_Owner: " + m_Owner.ToString());
            }
        }
        if (m_TracerTarget)
        {
            if (m_Debug)
            {
                if (m_TracerTarget && (NetworkView.Get(m_TracerTarget) != null))
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "Projectile HandleTracer: m_TracerTarget ViewID: " + NetworkView.Get(m_TracerTarget).viewID.ToString() + " m_TracerTarget: " + m_TracerTarget.ToString());
                }
                else if (m_Owner)
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "Projectile HandleTracer: m_TracerTarget: " + m_TracerTarget.ToString());
                }
            }
            // Calculate desired vector
            Vector3 vLine = transform.position - m_LastPosition;
            if (m_Debug)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "vLine.sqrMagnitude: " + vLine.sqrMagnitude.ToString());
            }
            // No movement yet means there is no direction to test.
            if (vLine.sqrMagnitude == 0)
            {
                return; // no movement
            }

            Vector3 targetPos = m_TracerTarget.transform.position;
            if (m_TracerTarget.collider)
            {
                targetPos = m_TracerTarget.collider.bounds.center;
            }

            // transform to sphere local space
            Vector3 vLineLocalStart = m_LastPosition - targetPos;
            vLine = transform.position - targetPos - vLineLocalStart;
            //
            Vector3 iPoint = Vector3.zero;
            float fVal = PhysicsExtension.RaySphereIntersection(vLineLocalStart, vLine.normalized, 0.5f, out iPoint);
            if (fVal >= 0 && fVal < vLine.magnitude)
            {
                if (m_Debug)
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "PhysicsExt.RaySphereIntersection returned fVal: " + fVal.ToString());
                }

                m_CurrentSpeed = 0;
                m_Acceleration = 0;
                m_MaxSpeed = 0;
                m_Life = 0;
                if (m_Debug)
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "impact");
                }
            }
        }
	}
    /// <summary>
    /// Moves a Parabolic shot during the physics step, then sweeps the step for hits with
    /// HandleStraightLine. With m_UseVelocity, it integrates m_Velocity with a downward pull and
    /// faces the motion. Otherwise it moves along m_LastDirection at the current speed and bends
    /// that heading downward by m_ParabolicFallFactor each step.
    /// </summary>
    private void HandleParabolic()
	{
        if (m_Debug)
        {
            if (m_Owner && (NetworkView.Get(m_Owner) != null))
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile HandleTracer: Owner ViewID: " + NetworkView.Get(m_Owner).viewID.ToString() + " m_Owner: " + m_Owner.ToString());
            }
            else if (m_Owner)
            {
                Logger.Info(GameLog.GAME_COMPONENTS, "Projectile HandleTracer: m_Owner: " + m_Owner.ToString());
            }
            Logger.Info(GameLog.GAME_COMPONENTS, "Projectile HandleTracer: m_ParabolicFlightAligned: " + m_ParabolicFlightAligned.ToString());
        }
		
		if( m_UseVelocity == true )
		{
			m_LastPosition = transform.position;
			// Velocity integration. With a fall factor of 0.1 and a 0.02 s step, the downward
			// speed grows by 0.002 per step.
			m_Velocity = m_Velocity + (m_ParabolicFallFactor * Vector3.down) * Time.deltaTime;
			transform.position = transform.position + (m_Velocity * Time.deltaTime);
			transform.rotation = (transform.position - m_LastPosition).AlignToDir();
			if (m_Debug)
			{
				Logger.Info(GameLog.GAME_COMPONENTS, "m_Velocity: " + m_Velocity.ToString() + "(" + m_Velocity.magnitude + ") position: " + transform.position.ToString() + " rotation: " + transform.rotation.ToString());
			}
		}
		else
		{
			// Aligned case: the heading is the transform rotation, tilted each step toward the
			// direction the velocity would take including the fall term. At speed 10 with a fall
			// factor of 0.1, the aim vector is (0, -0.1, 10) in heading space, so each step tilts
			// it slightly downward.
			if( m_ParabolicFlightAligned )
			{
				m_LastPosition = transform.position;
				m_LastDirection = transform.rotation;
				
				// Update current speed
				m_CurrentSpeed = Mathf.Min(m_CurrentSpeed + m_Acceleration * Time.deltaTime, m_MaxSpeed);
				
				Vector3 velocity = (m_LastDirection * (Vector3.forward * m_CurrentSpeed)) + (Vector3.down * m_ParabolicFallFactor);
				Vector3 aimPoint = transform.position + velocity * Time.deltaTime;
				Vector3 direction = ( aimPoint - m_LastPosition );
				Quaternion deltaTo = direction.AlignToDir();
				transform.rotation = deltaTo;
				
				// Position moves along the old heading without the fall term; the drop comes only
				// from the turned rotation on later steps.
				velocity = (m_LastDirection * (Vector3.forward * m_CurrentSpeed)) ;
				transform.position = transform.position + velocity * Time.deltaTime;
                if (m_Debug)
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "m_CurrentSpeed: " + m_CurrentSpeed.ToString() + " position: " + transform.position.ToString() + " rotation: " + transform.rotation.ToString());
                }
			}
			else
			{
				// Non-aligned case: the transform rotation spins freely for looks, while
				// m_LastDirection carries the flight heading and is tilted by the same fall term.
				m_LastPosition = transform.position;
				
				// Update current speed
				m_CurrentSpeed = Mathf.Min(m_CurrentSpeed + m_Acceleration * Time.deltaTime, m_MaxSpeed);
				
				Vector3 velocity = (m_LastDirection * (Vector3.forward * m_CurrentSpeed)) + (Vector3.down * m_ParabolicFallFactor);
				Vector3 aimPoint = transform.position + velocity * Time.deltaTime;
				
				velocity = (m_LastDirection * (Vector3.forward * m_CurrentSpeed));
				transform.position = transform.position + velocity * Time.deltaTime;
				
				// rotate mesh not collider
				Quaternion modifier = Quaternion.Euler(m_ParabolicProjectileRotation * Time.deltaTime);
				transform.rotation *= modifier;
				
				Vector3 direction = ( aimPoint - m_LastPosition );
				Quaternion deltaTo = direction.AlignToDir();
				m_LastDirection = deltaTo;
                if (m_Debug)
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "m_CurrentSpeed: " + m_CurrentSpeed.ToString() + " position: " + transform.position.ToString() + " rotation: " + transform.rotation.ToString());
                }
			}
		}
		// Sweeps the segment from m_LastPosition, set at the top of this step, to the new
		// position.
		HandleStraightLine();
	}
	/// <summary>
	/// Keeps a FollowTerrain shot above the ground. It raycasts 5 m down from a point 1.25 m ahead,
	/// ignoring the masked weapon and player layers. On a hit it sets the height to 1.15 m above
	/// the ground and faces along the surface; on a miss it drops 0.25 m per step. Forward motion
	/// still comes from LateUpdate.
	/// </summary>
	private void HandleFollowTerrain()
	{
		Vector3 moveTo = transform.position;
		
		RaycastHit hitInfo;
		if (Physics.Raycast(transform.position + transform.forward * 1.25f, -Vector3.up, out hitInfo, 5.0f, m_ProjectileLayerMask ))
		{
			moveTo.y = hitInfo.point.y + 1.15f;
			// Crossing the shot's right axis with the ground normal gives a heading along the
			// slope. A zero result, with right parallel to the normal, leaves the rotation
			// unchanged.
			Vector3 normalToCross = Vector3.Cross(gameObject.transform.right, hitInfo.normal);
			if (normalToCross != Vector3.zero)
			{
				rigidbody.MoveRotation(Quaternion.LookRotation(normalToCross));
			}
		} else
		{
			moveTo.y -= 0.25f;
		}
		// Moves through the rigidbody so physics sees the new position, then sweeps the segment
		// for hits.
		rigidbody.MovePosition(moveTo);
		HandleStraightLine();
	}
	
    /// <summary>
    /// Ends a shot without killing its particles. The first call stops child VisualEffects, hides
    /// mesh and skinned renderers not tagged ZombieVFX, and sets m_WaitingToDestroy. LateUpdate
    /// then destroys the object once no VisualEffect is found. Later calls only perform that same
    /// check.
    /// </summary>
    void ShutdownParticlesAndDestroy()
    {
        if (m_WaitingToDestroy == false)
        {
            // Can't destory emitter directly as this will murder any currently existing particles :)
            // Just shut it off then destory later on.
            VisualEffect[] vfx = GetComponentsInChildren<VisualEffect>();
            foreach (VisualEffect v in vfx)
            {
                v.Stop(true, false);
            }

            MeshRenderer[] rs = GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < rs.Length; i++)
            {
                if (rs[i] != null)
                {
                    // Renderers tagged ZombieVFX stay visible while the object lingers.
                    if (rs[i].gameObject.tag != "ZombieVFX")
                        rs[i].enabled = false;
                }
            }
            SkinnedMeshRenderer[] sr = GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < sr.Length; ++i)
            {
                if (sr[i] != null)
                {
                    if (sr[i].gameObject.tag != "ZombieVFX")
                        sr[i].enabled = false;
                }
            }

            m_WaitingToDestroy = true;
        }
        else
        {
            VisualEffect[] vfx = GetComponentsInChildren<VisualEffect>();
            if (vfx.Length == 0)
                Destroy(gameObject);
        }
    }

    /// <summary>
    /// Caches the target's health component for CheckTargetValidity. It then registers this shot
    /// with the target's PlayerControl, found in children, or otherwise with an NPCClient found in
    /// parents or children. It runs only for shots still Homing after Start's demotion check.
    /// </summary>
    void RegisterHomingWithTarget()
    {
        if (m_Type == Type.Homing)
        {
            // can't log stuff before this check because variables may have not been initialized by other code
            if (m_HomingInfo == null || m_HomingInfo.m_Target == null)
            {
                Logger.Error(GameLog.GAME_COMPONENTS, "Projectile RegisterHomingWithTarget - homing info is null or target is null");
                m_Type = Type.StraightLine;
            }

            HealthComponent characterHealth = m_HomingInfo.m_Target.GetComponentInChildren<HealthComponent>();
            if (characterHealth)
            {
                m_HomingTargetHealth = characterHealth;
            }

            PlayerControl player = m_HomingInfo.m_Target.GetComponentInChildren<PlayerControl>();

            if (player)
            {
                player.RegisterHomingProjectile(this);
            }
            else
            {
                NPCClient npc = m_HomingInfo.m_Target.GetComponentInParentsOrChildren <NPCClient>();

                if (npc)
                {
                    npc.RegisterHomingProjectile(this);
                }
                else
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "Projectile RegisterHomingWithTarget - unable to get player component to register projectile");
                }

            }
        }
    }

    /// <summary>
    /// Mirror of RegisterHomingWithTarget, called from OnDestroy. It runs only while m_Type is
    /// still Homing, so a shot switched to StraightLine earlier does not reach either Unregister
    /// call here.
    /// </summary>
    void ClearHomingWithTarget()
    {
        if (m_Type == Type.Homing)
        {
            // can't log stuff before this check because variables may have not been initialized by other code
            if (m_HomingInfo == null || m_HomingInfo.m_Target == null)
            {
                return;
            }

            PlayerControl player = m_HomingInfo.m_Target.GetComponentInChildren<PlayerControl>();

            if (player)
            {
                player.UnregisterHomingProjectile(this);
            }
            else
            {
                NPCClient npc = m_HomingInfo.m_Target.GetComponentInParentsOrChildren<NPCClient>();

                if (npc)
                {
                    npc.UnregisterHomingProjectile(this);
                }
                else
                {
                    Logger.Info(GameLog.GAME_COMPONENTS, "Projectile RegisterHomingWithTarget - unable to get player component to register projectile");
                }

            }
        }
    }

    /// <summary>
    /// Public way to stop homing. The next LateUpdate uses HandleStraightLine and keeps the current
    /// heading.
    /// </summary>
    public void ClearHoming()
    {
        if (m_Type == Type.Homing)
        {
            m_Type = Type.StraightLine;
        }
    }
}
