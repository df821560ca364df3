/*
 * Picks the player's combat, cone, group and interaction targets every frame and keeps hard-lock
 * and critical-chance state for the equipped weapon. Update rebuilds m_TargetableObjects from
 * objects tagged "TargetBox" and moves the critical chance toward its cap. LateUpdate then uses
 * that same list: it chooses the most viable target, keeps or drops the lock on the current
 * target, gathers cone targets and derives the lock-on factor. When there is no combat target, it
 * picks the nearest interactable object instead and drives interaction requests and on-screen
 * notifications. HandleWeaponChange supplies m_CurrentTargetingData; while that is null, the
 * weapon targeting, critical-chance and lock logic all do nothing.
 */
using Logging;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cone = CollisionCone;
using MathUtils = MathExtensions;

public class PlayerTargeting : MonoBehaviour
{
    /// <summary>
    /// Reason a candidate was rejected in GetMostViableTarget. Only the reason for the locked or
    /// previous target is stored in m_TargetLossType, and UpdateTargetLock uses it to decide
    /// whether the lock survives. AngleLimitX is assigned by the vertical (elevation) test and
    /// AngleLimitY by the horizontal one.
    /// </summary>
    public enum TargetLossType
    {
        None, Dead, OutOfRange, AngleLimitX, AngleLimitY, FailedRayCast, Cloaked, NotInReticule
    } 

    /// <summary>
    /// Grace period in seconds: UpdateTargetLock keeps a lock through most loss reasons until
    /// m_HardlockTimeout reaches this value. The debug lock circle also uses it as its largest
    /// radius.
    /// </summary>
    public const float DEFAULT_TARGET_HARDLOCK_TIMEOUT = 0.3f;

    /// <summary>
    /// GetMostViableTarget reads m_MaxAngles.x as the elevation limit and m_MaxAngles.y as the
    /// horizontal limit, plus the distance and angle weights and m_MustBeInReticule.
    /// HandleWeaponChange overwrites m_MaxAngles.y of this instance on every weapon change.
    /// </summary>
    public TargetScoring m_RangedTargetScoringNoLock    = new TargetScoring(new Vector2(50, 100),   0.0f, 1.0f, true);
    /// <summary>
    /// Used while a ranged lock is held. GetMostViableRangedTarget rewrites m_MustBeInReticule on
    /// this shared instance before every call.
    /// </summary>
    public TargetScoring m_RangedTargetScoringLocked    = new TargetScoring(new Vector2(100, 1000), 0.0f, 1.0f, true);
    /// <summary>
    /// Melee scoring used while not locked. The melee pair below is chosen instead of the ranged
    /// pair whenever the weapon reports melee.
    /// </summary>
    public TargetScoring m_MeleeTargetScoringNoLock     = new TargetScoring(new Vector2(1000, 75),  1.0f, 2.0f, false);
    public TargetScoring m_MeleeTargetScoringLocked     = new TargetScoring(new Vector2(1000, 1000),1.0f, 2.0f, false);
    public float MELEE_TARGET_ANGLE_MAX                 = 75;
    /// <summary>
    /// Angle and distance weights that GetMostViableGroupTarget reuses to score nearby friendly
    /// players.
    /// </summary>
    public float MELEE_TARGET_ANGLE_SCORE               = 1.0f;
    public float MELEE_TARGET_DISTANCE_SCORE            = 2.0f;
    /// <summary>
    /// Extra raycast reach added when trying to reacquire a cached previous target after line of
    /// sight was lost.
    /// </summary>
    public float PREVIOUS_TARGET_LOS_RANGE              = 50f;
    /// <summary>
    /// Limits for group targeting: a player must be within this range, and within this many degrees
    /// of camera yaw horizontally.
    /// </summary>
    public float MAX_GROUPING_RANGE                     = 25;
    public float MAX_GROUPING_YANGLE                    = 20;

    /// <summary>
    /// Highlight colours for the group target: m_groupColorMember when the local player is grouped
    /// with it, otherwise the default.
    /// </summary>
    public Color m_GroupColorDefault = Color.white;
    public Color m_groupColorMember = new Color(0, 0.75f, 0.84f);

    /// <summary>
    /// Half-size of the reticule in viewport units. The reticule rect is a square centred on (0.5,
    /// 0.5) whose side is twice this value.
    /// </summary>
    public float m_RobotReticuleSize                    = 0.15f;
    public float m_VehicleReticuleSize                  = 1.0f;
    /// <summary>
    /// One cone object is reused for two tests: the vehicle horizontal-angle test in
    /// GetMostViableTarget and the cone-weapon test in UpdateConeTargets. Each caller calls Set
    /// before testing.
    /// </summary>
    private Cone m_TargetingCone;
    public bool m_DEBUG_LongRange = false;        

    /// <summary>
    /// Height added to transform.position to get the origin used for distances, angles and raycasts
    /// in GetMostViableTarget.
    /// </summary>
    public float m_TargetAcquisitionYOffset;

    private Rect m_ReticuleRect = new Rect();

    /// <summary>
    /// Targeting parameters of the equipped weapon. Null means no weapon targeting, and most of
    /// Update and UpdateTargetLock exit early.
    /// </summary>
    private TargetingData m_CurrentTargetingData;
    /// <summary>
    /// One-shot flag: UpdateTargetLock reads it once and clears it at the start of the next call.
    /// </summary>
    private bool m_ReinstatePreEnergonShieldTarget = false;

    /// <summary>
    /// Target remembered after a lock is lost or a weapon is swapped, so holding hard-lock can
    /// reacquire that object and only that object.
    /// </summary>
    private PreviousTargetInfo m_PreviousTargetInfo = new PreviousTargetInfo();

    public bool ReinstatePreEnergonShieldTarget()
    {
        return m_ReinstatePreEnergonShieldTarget;
    }

    public void SetReinstatePreEnergonShieldTarget()
    {
        m_ReinstatePreEnergonShieldTarget = true;
    }

    // Public Interface
    public TargetInfo	    m_CurrentTarget;
    /// <summary>
    /// Best candidate chosen this frame. UpdateTargetLock copies it into m_CurrentTarget when
    /// acquisition is allowed, and GetMostViableGroupTarget reuses it for friendly players.
    /// </summary>
    public TargetInfo       m_MostViableTarget;
    /// <summary>
    /// Nearest usable interactable, filled by GetMostViableInteractTarget only on frames without a
    /// combat target.
    /// </summary>
    public TargetInfo       m_MostViableInteractTarget;

    public bool HasAcquiredTarget()
    {
        return m_HasAcquiredTarget;
    }

    public float LockOnTime()
    {
        return m_LockOnTime;
    }

    /// <summary>
    /// Ratio of lock time to the weapon's required lock time, clamped to 0..1 and recomputed in
    /// LateUpdate.
    /// </summary>
    public float LockOnFactor()
    {
        return m_LockOnFactor;
    }

    public Rect GetReticuleRect()
    {
        return m_ReticuleRect;
    }

    // Private
    private WeaponControlClient m_WeaponControl;
    private PlayerControlClient m_PlayerControlClient;
    private PlayerInterface m_PlayerInterface;
    private GroupingUserClient groupingUser;

    /// <summary>
    /// Camera object whose yaw is the reference for group and interaction angles. Combat targeting
    /// uses the bot root yaw instead.
    /// </summary>
    private GameObject m_Camera;
    TargetLossType m_TargetLossType;

    /// <summary>
    /// True until lock time reaches the weapon's full lock-on time. After that, NotInReticule no
    /// longer breaks the lock.
    /// </summary>
    bool m_CanLoseTargetLock;
    /// <summary>
    /// When false, a held hard-lock may only acquire the cached previous target. Update sets it
    /// back to true whenever hard-lock is released.
    /// </summary>
    bool m_CanAcquireNewTarget;
    bool m_HasAcquiredTarget;
    bool m_HasTargetLocked;

    /// <summary>
    /// Current reticule half-size, chosen per weapon in HandleWeaponChange. It is zero until the
    /// first weapon change.
    /// </summary>
    float m_ReticuleHeight;
    /// <summary>
    /// Soft critical chance that moves toward a cap at the grow or loss rate. m_CriticalBonus is
    /// added on top once a hard lock completes.
    /// </summary>
    float m_CriticalChance;
    float m_CriticalChanceGrowthRate;
    float m_CriticalChanceLossRate;
    float m_CriticalBonus;
    /// <summary>
    /// Seconds spent in a lock-breaking state during the current lock, capped at 1 and reset when
    /// the target is clean again.
    /// </summary>
    float m_HardlockTimeout;
    float m_LockOnTime;
    float m_LockOnFactor;

    /// <summary>
    /// Debug switches: a nonzero value enables the critical bars and the reticule/lock radii drawn
    /// in LateUpdate.
    /// </summary>
    int m_ShowCriticalBars;
    int m_ShowDebugRadii;

    Faction m_Faction;

