/*
 * Runs each networked player's body across three rigs (robot, transforming vehicle and physics
 * vehicle) and steps it between them through animation handlers looked up by animation name. Start
 * must run before anything else: it fills the per-rig object and animation-controller arrays,
 * finds bones, scales the character controller, collects shakeable panels and instantiates
 * modules. Per-player state is packed into the m_PlayerFlags bit word, which the paired getters
 * and setters read and write. A transformation begins in HandleCommonInitialTransformation. It
 * then advances as each handler sees its layer's animation finish, swaps rigs and starts the next
 * animation. Mini-map tracking, panel shakes, buffet animations and attach-point blending share
 * the same rig and flag state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PlayerControl : uLink.MonoBehaviour
{
    protected const float KNOCKDOWN_TIME = 3f; 

    // Properties of the player
    protected const uint PlayerFlags_RunningForward           = 1 << 0;
    protected const uint PlayerFlags_RunningBack              = 1 << 1;
    protected const uint PlayerFlags_Armed                    = 1 << 2;
    protected const uint PlayerFlags_PressedJump              = 1 << 3;
    protected const uint PlayerFlags_PressedAim               = 1 << 4;
    protected const uint PlayerFlags_PressedFire              = 1 << 5;
    protected const uint PlayerFlags_HoldingFire              = 1 << 6;
    protected const uint PlayerFlags_PressedTransform         = 1 << 7;
    protected const uint PlayerFlags_PressedFireSpecial       = 1 << 8;       // For the vehicle this is a barrel roll.
    protected const uint PlayerFlags_MeleeTargeting           = 1 << 9;
    protected const uint PlayerFlags_IsTransforming           = 1 << 10;
    protected const uint PlayerFlags_IsStunned                = 1 << 11;
    protected const uint PlayerFlags_IsKnockedDown            = 1 << 12;
    protected const uint PlayerFlags_PerformTransformationAction = 1 << 14;   // Is currently in progress of a transformation action
    protected const uint PlayerFlags_IsVisible                = 1 << 15;

    // Animation lower-body rotation tracking
    protected const uint PlayerFlags_BlendOutUpperBodyRotation = 1 << 16; // if true upper body will blend back to default rotation

    protected const uint PlayerFlags_IsReviving                 = 1 << 17;

    // Used to determine if we have been running forwards before we stop. These are set
    // each time we stop (resetting it) and then set on start.
    protected const uint PlayerFlags_WasRunningForwards         = 1 << 24;
    protected const uint PlayerFlags_GroundedForTransformation  = 1 << 25;

    // For determining if we're on a slope
    protected const uint PlayerFlags_OnSlope = 1 << 26;
    /// <summary>
    /// Nothing in this class writes this value except SetIsOnSlope(false), which resets it to zero.
    /// </summary>
    protected float m_SlopeVelMult = 0.0f;

    /// <summary>
    /// Tests the slope bit and compares the TestBits result with zero, the same way every boolean
    /// flag getter in this class does.
    /// </summary>
    public bool IsOnSlope()
    {
        return 0 != m_PlayerFlags.TestBits( PlayerFlags_OnSlope );
    }
    
    /// <summary>
    /// Passing false clears the bit and also zeroes m_SlopeVelMult, so no multiplier carries over
    /// to the next slope; passing true leaves the multiplier as it is.
    /// </summary>
    public void SetIsOnSlope( bool a = true )
    {
        m_PlayerFlags.SetBits( PlayerFlags_OnSlope, a );
        if ( false == a )
        {
            m_SlopeVelMult = 0.0f;
        }
    }

    // Transformation Screen Effect State Bits
    protected const uint PlayerFlags_TransformingToVehicle  = 1 << 27;

    // Can we respawn, true if raid manager permits respawning (always true for non-raid game modes)
    protected const uint PlayerFlags_CanRespawn = 1 << 28;

    protected const uint PlayerFlags_IsDead                  = 1 << 29;     // Killed by the environment (falling, crashing into walls, etc) or by an enemy 
    /// <summary>
    /// CheckDeath sets this once the death animation starts, which makes any later CheckDeath call
    /// return false. Start and Revive clear it together with IsDead.
    /// </summary>
    protected const uint PlayerFlags_IsDying                 = 1 << 30;     


    // The entire mask of inputs
    protected const uint PlayerFlags_InputMask = PlayerFlags_RunningForward     |
                                                 PlayerFlags_RunningBack        |
                                                 PlayerFlags_PressedJump        |
                                                 PlayerFlags_PressedAim         |
                                                 PlayerFlags_PressedFire        |
                                                 PlayerFlags_HoldingFire        |
                                                 PlayerFlags_PressedTransform   |
                                                 PlayerFlags_PressedFireSpecial;
   

    // Properties of the player
    protected Flags32 m_PlayerFlags = new Flags32();

    protected bool m_AwaitingReviveConfirmation;

    /// <summary>
    /// Starts true and is never cleared in this class; IsSpawning and Dump only read it.
    /// </summary>
    protected bool m_isSpawning = true;

    // the point from which the skin is shrunk - has to correspond to EffectFloor.
    public float m_ControllerSkinWidth = 0.25f;

    // Objects that may be useful for storing debug info
    public float[] m_DebugFloatValues = new float[5];
    public int[]   m_DebugIntValues   = new int[5];

    //-----------------------------------------------------------------
    // Which rig is currently being displayed
    protected enum RigIndices
    {
        /// <summary>
        /// These values double as indices into m_PlayerObject and m_AnimationController. That is
        /// why both arrays have three slots, and why Start fills slots 0, 1 and 2 by literal index.
        /// </summary>
        Robot           = 0,
        Vehicle         = 1,
        PhysicsVehicle  = 2,
    }

    /// <summary>
    /// SwapRigs only toggles this between Robot and Vehicle; a value other than Robot always
    /// becomes Robot on the next swap.
    /// </summary>
    protected RigIndices m_RigIndex;

    // references to GameObjects being instantiated and manipulated via direct references
    
    protected UnityEngine.GameObject[] m_PlayerObject = new UnityEngine.GameObject[ 3 ];    // The 3d model of the player.
    
    /// <summary>
    /// One controller per rig slot. A slot stays null when Start did not find the matching
    /// instancer.
    /// </summary>
    protected AnimationController[] m_AnimationController = new AnimationController[ 3 ];
     
    /// <summary>
    /// Indexes m_SpineBones, and NUM_SPINE_BONES sizes that array in Start, so a new bone must be
    /// added before NUM_SPINE_BONES.
    /// </summary>
    public enum SpineBoneIndex
    {
        SpineBase   = 0,
        Spine01     = 1,
        Spine02     = 2,
        SpineTop    = 3,
        NUM_SPINE_BONES = 4
    }

    /// <summary>
    /// Holds one weight per SpineBoneIndex entry from base to top. The four values sum to 1.0 (0 +
    /// 0.2 + 0.3 + 0.5).
    /// </summary>
    public float[] m_SpineRotationWeights = { 0.0f, 0.2f, 0.3f, 0.5f };

	/// <summary>
	/// Start creates all four wheel lists only when a vehicle rig was found.
	/// HideTransformationWheelsAndShowPhysicsWheels iterates them directly, so it must only run for
	/// players that have vehicle rigs.
	/// </summary>
	private List< UnityEngine.Transform > m_TransformationFrontWheels;
    private List< UnityEngine.Transform > m_TransformationRearWheels;
    private List< UnityEngine.Transform > m_PhysicsFrontWheels;
    private List< UnityEngine.Transform > m_PhysicsRearWheels; 

    [HideInInspector]
    public PlayerTargeting m_PlayerTargeting;        // Track the player's target.
    /// <summary>
    /// Locomotion is not assigned in this class; InitiateTransformationAction and HandleVehicleV2R
    /// check it for null before use.
    /// </summary>
    protected Locomotion m_Locomotion;                // Track player's locomotion
    protected ModuleController m_ModuleController;    // Track the player's modules
    protected PlayerInterface m_PlayerInterface;
    protected CharacterController m_CharacterController;
    protected WeaponControl m_WeaponControl;
    protected MaterialManager m_MaterialManager;      // so materials can be retrieved from a cache

	protected UnityEngine.Transform m_RootBone;          // Bone
	protected UnityEngine.Transform[] m_SpineBones;      // Transform[] of the four spine bones.

    public UnityEngine.Transform m_SpineTargetBone;  // where the spine should be targeted

    /// <summary>
    /// Start overwrites this default with the mass from the bot's vehicle data.
    /// </summary>
    protected float m_RigidBodyMass = 2000.0f;

    protected float m_BotUpperBodyRotationOffset;   // Set * radians to get how much the upper body is offset from the lower body
    protected float m_BotRootYRotation;             // Rotation of the player about the y-axis for looking left and right.
    protected float m_BotMotionYRotation;           // Rotation of the player movement - aligns to root Y when stationary
    protected float m_BotVisualYRotation;           // Rotation of the player visual about the y-axis for looking left and right.
    protected int m_PreviousBotWeaponUsed = 1;      // Last weapon trigger pressed
    protected int m_BeforePreviousBotWeaponUsed = 2; // Last Last weapon trigger pressed
    protected float m_LocomotionSpineYAdjust;      // Adjustment of the spine bones about the Y-axis ... adjusted in locomotion state based upon whether left or right is being pressed.
    public float m_VisualTurnBlend = 10.0f;       // amount to blend out the extra-rotation added to the physics bots in the to create an ganodyne visual turn rate.
	protected float m_LastAimSpineXAdjust;
    protected float m_AimSpineXAdjust;            // Adjustment of the spine based upon aiming - this is about the X-axis
    protected float m_AimSpineYAdjust;            // Adjustment of the spine bones about the Y-axis ... adjusted in local player based upon aiming angle relative to facing angle.
    /// <summary>
    /// Start initialises both blends from the bot's maximum forward and backward run speeds and
    /// registers them with the robot animation controller. BlendVisualRunSpeed then moves their
    /// current values each call.
    /// </summary>
    protected AnimationController.DepthBlendFloat m_ForwardsDepthBlend = new AnimationController.DepthBlendFloat();
    protected AnimationController.DepthBlendFloat m_BackwardsDepthBlend = new AnimationController.DepthBlendFloat();

    /// <summary>
    /// Start sets both request indices to -1, which means nothing is requested.
    /// </summary>
    protected int m_RequestedWeaponIndex;
    protected int m_RequestedModuleIndex;

    protected int m_LastBotWeaponUsed;

	// VFX
	public UnityEngine.GameObject m_autobotSpawnVFX;		// factions do a different spawning VFX
	public UnityEngine.GameObject m_decepticonSpawnVFX;		// factions do a different spawning VFX
	public UnityEngine.GameObject m_autobotSpawnTimeline;
	public UnityEngine.GameObject m_decepticonSpawnTimeline;
    public UnityEngine.GameObject m_OffensiveVFX;           // expanding red wave used on powerups etc.
    public UnityEngine.GameObject m_DefensiveVFX;           // rippling energon field for temporary shield spawn.
    public UnityEngine.GameObject m_UtilityVFX;             // holographic clone burst
    public UnityEngine.GameObject m_BotLevelUpVFX;          // Level up effect

    // Run speed data and processsing
    protected float m_CurrentRunspeed;              // current local running speed
    protected float m_DestinationRunspeed;

    // timers 
    protected float m_KnockdownTimer = 0.0f;
    protected float m_ReviveTimer = 0.0f; 
    public float REVIVE_TIME = 4.0f;

    protected delegate void HandleAnim();

    /// <summary>
    /// Maps an animation name to its handler. RegisterAnimationHandlers fills it with
    /// Dictionary.Add, which throws on a name already present, so registration must happen once per
    /// instance.
    /// </summary>
    protected Dictionary< string, HandleAnim > m_AnimationHandlers = new Dictionary< string, HandleAnim>();

    /// <summary>
    /// BlendVisualRunSpeed uses this rate only while layer 0 plays a move animation; otherwise it
    /// uses a fixed rate of 100.
    /// </summary>
    public float VISUAL_WALK_RUN_BLEND_RATE = 10.0f;

    /// <summary>
    /// Filled in Start from robot children tagged RobotPanel. Slot 0 of each entry holds the rest
    /// pose, and slot 1 holds the pose sampled from the PanelShake animation.
    /// </summary>
    protected List<PanelShake> m_PanelTransforms = new List<PanelShake>();

    public ProceduralBuffet m_ProceduralBuffet = new ProceduralBuffet();
    /// <summary>
    /// Index 0 to 2 of the last buffet variant played; PlayBuffetAnim advances it so that the same
    /// variant never plays twice in a row.
    /// </summary>
    int     m_LastBuffetAnim = 0;

    // Updated each frame
    protected bool  m_IsProxy;

    // Which faction are we from
    protected Faction m_OurFaction = Faction.UNKNOWN;

    public ArmIKTargets m_LeftArmIK;        // Left  Constrained IK for the arm.
    public ArmIKTargets m_RightArmIK;       // Right IK for the arm.
    protected UnityEngine.Transform m_HeadBone;      // the head bone.

    // Very simple threat rating. Calculated by the server for players when they're killed or make 
    // a successful seige capture.
    private int m_ThreatLevel = 0;

    // Mini map tracking
    protected List< MiniMapData > m_MiniMapData = new List< MiniMapData >();
    /// <summary>
    /// Round-robin cursor for UpdateMiniMapData's line-of-sight checks; -1 means no entry has been
    /// checked yet.
    /// </summary>
    private int m_MiniMapLastIndexRayCast = -1;

    // Raycast script components
    private MultiPointRaycast m_MultiPointRaycast = null;           // Basic, low sensitivity raycast ... getting angle is expensive.

    // Cached Transformation Anim Names
    protected string[] m_TransformationActionAnimNames;

    // Respawn location, cached during respawn checks
    protected bool m_OnRemoteRespawnReceived = false;
    /// <summary>
    /// Awake resets this and m_OnRemoteRespawnReceived before Start runs.
    /// </summary>
    protected SpawnTransform m_SpawnTransform = null;

    protected ProxyHUDComponent m_ProxyHUDComponent;

    // Radio Chat Speech Message ID map
    protected Dictionary <BotRadio.Message, TextID> m_RadioChatTextID = new Dictionary<BotRadio.Message, TextID>();

    // Energon shield holder
    protected GameObject m_EnergonShieldParent;
    
    // Homing projectiles
    private List<Projectile> m_HomingProjectilesTargettingMe = new List<Projectile>( 8 );

    /// <summary>
    /// Counts down from m_ExtraAttachPointsTransformationBlendTime to zero; zero means no
    /// attach-point blend is running.
    /// </summary>
    private float m_ExtraAttachPointsBlendTime = 0.0f;
    /// <summary>
    /// Must stay above zero, because UpdateExtraVFXAttachPoints divides by it to get the blend
    /// fraction.
    /// </summary>
    public float m_ExtraAttachPointsTransformationBlendTime = 1.0f;
    private List< ExtraAttachPoint > m_ExtraAttachPoints = new List< ExtraAttachPoint >();

    [System.Serializable]
    public class MiniMapData
    {
        /// <summary>
        /// Ally kinds are 0 to 2 and enemy kinds are 3 to 5. UpdateMiniMapData only ray-casts
        /// entries of the three enemy kinds.
        /// </summary>
        public enum Type
        {
            AllyPlayer = 0,
            AllyNPC = 1,
            AllyOther = 2,
            EnemyPlayer = 3,
            EnemyNPC = 4,
            EnemyOther = 5
        }

        public GameObject m_GameObject = null;
        public Type m_Type;
        public bool m_InLineOfSight = false;

        public bool m_Alive = true;

        /// <summary>
        /// RefreshMiniMapDataList passes the ally result as bInLineOfSight. New allies therefore
        /// start in line of sight, and new enemies start out of it until a ray cast updates them.
        /// </summary>
        public MiniMapData(GameObject gameObject, Type type, bool bAlive, bool bInLineOfSight = false)
        {
            m_GameObject = gameObject;
            m_Type = type;
            m_Alive = bAlive;
            m_InLineOfSight = bInLineOfSight;
        }
    }

    //# Per update state

    // Movement, jumping and aiming.
    public bool IsRunningForward()      { return 0 != m_PlayerFlags.TestBits( PlayerFlags_RunningForward );   }
    public bool IsRunningBack()         { return 0 != m_PlayerFlags.TestBits( PlayerFlags_RunningBack );      }
    public bool WasRunningForwards()    { return 0 != m_PlayerFlags.TestBits( PlayerFlags_WasRunningForwards ); }
    /// <summary>
    /// Returns the raw TestBits result for both running bits instead of a bool, so callers compare
    /// it with zero. HasPressedJump follows the same pattern.
    /// </summary>
    public uint IsRunning()             { return m_PlayerFlags.TestBits( PlayerFlags_RunningForward | PlayerFlags_RunningBack ); }

    public uint HasPressedJump()        { return m_PlayerFlags.TestBits( PlayerFlags_PressedJump); }
    public bool HasPressedAim()         { return 0 != m_PlayerFlags.TestBits( PlayerFlags_PressedAim );       }
    public bool HasPressedFire()        { return 0 != m_PlayerFlags.TestBits( PlayerFlags_PressedFire );      }
    public bool HasPressedFireSpecial() { return 0 != m_PlayerFlags.TestBits( PlayerFlags_PressedFireSpecial );}
    public bool IsHoldingFire()         { return 0 != m_PlayerFlags.TestBits( PlayerFlags_HoldingFire );      }
    public bool HasPressedTransform()   { return 0 != m_PlayerFlags.TestBits( PlayerFlags_PressedTransform ); }
    public bool IsMeleeTargeting()      { return 0 != m_PlayerFlags.TestBits( PlayerFlags_MeleeTargeting ); }

    public bool IsDead()                { return 0 != m_PlayerFlags.TestBits( PlayerFlags_IsDead );           }
    public bool IsDying()               { return 0 != m_PlayerFlags.TestBits( PlayerFlags_IsDying );          }
    public bool IsReviving()            { return 0 != m_PlayerFlags.TestBits( PlayerFlags_IsReviving );       }
    public bool IsTransforming()        { return 0 != m_PlayerFlags.TestBits( PlayerFlags_IsTransforming );   }
    public bool IsTransformingToVehicle(){return 0 != m_PlayerFlags.TestBits( PlayerFlags_TransformingToVehicle ); }
    public bool IsStunned()             { return 0 != m_PlayerFlags.TestBits( PlayerFlags_IsStunned );        }
    public bool IsKnockedDown()         { return 0 != m_PlayerFlags.TestBits( PlayerFlags_IsKnockedDown );    }
    public bool PerformTransformationAction() { return 0 != m_PlayerFlags.TestBits( PlayerFlags_PerformTransformationAction ); }
    public bool IsGroundedForTransformation() { return 0 != m_PlayerFlags.TestBits( PlayerFlags_GroundedForTransformation ); }
    public bool IsVisible()             { return 0 != m_PlayerFlags.TestBits( PlayerFlags_IsVisible );        }

    public bool BlendOutUpperBodyRotation() { return 0 != m_PlayerFlags.TestBits( PlayerFlags_BlendOutUpperBodyRotation ); }

    /// <summary>
    /// While the transforming vehicle rig (RigIndices.Vehicle) is shown, both IsRobot and
    /// IsPhysicsVehicle return false.
    /// </summary>
    public bool IsRobot()               { return m_RigIndex == RigIndices.Robot;              }
    public bool IsPhysicsVehicle()      { return m_RigIndex == RigIndices.PhysicsVehicle; }

    /// <summary>
    /// Both conditions must hold: the raid manager must permit respawning (this part is true when
    /// there is no raid manager), and the CanRespawn flag must be set. Start clears that flag
    /// through Set(0), and HandleDeath sets it once the death animation finishes.
    /// </summary>
    public bool CanRespawn()            
    { 
        RaidManager raidMgr = GameModeManager.Get().RaidManager;
        return ( raidMgr != null ? raidMgr.CanRespawn( gameObject ) : true ) &&
        0 != m_PlayerFlags.TestBits( PlayerFlags_CanRespawn );
    }

    #region Just method setters for per frame state

    /// <summary>
    /// Every setter defaults to true; pass false to clear the bit.
    /// </summary>
    public void SetRunningForward( bool a = true     ) { m_PlayerFlags.SetBits( PlayerFlags_RunningForward, a   ); }
    public void SetRunningBack(    bool a = true     ) { m_PlayerFlags.SetBits( PlayerFlags_RunningBack, a      ); }
    public void SetWasRunningForwards( bool a = true ) { m_PlayerFlags.SetBits( PlayerFlags_WasRunningForwards, a ); }

    public void SetPressedJump(       bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_PressedJump, a            ); }
    public void SetPressedAim(        bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_PressedAim, a             ); }
    public void SetPressedFire(       bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_PressedFire, a            ); }
    public void SetPressedFireSpecial(bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_PressedFireSpecial, a     ); }
    public void SetHoldingFire(       bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_HoldingFire, a            ); }
    public void SetPressedTransform(  bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_PressedTransform, a       ); }
    public void SetMeleeTargeting(    bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_MeleeTargeting, a         ); }

    public void SetIsDead(            bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_IsDead, a                 ); }
    public void SetIsDying(           bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_IsDying, a                ); }
    public void SetIsReviving(        bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_IsReviving, a             ); }
    public void SetIsTransforming(    bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_IsTransforming, a         ); }
    public void SetIsTransformingToVehicle(bool a = true) { m_PlayerFlags.SetBits( PlayerFlags_TransformingToVehicle, a     ); }
    public void SetIsStunned(         bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_IsStunned, a              ); }
    public void SetIsKnockedDown(     bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_IsKnockedDown, a          ); }
    public void SetPerformTransformationAction( bool a = true ) { m_PlayerFlags.SetBits( PlayerFlags_PerformTransformationAction, a );}
    public void SetGroundedForTransformation( bool a = true   ) { m_PlayerFlags.SetBits( PlayerFlags_GroundedForTransformation, a );}
	
    public void SetIsVisible(         bool a = true  ) { m_PlayerFlags.SetBits( PlayerFlags_IsVisible, a              ); }

    public void SetBlendOutUpperBodyRotation( bool a = true ) { m_PlayerFlags.SetBits( PlayerFlags_BlendOutUpperBodyRotation, a ); }

    public void SetCanRespawn(          bool a = true   ) { m_PlayerFlags.SetBits( PlayerFlags_CanRespawn, a ); }
    #endregion

    public bool IsSpawning()     { return m_isSpawning;     }

    // Robot getters and setters
    public int RigIndex()                       { return (int)m_RigIndex; }
    public WeaponControl WeaponControl()        { return m_WeaponControl; }

    // Spine bones being affected
    public UnityEngine.Transform SpineBaseBone()  { return m_SpineBones[ (int)SpineBoneIndex.SpineBase ]; }
    public UnityEngine.Transform SpineTopBone()   { return m_SpineBones[ (int)SpineBoneIndex.SpineTop  ]; }
    public UnityEngine.Transform SpineTargetBone(){ return m_SpineTargetBone; }

    /// <summary>
    /// The physics vehicle reports the transform's current yaw, which eulerAngles gives in the 0 to
    /// 360 range. Other rigs report the tracked m_BotRootYRotation, which Revive stores wrapped to
    /// a signed range.
    /// </summary>
    public float GetBotRootYRotation()      
    {
        if ( true == IsPhysicsVehicle() )
        {
            return gameObject.transform.rotation.eulerAngles.y;
        }

        return m_BotRootYRotation;    
    }

    // Rotation of the spine bones for locomotion
    public float LocomotionSpineYAdjust()  { return m_LocomotionSpineYAdjust; }

    // Rotation of the spine bones when aiming.
    public float AimSpineXAdjust()         { return m_AimSpineXAdjust; }
    public float AimSpineYAdjust()         { return m_AimSpineYAdjust; }
    /// <summary>
    /// Adds the delta and wraps the sum through WrapAngleDegreesSigned, so repeated adjustments do
    /// not keep growing.
    /// </summary>
    public void ModifyAimSpineYAdjust( float value)         { m_AimSpineYAdjust = MathExtensions.WrapAngleDegreesSigned( m_AimSpineYAdjust + value); }

    /// <summary>
    /// Sets all three spine offsets at once, whereas SetAimSpineAdjustValues leaves the locomotion
    /// Y offset untouched.
    /// </summary>
    public void SetSpineAdjustValues(float locomotionY, float aimX, float aimY )
    {
        m_LocomotionSpineYAdjust = locomotionY;
        m_AimSpineXAdjust        = aimX;
        m_AimSpineYAdjust        = aimY; 
    }

    public void SetLastAimSpineXAdjust()
    {
        m_LastAimSpineXAdjust = m_AimSpineXAdjust;
    }
    public void SetAimSpineAdjustValues(float AimX, float AimY)
    {
        m_AimSpineXAdjust        = AimX;
        m_AimSpineYAdjust        = AimY; 
    }
	public int LastBotWeaponUsed
    {
        get { return m_LastBotWeaponUsed; }
    }

    // Easy getters for client scripts
    public UnityEngine.GameObject GetRobotObject()                  { return m_PlayerObject[ (int)RigIndices.Robot ];        }
    public UnityEngine.GameObject GetVehicleObject()                { return m_PlayerObject[ (int)RigIndices.Vehicle ];      }
    public UnityEngine.GameObject GetPhysicsVehicleObject()         { return m_PlayerObject[ (int)RigIndices.PhysicsVehicle ];       }

    public AnimationController GetRobotAnimationController()        { return m_AnimationController[ (int)RigIndices.Robot ]; }
    public AnimationController GetVehicleAnimationController()      { return m_AnimationController[ (int)RigIndices.Vehicle ];}
    public AnimationController GetPhysicsVehicleAnimationController() { return m_AnimationController[ (int)RigIndices.PhysicsVehicle ];      }
    /// <summary>
    /// Follows the current m_RigIndex, so the controller returned changes after SwapRigs.
    /// </summary>
    public AnimationController GetAnimationController()             { return m_AnimationController[ RigIndex() ]; }     // Handy for all bots

    public ArmIKTargets LeftArmIK()  { return m_LeftArmIK;  }
    public ArmIKTargets RightArmIK() { return m_RightArmIK; }

    /// <summary>
    /// Clears the cached respawn state before Start runs.
    /// </summary>
    public virtual void Awake()
    {
        m_SpawnTransform        = null;
        m_OnRemoteRespawnReceived = false;
    }

    // Use this for initialization
    public virtual void Start()
    {
        // insert shield parent for energon shield effect/response for all bots
        m_EnergonShieldParent = new GameObject();
        // The shield effect holder is parented to the player so that it moves with it.
        m_EnergonShieldParent.transform.parent = transform;
        m_EnergonShieldParent.name = "Energon Shield Parent";
        m_EnergonShieldParent.AddComponent<ShieldVFXUpdater>();

        //--- Find the RobotInstancer gameObject and get the animation component within it, similar to the Vehicle Instancer
        GameObject robot = GameObjectExtensions.FindChildGameObjectByTag(gameObject, "RobotInstancer", true);
        // The robot slot is filled by tag. Later steps (the material cache, the root bone lookup,
        // m_AnimationController[0] and the IK chains) use slot 0 without a null check, so the
        // robot instancer must be present.
        if (robot != null)
        {
            PlayerInstancer robotInstancer = robot.GetComponentInChildren<PlayerInstancer>();

            m_PlayerObject[ 0 ] = robotInstancer.GetInstance();
            m_AnimationController[ 0 ] = robot.GetComponentInChildren<AnimationController>();
        }

        m_MaterialManager        =  GetComponent<MaterialManager>();

        // A missing MaterialManager is logged as an error only for objects tagged Player; for any
        // other object Start just skips material caching and tinting.
        if ((m_MaterialManager == null) && (gameObject.tag == "Player"))
        {
            Logging.Logger.Error(GameLog.PLAYER, "PlayerControl Start(): Failed to get MaterialManager");
        }

        if (m_MaterialManager)
        {
        	// cache the robot materials
        	m_MaterialManager.AddMaterialsToCache( m_PlayerObject[ 0 ].transform, MaterialManager.Type.Bot ); 
        }

        //--- Find the VehicleInstancer gameObject and get the animation component within it, this is a child of this component
        GameObject vehicle = GameObjectExtensions.FindChildGameObjectByTag(gameObject, "VehicleInstancer", true);
        
        // The vehicle instance is moved onto the player's layer because its animation controller
        // expects the same layer as the instantiated prefab.
        if (vehicle != null)
        {
            PlayerInstancer vehInstancer = vehicle.GetComponentInChildren<PlayerInstancer>();

            m_PlayerObject[ 1 ] = vehInstancer.GetInstance();
            m_AnimationController[ 1 ] = vehicle.GetComponentInChildren<AnimationController>();
            // AnimationControllers assume they're on the same layer as the instantiated prefab
            m_PlayerObject[ 1 ].layer = gameObject.layer;
        }


        // Vehicle materials are cached only when both the manager and the vehicle instance exist.
        if (m_MaterialManager && m_PlayerObject[ 1 ] != null)
        {
        	m_MaterialManager.AddMaterialsToCache( m_PlayerObject[ 1 ].transform, MaterialManager.Type.TransformVehicle ); 
        }

        GameObject physicsVehicle = GameObjectExtensions.FindChildGameObjectByTag(gameObject, "PhysicsVehicleInstancer", true);
        
        // A missing physics vehicle is an error for Player-tagged objects and only a warning for
        // others. Start continues either way, leaving slot 2 null.
        if (physicsVehicle != null)
        {
            PlayerInstancer vehInstancer = physicsVehicle.GetComponentInChildren<PlayerInstancer>();

            m_PlayerObject[ 2 ] = vehInstancer.GetInstance();
            m_AnimationController[ 2 ] = physicsVehicle.GetComponentInChildren<AnimationController>();

            if (m_MaterialManager)
            {
                m_MaterialManager.AddMaterialsToCache(m_PlayerObject[2].transform, MaterialManager.Type.PhysicsVehicle);
            }
        }
        else
        {
            if ( true == gameObject.tag.Equals( "Player" ) )
            {
                Logging.Logger.Error( GameLog.PLAYER, "Failed to find PhysicsVehicleInstancer" );
            }
            else
            {
                Logging.Logger.Warning( GameLog.PLAYER, "Failed to find PhysicsVehicleInstancer" );
            }
        }
        
        // Get our module controller
        m_ModuleController = GetComponent<ModuleController>();
        
        // Only logged here; HandleCommonInitialTransformation checks m_ModuleController before
        // calling it.
        if (m_ModuleController == null)
        {
            Logging.Logger.Error (GameLog.PLAYER, "PlayerControl failed to get ModuleController script");
        }
        
        // Get other controllers we're using
        m_WeaponControl      = GetComponent<WeaponControl>();
        m_CharacterController = GetComponent<CharacterController>(); 
        m_PlayerInterface     = GetComponent<PlayerInterface>();

        // Bone names must match the rig hierarchy exactly. The root bone is searched under the
        // robot instance, while the spine bones are searched under the whole player object.
        m_RootBone = GameObjectExtensions.FindChildTransformByName( m_PlayerObject[ 0 ], "T_SH_ROOTJ", true );

        m_SpineBones    = new UnityEngine.Transform[ (int)SpineBoneIndex.NUM_SPINE_BONES ];
        m_SpineBones[ (int)SpineBoneIndex.SpineBase ] = GameObjectExtensions.FindChildTransformByName( gameObject, "T_SH_spineBaseJ", true );     // Bone Controlin bone hierarchy - Must match model app naming
        m_SpineBones[ (int)SpineBoneIndex.Spine01   ] = GameObjectExtensions.FindChildTransformByName( gameObject, "T_SH_spine01J", true );     // Bone Controlin bone hierarchy - Must match model app naming
        m_SpineBones[ (int)SpineBoneIndex.Spine02   ] = GameObjectExtensions.FindChildTransformByName( gameObject, "T_SH_spine02J", true );     // Bone Controlin bone hierarchy - Must match model app naming
        m_SpineBones[ (int)SpineBoneIndex.SpineTop  ] = GameObjectExtensions.FindChildTransformByName( gameObject, "T_SH_spineTopJ", true );     // Bone Controlin bone hierarchy - Must match model app naming

        m_SpineTargetBone = GameObjectExtensions.FindChildTransformByName( gameObject, "T_SH_SpineTargetJ", true );     // Bone Controlin bone hierarchy - Must match model app naming

        // Upper-body animations on the robot are rooted at Spine01 rather than at the spine base.
        m_AnimationController[ 0 ].SetUpperBodyAnimRootBone( m_SpineBones[ (int)SpineBoneIndex.Spine01 ] );

        // Idle is forced here and again after the panel poses are sampled and the IK chains are
        // built.
        m_AnimationController[ 0 ].ForcePlayAnim( "Generic_Idle", -1.0f );

        // Register with the player interface
        m_PlayerInterface.SetPlayerControl( this );
        // PlayerInterface must be present, because registration and all bot data used for scaling
        // below come through it.
        m_RigidBodyMass = m_PlayerInterface.GetBotData().m_VehicleData.m_RigidBodyMass;

        // The robot is scaled by m_RobotScale, while both vehicle rigs use m_VehicleScale; each
        // scale is applied uniformly on all three axes.
        if ( null != m_PlayerObject[ (int)RigIndices.Robot ] )
        {
            m_PlayerObject[ (int)RigIndices.Robot          ].transform.localScale = Vector3.one * m_PlayerInterface.GetBotData().m_RobotScale;
        }

        if ( null != m_PlayerObject[ (int)RigIndices.Vehicle ] )
        { 
            m_PlayerObject[ (int)RigIndices.Vehicle ].transform.localScale = Vector3.one * m_PlayerInterface.GetBotData().m_VehicleScale;
        }

        if ( null != m_PlayerObject[ (int)RigIndices.PhysicsVehicle ] )
        { 
            m_PlayerObject[ (int)RigIndices.PhysicsVehicle      ].transform.localScale = Vector3.one * m_PlayerInterface.GetBotData().m_VehicleScale;
        }

        // Adjust the character controller.
        m_CharacterController.center  *= m_PlayerInterface.GetBotData().m_RobotScale;
        
        // Move the character controller up by the skin width to avoid ground hits and vicinity penetrations.
        m_CharacterController.center  += Vector3.up * m_ControllerSkinWidth;
        
        // The controller centre is scaled first and then raised by the unscaled skin width. For
        // example, a centre of (0, 1, 0) with robot scale 2 becomes (0, 2, 0), then (0, 2.25, 0)
        // with the default 0.25 skin. Height and radius are scaled by the same robot scale.
        m_CharacterController.height  *= m_PlayerInterface.GetBotData().m_RobotScale;
        m_CharacterController.radius  *= m_PlayerInterface.GetBotData().m_RobotScale;

        // Set some properties that we require for the camera.
        m_PlayerInterface.SetRobotTargetYOffset( m_CharacterController.height );
        
        // Reset state 
        m_PlayerFlags.Set(0);
        // Root yaw is taken from the spawn transform, while the visual and motion yaw reset to
        // zero on the next line.
        m_BotRootYRotation = transform.rotation.eulerAngles.y;
        
        // Camera can stay with us after we respawn, make sure the rotations match up for starters. 
        m_BotVisualYRotation = m_BotMotionYRotation = 0.0f;

        // Work out which rig to show
        m_RigIndex   = RigIndices.Robot;
        
        // This local is true exactly when a vehicle rig was found. It gates hiding both vehicle
        // rigs and collecting the wheel lists, and it assumes that the physics vehicle exists
        // whenever the vehicle does.
        bool IsProxy = true;
        if(GetVehicleObject() == null) IsProxy = false;
        if(IsProxy)
        {
            GetVehicleObject().SetActive(false);
            GetPhysicsVehicleObject().SetActive( false );               // default to all rigs disabled and give responsibility to the locomotion classes to switch rigs as required
        }
        
        m_RequestedWeaponIndex = -1;          // Nothing requested
        m_RequestedModuleIndex = -1;          // Nothing requested
        
        SetIsDead( false ); // Bring us back to life after dead rag doll effect.
        SetIsDying( false ); // No longer dying.

        // An optional child tagged Shield is scaled with the robot.
        GameObject helper = GameObjectExtensions.FindChildGameObjectByTag( gameObject, "Shield", true );
        if( helper )
        {
            helper.transform.localScale = Vector3.one * m_PlayerInterface.GetBotData().m_RobotScale;
        }

		// Obtain and set up ephemeral/static team tinting
		if ( m_MaterialManager )
		{
			// The bot's two-tone colours become the base tint for all cached materials.
			m_MaterialManager.SetBaseTint( m_PlayerInterface.GetBotData().botColours.twoToneColourA, m_PlayerInterface.GetBotData().botColours.twoToneColourB );
		}

		if (IsProxy) // Only set up wheel references when there is a vehicle rig
		{
			m_TransformationFrontWheels = new List<UnityEngine.Transform>();
			// The transforming rig's wheels are looked up with the TWheelF and TWheelB names, and
			// the physics rig's wheels with WheelF and WheelB.
			GameObjectExtensions.AddChildTransformsStartingWithToArray(GetVehicleObject(), "TWheelF", ref m_TransformationFrontWheels);
			
			m_TransformationRearWheels = new List<UnityEngine.Transform>();
			GameObjectExtensions.AddChildTransformsStartingWithToArray(GetVehicleObject(), "TWheelB", ref m_TransformationRearWheels);
			
			m_PhysicsFrontWheels = new List<UnityEngine.Transform>();
			GameObjectExtensions.AddChildTransformsStartingWithToArray(GetPhysicsVehicleObject(), "WheelF", ref m_PhysicsFrontWheels);
			
			m_PhysicsRearWheels = new List<UnityEngine.Transform>();
			GameObjectExtensions.AddChildTransformsStartingWithToArray(GetPhysicsVehicleObject(), "WheelB", ref m_PhysicsRearWheels);
		}

        GetRobotAnimationController().SetAnimTimeOnLayer(0, 0, true, false, true);

        // Inactive children are included, so panels under disabled objects are collected too. Slot
        // 0 stores each panel's rest pose before any animation is sampled.
        Component[] transforms = GetRobotObject().GetComponentsInChildren(typeof(UnityEngine.Transform), true);
		foreach (UnityEngine.Transform t in transforms)
        {
            if (t.gameObject.tag == "RobotPanel")
            {
                PanelShake panelShake = new PanelShake();
                panelShake.m_Transform = t;
                panelShake.m_LocalPosition[0] = t.localPosition;
                panelShake.m_LocalRotation[0] = t.localRotation;
                m_PanelTransforms.Add(panelShake);
            }
        }

        // Sampling PanelShake moves the panels, and slot 1 records that pose. This must follow the
        // slot 0 capture, because HandleDeathLoop later returns panels to slot 0.
        GetRobotAnimationController().SampleAnimation("PanelShake");
        foreach( PanelShake panelShake in m_PanelTransforms)
        {
            panelShake.m_LocalPosition[1] = panelShake.m_Transform.localPosition ;
            panelShake.m_LocalRotation[1] = panelShake.m_Transform.localRotation ;
        }

        // Create our arm IK solvers.
        m_LeftArmIK  = new ArmIKTargets( m_PlayerObject[ 0 ], "Left",
                               "T_SH_spineTopJ",
                               "T_SH_lShoulderJ",
                               "T_SH_lElbowJ",
                               "T_SH_lWristJ"
                             );

        // Each arm chain runs from the top spine bone through shoulder, elbow and wrist on the
        // robot instance.
        m_RightArmIK = new ArmIKTargets( m_PlayerObject[ 0 ], "Right",
                               "T_SH_spineTopJ",
                               "T_SH_rShoulderJ",
                               "T_SH_rElbowJ",
                               "T_SH_rWristJ"
                             );
        
        m_AnimationController[ 0 ].ForcePlayAnim( "Generic_Idle", -1.0f );

        // Deactivates every panel shake so that none runs from the start.
        ResetPanels();
        
        // Each buffet bone gets a per-axis vector and a scalar. The head has the largest values,
        // and the leg bones the smallest.
        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_lHipJ",     new Vector3( 0.01f, 0.01f, 0.01f ), 0.1f );
        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_rHipJ",     new Vector3( 0.01f, 0.01f, 0.01f ), 0.1f );

        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_lKneeJ",    new Vector3( 0.0f,  0.0f,  0.01f ), 0.1f );
        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_rKneeJ",    new Vector3( 0.0f,  0.0f,  0.01f ), 0.1f );

        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_lAnkleJ",   new Vector3( 0.05f,  0f,   0.05f), 0.1f );
        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_rAnkleJ",   new Vector3( 0.1f,  0f,   0.1f), 0.1f );

        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_lBallJ",    Vector3.one * 0.05f, 0.1f );
        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_rBallJ",    Vector3.one * 0.05f, 0.1f );

        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_HeadJ",     new Vector3( 0.4f, 0.5f, 0.75f), 0.21f );
        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_spine01J",  new Vector3( 0.0f, 0.0f, 0.4f), 0.1f );
        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_spine02J",  new Vector3( 0.4f, 0.0f, 0.0f), 0.15f );
        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_spineTopJ", new Vector3( 0.0f, 0.4f, 0.0f), 0.25f );
        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_lClavicleJ",new Vector3( 0.0f, 0.1f, 0.1f ), 0.2f );
        m_ProceduralBuffet.RegisterBone( m_PlayerObject[ 0 ], "T_SH_rClavicleJ",new Vector3( 0.0f, 0.1f, 0.1f ), 0.2f );

        // Forward uses 5.5 and backward uses 3.5 as the first Init argument, each paired with that
        // direction's maximum run speed from the bot data.
        m_ForwardsDepthBlend.Init( 5.5f, m_PlayerInterface.GetBotData().m_MaxForwardRunSpeed  );
        m_BackwardsDepthBlend.Init( 3.5f, m_PlayerInterface.GetBotData().m_MaxBackwardRunSpeed );
        
        GetRobotAnimationController().RegisterDepthBlendVar(AnimationData.DepthBlendVars.ForwardRunSpeed,  m_ForwardsDepthBlend );
		GetRobotAnimationController().RegisterDepthBlendVar(AnimationData.DepthBlendVars.BackwardRunSpeed, m_BackwardsDepthBlend);

        GetRobotAnimationController().SetIsRobot( true );
        
        m_CurrentRunspeed = m_DestinationRunspeed = 0.0f;

        // Runs after PlayerInterface is set up, because the loadout is looked up from the bot's
        // UID.
        InstantiateModuleDatasForBotItems();
        
        m_HeadBone = GameObjectExtensions.FindChildTransformByName( m_PlayerObject[ 0 ], "T_SH_HeadJ", true );

        // This faction decides ally or enemy classification in RefreshMiniMapDataList and is
        // passed to the line-of-sight ray casts.
        m_OurFaction = FactionProvider.GetFaction( gameObject, true );

        // Without this component, every UpdateMiniMapData call logs and returns early.
        m_MultiPointRaycast = GetComponentInChildren< MultiPointRaycast >();
        if ( m_MultiPointRaycast == null )
        {
            Logging.Logger.Error( GameLog.PLAYER, "PlayerControl unable to find MultiPointRaycast component" );
        }

        m_ProxyHUDComponent = GetComponent<ProxyHUDComponent>();

        // Radio Chat Speech Messages
        m_RadioChatTextID.Add ( BotRadio.Message.Backup,         TextID.BotSpeechBackup       );
        // Dictionary.Add throws on a key already present, so this block, like Start, must run only
        // once per instance.
        m_RadioChatTextID.Add ( BotRadio.Message.Battlecry,      TextID.BotSpeechBattleCry    );
        m_RadioChatTextID.Add ( BotRadio.Message.Bye,            TextID.BotSpeechGoodbye      );
        m_RadioChatTextID.Add ( BotRadio.Message.Follow,         TextID.BotSpeechFollowMe     );
        m_RadioChatTextID.Add ( BotRadio.Message.Hello,          TextID.BotSpeechHello        );
        m_RadioChatTextID.Add ( BotRadio.Message.Repair,         TextID.BotSpeechRepairMe     );
        m_RadioChatTextID.Add ( BotRadio.Message.Sorry,          TextID.BotSpeechSorry        );
        m_RadioChatTextID.Add ( BotRadio.Message.Taunt,          TextID.BotSpeechTaunt        );
        m_RadioChatTextID.Add ( BotRadio.Message.Thanks,         TextID.BotSpeechThanks       );
        m_RadioChatTextID.Add ( BotRadio.Message.Wait,           TextID.BotSpeechWaitHere     );

        // Applies the player's layer to every renderer, including those of the rig instances
        // created under it.
        GameObjectExtensions.SetLayerRecursivelyOnAllRenderers( gameObject, gameObject.layer );
    }

    /// <summary>
    /// Moves both depth-blend values toward m_CurrentRunspeed. The step bounds passed are
    /// ±blendRate × deltaTime: at a deltaTime of 0.02 that is ±0.2 during a move animation at the
    /// default rate of 10, and ±2 otherwise.
    /// </summary>
    protected void BlendVisualRunSpeed()
    {

        float blendRate = 100.0f;

        AnimationController.LayerInfo info = GetAnimationController().GetAnimationLayerInfo(0);
        if ( null != info && true == info.m_AnimationData.IsMoveAnim() )
        {
            blendRate = VISUAL_WALK_RUN_BLEND_RATE;
        }

        m_ForwardsDepthBlend.m_CurrentValue =  MathExtensions.LerpMinMax( m_ForwardsDepthBlend.m_CurrentValue,  m_CurrentRunspeed,
                                                               MathExtensions.FrameCompensatedInterpRate( 10.0f, Time.deltaTime ),
                                                               -blendRate * Time.deltaTime, blendRate * Time.deltaTime );

        m_BackwardsDepthBlend.m_CurrentValue = MathExtensions.LerpMinMax(m_BackwardsDepthBlend.m_CurrentValue, m_CurrentRunspeed,
                                                          MathExtensions.FrameCompensatedInterpRate(10.0f, Time.deltaTime),
                                                          -blendRate * Time.deltaTime, blendRate * Time.deltaTime);

    }

    /// <summary>
    /// Aims the head at the point, then blends back toward the pre-look rotation. A weighting of 1
    /// or more keeps the full look-at, 0.5 goes halfway, and 0 or less keeps the original rotation,
    /// since Quaternion.Lerp clamps its factor.
    /// </summary>
    public void HeadLook(UnityEngine.Vector3 lookAtpos, float weighting) {
        UnityEngine.Quaternion originalRotation = m_HeadBone.rotation;
        m_HeadBone.LookAt(lookAtpos);
        if (weighting < 1) {
            m_HeadBone.rotation = UnityEngine.Quaternion.Lerp(originalRotation, m_HeadBone.rotation, weighting);
        }
    }
    
    /// <summary>
    /// Overridable so that subclasses can supply the loadout from elsewhere.
    /// </summary>
    protected virtual LoadOut GetLoadOut(WelreLia.Bot botUID)
    {
        return LoadoutHelper.GetLoadOut(botUID);
    }


    /// <summary>
    /// Collects module UIDs from loadout consumables and power cores, then the S1_Block shield,
    /// five team buffs and one fixed module, and instantiates each found module as a child. The
    /// shared ids set makes every UID instantiate at most once across all sources.
    /// </summary>
    private void InstantiateModuleDatasForBotItems()
    {
        int i               = 0;
        HashSet<int>    ids = new HashSet<int>();

        // add robot modules - check for subdivision by type
        LoadOut loadout = GetLoadOut( m_PlayerInterface.GetBotData().BotUID );
        
        if ( loadout != null )
        {
            if ( loadout.consumables != null && loadout.consumables.Length > 0 )
            {
                for ( i = 0; i < loadout.consumables.Length; ++i ) {
                    ConsumableData consumable = GameItemDatabase.GetItem((int)(loadout.consumables[i])) as ConsumableData;

                    // Only items of the plain Consumable type contribute modules; other consumable
                    // types are skipped.
                    if ( consumable.type != ConsumableData.ConsumableType.Consumable ) {
                        continue;
                    }

                    if ( consumable.module != null ) {
                        ModuleData module = ModuleManager.GetModule(consumable.module.m_uid);
                        // A module is used only when the lookup returned a live object (Unity's
                        // implicit bool) whose UID has not been seen. For example, if a consumable
                        // and a power core name the same module, only the consumable's copy is
                        // created.
                        if (module && (module != this) && (ids.Contains(consumable.module.m_uid) == false)) {
                            ids.Add(consumable.module.m_uid);
                            InternalConfigUtils.InstantiateAsChild( this, ref module );
                        }
                    }
                }
            }

            if ((loadout.powerCores != null) && (loadout.powerCores.Length > 0)) {
                for (i = 0; i < loadout.powerCores.Length; ++i) {
                    PowerCoreData powerCore = GameItemDatabase.GetItem((int)(loadout.powerCores[i])) as PowerCoreData;

                    if ((powerCore != null ) && (powerCore.module != null)) {
                        ModuleData module = ModuleManager.GetModule(powerCore.module.m_uid);
                        if (module && (module != this) && (ids.Contains(powerCore.module.m_uid) == false)) {
                            ids.Add(powerCore.module.m_uid);
                            InternalConfigUtils.InstantiateAsChild( this, ref module );
                        }
                    }
                }
            }
        }

        // The shield module is added whether or not the bot has a loadout.
        ShieldData shield = ShieldManager.GetShield( WelreLia.Shield.S1_Block );

        if ( ( shield != null ) && ( shield.m_Module != null ) ) {
            ModuleData module = ModuleManager.GetModule( shield.m_Module.m_uid );
        
            if ( module && ( module != this ) && ( ids.Contains( shield.m_Module.m_uid ) == false ) ) {
                ids.Add (shield.m_Module.m_uid);
                InternalConfigUtils.InstantiateAsChild( this, ref module );
            }
        }

        // temp teambuff matches
        // add teambuff1-teambuff5 to module controller
        WelreLia.Ability_Effects[] teambufIDs = { WelreLia.Ability_Effects.Team_Buff_1, WelreLia.Ability_Effects.Team_Buff_2, WelreLia.Ability_Effects.Team_Buff_3, WelreLia.Ability_Effects.Team_Buff_4, WelreLia.Ability_Effects.Team_Buff_5, };
        // Each team buff enum value, cast to int, is used directly as a module UID and checked
        // against the same ids set.
        int teambufcount = teambufIDs.Length;
        for ( int index = 0; index < teambufcount; ++index )
        {
            ModuleData module = ModuleManager.GetModule( (int)( teambufIDs[ index ] ) );
            if ( module && ( module != this ) && ( ids.Contains( (int)( teambufIDs[ index ] ) ) == false ) )
            {
                ids.Add( (int)( teambufIDs[ index ] ) );
                InternalConfigUtils.InstantiateAsChild( this, ref module );
            }
        }

        // temp powerup single-instance until we have modules defined to add to the module controller
        ModuleData powerup = ModuleManager.GetModule( 806486836 );
        // The fixed module ID goes through the same dedupe rule as every other source.
        if ( powerup && ( powerup != this ) && ( ids.Contains( 806486836 ) == false ) )
        {
            ids.Add( 806486836 );
            InternalConfigUtils.InstantiateAsChild( this, ref powerup );
        }
    }

    /// <summary>
    /// The transformation chain runs robot R2V, then vehicle R2Va, then R2Vb one way, and vehicle
    /// V2R, then robot V2Ra, then V2Rb the other way. The three buffet names and EquipmentExtra1
    /// share one handler.
    /// </summary>
    protected virtual void RegisterAnimationHandlers()
    {
        m_AnimationHandlers.Add( "RobotR2V",      HandleRobotR2V                   );
        m_AnimationHandlers.Add( "RobotV2Ra",     HandleRobotV2R                   );
        m_AnimationHandlers.Add( "RobotV2Rb",     HandleRobotTransformationPanels  );
        m_AnimationHandlers.Add( "ClosedPanels",  HandleRobotTransformationPanelsReset);
        
        m_AnimationHandlers.Add( "VehicleIdle",   HandleVehicleIdle                );
        m_AnimationHandlers.Add( "VehicleR2Va",   HandleVehicleR2V                 );
        m_AnimationHandlers.Add( "VehicleR2Vb",   HandleVehicleTransformationPanels);
        m_AnimationHandlers.Add( "VehicleR2VIdle", HandleNoAnimationControl        );
        m_AnimationHandlers.Add( "VehicleV2R",    HandleVehicleV2R                 );
        
        m_AnimationHandlers.Add( "Death",      HandleDeath                      );        // Called when we are exploding
        m_AnimationHandlers.Add( "DeathLoop",  HandleDeathLoop                  );    // Called when we have exploded to slowly return the robot's panels to their original location and orientation
    
        m_AnimationHandlers.Add( "Buffet01",   HandleBuffet);
        m_AnimationHandlers.Add( "Buffet02",   HandleBuffet);
        m_AnimationHandlers.Add( "Buffet03",   HandleBuffet);
        m_AnimationHandlers.Add( "EquipmentExtra1",   HandleBuffet);
    }

    /// <summary>
    /// Unity runs LateUpdate after animation has been applied. The panel shakes and procedural
    /// buffet therefore offset the animated pose, not the reverse.
    /// </summary>
    protected virtual void LateUpdate()
    {
        for ( var i = 0; i < m_PanelTransforms.Count; ++i )
        {
            m_PanelTransforms[i].LateUpdate();
        }
        
        m_ProceduralBuffet.LateUpdate();
    }
    
    /// <summary>
    /// Advances the attach-point blend that transformations start.
    /// </summary>
    protected virtual void Update()

    {
        UpdateExtraVFXAttachPoints();
    }

	protected virtual void FixedUpdate()
	{
	}

	/// <summary>
	/// Turns off rendering of the transforming rig's wheels and turns on the physics rig's wheels.
	/// The lists exist only if Start found a vehicle rig.
	/// </summary>
	protected void HideTransformationWheelsAndShowPhysicsWheels()
	{
		foreach (UnityEngine.Transform frontWheel in m_TransformationFrontWheels)
		{
			GameObjectExtensions.SetRenderState(frontWheel.gameObject, false);
		}
		
		foreach (UnityEngine.Transform rearWheel in m_TransformationRearWheels)
		{
			GameObjectExtensions.SetRenderState(rearWheel.gameObject, false);
		}
		
		foreach (UnityEngine.Transform frontWheel in m_PhysicsFrontWheels)
		{
			GameObjectExtensions.SetRenderState(frontWheel.gameObject, true);
		}
		
		foreach (UnityEngine.Transform rearWheel in m_PhysicsRearWheels)
		{
			GameObjectExtensions.SetRenderState(rearWheel.gameObject, true);
		}
	}


    [UnityEngine.RPC]
    private void ConsumableActivated( int consumableID )
    {

    }

    /// <summary>
    /// Stops layer 5 once its animation has finished.
    /// </summary>
    private void HandleBuffet()
    {
        if ( GetRobotAnimationController().IsAnimFinishedOnLayer( 5 ))
        {
            GetRobotAnimationController().StopAnimOnLayer( 5 );
        }
    }
    /// <summary>
    /// Registered for VehicleR2VIdle and does nothing.
    /// </summary>
    protected void HandleNoAnimationControl()
    {
    }

    /// <summary>
    /// Deactivates each panel shake so that transformations start with panels at rest.
    /// </summary>
    protected void ResetPanels()
    {
        // Reset the robot panels ready for next use.
        for ( var i = 0; i < m_PanelTransforms.Count; ++i )
        {
            m_PanelTransforms[ i ].Deactivate();
        }
    }

    /// <summary>
    /// Marks the player as transforming, restarts the attach-point blend and notifies the module
    /// controller. It also calls TransformStarted on every component of this object, and
    /// SendMessage's DontRequireReceiver means it is no error if none handles it. The current rig
    /// then decides the direction.
    /// </summary>
    protected void HandleCommonInitialTransformation()
    {
        // Check state and handle common sections like sound effects
        SetIsTransforming( true );

        ActivateExtraAttachPointBlend();

        if ( m_ModuleController )
        {
            m_ModuleController.TransformStarted();
        }

        SendMessage( "TransformStarted", SendMessageOptions.DontRequireReceiver ); // notify modules of the start of a transformation.

        // From the robot, the robot starts R2V, and the vehicle is activated but not rendered
        // until its animation takes over, so it does not pop in.
        if ( m_RigIndex == RigIndices.Robot )
        {
            GetRobotAnimationController().PlayAnim( "RobotR2V", -1.0f );
            ResetPanels();

            GetRobotAnimationController().BlendAnimOnLayer( 3, 0.0f, 0.1f, true );

            GetVehicleObject().SetActive( true );
            GameObjectExtensions.SetRenderState( GetVehicleObject(), false ); // Hide the vehicle object until the transformation reveals it ( to prevent pop ).
            GetVehicleAnimationController().PlayAnim( "VehicleIdle", -1.0f );

            // UpdateExtraVFXAttachPoints reads this flag to choose the blend direction, so it must
            // match the direction just started.
            SetIsTransformingToVehicle( true );
        }
        else
        {
            // The audio event path is built from the bot's numeric name.
            // InitiateTransformationAction stops the same event if a transformation action takes
            // over.
            AudioManager.PostEvent( "Bots/" + m_PlayerInterface.GetBotData().NumericName + "/Transform_V2R", gameObject );
            GetVehicleAnimationController().PlayAnim( "VehicleV2R", -1.0f );
            ResetPanels();

            GetRobotObject().SetActive( true );
            GameObjectExtensions.SetRenderState( GetRobotObject(), false ); // Hide the robot until the transformation reveals it ( to prevent pop ).
            GetRobotAnimationController().ForcePlayAnim( "Generic_Idle", -1.0f );

            SetIsTransformingToVehicle( false );
        }
    }

    /// <summary>
    /// Stops the vehicle buffet layer, hides the transforming rig, makes the physics vehicle render
    /// and clears the transforming flag.
    /// </summary>
    protected virtual void CompleteTransformationToVehicle()
    {
        GetVehicleAnimationController().StopAnimOnLayer( 4 );   // stop our vehicle procedural buffet
        
        GetVehicleObject().SetActive( false );
        GameObjectExtensions.SetRenderState( GetPhysicsVehicleObject(), true );

        SetIsTransforming( false );
    }
    

    /// <summary>
    /// Empty base hook, called by HandleVehicleR2V.
    /// </summary>
    protected virtual void TogglePhysicsCar()
    {
    }

    /// <summary>
    /// The base version returns false. HandleVehicleTransformationPanels then completes the
    /// transformation once layer 4 finishes, and HandleVehicleIdle's call has no effect.
    /// </summary>
    protected virtual bool CheckTransform( bool immediate = false )
    {
        return false;
    }
    
    /// <summary>
    /// Deactivates the shown rig, flips the index between Robot and Vehicle, and turns rendering on
    /// for the new rig. It does not activate the new rig; HandleCommonInitialTransformation
    /// activates it beforehand with rendering off.
    /// </summary>
    protected virtual void SwapRigs()
    {
        // Toggle the rig which is being used.
        m_PlayerObject[ RigIndex() ].SetActive( false );
        
        m_RigIndex = (m_RigIndex == RigIndices.Robot) ? RigIndices.Vehicle : RigIndices.Robot;
        
        GameObjectExtensions.SetRenderState( m_PlayerObject[ RigIndex() ], true );

        if(m_RigIndex == RigIndices.Robot)
        {
            // SNAP BACK TO VERTICAL
            
            Vector3 currentRotation = transform.rotation.eulerAngles;
            // Clears pitch and roll but keeps yaw: Euler (10, 90, 5) becomes (0, 90, 0), so the
            // robot stands upright after leaving the vehicle.
            currentRotation.x = currentRotation.z = 0;
            transform.rotation = Quaternion.Euler(currentRotation);
        }
    }

    /// <summary>
    /// Acts only on the first call where the player is dead, not yet dying and grounded. It stops
    /// layers 1 to 5 while keeping layer 0, optionally plays Death, and posts the death audio. It
    /// also clears the target, sets dying, stops any transformation and runs the AudioForDeath
    /// hook. Setting dying makes every later call return false, so true marks the single call that
    /// started the death.
    /// </summary>
    protected bool CheckDeath( bool bPlayDeathAnim = true )
    {
        if ( IsDead() == true && !IsDying() && m_CharacterController.isGrounded )
        {
            m_AnimationController[ RigIndex() ].StopAnimOnLayers( new int[] { 1, 2, 3, 4, 5 } );    // Stop any playing animations other than the idle

            if ( true == bPlayDeathAnim )
            {
                m_AnimationController[ RigIndex() ].ForcePlayAnim( "Death", -1.0f );
            }

            AudioManager.PostEvent( "Bots/" + m_PlayerInterface.GetBotData().NumericName + "/Death", gameObject );

            if ( m_PlayerTargeting )
            {
                m_PlayerTargeting.ClearCurrentTarget();
            }

            SetIsDying( true ); // Flagged as dead - death animation now being played - show the explosion effects etc.
            SetIsTransforming( false ); // Don't transform whilst dying
            
            // Trigger audio for bot death.
            AudioForDeath();
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Disables the collider on every call while dead. Once layer 0's death animation finishes, it
    /// allows respawn and starts returning panels to their rest pose.
    /// </summary>
    protected void HandleDeath()
    {
        if ( IsDead() == false )
        {
            return;
        }

        m_CharacterController.collider.enabled = false;

        if ( GetRobotAnimationController().IsAnimFinishedOnLayer( 0 ) )
        {
            SetCanRespawn( true ); // Allow us to respawn
            HandleDeathLoop();
        }
    }

    /// <summary>
    /// Each call moves every panel 2% of the remaining distance toward its slot 0 rest pose. After
    /// n calls, 0.98^n of the offset remains; for example, after 35 calls about 49% remains.
    /// </summary>
    protected void HandleDeathLoop()
    {
        for ( var i = 0; i < m_PanelTransforms.Count; ++i )
        {
            m_PanelTransforms[ i ].m_Transform.localPosition = Vector3.Lerp( m_PanelTransforms[ i ].m_Transform.localPosition, m_PanelTransforms[ i ].m_LocalPosition[ 0 ], 0.02f );
            m_PanelTransforms[ i ].m_Transform.localRotation = Quaternion.Lerp( m_PanelTransforms[ i ].m_Transform.localRotation, m_PanelTransforms[ i ].m_LocalRotation[ 0 ], 0.02f );
        }
    }

    /// <summary>
    /// Runs only when the transformation-action flag is set and the bot data has action info. It
    /// restarts layer 0, plays the action animations and launches the player upward through
    /// locomotion, or ends the transformation if there is no locomotion. It also stops the V2R
    /// sound. Returning false lets HandleVehicleV2R apply its normal jump instead.
    /// </summary>
    private bool InitiateTransformationAction()
    {
        if ( false == PerformTransformationAction() )
        {
            return false;
        }
        
        TransformationActionInfo info = GetBotData().m_TransformationActionInfo;
        if ( null == info )
        {
            return false;
        }

        GetRobotAnimationController().SetAnimTimeOnLayer( 0, 0, true, false, true );

        // Play our transform action animation
        GetRobotAnimationController().ForcePlayAnim( "TransformationActionA",  0.25f );
        GetRobotAnimationController().ForcePlayAnim( "RobotV2Rb",  0.00f );

        if ( m_Locomotion )
        {
            m_Locomotion.SetIsJumping( true );
            m_Locomotion.SetCurrentYVelocity( info.m_InitialUpwardVelocity );
        }
        else
        {
            SetIsTransforming( false );
        }
        
        AudioManager.PostEvent( "Bots/" + m_PlayerInterface.GetBotData().NumericName + "/Transform_V2R", Fabric.ActionType.StopSound, gameObject );
        
        return true;
    }
    

    /// <summary>
    /// When the robot's R2V finishes on layer 0, the rigs swap to the vehicle and VehicleR2Va
    /// starts, which HandleVehicleR2V continues.
    /// </summary>
    protected void HandleRobotR2V()
    {
        if ( GetRobotAnimationController().IsAnimFinishedOnLayer( 0 ) )
        {
            SwapRigs();
            GetVehicleAnimationController().PlayAnim( "VehicleR2Va", 0.0f );
        }
    }
    
    /// <summary>
    /// When the robot's V2Ra finishes, V2Rb and a fall animation are played and the transformation
    /// ends.
    /// </summary>
    protected void HandleRobotV2R()
    {
        if ( GetRobotAnimationController().IsAnimFinishedOnLayer( 0 ) )
        {
            GetRobotAnimationController().ForcePlayAnim( "RobotV2Rb", 0.0f );
            GetRobotAnimationController().PlayAnim( "Generic_Fall", 1 );
            SetIsTransforming( false );
        }
    }

    /// <summary>
    /// When layer 4's panel animation finishes, ClosedPanels and then AnimatedPanels are forced.
    /// </summary>
    protected void HandleRobotTransformationPanels()
    {
        if ( GetRobotAnimationController().IsAnimFinishedOnLayer( 4 ) )
        {
            GetRobotAnimationController().ForcePlayAnim( "ClosedPanels", -1.0f );
            GetRobotAnimationController().ForcePlayAnim( "AnimatedPanels", 0.0f );
        }
    }    

    /// <summary>
    /// Calls BlendAnimOnLayer on layer 4 each time ClosedPanels is handled.
    /// </summary>
    protected void HandleRobotTransformationPanelsReset()
    {
        GetRobotAnimationController().BlendAnimOnLayer( 4, 0.0f, 0.5f, true );
    } 

    /// <summary>
    /// Proceeds only when CheckTransform(true) returns false. Once the vehicle's layer 4 finishes,
    /// the physics vehicle idles and the transformation completes.
    /// </summary>
    protected void HandleVehicleTransformationPanels()
    {
        if ( !( CheckTransform( true ) ) )
        {
            if ( GetVehicleAnimationController().IsAnimFinishedOnLayer( 4 ) )
            {
                GetPhysicsVehicleAnimationController().ForcePlayAnim( "VehicleIdle", 0.0f );
                CompleteTransformationToVehicle();
            }
        }
    }

    /// <summary>
    /// Acts only while the transforming vehicle rig is inactive.
    /// </summary>
    protected void HandleVehicleIdle()
    {
        if ( ( !m_PlayerObject[ 1 ].activeInHierarchy ) )
        {
            CheckTransform( false );
        }
    }
    
    /// <summary>
    /// When the vehicle's V2R finishes, the rigs swap back to the robot and V2Ra starts. Without a
    /// transformation action, the robot jumps with the bot's exit velocity, halved when airborne:
    /// for example, 10 on the ground but 5 in the air.
    /// </summary>
    protected void HandleVehicleV2R()
    {
        if ( GetVehicleAnimationController().IsAnimFinishedOnLayer(0) )
        {
            SwapRigs();
            GetRobotAnimationController().PlayAnim( "RobotV2Ra", 0 );

            if ( !InitiateTransformationAction() && m_Locomotion ) {
                m_Locomotion.SetIsJumping( true );
                m_Locomotion.SetCurrentYVelocity( m_CharacterController.isGrounded ? m_PlayerInterface.GetBotData().m_FromVehicleTransformationYVelocity : m_PlayerInterface.GetBotData().m_FromVehicleTransformationYVelocity * 0.5f );
            }
        }
    }
    
    /// <summary>
    /// When R2Va finishes, the vehicle idles and R2Vb starts, the physics-car hook runs and the
    /// transforming flag is cleared. CompleteTransformationToVehicle clears the flag again later.
    /// </summary>
    protected void HandleVehicleR2V()
    {
        if ( GetVehicleAnimationController().IsAnimFinishedOnLayer(0) ) 
        {
            GetVehicleAnimationController().ForcePlayAnim( "VehicleIdle", 0 );
			GetVehicleAnimationController().ForcePlayAnim( "VehicleR2Vb", 0 );
			TogglePhysicsCar();
			SetIsTransforming( false );
		}
	}

	/// <summary>
	/// Turns rendering off on all three rig slots at once.
	/// </summary>
	public void DisableAllRendering()
	{
		GameObjectExtensions.SetRenderState( m_PlayerObject[ 0 ], false );
		GameObjectExtensions.SetRenderState( m_PlayerObject[ 1 ], false );
        GameObjectExtensions.SetRenderState( m_PlayerObject[ 2 ], false );
    }

    /// <summary>
    /// Builds the state text, logs it at info level and returns it. Is Vehicle reports only the
    /// physics vehicle, and the jump value prints as a raw number.
    /// </summary>
    public string Dump()
    {
        string output = "Player Control:\n";
        output += "\tIs Spawning: " + m_isSpawning + "\n";
        output += "\tIs Running Forwards: " + IsRunningForward() + "\n";
        output += "\tIs Running Backwards: " + IsRunningBack() + "\n";
        output += "\tHas Pressed Jump: " + HasPressedJump() + "\n";
        output += "\tIs Vehicle: " + IsPhysicsVehicle() + "\n";
        output += "\tIs Dead: " + IsDead() + "\n";
        output += "\tIs Dying: " + IsDying() + "\n";

        Logging.Logger.Info( GameLog.PLAYER, output );

        return output;
    }

    /// <summary>
    /// Only a robot with an animation controller buffets.
    /// </summary>
    protected void PlayBuffetAnim()
    {
        if ( ( RigIndex() != (int)RigIndices.Robot ) || ( null == GetRobotAnimationController() ) )
        {
            return;
        }

        bool canPlay = ( RigIndex() == (int)RigIndices.Robot ) ? 
            GetRobotAnimationController().CanPlayBuffetAnim() : 
            false;
        
        if ( true == canPlay )
        {
            // Adding 1 or 2 at random, modulo 3, always picks a different variant. For example,
            // from 2 it becomes 0 (Buffet01) or 1 (Buffet02).
            m_LastBuffetAnim += ( UnityEngine.Random.value >= 0.5f ) ? 1 : 2;
            m_LastBuffetAnim = m_LastBuffetAnim % 3;

            string buffetVariant = "Buffet0" + ( m_LastBuffetAnim + 1 ).ToString();

            GetRobotAnimationController().ForcePlayAnim( buffetVariant, -1.0f );
        }

        // Panels shake even when no buffet animation could play. With chance 0.2, roughly four in
        // five panels shake.
        TriggerPanelShake( 2.0f, 6000.0f, 1, 0.75f, 0.2f );
    }

    /// <summary>
    /// Empty hook that CheckDeath calls once a death starts.
    /// </summary>
    protected virtual void AudioForDeath()
    {
    }

    /// <summary>
    /// Return the relevant bot data from file.
    /// </summary>
    /// <returns>bot data</returns>
    public BotData GetBotData()
    {
        // Unity's implicit bool treats a destroyed PlayerInterface as missing, so this returns
        // null in that case too.
        bool hasPlayerInterface = m_PlayerInterface;
        return ( true == hasPlayerInterface ) ? m_PlayerInterface.GetBotData() : null;
    }

    public int GetThreatLevel()
    {
        return m_ThreatLevel;
    }

    /// <summary>
    /// Stores the level received by RPC; GetThreatLevel returns it.
    /// </summary>
    [UnityEngine.RPC]
    public void ThreatLevel( int level )
    {
        m_ThreatLevel = level;
    }

    /// <summary>
    /// Refreshes the tracked list and drops destroyed objects, then ray-casts at most one enemy per
    /// call. A single entry is checked directly, while longer lists are scanned round-robin from
    /// the entry after the cursor. Rays start at the controller centre height, or 2.4 up when the
    /// collider is disabled, and reach 200 units.
    /// </summary>
    protected void UpdateMiniMapData()
    {
        if ( m_MultiPointRaycast == null )
        {
            Logging.Logger.Info( GameLog.PLAYER, "UpdateMiniMapData cannot run as m_MultiPointRaycast is null" );
            return;
        }

        RefreshMiniMapDataList();
        
        // Iterates backward so that RemoveAt does not skip the next entry. A destroyed object
        // compares equal to null in Unity.
        for ( int i = m_MiniMapData.Count - 1; i >= 0; i-- )
        {
            if ( m_MiniMapData[ i ].m_GameObject == null )
            {
                m_MiniMapData.RemoveAt( i );
            }
        }

        if ( m_MiniMapData.Count == 0 )
        {
            m_MiniMapLastIndexRayCast = -1;
        }
        else if ( m_MiniMapData.Count == 1 )
        {
            Vector3 targetStartPos = transform.position;

            // The collider is disabled while dead (see HandleDeath), so a fixed height is used as
            // the ray origin then.
            if ( ((Collider)m_CharacterController).enabled )
            {
                targetStartPos += Vector3.up * m_CharacterController.center.y;
            }
            else
            {
                targetStartPos += Vector3.up * 2.4f;
            }
                
            MiniMapData.Type type = m_MiniMapData[ 0 ].m_Type;

            switch( type )
            {
                case MiniMapData.Type.EnemyPlayer:
                case MiniMapData.Type.EnemyNPC:
                case MiniMapData.Type.EnemyOther:

                    if ( m_MiniMapData[ 0 ].m_GameObject )
                    {
                        Vector3 pointPosition = Vector3.zero;
                        // The single-entry check uses the Other raycast source, while the
                        // round-robin path below uses MiniMapClient.
                        m_MiniMapData[ 0 ].m_InLineOfSight = 
                            m_MultiPointRaycast.DoRayCastCheck( 
                            m_MiniMapData[ 0 ].m_GameObject, targetStartPos, m_OurFaction, 200.0f, out pointPosition, MultiPointRaycast.TargetInfo.RaycastSource.Other, true );
                    }

                    break;
                default:
                    break;
            }
        }
        else
        {
            // Clamps the cursor so that the start index below stays within the current list, which
            // may have shrunk.
            if ( m_MiniMapLastIndexRayCast == -1 )
            {
                m_MiniMapLastIndexRayCast = m_MiniMapData.Count - 1;
            }
            else if ( m_MiniMapLastIndexRayCast >= m_MiniMapData.Count - 1 )
            {
                m_MiniMapLastIndexRayCast = m_MiniMapData.Count - 1;
            }

            Vector3 targetStartPos = transform.position;
                
            if ( ((Collider)m_CharacterController).enabled )
            {
                targetStartPos += Vector3.up * m_CharacterController.center.y;
            }
            else
            {
                targetStartPos += Vector3.up * 2.4f;
            }
            
            // For example, with 4 entries and the cursor at 0, the scan starts at 1. If entry 1 is
            // an ally and entry 2 an enemy, entry 2 is ray-cast, index becomes 3, and the cursor
            // is stored as 2.
            int index = ( m_MiniMapLastIndexRayCast + 1 ) % m_MiniMapData.Count;
            bool bRaycastSend = false;

            do
            {
                MiniMapData.Type type = m_MiniMapData[ index ].m_Type;

                switch( type )
                {
                    case MiniMapData.Type.EnemyPlayer:
                    case MiniMapData.Type.EnemyNPC:
                    case MiniMapData.Type.EnemyOther:
                            
                        bRaycastSend = true;

                        if ( m_MiniMapData[ index ].m_GameObject )
                        {
                            // Basic LoS check
                            Vector3 pointPosition = Vector3.zero;
                            m_MiniMapData[ index ].m_InLineOfSight = 
                                m_MultiPointRaycast.DoRayCastCheck( 
                                m_MiniMapData[ index ].m_GameObject, targetStartPos, m_OurFaction, 200.0f, out pointPosition, MultiPointRaycast.TargetInfo.RaycastSource.MiniMapClient, true );
                        }
                            
                        break;
                    default:
                        break;
                }

                index++;
                if ( index == m_MiniMapData.Count )
                {
                    index = 0;
                }
            }
            while ( !bRaycastSend && index != m_MiniMapLastIndexRayCast );
                
            m_MiniMapLastIndexRayCast = index - 1;
        }
    }

    /// <summary>
    /// Linear search that returns the entry's index, or -1 when the object is not tracked.
    /// </summary>
    protected int IsInMiniMapData( GameObject gameObject)
    {
        for ( int i = 0; i < m_MiniMapData.Count; i++ )
        {
            if ( m_MiniMapData[ i ].m_GameObject == gameObject )
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Tracks the parent of every active object tagged TargetBox and skips parentless ones. Alive
    /// comes from a HealthComponent in the parent's children and defaults to true when there is
    /// none. New entries are classified once, by faction and then by the Player or NPC tag;
    /// existing entries only have Alive updated.
    /// </summary>
    protected virtual void RefreshMiniMapDataList()
    {
        GameObject [] targetBoxes = GameObject.FindGameObjectsWithTag( "TargetBox" );

        if (targetBoxes == null) return;

        for( int i = 0; i < targetBoxes.Length; i++ )
        {
            GameObject gameObject = null;
            if ( targetBoxes[ i ].transform.parent != null )
            {
                gameObject = targetBoxes[ i ].transform.parent.gameObject;
            }

            if ( gameObject != null )
            {
                int index = IsInMiniMapData( gameObject );

                bool bAlive = true;
                HealthComponent helath = gameObject.GetComponentInChildren< HealthComponent >();
                if ( helath != null )
                {
                    bAlive = helath.IsAlive;
                }

                if ( index == -1 )
                {
                    MiniMapData.Type type = MiniMapData.Type.AllyPlayer;

                    bool isPlayer = gameObject.tag == "Player";
                    bool isNPC = gameObject.tag == "NPC";
                    
                    bool isAlly = false;

                    if ( m_OurFaction == FactionProvider.GetFaction( gameObject, true ) )
                    {
                        isAlly = true;
                        if ( isPlayer )
                        {
                            type = MiniMapData.Type.AllyPlayer;
                        }
                        else if ( isNPC )
                        {
                            type = MiniMapData.Type.AllyNPC;
                        }
                        else
                        {
                            type = MiniMapData.Type.AllyOther;
                        }
                    }
                    else if ( isPlayer )
                    {
                        type = MiniMapData.Type.EnemyPlayer;
                    }
                    else if ( isNPC )
                    {
                        type = MiniMapData.Type.EnemyNPC;
                    }
                    else
                    {
                        type = MiniMapData.Type.EnemyOther;
                    }

                    // The ally result doubles as the initial line-of-sight value.
                    MiniMapData data = new MiniMapData( gameObject, type, bAlive, isAlly );
                    m_MiniMapData.Add( data );
                }
                else
                {
                    m_MiniMapData[ index ].m_Alive = bAlive;
                }
            }
        }
    }

    /// <summary>
    /// Returns the live list rather than a copy, so changes by callers affect later updates.
    /// </summary>
    public List< MiniMapData > GetMiniMapData()
    {
        return m_MiniMapData;
    }

    /// <summary>
    /// Returns an empty string when there is no WeaponControl; Revive passes the result straight to
    /// ForcePlayAnim.
    /// </summary>
    public string GetWeaponSpecificAnimName( string a_AnimUid )
    {
        // Some animations are weapon based - so need to get get more appropriate info 
        if ( m_WeaponControl )
        {
            return m_WeaponControl.GetWeaponSpecificAnimName( a_AnimUid );
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// A negative chance shakes every panel. Otherwise each panel shakes when a random value
    /// exceeds the chance. Speeds are randomised between 50% and 100% of the given values, and up
    /// to 0.1 is added to the duration. From PlayBuffetAnim, rotation speed falls in 1 to 2,
    /// position speed in 3000 to 6000, and duration in 0.75 to 0.85.
    /// </summary>
    protected void TriggerPanelShake( float rotSpeed, float posSpeed, int damping = 1, float duration = 0.5f, float chance = -1.0f )
    {
        for ( var i = 0; i < m_PanelTransforms.Count; ++i )
        {
            if ( chance < 0.0f || UnityEngine.Random.value > chance )
            {
                float rs = rotSpeed * 0.5f + ( UnityEngine.Random.value * ( rotSpeed * 0.5f ) );
                float ps = posSpeed * 0.5f + ( UnityEngine.Random.value * ( posSpeed * 0.5f ) );
                float d  = duration          + ( UnityEngine.Random.value * 0.1f );
                m_PanelTransforms[ i ].Init( rs, ps, damping, d );
            }
        }
    }

    /// <summary>
    /// Plays only when the effect is assigned and the levelled bot is this player's bot. The effect
    /// is sized by the robot scale while a robot, and by the vehicle scale otherwise.
    /// </summary>
    [UnityEngine.RPC]
    protected void BotLevelUp( WelreLia.Bot botToLevelUp, int a_Level )
    {
        if ( null != m_BotLevelUpVFX && m_PlayerInterface.GetBotData().BotUID == botToLevelUp )
        {
            float scale = 1.0f;
            if ( true == IsRobot() )
            {
                scale = m_PlayerInterface.GetBotData().m_RobotScale;
            }
            else
            {
                scale = m_PlayerInterface.GetBotData().m_VehicleScale;
            }

            VisualEffect.Play( m_BotLevelUpVFX, gameObject, gameObject, 0, scale );
        }
    }

    /// <summary>
    /// Passes the received radio message to BotRadio, played on this object.
    /// </summary>
    [UnityEngine.RPC]
    protected void PlayRadioMessage( BotRadio.Message message )
    {
        BotRadio.PlayMessage( message, gameObject );
    }

    /// <summary>
    /// Places the player, sets all three yaw fields to the signed-wrapped yaw and clears the
    /// upper-body offset. It then clears dead and dying and marks the player as reviving. The
    /// collider that HandleDeath disabled is re-enabled, any weapon is removed, and the
    /// weapon-specific fall animation plays.
    /// </summary>
    protected void Revive( Vector3 position, Quaternion rotation )
    {
        transform.position              = position;
        transform.rotation              = rotation;
        
        m_BotVisualYRotation  = m_BotMotionYRotation = m_BotRootYRotation = MathExtensions.WrapAngleDegreesSigned( rotation.eulerAngles.y );
        m_BotUpperBodyRotationOffset    = 0.0f;
        SetIsDead( false );
        SetIsDying( false );

        SetIsReviving( true );
        m_CharacterController.collider.enabled = true;

        m_WeaponControl.ForceRemoveWeapon();

        GetRobotAnimationController().ForcePlayAnim( GetWeaponSpecificAnimName( "Fall" ), 0.0f );
    }

    /// <summary>
    /// Ignores a projectile that is already registered, so each projectile appears once.
    /// </summary>
    public void RegisterHomingProjectile(Projectile proj)
    {
        if (!m_HomingProjectilesTargettingMe.Contains(proj))
        {
            m_HomingProjectilesTargettingMe.Add(proj);
        }
    }
    
    /// <summary>
    /// Removes the projectile only when it is present.
    /// </summary>
    public void UnregisterHomingProjectile(Projectile proj)
    {
        if (m_HomingProjectilesTargettingMe.Contains(proj))
        {
            m_HomingProjectilesTargettingMe.Remove(proj);
        }
    }

    /// <summary>
    /// Iterates backward so that RemoveAt keeps the remaining indices valid; every projectile has
    /// its homing cleared before removal.
    /// </summary>
    [UnityEngine.RPC]
    public void ClearAllHomingProjectiles()
    {
        for (int i = m_HomingProjectilesTargettingMe.Count - 1; i >=0 ; --i)
        {
            m_HomingProjectilesTargettingMe[i].ClearHoming();
            m_HomingProjectilesTargettingMe.RemoveAt(i);
        }
    }

    /// <summary>
    /// Creates one child per configured attach point, starting at the bot position: controller
    /// centre plus half height, plus the bot offset. For example, a centre of (0, 1.25, 0), height
    /// 2 and offset (0, 0.5, 0) give (0, 2.75, 0). The vehicle position is aVFaxis plus the vehicle
    /// offset. Controller values are read at call time, so calling after Start uses the scaled
    /// dimensions.
    /// </summary>
    protected void SetupExtraVFXAttachPoints( Vector3 aVFaxis )
    {
        if ( null != m_PlayerInterface.GetBotData().m_ExtraVFXAttachPoints )
        {
            for ( int index = 0; index < m_PlayerInterface.GetBotData().m_ExtraVFXAttachPoints.Length; index++ )
            {
                ExtraAttachPoint extraAttachPoint = new ExtraAttachPoint();

                extraAttachPoint.m_Point = new UnityEngine.GameObject( m_PlayerInterface.GetBotData().m_ExtraVFXAttachPoints[ index ].m_Name );
                extraAttachPoint.m_Point.transform.parent = transform;
                extraAttachPoint.m_Point.transform.name = m_PlayerInterface.GetBotData().m_ExtraVFXAttachPoints[ index ].m_Name;

                extraAttachPoint.m_BotPosition = m_CharacterController.center;
                extraAttachPoint.m_BotPosition.y += ( m_CharacterController.height * 0.5f );
                extraAttachPoint.m_BotPosition += m_PlayerInterface.GetBotData().m_ExtraVFXAttachPoints[ index ].m_OffsetFromBotMiddleTop;

                extraAttachPoint.m_Point.transform.localPosition = extraAttachPoint.m_BotPosition;
                extraAttachPoint.m_Point.transform.localRotation = Quaternion.identity;
                extraAttachPoint.m_Point.transform.localScale = Vector3.one;

                extraAttachPoint.m_VehiclePosition = aVFaxis;
                extraAttachPoint.m_VehiclePosition += m_PlayerInterface.GetBotData().m_ExtraVFXAttachPoints[ index ].m_OffsetFromVehicleMiddleTop;

                m_ExtraAttachPoints.Add( extraAttachPoint );
            }
        }
    }

    /// <summary>
    /// Holds one attach object and the two local positions it blends between during
    /// transformations.
    /// </summary>
    public class ExtraAttachPoint
    {
        public UnityEngine.GameObject    m_Point;
        public UnityEngine.Vector3       m_BotPosition = UnityEngine.Vector3.zero;
        public UnityEngine.Vector3       m_VehiclePosition = UnityEngine.Vector3.zero;
    }

    /// <summary>
    /// Restarts the countdown at the full blend time.
    /// </summary>
    private void ActivateExtraAttachPointBlend()
    {
        m_ExtraAttachPointsBlendTime = m_ExtraAttachPointsTransformationBlendTime;
    }

    /// <summary>
    /// While the countdown is running, it decreases by deltaTime and is clamped at zero. The
    /// fraction (T − remaining) / T rises from 0 to 1 and moves each point from bot toward vehicle,
    /// or back, following IsTransformingToVehicle. For example, with T = 1 and 0.25 left, the
    /// fraction is 0.75. The frame that reaches zero places points exactly at their target, after
    /// which updates stop until the next activation.
    /// </summary>
    private void UpdateExtraVFXAttachPoints()
    {
        if ( 0.0f != m_ExtraAttachPointsBlendTime )
        {
            m_ExtraAttachPointsBlendTime -= UnityEngine.Time.deltaTime;

            if ( m_ExtraAttachPointsBlendTime < 0.0f )
            {
                m_ExtraAttachPointsBlendTime = 0.0f;
            }

            bool isTransformingToVehicle = IsTransformingToVehicle();

            float recTimeMult = 1.0f / m_ExtraAttachPointsTransformationBlendTime;

            float blendAmount = recTimeMult * ( m_ExtraAttachPointsTransformationBlendTime - m_ExtraAttachPointsBlendTime );

            for ( int index = 0; index < m_ExtraAttachPoints.Count; index++ )
            {
                if ( isTransformingToVehicle )
                {
                    m_ExtraAttachPoints[ index ].m_Point.transform.localPosition = UnityEngine.Vector3.Lerp( m_ExtraAttachPoints[ index ].m_BotPosition, m_ExtraAttachPoints[ index ].m_VehiclePosition, blendAmount );

                }
                else
                {
                    m_ExtraAttachPoints[ index ].m_Point.transform.localPosition = UnityEngine.Vector3.Lerp( m_ExtraAttachPoints[ index ].m_VehiclePosition, m_ExtraAttachPoints[ index ].m_BotPosition, blendAmount );
                }
            }
        }
    }
}