    /// <summary>
    /// Muzzle position and weapon direction are written from outside through the MuzzlePosition and
    /// WeaponDirection properties. Only the cone tests read them.
    /// </summary>
    private Vector3 m_MuzzlePosition;
    private Vector3 m_WeaponDirection;
    /// <summary>
    /// Optional component. When it is absent, every raycast check below is treated as passing.
    /// </summary>
    private MultiPointRaycast m_MultiPointRaycast;

    /// <summary>
    /// Turns off the highlights of the current target and all cone targets, forgets the current
    /// target and resets lock time. It leaves m_MostViableTarget and m_PreviousTargetInfo
    /// untouched.
    /// </summary>
    public void ClearCurrentTarget()
    {
        if (m_CurrentTarget.Highlight() != null)
        {
            m_CurrentTarget.Highlight().ConstantOff();
        }

        m_CurrentTarget.m_TargetableObject = null;

        // Resetting m_CanLoseTargetLock lets the next lock be broken by leaving the reticule
        // again.
        m_HasAcquiredTarget = false;
        m_CanLoseTargetLock  = true;
        m_LockOnTime = 0.0f;

        // The list is only created in Start, so a call made before Start must skip it.
        if (null != m_ConeTargetList)
        {
            for (int i = m_ConeTargetList.Count - 1; i >= 0; --i)
            {
                if (m_ConeTargetList[i].Highlight())
                {
                    m_ConeTargetList[i].Highlight().ConstantOff();
                }
            }
            m_ConeTargetList.Clear();
        }
    }

    /// <summary>
    /// Decides whether a weapon swap keeps the current target, then loads the new targeting data,
    /// critical rates and reticule size. The target is kept in three cases: a pre-shield target is
    /// waiting to be reinstated; two consecutive non-sniper weapons share the same healing state;
    /// or there is no weapon data while a completed lock is held and the shield is active.
    /// </summary>
    public void HandleWeaponChange(WeaponData previousWeaponData, ModuleEffect.DamageType currentWeaponDamageType)
    {
        m_CanAcquireNewTarget = true;

        if (m_ReinstatePreEnergonShieldTarget && m_PreviousTargetInfo.m_GameObject != null)
        {
            // we don't want to acquire a new target, we want to reinstate the previous one
            m_CanAcquireNewTarget = false;
        }
        else if (previousWeaponData != null)
        {
            // The weapon control's own previous weapon is compared with previousWeaponData. A
            // change between healing and damage always allows a new target.
            WeaponData oldWeaponData = m_WeaponControl.m_PreviousWeaponData;

            if (oldWeaponData != null)
            {                
                if (!oldWeaponData.IsSniperRifle() && !previousWeaponData.IsSniperRifle())
                {
                    // The module index of the weapon control is used to index the old weapon's
                    // primary modules, so it must be in range for that weapon.
                    bool prevWeaponHealing = (oldWeaponData.m_PrimaryModuleData[m_WeaponControl.m_CurrentModuleIndex].m_DamageType == ModuleEffect.DamageType.Healing);
                    bool healingWeapon = (currentWeaponDamageType == ModuleEffect.DamageType.Healing);

                    if (prevWeaponHealing == healingWeapon)
                    {
                        m_CanAcquireNewTarget = false;
                    }
                }
            }
        }
        else if(!m_CanLoseTargetLock) // if the target is locked but we don't have weapons
        {
            if (m_PlayerControlClient.CurrentShieldState() == PlayerControlClient.ShieldState.Active)
            {
                m_CanAcquireNewTarget = false;
            }
        }

        // The targeting data comes from previousWeaponData; a null argument leaves targeting
        // disabled after the target bookkeeping below.
        m_CurrentTargetingData = previousWeaponData ? previousWeaponData.m_TargetingData : null;
        m_HealingWeapon = false;
        
        // Allowing a new target also discards any cached previous target. Otherwise the current
        // target is cached so it can be reacquired if line of sight drops.
        if (m_CanAcquireNewTarget)
        {
            ClearCurrentTarget();
            m_PreviousTargetInfo.m_GameObject = null;
        }
        else if(m_CurrentTarget.Object() != null)
        {	// cache previous target info incase the player loses line of sight
            m_PreviousTargetInfo.SetTarget(m_CurrentTarget.m_TargetableObject.m_Object, m_CurrentTarget.m_TargetableObject.m_HealthComponent, m_CurrentTarget.m_TargetableObject.m_CharacterController);
        }

        if (m_CurrentTargetingData == null)
        {
            return;
        }

        if (currentWeaponDamageType == ModuleEffect.DamageType.Healing)
        {
            m_HealingWeapon = true;
        }
        
        m_CriticalChance            = m_CurrentTargetingData.m_BaseCriticalChance;
        // Rates per second between base and max soft chance. For example, base 0.1, max 0.5 and
        // growth time 2 give 0.2 per second; a loss time of 4 gives 0.1 per second.
        m_CriticalChanceGrowthRate  = (m_CurrentTargetingData.m_MaxSoftCriticalChance - m_CurrentTargetingData.m_BaseCriticalChance) / m_CurrentTargetingData.m_CriticalChanceGrowthTime;
        m_CriticalChanceLossRate    = (m_CurrentTargetingData.m_MaxSoftCriticalChance - m_CurrentTargetingData.m_BaseCriticalChance) / m_CurrentTargetingData.m_CriticalChanceLossTime;
        m_CriticalBonus             = 0.0f;

        if (m_MostViableTarget.Highlight() != null)
        {
            m_MostViableTarget.Highlight().ConstantOff();
        }

        // Vehicle weapons get a horizontal limit of the vehicle's weapon rotation plus half the
        // cone angle for cone weapons, clamped to 0.1..89. For example, 30 + 20*0.5 = 40 degrees.
        // Robot weapons use a flat 100 degrees.
        if (m_WeaponControl.IsVehicleWeapon())
        {
            m_RangedTargetScoringNoLock.m_MaxAngles.y = m_PlayerInterface.GetBotData().m_VehicleData.m_WeaponHorizontalRotation;
            if(m_CurrentTargetingData.m_Type == TargetingData.TargetingType.Cone)
            {
                m_RangedTargetScoringNoLock.m_MaxAngles.y += m_CurrentTargetingData.m_ConeAngle * 0.5f;
            }
            m_RangedTargetScoringNoLock.m_MaxAngles.y = Mathf.Clamp(m_RangedTargetScoringNoLock.m_MaxAngles.y, 0.1f, 89.0f);
            m_ReticuleHeight = m_VehicleReticuleSize;
        }
        else
        {
            m_RangedTargetScoringNoLock.m_MaxAngles.y = 100.0f;
            m_ReticuleHeight = m_RobotReticuleSize;

            
        }
        // With a half-size of 0.15, the rect is x = y = 0.35 and width = height = 0.3, centred on
        // the screen.
        m_ReticuleRect.Set(0.5f - m_ReticuleHeight,
                            0.5f - m_ReticuleHeight,
                            m_ReticuleHeight * 2,
                            m_ReticuleHeight * 2);

    }

	// Use this for initialization
	void Start () 
    {
        // Sibling components are fetched once here. The update methods use them without null
        // checks, so they must exist on the same object.
        m_PlayerControlClient   = GetComponent<PlayerControlClient>();
        m_WeaponControl         = GetComponent<WeaponControlClient>();

        m_PlayerInterface       = GetComponent<PlayerInterface>();

        groupingUser            = IGameUI.GetGroupingUser();

        m_Camera = null;

        // Falls back to a tag search when Camera.main is not available.
        if( Camera.main)
        {
            m_Camera = Camera.main.gameObject;
        }
        else
        {
            m_Camera = GameObject.FindGameObjectWithTag( "MainCamera");
        }

        // Cache Faction
        m_Faction = FactionProvider.GetFaction(this.gameObject);

        // Both targets start empty at the viewport centre (0.5, 0.5), the position used throughout
        // to mean "no target".
        m_CurrentTarget.m_TargetableObject = m_MostViableTarget.m_TargetableObject = null;
        m_CurrentTarget.WorldPosition = m_MostViableTarget.WorldPosition = Vector3.zero;
        m_CurrentTarget.ScreenPosition = m_MostViableTarget.ScreenPosition = new Vector2(0.5f, 0.5f);
        m_CurrentTarget.DistanceToTarget = 0f;

        // A zero half-size gives a zero-area rect at the screen centre until HandleWeaponChange
        // sets a real size.
        m_ReticuleHeight = 0;
        m_ReticuleRect = new Rect(0.5f - m_ReticuleHeight, 0.5f - m_ReticuleHeight, m_ReticuleHeight * 2f, m_ReticuleHeight * 2f);

        m_CriticalChance            = 0;
        m_CriticalChanceGrowthRate  = 0;
        m_CriticalChanceLossRate    = 0;
        m_CriticalBonus             = 0;
        
        m_CanAcquireNewTarget   = false;
        m_HasAcquiredTarget     = false;
        m_HasTargetLocked       = false;

        m_ShowCriticalBars      = 0;
        m_ShowDebugRadii        = 0;

        // Created here, so NumConeTargets and the other accessors return empty results before
        // Start.
        m_ConeTargetList            = new List<TargetInfo>();

        m_MuzzlePosition            = Vector3.zero;
        m_WeaponDirection           = Vector3.zero;

        m_LockOnTime            = 0;
        m_LockOnFactor          = 0;

        m_MultiPointRaycast     = GetComponent<MultiPointRaycast>();
        if(m_MultiPointRaycast == null)
        {
            Logger.Error( GameLog.PLAYER, "PlayerTargeting unable to find MultiPointRaycast component");
        }        
        
         // Placeholder cone values. Every use calls Set with the real muzzle, direction, angle and
         // range first.
         Vector3 dir     = new Vector3(0f, 0f, 1f);
         float arc       = 5f;
         float length    = 10f;

        m_TargetingCone = new Cone(Vector3.zero, dir, arc, length);
    }

    /// <summary>
    /// Rebuilt at the start of every Update. Every target search in LateUpdate walks this list.
    /// </summary>
    List<TargetableObject>    m_TargetableObjects = new List<TargetableObject>();
    /// <summary>
    /// Wraps each "TargetBox"-tagged object and keeps only those whose TargetHandler exists and is
    /// enabled.
    /// </summary>
    void GenerateTargetableObjectList()
    {
        m_TargetableObjects.Clear();

        GameObject[] targetObjects = GameObject.FindGameObjectsWithTag("TargetBox") as GameObject[];
        int count = targetObjects.Length;

        for (int i = 0; i < count; i++)
        {
            TargetableObject newObject = new TargetableObject(targetObjects[i]);

            if (newObject.m_TargetHandler && newObject.m_TargetHandler.enabled)
            {
                m_TargetableObjects.Add(newObject);
            }
        }
    }

    /// <summary>
    /// Returns the live list, which is cleared and refilled every Update.
    /// </summary>
    public List<TargetableObject> GetTargetableObjectList()
    {
        return m_TargetableObjects;
    }

    /// <summary>
    /// Refreshes the candidate list, then moves the critical chance toward its cap and grants the
    /// hard-lock bonus once the lock is complete.
    /// </summary>
    void Update()
    {
        GenerateTargetableObjectList();


		// Helps clear out the target hard lock in case of some weird code calling hardlocks off
		// outside of the update loop early on when the player is first starting.
		// This only happens if the code isn't checking for a local player.
		if( m_WeaponControl.IsHardLocking() == false ) 
		{
			// While hard-lock is not held, any target may be acquired and the cached previous
			// target is dropped.
			m_CanAcquireNewTarget   = true;                
			m_PreviousTargetInfo.m_GameObject = null;
		}

        if (m_CurrentTargetingData == null)
        {
            return;
        }

        // The cap rises to the max soft chance only with a current target and a ready weapon.
        // Otherwise the chance decays back to base.
        float criticalChanceMax = m_CurrentTargetingData.m_BaseCriticalChance;
        if (m_CurrentTarget.Object() != null && m_WeaponControl.IsWeaponReady())
        {
            criticalChanceMax = m_CurrentTargetingData.m_MaxSoftCriticalChance;
        }

        if (m_CriticalChance < criticalChanceMax)
        {
            // Growth never overshoots the cap. For example, 0.1 + 0.2/s * 0.5 s = 0.2.
            m_CriticalChance = Mathf.Min(m_CriticalChance + (m_CriticalChanceGrowthRate * Time.deltaTime), criticalChanceMax);
        }
        else if (m_CriticalChance > criticalChanceMax)
        {
            m_CriticalChance = Mathf.Max(m_CriticalChance - (m_CriticalChanceLossRate * Time.deltaTime), criticalChanceMax);
        }

        m_CriticalBonus = 0.0f;
        // The bonus applies only after lock time reaches the full lock-on time while hard-lock is
        // still held. It is reset to zero every frame first.
        if (m_CurrentTarget.Object() != null && HasAcquiredTarget() && m_WeaponControl.IsHardLocking())
        {			
            if( m_LockOnTime >= m_CurrentTargetingData.m_TimeBasedLockOnTime )
            {
                m_CriticalBonus = m_CurrentTargetingData.m_HardLockCriticalChanceBonus;
            }
        }
    }

    /// <summary>
    /// Finds the nearest interactable and its most suitable ContextTrigger. Interaction requires
    /// both the trigger's permission and the handler's interact distance, and the result drives the
    /// highlight, notification and start/stop requests. LateUpdate calls this only when there is
    /// neither a viable nor a current combat target.
    /// </summary>
    private void UpdateInteractionState()
    {
        bool no_interact_target = !GetMostViableInteractTarget();
        if (no_interact_target)
        {
            // The notification is hidden only if this code had shown one.
            if (m_displayText != null)
            {
                IGameUI.HideSecondaryNotification();
            }
            m_displayText = null;
            return;
        }

        GameObject interact_target = m_MostViableInteractTarget.TargetHandler().GetParentOrSelf();
        ContextTrigger m_ct = ContextTrigger.FindMostSuitableTriggerComponent(interact_target);
        if (m_ct == null)
        {
            Logger.Error(GameLog.PLAYER, "Failed to find a Context Trigger to interact with on: " + interact_target);
            return;
        }

        TargetHandler th = m_MostViableInteractTarget.m_TargetableObject.m_TargetHandler;

        // CanInteract may fill cost_text with a message even when it refuses.
        LocalisedString cost_text = null;
        bool using_interactable_distance = th.CanInteract(m_MostViableInteractTarget.DistanceToTarget);
        bool can_interact = m_ct.CanInteract(this.gameObject, out cost_text) && using_interactable_distance;

        UpdateInteractHighlight(th, can_interact);
        UpdateInteractUI(can_interact, cost_text, using_interactable_distance, m_ct);
        UpdateInteract(can_interact, m_ct);
    }

    /// <summary>
    /// Edge flag so RequestInteract is sent once per hard-lock press and InteractStop once on
    /// release.
    /// </summary>
    bool m_isInteracting = false;
    private void UpdateInteract(bool can_interact, ContextTrigger m_ct)
    {
        // Losing the ability to interact only clears the flag. InteractStop is sent only from the
        // release branch below.
        if (!can_interact)
        {
            m_isInteracting = false;
            return;
        }

        // The hard-lock input doubles as the interact button.
        if (m_WeaponControl.IsHardLocking())
        {
            if (!m_isInteracting)
            {
                m_ct.RequestInteract(this.gameObject);
                m_isInteracting = true;
            }
        }
        else if (m_isInteracting)
        {
            m_isInteracting = false;
            m_ct.InteractStop(this.gameObject);
        }
    }

    private void UpdateInteractHighlight(TargetHandler th, bool can_interact)
    {
        HighlightableObject th_highlight = m_MostViableInteractTarget.Highlight();
        if (th_highlight == null)
        {
            Logger.ErrorConcat(GameLog.PLAYER, "Failed to get highlight on: ", m_MostViableInteractTarget.Object());
            return;
        }

        // The colour comes from the handler's range info for the current distance: the interact
        // colour or the failed colour.
        TargetRangeInfo target_info = th.GetTargetRangeInfo(m_MostViableInteractTarget.DistanceToTarget);
        Color m_hColour = can_interact ? target_info.m_InteractColour : target_info.m_InteractFailedColour;

        th_highlight.ConstantOn(m_hColour);
    }

    /// <summary>
    /// Last notification shown, kept so the same message is not re-sent every frame.
    /// </summary>
    LocalisedString m_displayText = null;
    private void DisplayInteractMessage(LocalisedString message)
    {
        if (message == null)
        {
            IGameUI.HideSecondaryNotification();
            m_displayText = null;
            return;
        }

        // Messages are compared by their string text, so a new object with the same text is not
        // re-sent.
        if (m_displayText == null || (message != null && m_displayText.ToString() != message.ToString()))
        {
            IGameUI.SecondaryNotification(message, true, 0);
            m_displayText = message;
        }
    }

    private void UpdateInteractUI(bool can_interact, LocalisedString cost_text, bool using_interactable_distance, ContextTrigger m_ct)
    {
        if (!can_interact)
        {
            // When in range but refused, the refusal or cost text is shown if there is one;
            // otherwise the notification is hidden.
            if (using_interactable_distance && cost_text != null)
            {
                DisplayInteractMessage(cost_text);
            }
            else
            {
                IGameUI.HideSecondaryNotification();
                m_displayText = null;
            }
        }
        else
        {
            // When interaction is allowed, the trigger's cost text is shown if present. If there
            // is none, only the cached text is forgotten and any visible notification is left in
            // place.
            LocalisedString text = m_ct.GetCostText();
            if (text != null)
            {
                DisplayInteractMessage(text);
            }
            else
            {
                m_displayText = null;
            }
        }
    }

    /// <summary>
    /// Extra targets inside a cone weapon's cone, excluding the current target. It is rebuilt each
    /// LateUpdate for cone weapons and read through NumConeTargets, ConeTarget and
    /// ConeTargetWorldPosition.
    /// </summary>
    List<TargetInfo>    m_ConeTargetList;
    /// <summary>
    /// Set by HandleWeaponChange. It flips the faction filter so only same-faction targets are
    /// accepted, and it exempts invincible targets.
    /// </summary>
    private bool        m_HealingWeapon;

    /// <summary>
    /// Order matters: the lock update runs first on the list rebuilt in Update, cone targets are
    /// then gathered excluding the target just locked, and the lock factor is derived last. For
    /// example, 0.6 s of a 1.2 s lock gives 0.5.
    /// </summary>
    void LateUpdate()
    {
        UpdateTargetLock();

        if (m_CurrentTargetingData != null)
        {
            if (m_CurrentTargetingData.m_Type == TargetingData.TargetingType.Cone)
            {
                UpdateConeTargets();
            }

            m_LockOnFactor = Mathf.Clamp01(m_LockOnTime / m_CurrentTargetingData.m_TimeBasedLockOnTime);
        }
        // With no weapon targeting and not in a physics vehicle, the most viable target slot is
        // used for friendly players instead.
        if(m_CurrentTargetingData == null && !m_PlayerControlClient.IsPhysicsVehicle())
        {
            GetMostViableGroupTarget();
        }


        // A combat target takes priority: the interact target is dropped and its highlight turned
        // off, so interaction only runs when nothing is targeted.
        if(m_MostViableTarget.m_TargetableObject != null || m_CurrentTarget.m_TargetableObject != null)
        {
            if(m_MostViableInteractTarget.Highlight())
            {
                m_MostViableInteractTarget.Highlight().ConstantOff();
            }
            m_MostViableInteractTarget.m_TargetableObject = null;
    
            m_isInteracting = false;
        }
        else
        {
            UpdateInteractionState();
        }

        DEBUGDrawReticule();

        // Critical Chance Bar
        if (m_CurrentTargetingData != null && m_ShowCriticalBars != 0)
        {
            float barHeight         = 0.5f;
            float barLocationX      = 0.8f;
            float barWidth          = 0.05f;
            float reticalHeight     = 0.02f;
            float barWidthHalved    = barWidth * 0.5f;
            
            // Bar length is 0.5 times chance plus bonus. For example, a total of 0.4 fills 0.2 of
            // the viewport, drawn as 400 stacked lines.
            float value_to_display  = barHeight * (m_CriticalChance + m_CriticalBonus);
            
            float barLocX           = barLocationX + barWidthHalved * 0.5f;
            float barBaseY          = 0.75f;
            
            float numDivisions      = 400;
            
            for (int i = 0; i < numDivisions; i++)
            {                
                float yOffset = (value_to_display / numDivisions) * (float)i;
                Vector2 bar_start   = new Vector2(barLocX, barBaseY - yOffset);
                Vector2 bar_end     = new Vector2(barLocX + barWidthHalved, barBaseY - yOffset);
                
                DebugRender.DrawLine2D(bar_start, bar_end, Color.Lerp(Color.black, Color.white, (m_CriticalChance + m_CriticalBonus)));                
            }
            
            // The bonus is stacked as a magenta segment starting where the main bar ends.
            if (m_CriticalBonus > 0.0f)
            {
                float value_to_display2     = barHeight * m_CriticalBonus;                
                float barBaseY2             = barBaseY - value_to_display;
                
                numDivisions                = 150;
                
                for (int i = 0; i < numDivisions; i++)
                {                
                    float yOffset = (value_to_display2 / numDivisions) * (float)i;
                    Vector2 bar_start2  = new Vector2(barLocX, barBaseY2 - yOffset);
                    Vector2 bar_end2    = new Vector2(barLocX + barWidthHalved, barBaseY2 - yOffset);
                    
                    DebugRender.DrawLine2D(bar_start2, bar_end2, Color.magenta);                
                }
            }
            

            // Draw 1 hard Critical Chance Bar
            numDivisions = 50;

            // Green and red ticks mark the full-scale and zero ends of the bar.
            for (int i = 0; i < numDivisions; i++)
            {
                float yOffset = (reticalHeight / numDivisions) * (float)i;
                Vector2 line_start = new Vector2(barLocationX, barBaseY - barHeight - yOffset);
                Vector2 line_end = new Vector2(barLocationX + barWidth, barBaseY - barHeight - yOffset);

                DebugRender.DrawLine2D(line_start, line_end, Color.green);                

                Vector2 line_start2 = new Vector2(barLocationX, barBaseY + yOffset);
                Vector2 line_end2 = new Vector2(barLocationX + barWidth, barBaseY + yOffset);

                DebugRender.DrawLine2D(line_start2, line_end2, Color.red);                
            }
         }
    }

    /// <summary>
    /// Requests the crosshair from the UI every frame; the debug shapes below are drawn only when
    /// radii display is on.
    /// </summary>
    private void DEBUGDrawReticule()
    {
        // show the reticule
        EventDispatcher.instance.DispatchEvent(new UIShouldRenderCrosshairEvent(), true);

        if (m_CurrentTargetingData != null && m_ShowDebugRadii != 0)
        {            
            // PreviousTarget
            if (m_PreviousTargetInfo.m_GameObject != null)
            {
                DebugRender.DrawMarker3D( m_PreviousTargetInfo.m_GameObject.transform.position, 2.5f, Color.magenta);
            }
            
            // Target Lock-on
            if (m_LockOnTime > 0)
            {
                Color lockColour = Color.Lerp(Color.green, Color.red, m_LockOnFactor);
                
                // The circle shrinks as the lock completes: a factor of 0 gives a radius of 0.35
                // and a factor of 1 gives 0.05.
                float timeLeft = (1 - m_LockOnFactor) * DEFAULT_TARGET_HARDLOCK_TIMEOUT + 0.05f;
                DebugRender.DrawCircle2D( m_CurrentTarget.ScreenPosition, timeLeft, lockColour, false, 32, true);
                DebugRender.DrawCircle2D( m_CurrentTarget.ScreenPosition, timeLeft * 0.9f, lockColour, false, 32, true);
            }

            // Weapon Reticle
            DebugRender.DrawRect2D(m_ReticuleRect, Color.cyan, true);
        }
        
    }

    /// <summary>
    /// Locked targets glow green for healing weapons and red otherwise.
    /// </summary>
    private void HandleLockOnHighlight()
    {
        if (m_CurrentTarget.Highlight())
        {
            m_CurrentTarget.Highlight().ConstantOn();
            if( m_HealingWeapon)
            {
                m_CurrentTarget.Highlight().ConstantParams(Color.green);
            }
            else
            {
                m_CurrentTarget.Highlight().ConstantParams(Color.red);
            }
        }
    }
    /// <summary>
    /// Each frame, finds the most viable target with locked or unlocked scoring, then either keeps
    /// the existing hard lock (with a grace period) or drops it and acquires the new candidate.
    /// While hard-lock is held with acquisition blocked, only the cached previous target can be
    /// taken.
    /// </summary>
    private void UpdateTargetLock()
    {
        // The reinstate request is consumed here, even when there is no targeting data.
        bool shouldReinstatePreEnergonShieldTarget = m_ReinstatePreEnergonShieldTarget;
        m_ReinstatePreEnergonShieldTarget = false;

        if (m_CurrentTargetingData == null)
        {
            return;
        }

        m_TargetLossType    = TargetLossType.None;
        bool hadTargetLocked = m_HasTargetLocked;
        // A lock counts only if a target was already acquired, the weapon allows hard lock and
        // hard-lock is held.
        m_HasTargetLocked   = HasAcquiredTarget() && m_WeaponControl.AllowHardLock() && (m_WeaponControl.IsHardLocking() == true);
        if (m_WeaponControl.IsMeleeWeapon())
        {
            GetMostViableMeleeTarget(m_HasTargetLocked || shouldReinstatePreEnergonShieldTarget == true);
        }
        else
        {
            // A ranged lock must stay inside the reticule only until lock-on completes. The factor
            // used here is the previous frame's.
            GetMostViableRangedTarget(m_HasTargetLocked || shouldReinstatePreEnergonShieldTarget == true, LockOnFactor() < 1.0f);
        }
        
        if (m_HasTargetLocked)
        {
            // A dead target, or one cleared by GetMostViableTarget, skips the keep logic and falls
            // through to clearing.
            if (m_TargetLossType != TargetLossType.Dead && m_CurrentTarget.Object() != null)
            {
                // AngleLimitY is not a breaking reason, and NotInReticule breaks only while the
                // lock is incomplete.
                bool shouldLoseTargetLock = (m_TargetLossType == TargetLossType.NotInReticule && m_CanLoseTargetLock) ||
                    (m_TargetLossType == TargetLossType.OutOfRange ||
                    m_TargetLossType == TargetLossType.AngleLimitX ||
                    m_TargetLossType == TargetLossType.FailedRayCast) ||
                    m_TargetLossType == TargetLossType.Cloaked;

                // allowing a grace period before we lose the target.

                if (shouldLoseTargetLock && m_TargetLossType != TargetLossType.Cloaked)
                {
                    m_HardlockTimeout = Mathf.Min(m_HardlockTimeout + Time.deltaTime, 1);

                    if (m_HardlockTimeout < DEFAULT_TARGET_HARDLOCK_TIMEOUT)
                    {
                        shouldLoseTargetLock = false;
                    }
                }
                else
                {
                    m_HardlockTimeout = 0;
                }

                if (shouldLoseTargetLock == false)
                {
                    // Lock time is capped at the full lock-on time. Reaching it makes the lock
                    // unbreakable by the reticule and reports WeaponLockOn every frame.
                    m_LockOnTime = Mathf.Min(m_LockOnTime + Time.deltaTime, m_CurrentTargetingData.m_TimeBasedLockOnTime);
                    m_CanLoseTargetLock = m_LockOnTime < m_CurrentTargetingData.m_TimeBasedLockOnTime;

                    if(!m_CanLoseTargetLock)
                    {
                        m_PlayerInterface.SetPlayerProgressState( ProgressStateFlags.WeaponLockOn);
                    }

                    m_PlayerControlClient.SetMeleeTargeting(m_WeaponControl.IsMeleeWeapon());

                    HandleLockOnHighlight();
                    // Returning early keeps the current target; the clear and reacquire steps
                    // below run only when the lock is not kept.
                    return;
                }
                else
                {
                    if (m_CurrentTarget.m_TargetableObject != null)
                    {
                        // The dropped target is cached, and new acquisition is blocked so a held
                        // hard-lock reacquires only this object.
                        m_PreviousTargetInfo.SetTarget(m_CurrentTarget.m_TargetableObject.m_Object, m_CurrentTarget.m_TargetableObject.m_HealthComponent, m_CurrentTarget.m_TargetableObject.m_CharacterController);
                    }
                    else
                    {
                        m_PreviousTargetInfo.m_GameObject = null;
                    }

                    m_CanAcquireNewTarget = false;
                }
            }
        }

        // Lock-off is reported for any frame that had a lock at its start and did not keep it.
        if (hadTargetLocked)
        {
            m_PlayerInterface.SetPlayerProgressState( ProgressStateFlags.WeaponLockOff);
        }

        // The current target is cleared every frame it is not kept, then rebuilt from the most
        // viable target below.
        ClearCurrentTarget();

        m_PlayerControlClient.SetMeleeTargeting(false);

        // We have a target that meets with our viable target checks:
        if (m_MostViableTarget.Object() != null)        
        {
            bool canAcquireTarget = true;
            // While hard-lock is held with acquisition blocked, any candidate other than the
            // cached previous target is refused.
            if (m_CanAcquireNewTarget == false && m_WeaponControl.IsHardLocking() == true && m_MostViableTarget.Object() != m_PreviousTargetInfo.m_GameObject)
            {
                canAcquireTarget = false;
            }
            
            if (canAcquireTarget)
            {
                m_PreviousTargetInfo.m_GameObject    = null;                
                m_CanAcquireNewTarget               = true;
                m_HasAcquiredTarget                 = true;

                // We need to be able to do more updates on the players viable target. 
                // By setting the current target be a datum and setting each manually as shown here.
                m_CurrentTarget.m_TargetableObject = m_MostViableTarget.m_TargetableObject;
                m_CurrentTarget.WorldPosition = m_MostViableTarget.WorldPosition;
                m_CurrentTarget.ScreenPosition = m_MostViableTarget.ScreenPosition;
                // Measured from the raw transform position, without the acquisition height offset.
                m_CurrentTarget.DistanceToTarget = (m_CurrentTarget.WorldPosition - transform.position).magnitude;

                if (m_PlayerControlClient)
                {
                    m_PlayerControlClient.OnTargetObject(m_CurrentTarget.m_TargetableObject);
                }

                // A reinstated target starts fully locked, so it cannot be lost by leaving the
                // reticule.
                if (shouldReinstatePreEnergonShieldTarget)
                {
                    m_LockOnTime = m_CurrentTargetingData.m_TimeBasedLockOnTime;
                    m_CanLoseTargetLock = false;
                }

                HandleLockOnHighlight();
            }
        }
    }
    
    /// <summary>
    /// Scans targetable objects filtered by faction, assigns each a loss reason from health, cloak,
    /// range, angles, reticule and raycast, and picks a winner. With a reticule requirement, the
    /// winner is the closest in screen space and then the nearest in the world. Otherwise it is the
    /// highest distance-plus-angle score. While hard-locking with a current or previous target,
    /// only that object is examined and its loss reason is published in m_TargetLossType. It
    /// returns whether m_MostViableTarget was set.
    /// </summary>
    bool GetMostViableTarget(TargetScoring targetScoringData)
    {
        const float cMAX_SQRDISTANCE_FROM_RETICULE_CENTER   = 100; // 10 * 10
        // Screen-space distances at or above this limit never win in reticule mode.
        float mostViableTargetSqrDist                       = cMAX_SQRDISTANCE_FROM_RETICULE_CENTER;

        TargetableObject mostViableTarget                   = null;
        float mostViableScore                               = float.NegativeInfinity;

        float weaponEffectiveDistance                       = m_CurrentTargetingData.m_TargetingRange;
        float raycastRange                                  = m_CurrentTargetingData.m_TargetingRange;

        // maxDistanceSqr limits the in-reticule nearest pick; maxLosDistanceSqr is the
        // out-of-range test.
        float maxDistanceSqr                                = m_CurrentTargetingData.m_TargetingRange * m_CurrentTargetingData.m_TargetingRange;
        float maxLosDistanceSqr                             = m_CurrentTargetingData.m_TargetingRange * m_CurrentTargetingData.m_TargetingRange;

        ArrayList  targetsInSights                          = new ArrayList();
        // The position is named after the camera but is the player position raised by
        // m_TargetAcquisitionYOffset.
        Vector3 cameraPosition                              = transform.position + Vector3.up * m_TargetAcquisitionYOffset;

        // The reticule rect is copied before aspect correction, so the stored m_ReticuleRect stays
        // unchanged.
        Rect hardLockRect                                   = new Rect(m_ReticuleRect);
        MathUtils.AdjustRectangleForAspectRatio(ref hardLockRect);

        Vector2 raycastPoint                                = new Vector2(0.5f, 0.5f);


        // Previous Target
        bool hasPreviousTarget = (m_WeaponControl.IsHardLocking() &&
                                    (m_CurrentTarget.Object() != null || m_PreviousTargetInfo.m_GameObject != null));

        GameObject relevantTarget = null;
        // The current target wins over the cached one. Reacquiring a cached target extends the
        // raycast by PREVIOUS_TARGET_LOS_RANGE and shortens the range check by 1. For example, a
        // range of 40 gives a raycast of 90 and a maximum distance of 39.
        if (hasPreviousTarget)
        {
            if (m_CurrentTarget.Object() != null)
            {
                relevantTarget = m_CurrentTarget.Object();

            }
            else if (m_PreviousTargetInfo.m_GameObject != null)
            {
                relevantTarget = m_PreviousTargetInfo.m_GameObject;
                raycastRange += PREVIOUS_TARGET_LOS_RANGE;
                maxLosDistanceSqr = (weaponEffectiveDistance - 1) * (weaponEffectiveDistance - 1);
            }
        }

        // Loop through our target list
        bool foundPreviousTarget = false;
        
        // Vehicles test the horizontal limit as a cone from the muzzle rather than as a yaw
        // difference.
        if (m_WeaponControl.IsVehicleWeapon())
        {
            m_TargetingCone.Set(MuzzlePosition, WeaponDirection, targetScoringData.m_MaxAngles.y, m_CurrentTargetingData.m_TargetingRange);
        }

        int numTargets = m_TargetableObjects.Count;
        // The loop stops right after the relevant target is processed.
        for (int i = 0; (i < numTargets) && (!foundPreviousTarget); i++)
        {
            TargetHandler target = m_TargetableObjects[i].m_TargetHandler;

            // While a lock or previous target is held, every other object is skipped.
            if (hasPreviousTarget && relevantTarget != target.gameObject)
            {
                continue;
            }

            if (!target.RequiresHealthCheck())
            {
                continue;
            }

            GameObject targetObject     = m_TargetableObjects[i].m_Object;
            Faction targetFaction       = FactionProvider.GetFaction(targetObject);

            bool accept                 = false;
            if (m_HealingWeapon)
            {
                if (m_Faction == targetFaction)
                {
                    accept = true;
                }
            }
            else if (m_Faction != targetFaction)
            {
                accept = true;
            }


            if (accept)
            {
                if(relevantTarget == target.gameObject)
                {
                    foundPreviousTarget = true;
                }

                TargetLossType lossType = TargetLossType.None;

                Vector3 delta                   = target.TargetPoint() - cameraPosition;
                float distanceSqr               = delta.sqrMagnitude;
                // xAngle is the horizontal bearing relative to the bot root's yaw; yAngle is the
                // elevation from asin(dy / distance).
                float angle = Mathf.Atan2(delta.x, delta.z) * Mathf.Rad2Deg;
                float xAngle                    = MathUtils.WrapAngleDegreesSigned(Mathf.DeltaAngle(m_PlayerControlClient.GetBotRootYRotation(), angle));
                float yAngle                    = MathUtils.WrapAngleDegreesSigned(Mathf.Asin(delta.y / Mathf.Sqrt(distanceSqr)) * Mathf.Rad2Deg);

                HealthComponent targetHealth    = m_TargetableObjects[i].m_HealthComponent;
                PlayerControlProxy targetPCP    = m_TargetableObjects[i].m_ProxyComponent;

                // Invincible targets are reported as a failed raycast unless the weapon heals.
                if (targetHealth != null && targetHealth.IsInvincible() && m_HealingWeapon==false)
                {
                    lossType = TargetLossType.FailedRayCast;
                }
                else if (targetHealth != null && targetHealth.IsAlive == false)
                {
                    lossType = TargetLossType.Dead;
                }
                else if (targetPCP != null && targetPCP.IsCloaked())
                {
                    lossType = TargetLossType.Cloaked;
                }
                else if (distanceSqr > maxLosDistanceSqr)
                {
                    lossType = TargetLossType.OutOfRange;
                }
                else if (Mathf.Abs(yAngle) > targetScoringData.m_MaxAngles.x)
                {
                    lossType = TargetLossType.AngleLimitX;
                }
                else if(targetScoringData.m_MustBeInReticule)
                {
                    if(!target.IsInSights(hardLockRect))
                    {
                        lossType = TargetLossType.NotInReticule;
                    }
                }

                if (lossType == TargetLossType.None)
                {
                    if (m_WeaponControl.IsVehicleWeapon())
                    {
                        if (target.ConeTargetSphereIntersection( m_TargetingCone)== false)
                        {
                            lossType = TargetLossType.AngleLimitY;
                        }
                    }
                    else 
					{
						// Where your crosshair is on screen in relation to the center. 
						if ( Mathf.Abs(xAngle) > targetScoringData.m_MaxAngles.y )
						{
							lossType = TargetLossType.AngleLimitY;
						}
                    }
                }

                // The raycast runs for clean candidates, and also for the held target unless it is
                // cloaked or dead, so a blocked line of sight replaces its earlier reason.
                if (lossType == TargetLossType.None ||
                     (hasPreviousTarget && lossType != TargetLossType.Cloaked && lossType != TargetLossType.Dead))
                {
                    bool raycastGood = true;
                    if(m_MultiPointRaycast)
                    {
                        // The ray is cast at the target box's parent when it has one, otherwise at
                        // the box itself.
                        if(targetObject.transform.parent)
                        {
                            GameObject parentObject = targetObject.transform.parent.gameObject;
                            if(parentObject)
                            {
                                Vector3 hitPoint = Vector3.zero;
                                raycastGood = m_MultiPointRaycast.DoRayCastCheck( parentObject, cameraPosition, FactionProvider.GetFaction(this.gameObject), raycastRange, out hitPoint, MultiPointRaycast.TargetInfo.RaycastSource.Targeting, false);
                            }
                        }
                        else
                        {
                            Vector3 hitPoint = Vector3.zero;
                            raycastGood = m_MultiPointRaycast.DoRayCastCheck(targetObject, cameraPosition, FactionProvider.GetFaction(this.gameObject), raycastRange, out hitPoint, MultiPointRaycast.TargetInfo.RaycastSource.Targeting, false);
                        }
                    }
                    

                    if (!raycastGood)
                    {
                        lossType = TargetLossType.FailedRayCast;
                    }
                    else
                    if (targetScoringData.m_MustBeInReticule == false && lossType == TargetLossType.None)
                    {
                        float dist  = Mathf.Sqrt(distanceSqr);
                        float score = Mathf.Clamp01(1.0f - dist / weaponEffectiveDistance) * targetScoringData.m_DistanceScore;
                        // Example with range 50, distance weight 1 and angle weight 2: distance 20
                        // gives 0.6, and a bearing of 25 degrees against a 100-degree limit gives
                        // 0.75 * 2 = 1.5, for a score of 2.1.
                        score += (1.0f - Mathf.Abs(xAngle) / targetScoringData.m_MaxAngles.y) * targetScoringData.m_AngleScore;

                        if(score > mostViableScore)
                        {
                            mostViableScore = score;
                            mostViableTarget = m_TargetableObjects[i];
                        }
                    }
                }

                // For the held target, a loss reason is published and the target is not picked.
                // Other rejected objects are simply skipped.
                if(relevantTarget == target.gameObject && lossType != TargetLossType.None)
                {
                    m_TargetLossType = lossType;
                }
                else
                {
                    if (lossType != TargetLossType.None)
                    {
                        continue;
                    }
                        
                    if (relevantTarget == target.gameObject)
                    {
                        // A clean held target is always the result, and its current-target
                        // positions are refreshed here directly.
                        m_CurrentTarget.WorldPosition   = target.TargetPoint();
                        m_CurrentTarget.ScreenPosition  = target.ScreenRect().center;

                        mostViableTarget = m_TargetableObjects[i];
                    }
                    else if (targetScoringData.m_MustBeInReticule)
                    {
                        // Distance from the viewport centre to the target's screen rect. A value
                        // of zero means the centre lies inside the rect.
                        float sqrDistanceToCenterScreenPos = MathUtils.SqrDistanceToRectangle(raycastPoint, target.TargetRect());

                        if (sqrDistanceToCenterScreenPos < mostViableTargetSqrDist)
                        {
                            mostViableTargetSqrDist = sqrDistanceToCenterScreenPos;
                            mostViableTarget = m_TargetableObjects[i];
                        }
                        
                        if (sqrDistanceToCenterScreenPos == 0f)
                        {
                            // Targets that have center mass in the reticule might be good,
                            // keep them in a list...
                            targetsInSights.Add(m_TargetableObjects[i]);
                        }
                    }
                }
            }
        }
        

        // Runs whenever a current target exists but was not matched here, which includes every
        // call made without hard-lock held. Clearing it here also means UpdateTargetLock will drop
        // the lock this frame.
        if (foundPreviousTarget == false && m_CurrentTarget.Object() != null)
        {
            ClearCurrentTarget();

            m_CanAcquireNewTarget = false;
        }

        // If we didn't find a previous target, or the target is out of range, raycast to the previous target... 
        // then we should choose a viable target.
        if (mostViableTarget != null)
        {
            // In reticule mode, with no held target, the choice moves from screen closeness to
            // world closeness among targets under the crosshair centre.
            if (foundPreviousTarget == false && targetScoringData.m_MustBeInReticule == true )
            {
                // Look through all the valid targets that are in the reticule and captured, but didn't match any other target type.

                if (targetsInSights.Count == 0)
                {
                    // Whoops there should have been at least one. Lets add it in.
                    targetsInSights.Add(mostViableTarget);
                }

                mostViableTargetSqrDist = maxDistanceSqr;
                mostViableTarget        = null;
                for (int i = 0, count = targetsInSights.Count; i < count; i++)
                {
                    TargetableObject target = targetsInSights[i] as TargetableObject;
                    float sqrDistToBot  = (cameraPosition - target.m_TargetHandler.TargetPoint()).sqrMagnitude;

                    if (sqrDistToBot < mostViableTargetSqrDist)
                    {
                        mostViableTargetSqrDist = sqrDistToBot;
                        mostViableTarget        = target;
                    }
                }
            }

			// The change is detected before overwriting so the highlight materials are
			// reinitialised only for a new object.
			bool bMostViableTargetChanged       = m_MostViableTarget.Object() != mostViableTarget.m_Object;

            m_MostViableTarget.WorldPosition    = mostViableTarget.m_TargetHandler.TargetPoint();
            m_MostViableTarget.ScreenPosition   = mostViableTarget.m_TargetHandler.ScreenRect().center;
            m_MostViableTarget.m_TargetableObject    = mostViableTarget;
            
			// need to reinit the highlight code since the highlight only returns the materials the first time.
			if(bMostViableTargetChanged && m_MostViableTarget.Highlight() != null)			
			{
				ReinitTargetHighlight();
			}

            return true;
        }

        // With no winner, the target slot is reset to the empty centre state.
        m_MostViableTarget.WorldPosition    = Vector3.zero;
        m_MostViableTarget.ScreenPosition   = new Vector2(0.5f, 0.5f);
        m_MostViableTarget.m_TargetableObject    = null;

        return false;
    }

    private bool GetMostViableRangedTarget( bool bLocked, bool bMustBeInReticule)
    {
		if( bLocked)
		{
            // The locked ranged scoring object is shared, so this flag stays set until the next
            // locked call.
            m_RangedTargetScoringLocked.m_MustBeInReticule = bMustBeInReticule;
            return GetMostViableTarget( m_RangedTargetScoringLocked);
		}
		else
		{
            return GetMostViableTarget( m_RangedTargetScoringNoLock);
		}
    }

    private bool GetMostViableMeleeTarget(bool bLocked)
	{
		if( bLocked)
		{
            return GetMostViableTarget( m_MeleeTargetScoringLocked);
		}
        else
        {
            return GetMostViableTarget( m_MeleeTargetScoringNoLock);
        }
    }
    
    /// <summary>
    /// Turns off and clears the previous cone targets, then collects living, line-of-sight,
    /// accepted-faction targets within range whose spheres meet the weapon cone. Finally it removes
    /// the current target and highlights the rest yellow.
    /// </summary>
    void UpdateConeTargets()
    {
        // unhandle previous cone targets
        int count = m_ConeTargetList.Count - 1;
        for (int i = count; i >= 0; --i)
        {
            HighlightableObject to_highlight = m_ConeTargetList[i].Highlight();
            if (to_highlight)
            {
                to_highlight.ConstantOff();
            }
        }
        m_ConeTargetList.Clear();

        // Don't bother with cone targets if the weapon is not ready and it's NOT a vehicle!
        if (!m_WeaponControl.IsVehicleWeapon() && !m_WeaponControl.IsWeaponReady())
        {
            return;
        }

        int numTargets = m_TargetableObjects.Count;        

        // The muzzle position is whatever was last assigned externally, or zero if never set.
        Vector3 sealevelMuzzlePosition = MuzzlePosition;

        for (int i = 0; i < numTargets; i++)
        {
            TargetHandler target = m_TargetableObjects[i].m_TargetHandler;
            if (target == null)
            {
                continue;
            }

            if (!target.RequiresHealthCheck())
            {
                continue;
            }
            GameObject targetObject     = m_TargetableObjects[i].m_Object;
            Faction targetFaction       = FactionProvider.GetFaction(targetObject);

            bool accept = false;
            if (m_HealingWeapon)
            {
                if (m_Faction == targetFaction)
                {
                    accept = true;
                }
            }
            else if (m_Faction != targetFaction)
            {
                accept = true;
            }

            if (accept)
            {
                HealthComponent targetHealth = m_TargetableObjects[i].m_HealthComponent;
                if (targetHealth && targetHealth.IsAlive == false)
                {
                    continue;
                }

                // Invincible targets are left out unless the weapon heals.
                if (targetHealth != null && targetHealth.IsInvincible() && m_HealingWeapon==false)
                {
                    continue;
                }

                Vector3 distVec     = (target.TargetPoint() - sealevelMuzzlePosition);
                float dist          = distVec.magnitude;

                // This range test is a cheap filter before the cone test, which uses half the cone
                // angle as the cone's arc.
                if (dist < m_CurrentTargetingData.m_TargetingRange)
                {
                    m_TargetingCone.Set(sealevelMuzzlePosition, WeaponDirection, m_CurrentTargetingData.m_ConeAngle * 0.5f, m_CurrentTargetingData.m_TargetingRange);
                    if (target.ConeTargetSphereIntersection( m_TargetingCone))
                    {
                        bool raycastGood = true;
                        if (m_MultiPointRaycast)
                        {
                            // The ray targets the parent object. A target box without a parent is
                            // accepted without a raycast.
                            Transform targetTransform = targetObject.transform.parent;
                            if (targetTransform)
                            {
                                Vector3 hitPoint = Vector3.zero;
                                raycastGood = m_MultiPointRaycast.DoRayCastCheck(targetTransform.gameObject, sealevelMuzzlePosition, FactionProvider.GetFaction(this.gameObject), m_CurrentTargetingData.m_TargetingRange, out hitPoint, MultiPointRaycast.TargetInfo.RaycastSource.Targeting, false);
                            }
                        }
                        if (raycastGood)
                        {
                            TargetInfo newTarget = new TargetInfo();                            
                            // A fresh wrapper is built rather than reusing the list entry.
                            newTarget.m_TargetableObject = new TargetableObject(targetObject);

                            newTarget.ScreenPosition    = target.ScreenRect().center;
                            newTarget.WorldPosition     = target.TargetPoint();
                            
                            m_ConeTargetList.Add(newTarget);
                        }
                    }
                }
            }
        }
        

        // Get the rid of the invalid target (if it exist) - do it backwards
        count = m_ConeTargetList.Count - 1;
        for (int i = count; i >= 0; --i)
        {
            // Removing the current target keeps it out of the cone set, so its lock highlight is
            // not overwritten.
            if (m_ConeTargetList[i].TargetHandler() == m_CurrentTarget.TargetHandler())
            {
                m_ConeTargetList.RemoveAt(i);
                continue;
            }
            else
            {
                if (m_ConeTargetList[i].Highlight())
                {
                    m_ConeTargetList[i].Highlight().ConstantOn();
                    if (m_HealingWeapon)
                    {
                        m_ConeTargetList[i].Highlight().ConstantParams(Color.yellow);
                    }
                    else
                    {
                        m_ConeTargetList[i].Highlight().ConstantParams(Color.yellow);
                    }
                }
            }
        }
    }

    #region UIStuff
    /// <summary>
    /// Builds the UI view of the locked target: the current target, or else the cached previous one
    /// unless it was last lost to a failed raycast or cloak. Without targeting data, it returns a
    /// default candidate.
    /// </summary>
    public TargetCandidate SetupUITargetInfo()
    {
            TargetCandidate retrieveHardLockedObjectResponse = new TargetCandidate();

        if (m_CurrentTargetingData!=null)
        {
                retrieveHardLockedObjectResponse.m_IsPreviousTarget = false;
                retrieveHardLockedObjectResponse.m_Object = m_CurrentTarget.Object();
                
            if (retrieveHardLockedObjectResponse.m_Object == null)
            {
                    if (m_PreviousTargetInfo.m_GameObject != null &&
                        m_TargetLossType != TargetLossType.FailedRayCast && m_TargetLossType != TargetLossType.Cloaked)
                    {
                        retrieveHardLockedObjectResponse.m_Object = m_PreviousTargetInfo.m_GameObject;
                        retrieveHardLockedObjectResponse.m_IsPreviousTarget = true;
                        retrieveHardLockedObjectResponse.m_ParentHealthComponent = m_PreviousTargetInfo.m_HealthComponent;
                        if(m_PreviousTargetInfo.m_CharacterController)
                        {
                            // The centre height comes from the character controller's centre y
                            // when one exists.
                            retrieveHardLockedObjectResponse.m_Centre = m_PreviousTargetInfo.m_CharacterController.center.y;
                        }
                    }
            }
            else
            {
                retrieveHardLockedObjectResponse.m_ParentHealthComponent = m_CurrentTarget.m_TargetableObject.m_HealthComponent;
                if(m_CurrentTarget.m_TargetableObject.m_CharacterController)
                {
                    retrieveHardLockedObjectResponse.m_Centre = m_CurrentTarget.m_TargetableObject.m_CharacterController.center.y;
                }
            }

            // Melee and previous targets report a full lock value of 1; others report the current
            // lock factor.
            if (m_PlayerControlClient.IsMeleeTargeting() || retrieveHardLockedObjectResponse.m_IsPreviousTarget)
            {
                retrieveHardLockedObjectResponse.m_LockOnValue = 1.0f;
            }
            else
            {
                retrieveHardLockedObjectResponse.m_LockOnValue = m_LockOnFactor;
            }
        }

        return retrieveHardLockedObjectResponse;
    }
    #endregion

    // need to reinit the highlight code since the highlight only returns the materials the first time.
    public void ReinitTargetHighlight()
    {
        if(m_MostViableTarget.Highlight() != null)
        {
            m_MostViableTarget.Highlight().ReinitMaterials();
        }
    }
  
    
    public int NumConeTargets()
    {
        // The list exists only after Start, so earlier calls return 0.
        if (null == m_ConeTargetList)
        {
            return 0;
        }

        return m_ConeTargetList.Count;
    }

    public GameObject ConeTarget(int cone_index)
    {
        if (null == m_ConeTargetList)
        {
            return null;
        }

        // Indices at or past Count return null, just like a missing list.
        if (cone_index >= m_ConeTargetList.Count)
        {
            return null;
        }

        return m_ConeTargetList[cone_index].Object();
    }

    public Vector3 ConeTargetWorldPosition(int cone_index)
    {
        if (null == m_ConeTargetList)
        {
            return Vector3.zero;
        }

        // Out-of-range indices and a missing list both return Vector3.zero.
        if (cone_index >= m_ConeTargetList.Count)
        {
            return Vector3.zero;
        }

        return m_ConeTargetList[cone_index].WorldPosition;
    }
    /// <summary>
    /// Assigned externally. The vehicle cone and the cone-target tests use it as the cone apex.
    /// </summary>
    public Vector3 MuzzlePosition
    {
        get { return m_MuzzlePosition; }
        set { m_MuzzlePosition = value; }
    }
    public Vector3 WeaponDirection
    {
        get { return m_WeaponDirection; }
        set { m_WeaponDirection = value; }
    }
    
    /// <summary>
    /// Soft chance plus hard-lock bonus, clamped to 0..1. For example, 0.9 + 0.25 returns 1.
    /// </summary>
    public float CriticalChance()
    {
        return Mathf.Clamp01(m_CriticalChance + m_CriticalBonus);
    }

    /// <summary>
    /// Chooses the best friendly player near the screen centre for grouping. Each candidate must be
    /// within MAX_GROUPING_RANGE of a point 2.5 above the player, on screen, visible by raycast,
    /// and within the horizontal and vertical angle limits. It highlights the winner in the member
    /// colour when grouped with it and returns whether one was found.
    /// </summary>
    public bool GetMostViableGroupTarget()
    {
        float mostViableScore = float.NegativeInfinity;
        TargetableObject mostViableGroupMember = null;
        Vector3 playerPosition = transform.position + Vector3.up * 2.5f;
        bool viableGroupMember = false;

        int numTargets = m_TargetableObjects.Count;
        for (int i = 0; i < numTargets; i++)
        {
            TargetHandler target = m_TargetableObjects[i].m_TargetHandler;
            if (target == null)
            {
                continue;
            }
            // Only players that need a health check and share the local faction are considered.
            if (!target.RequiresHealthCheck() || target.IsPlayer()==false)
            {
                continue;
            }

            GameObject targetObject = m_TargetableObjects[i].m_Object;
            Faction targetFaction = FactionProvider.GetFaction(targetObject);
            if (targetFaction != m_Faction)
            {
                continue;
            }


            Vector3 deltaPosition = target.TargetPoint() - playerPosition;
            float dist = deltaPosition.magnitude;

            if (dist > MAX_GROUPING_RANGE)
            {
                continue;
            }

            if (target.IsInSights(new Rect(0, 0, Screen.width, Screen.height)))
            {
                bool raycastGood = true;
                if (m_MultiPointRaycast)
                {
					Vector3 hitPoint = Vector3.zero;					
					raycastGood = m_MultiPointRaycast.DoRayCastCheck( targetObject, playerPosition, FactionProvider.GetFaction(this.gameObject), MAX_GROUPING_RANGE, out hitPoint, MultiPointRaycast.TargetInfo.RaycastSource.Grouping, false);
                }
                if (raycastGood)
                {
                    float angle = Mathf.Atan2(deltaPosition.x, deltaPosition.z) * Mathf.Rad2Deg;
                    float xAngle = MathUtils.WrapAngleDegreesSigned(Mathf.DeltaAngle(m_Camera.transform.rotation.eulerAngles.y, angle));
                    float yAngle = MathUtils.WrapAngleDegreesSigned(Mathf.Asin(deltaPosition.y / dist) * Mathf.Rad2Deg);

                    // The horizontal angle is measured against the camera's yaw, and elevation is
                    // limited to 20 degrees.
                    if (Mathf.Abs(xAngle) < MAX_GROUPING_YANGLE && Mathf.Abs(yAngle) < 20)
                    {
                        // Example: distance 10 of 25 gives 0.6 * 2 = 1.2, and 5 degrees of 20
                        // gives 0.75 * 1, for a score of 1.95.
                        float score = (1.0f - dist / MAX_GROUPING_RANGE) * MELEE_TARGET_DISTANCE_SCORE;
                        score += (1.0f - Mathf.Abs(xAngle) / MAX_GROUPING_YANGLE) * MELEE_TARGET_ANGLE_SCORE;

                        if (score > mostViableScore)
                        {
                            mostViableScore = score;
                            mostViableGroupMember = m_TargetableObjects[i];

							// Group membership is rechecked only when a new best is found, so the
							// flag follows the final winner.
							if(groupingUser.InGroup)
							{
                                DisplayNameProviderClient displayNameProviderClient = GameObjectExtensions.GetComponentInParents<DisplayNameProviderClient>(targetObject, true);
								viableGroupMember = groupingUser.IsInGroupWith( displayNameProviderClient.displayName.DisplayNameNormalised);
							}							
						}
					}
				}
			}
		}

		// The old highlight is turned off before the winner's is turned on, so only one friendly
		// player stays highlighted.
		if( m_MostViableTarget.Highlight()!=null)
		{
			m_MostViableTarget.Highlight().ConstantOff();
		}
		
		// Most Viable Group Target
		if( mostViableGroupMember != null)
		{
			m_MostViableTarget.WorldPosition    = mostViableGroupMember.m_TargetHandler.TargetPoint();
            m_MostViableTarget.ScreenPosition   = mostViableGroupMember.m_TargetHandler.ScreenRect().center;

			bool bMostViableTargetChanged       = m_MostViableTarget.Object() != mostViableGroupMember.m_Object;
			
            m_MostViableTarget.m_TargetableObject    = mostViableGroupMember;

			// need to reinit the highlight code since the highlight only returns the materials the first time.
			if(bMostViableTargetChanged && m_MostViableTarget.Highlight() != null)			
			{
				ReinitTargetHighlight();
			}
			
            m_MostViableTarget.Highlight().ConstantOn( 

                        viableGroupMember ? m_groupColorMember : m_GroupColorDefault
                            );

			return true;
		}
		
        m_MostViableTarget.WorldPosition    = Vector3.zero;
        m_MostViableTarget.ScreenPosition   = new Vector2(0.5f, 0.5f);

        m_MostViableTarget.m_TargetableObject    = null;

        return false;
	}
	
    /// <summary>
    /// Picks the nearest interactable that is in range, on screen and within half its angle
    /// tolerance of camera yaw. When the handler asks, the camera must also face the object's front
    /// within that tolerance. Here the score is a distance, so lower wins.
    /// </summary>
    public bool GetMostViableInteractTarget()
    {
        float mostViableScore = float.PositiveInfinity;

		TargetableObject mostClosestViableTarget = null;
        Vector3 playerPosition              = transform.position + Vector3.up * 2.5f;

        int numTargets = m_TargetableObjects.Count;
        for (int i = 0; i < numTargets; i++)
        {
            TargetHandler target            = m_TargetableObjects[i].m_TargetHandler;
            
			if( target==null)
			{
				continue;
			}
			
			// if the indexed object doesn't match any of these interactable type conditions then cycle through to the next object.
			if (!target.IsInteractableObject())
			{
				continue;
			}
			
            Vector3 deltaPosition = target.TargetPoint() - playerPosition;
            float dist = deltaPosition.magnitude;

			// Each handler applies its own range limit to the distance from a point 2.5 above the
			// player.
			if( m_TargetableObjects[i].m_TargetHandler.IsOutOfRange(dist))
			{
				continue;
			}
			
            if (target.IsInSights(new Rect(0, 0, Screen.width, Screen.height)))
            {
                float angle = Mathf.Atan2(deltaPosition.x, deltaPosition.z) * Mathf.Rad2Deg;
                float xAngle = MathUtils.WrapAngleDegreesSigned(Mathf.DeltaAngle(m_Camera.transform.rotation.eulerAngles.y, angle));

				// For example, a tolerance of 90 allows bearings within 45 degrees either side.
				if( Mathf.Abs(xAngle) < target.m_InteractAngleTolerance * 0.5f)
				{
					// get the target rotation to compare relative player rotation
					if( target.CheckAngleTolerance() )
					{
						// Comparing against the object's yaw plus 180 requires the camera to face
						// back toward the object's front.
						xAngle = MathUtils.WrapAngleDegreesSigned(Mathf.DeltaAngle(m_Camera.transform.rotation.eulerAngles.y, target.gameObject.transform.eulerAngles.y + 180));
						if( Mathf.Abs(xAngle) > target.m_InteractAngleTolerance * 0.5f)
						{
							continue;
						}
					}
					
	                if (dist < mostViableScore)
	                {
	                    mostViableScore = dist;
	                    mostClosestViableTarget = m_TargetableObjects[i];
	                }
				}
            }
        }

        if (m_MostViableInteractTarget.Highlight() != null)
        {
            m_MostViableInteractTarget.Highlight().ConstantOff();
        }

        // Most Viable Interactable Target
        if (mostClosestViableTarget != null)
        {
            m_MostViableInteractTarget.WorldPosition    = mostClosestViableTarget.m_TargetHandler.TargetPoint();
            m_MostViableInteractTarget.ScreenPosition   = mostClosestViableTarget.m_TargetHandler.ScreenRect().center;
            // The winning distance is stored so UpdateInteractionState can check the interact
            // range and pick the highlight colour.
            m_MostViableInteractTarget.DistanceToTarget = mostViableScore;

            bool bMostViableTargetChanged               = m_MostViableInteractTarget.Object() != mostClosestViableTarget.m_Object;
			
            m_MostViableInteractTarget.m_TargetableObject    = mostClosestViableTarget;
            
			// need to reinit the highlight code since the highlight only returns the materials the first time.
			if(bMostViableTargetChanged && m_MostViableInteractTarget.Highlight() != null)			
			{
				ReinitTargetHighlight();
			}

			return true;
        }
		
        m_MostViableInteractTarget.WorldPosition    = Vector3.zero;
        m_MostViableInteractTarget.ScreenPosition   = new Vector2(0.5f, 0.5f);
        m_MostViableInteractTarget.m_TargetableObject    = null;

        return false;
    }
}
