/*
 * Runs the physical and visual side of a wheeled vehicle that sits under a parent object holding
 * the Rigidbody, PlayerInterface, PlayerControlProxy and weapon control. Start finds wheel meshes,
 * joints, colliders and suspension joints by tag or name, classifies the layout as car, bike or
 * trike from the wheel counts, builds WheelColliders and friction curves, and instantiates the
 * vehicle weapons. Input arrives through the Throttle, Steer, Handbrake and WeaponFiring
 * properties, or packed into one uint by UpdateVehicleState. FixedUpdate counts grounded wheels
 * and adjusts friction, surface effects and airborne behaviour. Update derives gear, lights,
 * exhaust and skid VFX and advances the weapon deploy state machine, and LateUpdate poses wheels,
 * chassis, nitro effects and bike lean. Particle effects taken out of use are parked in
 * m_EffectsToKill and destroyed once their particles have died out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logging;


[RequireComponent(typeof(AntiRollBars))]
[Serializable]
public class GroundVehicleProxy : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Set by ActivateNitro and cleared by DeactivateNitro. While it is true, UpdateNitro keeps an
    /// effect at each exhaust point, and UpdateWheelGraphics forces a minimum skid force and keeps
    /// the turning-skid branch active.
    /// </summary>
    public bool m_NitroActive { get; private set; }

    public bool m_EnableTelemetryOverlay = false;

    /// <summary>
    /// Overwritten in SetupWheel from each wheel mesh's renderer bounds (half the height), so after
    /// setup it holds the last wheel's value. Used for the collider radius, the suspension pose and
    /// the spin rate.
    /// </summary>
    private float m_WheelRadius = 0.4f;
    /// <summary>
    /// Also overwritten per wheel from the bounds width. Skidmarks use it as their width, and twice
    /// this value is the spacing for interpolated skidmarks.
    /// </summary>
    private float m_WheelWidth = 0.275f;
    /// <summary>
    /// Fraction of the initial sideways drag multiplier kept while the handbrake is held; with an
    /// initial x of 10 the handbrake sets it to 5.
    /// </summary>
    private float m_HandbrakeXDragFactor = 0.5f;
    /// <summary>
    /// Replaced in Start by the vehicle data's drag x, and used as the value the handbrake ramp and
    /// OnDisable restore.
    /// </summary>
    private float m_InitialDragMultiplierX = 10f;
    /// <summary>
    /// Seconds over which CheckHandbrake ramps sideways drag back to its initial value after the
    /// handbrake is released.
    /// </summary>
    private float m_HandbrakeTime = 1.5f;

    /// <summary>
    /// Base delay before a deployed weapon plays its IdleExtra clip; a random extra of 0 to this
    /// value is added, so the gap is 3 to 6 seconds plus the clip length.
    /// </summary>
    private float m_IdleExtraDelay = 3.0f;

    /// <summary>
    /// Bit layout decoded by UpdateVehicleState: bit 0 handbrake, bit 1 firing, bit 2 throttle
    /// sign, bit 3 steer sign, bits 4–7 throttle magnitude, bits 8–11 steer magnitude, each
    /// magnitude masked to four bits.
    /// </summary>
    private const uint VehicleControlFlags_Handbrake = 0x00000001;
    private const uint VehicleControlFlags_Firing = 0x00000002;
    private const uint VehicleControlFlags_ThottleNegative = 0x00000004;
    private const uint VehicleControlFlags_SteerNegative = 0x00000008;
    private const int VehicleControlFlags_ThottleBitShift = 4;
    private const int VehicleControlFlags_SteerBitShift = 8;

    /// <summary>
    /// The parent's Rigidbody. OnDisable nulls it and OnEnable fetches it again, and the per-frame
    /// methods read it without a null check, so they rely on the component being enabled.
    /// </summary>
    [HideInInspector]
    public Rigidbody m_RigidBody;

    /// <summary>
    /// Taken from the parent in SetupReferences; when it is null, SetupWeapon leaves m_Weapons
    /// empty.
    /// </summary>
    [HideInInspector]
    public WeaponControlProxy m_WeaponControl;


    /// <summary>
    /// Taken from the bot data in SetupReferences. Start rewrites its speed arrays element by
    /// element and may rewrite the turn limits, so later code reads m/s and degrees.
    /// </summary>
    [NonSerialized]
    public VehicleData m_VehicleData;

    [NonSerialized]
    public BotData m_BotData;

    /// <summary>
    /// Stored and returned only through the TargetDirection property.
    /// </summary>
    private Vector3 m_TargetDirection = Vector3.zero;

    /// <summary>
    /// The parent's rotation captured before SetupReferences zeroes the parent, so colliders and
    /// steer columns are built in an unrotated frame; Start restores it as its last step.
    /// </summary>
    private Quaternion m_ParentRotation = Quaternion.identity;

    /// <summary>
    /// Marker whose local position becomes the Rigidbody centre of mass, and the point where stunt
    /// and extra-gravity forces are applied.
    /// </summary>
    private Transform m_CenterOfMass;
    /// <summary>
    /// Chassis joint tilted by UpdateVehicleGraphics; UpdateSpeedModifiers samples the surface just
    /// above it.
    /// </summary>
    private Transform m_ChassisJoint;

    /// <summary>
    /// Per-wheel lists filled in a fixed name order by SetupReferences. SetupWheelColliders pairs
    /// the mesh, joint, collider-container and suspension lists by index, so entry i in each list
    /// must be the same wheel.
    /// </summary>
    private List<Transform> m_FrontWheels;
    private List<Transform> m_RearWheels;

    private List<Transform> m_FrontWheelJoints;
    private List<Transform> m_RearWheelJoints;

    private List<Transform> m_FrontWheelColliders;
    private List<Transform> m_RearWheelColliders;

    private List<Transform> m_FrontSuspensionJoints;
    private List<Transform> m_RearSuspensionJoints;

    /// <summary>
    /// Handlebar joint whose yaw follows steering on bikes and on trikes with one front wheel.
    /// </summary>
    private Transform m_BikeHandleBarJoint;

    /// <summary>
    /// Only checked for null; a bike with a rider object and both lean clips gets rider lean
    /// animation in UpdateBikeRider.
    /// </summary>
    public GameObject m_BikeRiderObject;


    /// <summary>
    /// Materials whose _Intensity is written every Update. Index i uses m_LightOptions[i]; lights
    /// beyond the options array are treated as headlights.
    /// </summary>
    public Material[] m_Lights;

    /// <summary>
    /// Up to four points named or tagged Exhaust1..Exhaust4, with Loc_Exhaust1..4 tried only when
    /// none of those exist. The index is shared with m_ExhaustData and m_NitroEffectData.
    /// </summary>
    private List<Transform> m_ExhaustPoints;


    /// <summary>
    /// Per-exhaust emission state. m_Time gathers frame time so smoke is emitted in steps of about
    /// 0.02 s, and a zero m_LastPosition means there was no previous emission, so no trail
    /// interpolation.
    /// </summary>
    struct ExhaustData
    {
        public float m_Time;
        public float m_LastTime;
        public Vector3 m_LastPosition;
    }

    /// <summary>
    /// An instanced effect object paired with the ParticleSystem found in its children; both are
    /// cleared whenever the pair is handed to m_EffectsToKill.
    /// </summary>
    struct ParticleVFXData
    {
        public GameObject m_Effect;
        public ParticleSystem m_Particle;
    }


    /// <summary>
    /// m_EffectGameObject is the prefab the effect was created from, compared by reference to
    /// decide whether a surface change needs a new instance; m_MaxStartSpeed is the instance's
    /// original startSpeed, later scaled by the speed ratio.
    /// </summary>
    struct SkidEffectData
    {
        public ParticleVFXData m_Data;
        public float m_MaxStartSpeed;
        public GameObject m_EffectGameObject;
    }

    /// <summary>
    /// Per-wheel state held in m_Wheels, front wheels first and then rear. Because this is a
    /// struct, updates go through m_Wheels[i], and the foreach copies in CalculateState are only
    /// read.
    /// </summary>
    struct WheelData
    {
        public WheelCollider m_Collider;

        public Transform m_WheelGraphic;
        public Transform m_Joint;
        public Transform m_SuspensionJoint;
        /// <summary>
        /// Rest local y of the suspension joint; pose offsets are added to this value rather than
        /// accumulated on the current position.
        /// </summary>
        public float m_SuspensionJointY;

        public bool m_DriveWheel;
        public bool m_SteerWheel;
        public bool m_FrontWheel;

        public Vector3 m_WheelVel;
        public Vector3 m_GroundSpeed;

        /// <summary>
        /// Rest local Euler angles of the wheel joint. UpdateWheelGraphics restores them each frame
        /// before applying steer and spin, so rotations do not build up.
        /// </summary>
        public Vector3 m_BaseEA;
        /// <summary>
        /// Spin angle in degrees, starting from the joint's rest y and kept wrapped to a signed
        /// range.
        /// </summary>
        public float m_CurrentRotation;

        /// <summary>
        /// Index returned by SkidmarkManager.AddSkidMark and passed back to chain segments; -1
        /// means no trail is in progress.
        /// </summary>
        public int m_LastSkidmark;
        public float m_LastEmitTime;
        public Vector3 m_LastEmitPosition;
        /// <summary>
        /// Forward ground speed from the last grounded frame. It keeps the wheel spinning while
        /// airborne and decays there for non-drive wheels.
        /// </summary>
        public float m_LastGroundSpeedZ;
        /// <summary>
        /// Surface under this wheel at the last friction update; a change triggers a stiffness
        /// lookup and, for rear wheels, a skid particle swap.
        /// </summary>
        public GroundDefinition.TerrainType m_LastTerrainType;
        public SkidEffectData m_SkidEffectData;       
    }

    /// <summary>
    /// One instanced vehicle weapon. The parent of m_Weapon is moved to m_WeaponAttachmentJoint and
    /// rotated to aim, and the targeting locators are read by the WeaponTarget accessors.
    /// </summary>
    struct VehicleWeaponData
    {
        public GameObject m_Weapon;
        public GameObject m_WeaponTargetA;
        public GameObject m_WeaponTargetB;
        public Transform m_WeaponAttachmentJoint;
        public AnimationController m_AnimationController;
        public Animation m_WeaponAnimation;
        public Transform m_WeaponRoot;
    }

    /// <summary>
    /// Chosen in Start from wheel counts: one front and one rear is a bike, one front with any
    /// other rear count is VT_Trike_1_x, any other front count with one rear is VT_Trike_x_1, and
    /// everything else is normal.
    /// </summary>
    enum VehicleType
    {
        VT_NotSet = 0,
        VT_Normal = 1,
        VT_Bike = 2,
        VT_Trike_1_x = 3,
        VT_Trike_x_1 = 4,
    }

    /// <summary>
    /// Sized in Start to the front plus rear mesh counts and filled by SetupWheelColliders.
    /// </summary>
    private WheelData[] m_Wheels;

    /// <summary>
    /// Throttle and steer, both kept in -1..1 by their property setters; negative throttle means
    /// reverse or braking while moving forward.
    /// </summary>
    private float m_Throttle = 0f;
    private float m_Steer = 0f;

    /// <summary>
    /// Bike roll angle in degrees, moved toward its target at 60 degrees per second in BikeBalance.
    /// </summary>
    private float m_CurrentLean = 0f;

    /// <summary>
    /// Multiplies the wheel angle in the combat-mode branch of UpdateWheelGraphics.
    /// </summary>
    private float m_Strafe = 0f;
    private bool m_Handbrake = false;
    /// <summary>
    /// Replaced in Start by the vehicle data's multiplier; only its x component is changed, by the
    /// handbrake and the release ramp.
    /// </summary>
    private Vector3 m_DragMultiplier = new Vector3(2f, 5f, 1f);

    /// <summary>
    /// Templates built from the vehicle data. UpdateFriction rewrites their extremum and asymptote
    /// values every physics step and copies them to each wheel with a per-surface stiffness added.
    /// </summary>
    private WheelFrictionCurve m_ForwardsWfc;
    private WheelFrictionCurve m_SidewaysWfc;
    /// <summary>
    /// Time at which the post-release drag ramp ends; 0 means no ramp is running.
    /// </summary>
    private float m_HandbrakeTimer = 0f;

    /// <summary>
    /// Positive numbers are forward gears from 1, negative numbers are reverse gears, and 0 means
    /// stopped with no throttle; recomputed every Update.
    /// </summary>
    private int m_CurrentGear = 0;

    /// <summary>
    /// Grounded counts recomputed by CalculateState at the start of each FixedUpdate and read by
    /// stunts, jump, rolling friction and airborne handling.
    /// </summary>
    private int m_DriveWheelsOnGround = 0;
    /// <summary>
    /// Incremented by SetupWheel for each wheel flagged as driven and reset before the wheels are
    /// built.
    /// </summary>
    private int m_DriveWheelCount = 0;
    private int m_WheelsOnGround = 0;

    private VehicleType m_Type = VehicleType.VT_NotSet;

    /// <summary>
    /// Set by StoppieKick and cleared by CheckStoppie; m_StoppieAngle is the yaw BikeBalance holds
    /// while the stoppie lasts.
    /// </summary>
    private bool m_DoingStoppie = false;
    private float m_StoppieAngle = 0f;


    /// <summary>
    /// Controller under the PhysicsVehicleInstancer object that maps logical clip names such as
    /// VehicleIdle to real clip names.
    /// </summary>
    private AnimationController m_AnimationController;
    /// <summary>
    /// Animation under the PhysicsVehicle-tagged child, used for vehicle-level clips such as idle,
    /// weapon spawn and despawn, and weapon fire.
    /// </summary>
    private Animation m_VehicleAnimation;



    /// <summary>
    /// Deploying and Retracting last until m_WeaponSpawnTime. m_WeaponQueuedState records a request
    /// made during a transition, so UpdateWeaponGraphics can reverse the transition when it ends.
    /// </summary>
    enum WeaponDeployedState
    {
        Weapon_Hidden,
        Weapon_Deploying,
        Weapon_Deployed,
        Weapon_Retracting
    }
    private WeaponDeployedState m_WeaponsDeployed = WeaponDeployedState.Weapon_Hidden;
    private WeaponDeployedState m_WeaponQueuedState = WeaponDeployedState.Weapon_Hidden;


    private List<VehicleWeaponData> m_Weapons;
    /// <summary>
    /// Absolute Time.time at which the current deploy or retract transition ends; 0 when none is
    /// running.
    /// </summary>
    private float m_WeaponSpawnTime = 0f;
    /// <summary>
    /// Time after which a deployed, non-firing weapon plays its IdleExtra clip.
    /// </summary>
    private float m_LastIdleExtraTime = 0f;

    /// <summary>
    /// When set and the current weapon allows soft or hard lock, UpdateWeaponOrientation aims at
    /// this object.
    /// </summary>
    private GameObject m_WeaponTarget;
    private bool m_WeaponFiring = false;

    /// <summary>
    /// SkidmarkManager found in the scene; when it is null, skidmarks and skid particle swaps are
    /// skipped.
    /// </summary>
    private SkidmarkManager m_Skidmarks;

    /// <summary>
    /// Per-wheel time accumulator that limits skidmark emission to about one mark every 0.02 s
    /// while a trail continues.
    /// </summary>
    private float[] m_SkidmarkTime;
    /// <summary>
    /// Two turning-skid slots: [0] is anchored at SkidMiddle, or SkidLeft when effects are
    /// wheels-only, and [1] at SkidRight, used only in the wheels-only case.
    /// </summary>
    private SkidEffectData[] m_TurningSkidEffectData;
    /// <summary>
    /// Effects taken out of use but still holding live particles. UpdateVFX destroys each once its
    /// particle count reaches zero, and OnDisable destroys all of them at once.
    /// </summary>
    private List<ParticleVFXData> m_EffectsToKill;

    /// <summary>
    /// Skid effect anchors found as direct children by transform.Find; any may be null.
    /// </summary>
    private Transform m_SkidLeft;
    private Transform m_SkidRight;
    private Transform m_SkidMiddle;

    /// <summary>
    /// Emitter found in the scene by object name rather than under this vehicle; smoke is emitted
    /// at world positions along each exhaust's path.
    /// </summary>
    private ParticleEmitter m_ExhaustSmoke;
    /// <summary>
    /// Per-exhaust emission state, allocated only when at least one exhaust point exists.
    /// </summary>
    private ExhaustData[] m_ExhaustData;
    /// <summary>
    /// One nitro effect slot per exhaust point. It stays null when there are no exhaust points,
    /// which makes ActivateNitro return early.
    /// </summary>
    private ParticleVFXData[] m_NitroEffectData;

    /// <summary>
    /// True when the first two front wheel joints have equal up vectors. Odd-index wheels then use
    /// the opposite suspension offset sign and a different spin sign.
    /// </summary>
    private bool m_UseUnusualWheelJointSetup = false;

    /// <summary>
    /// Both audio components are driven in parallel wherever audio is updated, and either may be
    /// absent.
    /// </summary>
    private OLDVehicleAudio m_OLDVehicleAudio;
    private VehicleAudio m_VehicleAudio;
    public GameObject m_VehicleAudioPrefab;


    /// <summary>
    /// Both this and m_CurrentSurfaceType must be present for surface sampling; otherwise surface,
    /// stiffness and skid-particle changes are skipped.
    /// </summary>
    private TerrainFrictionManager m_TerrainFrictionManager;
    private CurrentSurfaceType m_CurrentSurfaceType;

    /// <summary>
    /// Vehicle-level surface sampled at the chassis, forced to NoSurface while airborne. A change
    /// updates audio and swaps the turning skid effect.
    /// </summary>
    private GroundDefinition.TerrainType m_LastTerrainType = GroundDefinition.TerrainType.NoSurface;

    /// <summary>
    /// One pair shared by all wheels: whenever any wheel's surface changes, UpdateFriction
    /// overwrites them from that surface, and they are added, scaled by the allowance modifier, to
    /// each wheel's stiffness.
    /// </summary>
    private float m_ForwardStiffnessModifier;
    private float m_SidewaysStiffnessModifier;

    /// <summary>
    /// Smoothed steer value. It steps toward m_Steer by 0.5 × deltaTime once per wheel per
    /// LateUpdate, so with four wheels at 60 fps it moves about 0.033 per frame.
    /// </summary>
    private float m_LastSteerValue = 0f;


    /// <summary>
    /// Parent object holding the Rigidbody, PlayerInterface, PlayerControlProxy, WeaponControlProxy
    /// and MaterialManager.
    /// </summary>
    private GameObject m_Parent;

    private SimpleBotStatInterface m_SimpleBotStatInterface;
    private PlayerInterface m_PlayerInterface;

    // Used to check whether the player is cloaked
    private PlayerControlProxy m_PlayerControlProxy;

    /// <summary>
    /// When an audio prefab is assigned, it is spawned as a child here; Start later fetches
    /// VehicleAudio from the children, which finds this instance or one already in the hierarchy.
    /// </summary>
    private void Awake()
    {
        if (m_VehicleAudioPrefab)
        {
            GameObject newAudioObject = Instantiate(m_VehicleAudioPrefab, this.transform.position, this.transform.rotation) as GameObject;

            newAudioObject.transform.parent = this.transform;

            m_VehicleAudio = newAudioObject.GetComponent<VehicleAudio>();
        }
    }

    private void Start()
    {
        // Must run first: it fills the part lists, m_VehicleData, m_Parent and the parent-rotation
        // capture that the rest of Start relies on. Its early returns leave m_VehicleData unset.
        SetupReferences();

        // Find the network user client state and check if admin is in vehicle combat mode.
        NetworkUserClient networkUserClient = this.GetComponent<NetworkUserClient>();
        // Copies the character's debug vehicle combat flag only when the whole component chain is
        // present; it enables combat-mode wheel posing in UpdateWheelGraphics.
        if (networkUserClient != null)
        {
            NetworkUserClientState networkUserClientState = networkUserClient.GetComponent<NetworkUserClientState>();
            if (networkUserClientState != null)
            {
                if (networkUserClientState.Character != null)
                {
                    m_VehicleData.m_DebugCombatMode = networkUserClientState.Character.DebugVehicleCombat;
                }
            }
        }


        // From here on, the handbrake and the drag ramp work on the vehicle data's drag
        // multiplier.
        m_DragMultiplier = m_VehicleData.m_DragMultiplier;

        m_OLDVehicleAudio = (OLDVehicleAudio)gameObject.GetComponentInChildren(typeof(OLDVehicleAudio));
        m_VehicleAudio = (VehicleAudio)gameObject.GetComponentInChildren(typeof(VehicleAudio));

        // Sized from the mesh lists; SetupWheelColliders assumes the other per-wheel lists are at
        // least as long.
        m_Wheels = new WheelData[m_FrontWheels.Count + m_RearWheels.Count];

        Transform phyicalVehicleTransform = GameObjectExtensions.FindChildTransformByTag(this.gameObject, "PhysicsVehicle", true);
        if (phyicalVehicleTransform != null)
        {
            // Vehicle-level Animation under the PhysicsVehicle-tagged child, started on its idle
            // clip.
            m_VehicleAnimation = (Animation)(phyicalVehicleTransform.gameObject.GetComponentInChildren(typeof(Animation)));

            if (m_VehicleAnimation != null)
            {
                m_VehicleAnimation.Play(m_AnimationController.GetClipName("VehicleIdle"));
            }
        }



        m_TurningSkidEffectData = new SkidEffectData[2];

        m_SkidLeft = this.transform.Find("SkidLeft");
        m_SkidRight = this.transform.Find("SkidRight");
        m_SkidMiddle = this.transform.Find("SkidMiddle");

        m_EffectsToKill = new List<ParticleVFXData>();

        // Examples: 2 front and 2 rear wheels give VT_Normal, 1 and 1 give VT_Bike, 1 front and 2
        // rear give VT_Trike_1_x. This must happen before SetupWheelColliders, because SetupWheel
        // reads m_Type.
        if (m_FrontWheels.Count == 1)
        {
            if (m_RearWheels.Count == 1)
            {
                m_Type = VehicleType.VT_Bike;
            }
            else
            {
                m_Type = VehicleType.VT_Trike_1_x;
            }
        }
        else
        {
            if (m_RearWheels.Count == 1)
            {
                m_Type = VehicleType.VT_Trike_x_1;
            }
            else
            {
                m_Type = VehicleType.VT_Normal;
            }
        }

        // Builds the colliders; the parent is still at identity rotation here, so their placement
        // is computed in an unrotated frame.
        SetupWheelColliders();
        SetupCenterOfMass();

        // Speed tables authored in mph are converted once to m/s, so every later comparison with
        // Rigidbody velocity uses m/s; 60 mph becomes 26.82 m/s.
        if (m_VehicleData.m_SpeedInMPH)
        {
            for (int forward = 0; forward < m_VehicleData.m_ForwardSpeeds.Length; forward++)
            {
                m_VehicleData.m_ForwardSpeeds[forward] = ConvertMilesPerHourToMetersPerSecond(m_VehicleData.m_ForwardSpeeds[forward]);
            }

            for (int reverse = 0; reverse < m_VehicleData.m_ReverseSpeeds.Length; reverse++)
            {
                m_VehicleData.m_ReverseSpeeds[reverse] = ConvertMilesPerHourToMetersPerSecond(m_VehicleData.m_ReverseSpeeds[reverse]);
            }
        }

        // When the turn limits are not in degrees they are treated as radians and converted, for
        // example 0.5 becomes about 28.65 degrees.
        if (!m_VehicleData.m_TurnInDegress)
        {
            m_VehicleData.m_MaximumTurn = m_VehicleData.m_MaximumTurn * Mathf.Rad2Deg;
            m_VehicleData.m_MinimumTurn = m_VehicleData.m_MinimumTurn * Mathf.Rad2Deg;
        }

            // Skidmark setup needs m_Wheels to be sized, and exhaust setup needs the exhaust
            // points found by SetupReferences.
            SetupSkidmarks();
            SetupExhaust();

            // Recorded after m_DragMultiplier has been replaced, so the handbrake scales and
            // restores the configured value.
            m_InitialDragMultiplierX = m_DragMultiplier.x;


            SetupWeapon();

            SetupLights();

            // Surface-dependent friction and effects need both this manager and a
            // CurrentSurfaceType in the children.
            if (m_VehicleData.m_TerrainFrictionObject)
            {
                m_TerrainFrictionManager = m_VehicleData.m_TerrainFrictionObject.GetComponent<TerrainFrictionManager>();

                m_CurrentSurfaceType = (CurrentSurfaceType)gameObject.GetComponentInChildren(typeof(CurrentSurfaceType));
            }

            // Restores the rotation that SetupReferences zeroed, after all colliders and steer
            // columns have been created.
            m_Parent.transform.rotation = m_ParentRotation;
    }

    /// <summary>
    /// Unity calls OnEnable before Start on first activation, when m_Parent is still null, so this
    /// block runs only on later re-enables, fetching the Rigidbody again after OnDisable cleared
    /// it.
    /// </summary>
    public void OnEnable()
    {
        if (m_Parent != null)
        {
            m_RigidBody = m_Parent.GetComponent<Rigidbody>();

            SetupCenterOfMass();

            if (m_VehicleAudio)
            {
                m_VehicleAudio.ResetRigidBody(m_RigidBody);
            }

            if (m_OLDVehicleAudio)
            {
                m_OLDVehicleAudio.ResetRigidBody(m_RigidBody);
            }
        }

        // Calls a method with an empty body.
        CalculateSpeedModifierEffect();
    }

    /// <summary>
    /// Resets handling state and immediately tears down all skid effects, including those still
    /// waiting for their particles to finish, then forces the weapons back to hidden.
    /// </summary>
    public void OnDisable()
    {
        m_RigidBody = null;

        // Going through the setter schedules a drag ramp if the handbrake was on; the next two
        // lines cancel that ramp and restore the drag directly.
        Handbrake = false;
        m_HandbrakeTimer = 0f;

        m_DragMultiplier.x = m_InitialDragMultiplierX;

        // For each live effect: stop emission, queue it for destruction, and clear the slot so
        // nothing else touches the object afterwards.
        if (m_TurningSkidEffectData != null)
        {
            for (int i = 0; i < m_TurningSkidEffectData.Length; i++)
            {
                if (m_TurningSkidEffectData[i].m_Data.m_Effect && m_TurningSkidEffectData[i].m_Data.m_Particle)
                {
                    bool emissionState = m_TurningSkidEffectData[i].m_Data.m_Particle.enableEmission;
                    if (emissionState)
                    {
                        m_TurningSkidEffectData[i].m_Data.m_Particle.enableEmission = false;

                        m_TurningSkidEffectData[i].m_Data.m_Particle.Stop(true);                        
                    }

                    m_EffectsToKill.Add(m_TurningSkidEffectData[i].m_Data);

                    m_TurningSkidEffectData[i].m_Data.m_Particle = null;
                    m_TurningSkidEffectData[i].m_Data.m_Effect = null;
                }
            }
        }
        if (m_Wheels != null)
        {
            for (int i = 0; i < m_Wheels.Length; i++)
            {
                if (m_Wheels[i].m_SkidEffectData.m_Data.m_Effect && m_Wheels[i].m_SkidEffectData.m_Data.m_Particle)
                {
                    bool emissionState = m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission;
                    if (emissionState)
                    {
                        m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission = false;

                        m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.Stop(true);                        
                    }

                    m_EffectsToKill.Add(m_Wheels[i].m_SkidEffectData.m_Data);

                    m_Wheels[i].m_SkidEffectData.m_Data.m_Particle = null;
                    m_Wheels[i].m_SkidEffectData.m_Data.m_Effect = null;
                }
            }
        }

        if (m_EffectsToKill != null)
        {
            // Iterates backwards so RemoveAt does not shift entries that have not been visited
            // yet; every queued effect is destroyed at once.
            for (int i = m_EffectsToKill.Count - 1; i >= 0; i--)
            {
                m_EffectsToKill[i].m_Particle.Stop(true);
                Destroy(m_EffectsToKill[i].m_Effect);

                m_EffectsToKill.RemoveAt(i);
            }
        }

        // Ensure any weapons are deactivated when we deactivate (work around for stock weapon showing briefly after a vehicle spawn)
        if (m_WeaponsDeployed != WeaponDeployedState.Weapon_Hidden)
        {
            // Clearing the timer as well keeps UpdateWeaponGraphics from running a transition that
            // would otherwise end after re-enable.
            m_WeaponSpawnTime = 0.0f;
            m_WeaponsDeployed = WeaponDeployedState.Weapon_Hidden;
            m_WeaponQueuedState = WeaponDeployedState.Weapon_Hidden;

            // Reset anim just in case
            if (m_VehicleAnimation && m_AnimationController)
            {
                m_VehicleAnimation.Play(m_AnimationController.GetClipName("VehicleIdle"), PlayMode.StopAll);
            }

            // Disable weapon graphics
            for (int i = 0; i < m_Weapons.Count; i++)
            {
                m_Weapons[i].m_Weapon.SetActive(false);
            }
        }
    }

    /////////////////////////////////////////////////////////////////////
    /// Speed modifier calculation
    /////////////////////////////////////////////////////////////////////
    private void CalculateSpeedModifierEffect()
    {
        // When this method was called, it was modifying the cogs.  The cogs no longer exist on any 2D wheeled vehicle,
        //   and the speed values will be set in the VehicleData directly, so we intentionally keep this method empty.
    }

    // Called when boost is toggled on our off to recalculate the speed
    public void OnVehicleBoostModifier()
    {
        // Routes the boost toggle to the same empty method OnEnable calls.
        CalculateSpeedModifierEffect();
    }

    /// <summary>
    /// Runs in FixedUpdate after CalculateState. It samples the vehicle's surface, and on a change
    /// passes it to audio and rebuilds the turning skid effects from the SkidmarkManager prefab for
    /// that surface.
    /// </summary>
    private void UpdateSpeedModifiers()
    {
        if (m_CurrentSurfaceType && m_TerrainFrictionManager)
        {
            // Samples 0.1 units above the chassis joint.
            GroundDefinition.TerrainType newSurfaceType = m_CurrentSurfaceType.GetCurrentSurface(m_ChassisJoint.position + (Vector3.up * 0.1f));

            // Airborne counts as NoSurface, so landing always registers as a surface change.
            if (m_WheelsOnGround == 0)
            {
                newSurfaceType = GroundDefinition.TerrainType.NoSurface;
            }

            if (newSurfaceType != m_LastTerrainType)
            {
                m_LastTerrainType = newSurfaceType;

                if (m_VehicleAudio)
                {
                    m_VehicleAudio.CurrentTerrain = m_LastTerrainType;
                }

                if (m_OLDVehicleAudio)
                {
                    m_OLDVehicleAudio.CurrentTerrain = m_LastTerrainType;
                }

                if (m_Skidmarks != null)
                {
                    GameObject particleSystemPrefab = m_Skidmarks.GetParticleSystemPrefab(m_LastTerrainType, SkidmarkManager.SkidParticleType.Turning);

                    // createNewTurningParticles is false when the surface has no turning prefab,
                    // or when the prefab is the same object slot 0 was last created from.
                    bool createNewTurningParticles = true;
                    if (particleSystemPrefab != null)
                    {
                        if (particleSystemPrefab == m_TurningSkidEffectData[0].m_EffectGameObject)
                        {
                            createNewTurningParticles = false;
                        }
                    }
                    else
                    {
                        createNewTurningParticles = false;
                    }

                    bool effectIsEmitting = false;
                    // Any live slot-0 effect is stopped and queued for destruction whether or not
                    // a replacement is built; its emitting state is kept so a replacement starts
                    // the same way.
                    if (m_TurningSkidEffectData[0].m_Data.m_Effect && m_TurningSkidEffectData[0].m_Data.m_Particle)
                    {
                        effectIsEmitting = m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission;

                        if (effectIsEmitting)
                        {
                            m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = false;

                            m_TurningSkidEffectData[0].m_Data.m_Particle.Stop(true);
                        }

                        m_EffectsToKill.Add(m_TurningSkidEffectData[0].m_Data);

                        m_TurningSkidEffectData[0].m_Data.m_Particle = null;
                        m_TurningSkidEffectData[0].m_Data.m_Effect = null;
                    }

                    if (createNewTurningParticles)
                    {
                        // Remembering the prefab reference is what the equality check above
                        // compares against next time.
                        m_TurningSkidEffectData[0].m_EffectGameObject = particleSystemPrefab;

                        m_TurningSkidEffectData[0].m_Data.m_Effect = Instantiate(particleSystemPrefab, this.transform.position, Quaternion.identity) as GameObject;
                        // Parent choice: SkidMiddle for a single central effect, SkidLeft when
                        // effects are wheels-only, otherwise the vehicle root with an error
                        // logged.
                        if (!m_VehicleData.m_SkidVFXWheelsOnly && m_SkidMiddle)
                        {
                            m_TurningSkidEffectData[0].m_Data.m_Effect.transform.parent = m_SkidMiddle;
                        }
                        else if (m_VehicleData.m_SkidVFXWheelsOnly && m_SkidLeft)
                        {
                            m_TurningSkidEffectData[0].m_Data.m_Effect.transform.parent = m_SkidLeft;
                        }
                        else
                        {
                            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "m_TurningSkidEffectData parent set to main transform as SkidMiddle, SkidLeft, SkidRight not setup.");
                            m_TurningSkidEffectData[0].m_Data.m_Effect.transform.parent = this.transform;
                        }


                        // Zeroing the local pose puts the effect exactly on its anchor.
                        m_TurningSkidEffectData[0].m_Data.m_Effect.transform.localPosition = Vector3.zero;
                        m_TurningSkidEffectData[0].m_Data.m_Effect.transform.localRotation = Quaternion.identity;

                        m_TurningSkidEffectData[0].m_Data.m_Particle = (ParticleSystem)m_TurningSkidEffectData[0].m_Data.m_Effect.GetComponentInChildren(typeof(ParticleSystem));
                        if (m_TurningSkidEffectData[0].m_Data.m_Particle != null)
                        {
                            // The prefab's own start speed is kept as the maximum that UpdateVFX
                            // scales by the speed ratio.
                            m_TurningSkidEffectData[0].m_MaxStartSpeed = m_TurningSkidEffectData[0].m_Data.m_Particle.startSpeed;
                            m_TurningSkidEffectData[0].m_Data.m_Particle.Play(true);
                            if (effectIsEmitting)
                            {
                                m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = true;
                            }
                            else
                            {
                                m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = false;
                            }
                        }
                    }
                    else if (m_TurningSkidEffectData[0].m_Data.m_Effect && m_TurningSkidEffectData[0].m_Data.m_Particle)
                    {
                        m_TurningSkidEffectData[0].m_Data.m_Particle.Play(true);
                        if (effectIsEmitting)
                        {
                            m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = true;
                        }
                        else
                        {
                            m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = false;
                        }
                    }

                    // The right-hand slot exists only in wheels-only mode. effectIsEmitting is
                    // overwritten only when slot 1 held a live effect; otherwise it keeps slot 0's
                    // value.
                    if (m_VehicleData.m_SkidVFXWheelsOnly)
                    {
                        if (m_TurningSkidEffectData[1].m_Data.m_Effect && m_TurningSkidEffectData[1].m_Data.m_Particle)
                        {
                            effectIsEmitting = m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission;

                            if (effectIsEmitting)
                            {
                                m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = false;

                                m_TurningSkidEffectData[1].m_Data.m_Particle.Stop(true);
                            }

                            m_EffectsToKill.Add(m_TurningSkidEffectData[1].m_Data);

                            m_TurningSkidEffectData[1].m_Data.m_Particle = null;
                            m_TurningSkidEffectData[1].m_Data.m_Effect = null;
                        }

                        if (createNewTurningParticles)
                        {
                            m_TurningSkidEffectData[1].m_EffectGameObject = particleSystemPrefab;

                            // Built from the same prefab as slot 0 but anchored at SkidRight.
                            m_TurningSkidEffectData[1].m_Data.m_Effect = Instantiate(particleSystemPrefab, this.transform.position, Quaternion.identity) as GameObject;
                            if (m_SkidRight)
                            {
                                m_TurningSkidEffectData[1].m_Data.m_Effect.transform.parent = m_SkidRight;
                            }
                            else
                            {
                                Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "m_TurningSkidEffectData parent set to main transform as SkidMiddle, SkidLeft, SkidRight not setup.");
                                m_TurningSkidEffectData[1].m_Data.m_Effect.transform.parent = this.transform;
                            }


                            m_TurningSkidEffectData[1].m_Data.m_Effect.transform.localPosition = Vector3.zero;
                            m_TurningSkidEffectData[1].m_Data.m_Effect.transform.localRotation = Quaternion.identity;

                            m_TurningSkidEffectData[1].m_Data.m_Particle = (ParticleSystem)m_TurningSkidEffectData[1].m_Data.m_Effect.GetComponentInChildren(typeof(ParticleSystem));
                            if (m_TurningSkidEffectData[1].m_Data.m_Particle != null)
                            {
                                m_TurningSkidEffectData[1].m_MaxStartSpeed = m_TurningSkidEffectData[1].m_Data.m_Particle.startSpeed;
                                m_TurningSkidEffectData[1].m_Data.m_Particle.Play(true);
                                if (effectIsEmitting)
                                {
                                    m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = true;
                                }
                                else
                                {
                                    m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = false;
                                }
                            }
                        }
                        else if (m_TurningSkidEffectData[1].m_Data.m_Effect && m_TurningSkidEffectData[1].m_Data.m_Particle)
                        {
                            m_TurningSkidEffectData[1].m_Data.m_Particle.Play(true);
                            if (effectIsEmitting)
                            {
                                m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = true;
                            }
                            else
                            {
                                m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = false;
                            }
                        }
                    }
                }
            }
        }
    }

    /////////////////////////////////////////////////////////////////////
    /// Ground vehicle set up
    /////////////////////////////////////////////////////////////////////
    private void SetVehicleArrayEntry(string n, ref List<Transform> v)
    {
        // Tries the tag first and then the name. Each call adds at most one transform, and nothing
        // when neither is found, so list lengths reflect which parts the model has.
        Transform child = GameObjectExtensions.FindChildTransformByTag(this.gameObject, n, true);
        if (child == null)
        {
            child = GameObjectExtensions.FindChildTransformByName(this.gameObject, n, true);
        }

        if (child != null)
        {
            v.Add(child);
            return;
        }
    }
    /// <summary>
    /// Only logs when a list is empty; setup continues and later indexing relies on the lists being
    /// filled.
    /// </summary>
    private void CheckVehicleArrayEntry(ref List<Transform> v, string e)
    {
        if (v.Count == 0)
        {
            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "CheckVehicleArrayEntry() : " + e);
        }
    }



    /// <summary>
    /// Core setup function
    /// </summary>
    private void SetupReferences()
    {
        // Requires the vehicle to sit under a parent transform; the parent holds every sibling
        // component used below.
        m_Parent = this.transform.parent.gameObject;

        // Matches the parent's layer so this object is on the same collision layer; wheel
        // colliders copy it later.
        this.gameObject.layer = m_Parent.layer;

        GameObject physicalVehicleInstancer = GameObjectExtensions.FindChildGameObjectByTag(m_Parent, "PhysicsVehicleInstancer", true);
        if (physicalVehicleInstancer)
        {
            // Without this controller, clip-name lookups used later for vehicle animation have no
            // source.
            m_AnimationController = physicalVehicleInstancer.GetComponentInChildren<AnimationController>();
        }
        else
        {
            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicleProxy::SetupReferences - failed to find gameObjectByTag('PhysicsVehicleInstancer'). Can't setup animations.");
        }



        // Each early return below leaves m_BotData, m_VehicleData, m_RigidBody and the part lists
        // unset.
        m_PlayerInterface = m_Parent.GetComponent<PlayerInterface>();
        if(m_PlayerInterface == null)
        {
            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicleProxy::SetupReferences Error: failed to get PlayerInterface - unable to setup vehicle");
            return;
        }

        m_PlayerControlProxy = m_Parent.GetComponent<PlayerControlProxy>();
        if(m_PlayerControlProxy == null)
        {
            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicleProxy::SetupReferences Error: failed to get PlayerControlProxy - unable to setup vehicle");
            return;
        }

        m_BotData = m_PlayerInterface.GetBotData();

        // All tuning values for the rest of the component come from this object.
        m_VehicleData = m_BotData.m_VehicleData;


        // The parent is turned to identity until the end of Start, so world positions used to
        // place colliders match the model's own frame.
        m_ParentRotation = m_Parent.transform.rotation;
        m_Parent.transform.rotation = Quaternion.identity;


        m_RigidBody = this.transform.parent.GetComponent<Rigidbody>();
        m_WeaponControl = this.transform.parent.GetComponent<WeaponControlProxy>();

        m_SimpleBotStatInterface = ComponentUtil.GetComponentInParents<SimpleBotStatInterface>(this);
        if (m_SimpleBotStatInterface == null)
        {
            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicleProxy failed to get SimpleBotStatInterface");
        }

        // Looked up by exact name; a missing centre-of-mass marker skips SetupCenterOfMass.
        m_CenterOfMass = GameObjectExtensions.FindChildTransformByName(this.gameObject, "CenterOfMass", true);
        m_ChassisJoint = GameObjectExtensions.FindChildTransformByName(this.gameObject, "T_ChassisJ", true);
        m_BikeHandleBarJoint = GameObjectExtensions.FindChildTransformByName(this.gameObject, "T_HandleBarsPVJ", true);

        m_FrontWheels = new List<Transform>();
        m_RearWheels = new List<Transform>();

        m_FrontWheelJoints = new List<Transform>();
        m_FrontSuspensionJoints = new List<Transform>();
        m_RearWheelJoints = new List<Transform>();

        m_FrontWheelColliders = new List<Transform>();
        m_RearWheelColliders = new List<Transform>();
        m_RearSuspensionJoints = new List<Transform>();


        // Wheel index 1 has no suffix and indices 2 and 3 use two digits, so i=1 tries names like
        // "WheelFL02_01_Lod1" and "T_lFrontWheel02J", while collider names use the plain number,
        // such as "ColliderFL2".
        for (int i = 0; i < 3; i++)
        {
            // Lod1 wheels
            int wheelIndex = i + 1;
            string iString = wheelIndex == 1 ? String.Empty : wheelIndex.ToString("D2");
            string wheelColliderIndexString = wheelIndex.ToString();

            // Left, right and centre variants are tried in this order, so a four-wheel car gets
            // front-left then front-right at each index; this order decides which entries share an
            // index across the lists.
            SetVehicleArrayEntry("WheelFL" + iString + "_01_Lod1", ref m_FrontWheels);
            SetVehicleArrayEntry("WheelFR" + iString + "_01_Lod1", ref m_FrontWheels);
            SetVehicleArrayEntry("WheelF" + iString + "_01_Lod1", ref m_FrontWheels);
            SetVehicleArrayEntry("T_lFrontWheel" + iString + "J", ref m_FrontWheelJoints);
            SetVehicleArrayEntry("T_rFrontWheel" + iString + "J", ref m_FrontWheelJoints);
            SetVehicleArrayEntry("T_FrontWheel" + iString + "J", ref m_FrontWheelJoints);

            SetVehicleArrayEntry("T_FrontSuspension" + iString + "J", ref m_FrontSuspensionJoints);
            SetVehicleArrayEntry("T_lFrontSuspension" + iString + "J", ref m_FrontSuspensionJoints);
            SetVehicleArrayEntry("T_rFrontSuspension" + iString + "J", ref m_FrontSuspensionJoints);

            SetVehicleArrayEntry("ColliderFL" + wheelColliderIndexString, ref m_FrontWheelColliders);
            SetVehicleArrayEntry("ColliderFR" + wheelColliderIndexString, ref m_FrontWheelColliders);
            SetVehicleArrayEntry("ColliderF" + wheelColliderIndexString, ref m_FrontWheelColliders);

            SetVehicleArrayEntry("WheelBL" + iString + "_01_Lod1", ref m_RearWheels);
            SetVehicleArrayEntry("WheelBR" + iString + "_01_Lod1", ref m_RearWheels);
            SetVehicleArrayEntry("WheelB" + iString + "_01_Lod1", ref m_RearWheels);
            SetVehicleArrayEntry("T_lRearWheel" + iString + "J", ref m_RearWheelJoints);
            SetVehicleArrayEntry("T_rRearWheel" + iString + "J", ref m_RearWheelJoints);
            SetVehicleArrayEntry("T_RearWheel" + iString + "J", ref m_RearWheelJoints);

            SetVehicleArrayEntry("T_RearSuspension" + iString + "J", ref m_RearSuspensionJoints);
            SetVehicleArrayEntry("T_lRearSuspension" + iString + "J", ref m_RearSuspensionJoints);
            SetVehicleArrayEntry("T_rRearSuspension" + iString + "J", ref m_RearSuspensionJoints);

            SetVehicleArrayEntry("ColliderBL" + wheelColliderIndexString, ref m_RearWheelColliders);
            SetVehicleArrayEntry("ColliderBR" + wheelColliderIndexString, ref m_RearWheelColliders);
            SetVehicleArrayEntry("ColliderB" + wheelColliderIndexString, ref m_RearWheelColliders);
        }
        
        // Only reports empty lists; a list that is shorter but not empty is not detected here.
        CheckVehicleArrayEntry(ref m_FrontWheels, "Front wheel meshes missing!");
        CheckVehicleArrayEntry(ref m_FrontWheelJoints, "Front wheel joints missing!");
        CheckVehicleArrayEntry(ref m_FrontWheelColliders, "Front wheel colliders missing!");
        CheckVehicleArrayEntry(ref m_FrontSuspensionJoints, "Front suspension joints missing!");
        CheckVehicleArrayEntry(ref m_RearWheels, "Rear wheel meshes missing!");
        CheckVehicleArrayEntry(ref m_RearWheelJoints, "Rear wheel joints missing!");
        CheckVehicleArrayEntry(ref m_RearWheelColliders, "Rear wheel colliders missing!");
        CheckVehicleArrayEntry(ref m_RearSuspensionJoints, "Rear suspension joints missing!");


        // Bikes and single-front trikes rotate the handlebar joint for steering, so without it the
        // front end does not turn visibly.
        if (m_FrontWheels.Count == 1 && m_BikeHandleBarJoint == null)
        {
            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicle SetupReferences() : only one front wheel, but no T_HandleBarsPVJ joint for handle bars.  Bike won't work correctly");
        }

        m_ExhaustPoints = new List<Transform>();

        // Exhaust1..Exhaust4 are tried first, and Loc_Exhaust1..4 only if none of those exist.
        for(int i = 0; i < 4; i ++)
        {
            SetVehicleArrayEntry("Exhaust" + (i + 1).ToString(), ref m_ExhaustPoints);
        }

        if(m_ExhaustPoints.Count == 0)
        {
            for (int i = 0; i < 4; i++)
            {
                SetVehicleArrayEntry("Loc_Exhaust" + (i + 1).ToString(), ref m_ExhaustPoints);
            }
        }
    }

    /// <summary>
    /// Builds up to two weapons from weapon slot 3, each from a prefab and a cached attach joint;
    /// every instance is parented here, rescaled, given LODs and an animation controller, then
    /// stored hidden in m_Weapons.
    /// </summary>
    private void SetupWeapon()
    {
        // Always allocated before the early return, so later code can read Count even when there
        // is no weapon control.
        m_Weapons = new List<VehicleWeaponData>();

        if (m_WeaponControl == null)
            return;

        WeaponData vehicleWeaponData = m_BotData.m_WeaponData[3];
        MaterialManager materialManager = m_Parent.GetComponent<MaterialManager>();

        // Get the default values from the control proxy so the behavior for adjusting the weapon attach info is centralized.
        CachedWeaponAttachInfo cachedAttachInfo = m_WeaponControl.GetCachedWeaponAttachInfo(3);

        for (int i = 0; i < 2; i++)
        {
            // Slot i of weapon set 3's prefabs pairs with attach joint i; either being null skips
            // that weapon.
            GameObject vehicleWeaponPreload = m_PlayerInterface.GetWeaponPrefabData().m_WeaponPrefabs[3][i];

            // If the weapon exists and it has a joint to attach to.
            if (cachedAttachInfo.m_AttachJoints[i] != null && vehicleWeaponPreload != null)
            {
                // Set up the mounts if the joints were found.
                Transform jointTransform = cachedAttachInfo.m_AttachJoints[i];
                if (jointTransform != null)
                {
                    GameObject instanceWeapon = Instantiate(vehicleWeaponPreload) as GameObject;
                    if (instanceWeapon != null)
                    {
                        if (materialManager)
                        {
                            materialManager.AddMaterialsToCache(instanceWeapon.transform, MaterialManager.Type.VehicleWeapon);
                        }

                        instanceWeapon.transform.parent = this.gameObject.transform;

                        GameObject vehicleWeapon = GameObjectExtensions.FindChildGameObjectByTag(instanceWeapon, "VehicleWeapon", true);
                        if (vehicleWeapon == null)
                        {
                            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicle::SetupWeapon: Unable to find tag VehicleWeapon for VehicleWeapon " + i + " on: " + this.gameObject);
                            Destroy(instanceWeapon);
                            // Returns rather than continuing, so a failure on the first weapon
                            // also skips the second.
                            return;
                        }

                        // Dividing each component by its absolute value keeps only its sign, then
                        // the configured scale is applied, e.g. (-2, 1, 1) becomes (-1, 1, 1),
                        // then (-1.5, 1.5, 1.5) for a scale of 1.5.
                        Vector3 scale = vehicleWeapon.transform.localScale;
                        scale.x /= Mathf.Abs(scale.x);
                        scale.y /= Mathf.Abs(scale.y);
                        scale.z /= Mathf.Abs(scale.z);

                        scale.Scale(vehicleWeaponData.m_WeaponAttachInfo[i].m_XYZScale);

                        vehicleWeapon.transform.localScale = scale;

                        float[] lodTransitionHeights = i == 0 ? m_PlayerInterface.GetWeaponPrefabData().m_WeaponPrefabs[3].m_Weapon1LodTransitionHeights : m_PlayerInterface.GetWeaponPrefabData().m_WeaponPrefabs[3].m_Weapon2LodTransitionHeights;

                        // LOD level k gets every renderer whose name ends with "_lod" + k,
                        // ignoring case, with the configured transition height for that level.
                        if (lodTransitionHeights != null && lodTransitionHeights.Length > 0)
                        {
                            LODGroup lodGroup = GameObjectExtensions.GetOrAddComponent<LODGroup>(vehicleWeapon);
                            Renderer[] renderers = vehicleWeapon.GetComponentsInChildren<Renderer>(true);

                            LOD[] lods = new LOD[lodTransitionHeights.Length];
                            for(int lodIndex = 0; lodIndex < lods.Length; lodIndex++)
                            {
                                List<Renderer> lodRenderers = new List<Renderer>();
                                foreach(Renderer renderer in renderers)
                                {
                                    if (renderer.name.EndsWith("_lod" + lodIndex, System.StringComparison.OrdinalIgnoreCase))
                                    {
                                        lodRenderers.Add(renderer);
                                    }
                                }

                                lods[lodIndex] = new LOD(lodTransitionHeights[lodIndex], lodRenderers.ToArray());
                            }

                            lodGroup.SetLODS(lods);
                        }

                        // Reuses a controller already in the prefab, or adds one to the
                        // VehicleWeapon object, then points it at this weapon's animation tables.
                        AnimationController animationController = instanceWeapon.GetComponentInChildren(typeof(AnimationController)) as AnimationController;
                        if (animationController == null)
                        {
                            animationController = vehicleWeapon.AddComponent<AnimationController>();
                        }
                        animationController.m_AnimationTables = vehicleWeaponData.m_WeaponAttachInfo[i].m_WeaponAnimTables;
                        animationController.m_AnimationList = vehicleWeaponData.m_WeaponAttachInfo[i].m_WeaponAnimList;
                        animationController.m_ObjectTag = "VehicleWeapon";
                        animationController.Init(instanceWeapon, true);

                        // Finally store everything off.
                        VehicleWeaponData weaponData;
                        weaponData = new VehicleWeaponData();
                        weaponData.m_Weapon = vehicleWeapon;
                        weaponData.m_WeaponAttachmentJoint = jointTransform;
                        weaponData.m_AnimationController = animationController;
                        weaponData.m_WeaponAnimation = (Animation)instanceWeapon.GetComponentInChildren(typeof(Animation));
                        if (weaponData.m_WeaponAnimation == null)
                        {
                            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicle::SetupWeapon: Unable to find animation for weapon " + i + " on: " + this.gameObject);
                        }

                        // The root joint is optional; it is logged and left null when missing.
                        GameObject weaponRoot = GameObjectExtensions.FindChildGameObjectByName(instanceWeapon.gameObject, "T_ROOTJ", true);
                        if (weaponRoot != null)
                        {
                            weaponData.m_WeaponRoot = weaponRoot.transform;
                        }
                        else
                        {
                            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicle::SetupWeapon: Unable to find root joint for weapon " + i + " on: " + this.gameObject);
                            weaponData.m_WeaponRoot = null;
                        }

                        weaponData.m_WeaponTargetA = GameObjectExtensions.FindChildGameObjectByName(instanceWeapon, "Loc_TargetingA", true);
                        weaponData.m_WeaponTargetB = GameObjectExtensions.FindChildGameObjectByName(instanceWeapon, "Loc_TargetingB", true);

                        // Weapons start inactive; the WeaponDeployed setter activates them when
                        // deployment begins.
                        weaponData.m_Weapon.SetActive(false);

                        m_Weapons.Add(weaponData);
                    }
                }
            }
        }
    }

    private void SetupLights()
    {
        // Only a warning; UpdateLights treats lights with no option as headlights.
        if (m_Lights.Length != m_VehicleData.m_LightOptions.Length)
        {
            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "SetupLights number of lights doesn't match number of light options.  All lights without an option set will be treated as headlights");
        }
    }

    /// <summary>
    /// Starts both curves at their maximum extremum and asymptote values; UpdateFriction lowers
    /// these each physics step from lateral speed.
    /// </summary>
    private void SetupWheelFrictionCurve()
    {
        m_ForwardsWfc = new WheelFrictionCurve();
        m_SidewaysWfc = new WheelFrictionCurve();

        m_ForwardsWfc.extremumSlip = m_VehicleData.m_ForwardWheelFriction.m_FWFExtremumSlip;
        m_ForwardsWfc.extremumValue = m_VehicleData.m_ForwardWheelFriction.m_FWFExtremumValueMax;
        m_ForwardsWfc.asymptoteSlip = m_VehicleData.m_ForwardWheelFriction.m_FWFAsymptoteSlip;
        m_ForwardsWfc.asymptoteValue = m_VehicleData.m_ForwardWheelFriction.m_FWFAsymptoteValueMax;
        m_ForwardsWfc.stiffness = m_VehicleData.m_ForwardWheelFriction.m_FWFStiffness;

        m_SidewaysWfc.extremumSlip = m_VehicleData.m_SidewaysWheelFriction.m_SWFExtremumSlip;
        m_SidewaysWfc.extremumValue = m_VehicleData.m_SidewaysWheelFriction.m_SWFExtremumValueMax;
        m_SidewaysWfc.asymptoteSlip = m_VehicleData.m_SidewaysWheelFriction.m_SWFAsymptoteSlip;
        m_SidewaysWfc.asymptoteValue = m_VehicleData.m_SidewaysWheelFriction.m_SWFAsymptoteValueMax;
        m_SidewaysWfc.stiffness = m_VehicleData.m_SidewaysWheelFriction.m_SWFStiffness;

    }

    /// <summary>
    /// Creates a WheelCollider for one wheel and returns its WheelData; it also sets steer and
    /// drive flags from the vehicle options and counts drive wheels.
    /// </summary>
    private WheelData SetupWheel(Transform wheelContainerTransform, Transform wheelGraphicsTransform, Transform jointTransform, Transform suspensionJointTransform, bool frontWheel)
    {
        // For non-bikes the collider is raised by half the suspension range, so the modelled wheel
        // sits at the middle of the collider's travel; a 0.3 range raises it by 0.15.
        Vector3 localWheelPosition = jointTransform.position;

        if (m_Type != VehicleType.VT_Bike)
        {
            if (frontWheel)
            {
                localWheelPosition += Vector3.up * (m_VehicleData.m_SuspensionRangeFront * 0.5f);
            }
            else
            {
                localWheelPosition += Vector3.up * (m_VehicleData.m_SuspensionRangeRear * 0.5f);
            }
        }

        // The collider object is parented to the wheel's collider-container transform and takes
        // the wheel mesh's rotation.
        GameObject wheelColliderInstance = new GameObject(wheelGraphicsTransform.name + " Collider");
        wheelColliderInstance.transform.position = localWheelPosition;
        wheelColliderInstance.transform.parent = wheelContainerTransform;
        wheelColliderInstance.transform.rotation = wheelGraphicsTransform.rotation;

        wheelColliderInstance.layer = m_Parent.layer;


        WheelCollider tempWheelCollider = wheelColliderInstance.AddComponent(typeof(WheelCollider)) as WheelCollider;
        if (frontWheel)
        {
            tempWheelCollider.suspensionDistance = m_VehicleData.m_SuspensionRangeFront;
        }
        else
        {
            tempWheelCollider.suspensionDistance = m_VehicleData.m_SuspensionRangeRear;
        }

        // JointSpring is a struct, so it is copied, edited and assigned back; editing the property
        // in place would not change the collider.
        JointSpring springVar = tempWheelCollider.suspensionSpring;

        if (frontWheel)
        {
            springVar.spring = m_VehicleData.m_SuspensionSpringFront;

            springVar.damper = m_VehicleData.m_SuspensionDamperFront;
        }
        else
        {
            springVar.spring = m_VehicleData.m_SuspensionSpringRear;

            springVar.damper = m_VehicleData.m_SuspensionDamperRear;
        }
        tempWheelCollider.suspensionSpring = springVar;

        WheelData data = new WheelData();
        data.m_DriveWheel = false;
        data.m_SteerWheel = false;
        data.m_FrontWheel = false;
        data.m_WheelVel = Vector3.zero;
        data.m_GroundSpeed = Vector3.zero;
        data.m_Collider = tempWheelCollider;
        data.m_WheelGraphic = wheelGraphicsTransform;
        data.m_Joint = jointTransform;
        data.m_SuspensionJoint = suspensionJointTransform;
        // Rest values captured here are the baselines UpdateWheelGraphics offsets from every
        // frame.
        data.m_SuspensionJointY = suspensionJointTransform.localPosition.y;
        data.m_BaseEA = jointTransform.localEulerAngles;
        data.m_CurrentRotation = data.m_BaseEA.y;
        data.m_LastSkidmark = -1;
        data.m_LastEmitTime = Time.time;
        data.m_LastEmitPosition = Vector3.zero;
        data.m_LastGroundSpeedZ = 0f;
        data.m_LastTerrainType = GroundDefinition.TerrainType.NoSurface;
        data.m_SkidEffectData.m_Data.m_Effect = null;
        data.m_SkidEffectData.m_Data.m_Particle = null;
        data.m_SkidEffectData.m_MaxStartSpeed = 0f;
        data.m_SkidEffectData.m_EffectGameObject = null;

        // A wheel mesh 0.8 units tall gives a radius of 0.4.
        m_WheelRadius = wheelGraphicsTransform.renderer.bounds.size.y / 2;
        m_WheelWidth = wheelGraphicsTransform.renderer.bounds.size.x;

        data.m_Collider.radius = m_WheelRadius;
        // WheelFrictionCurve is a struct, so each collider gets its own copy of the current
        // templates.
        tempWheelCollider.forwardFriction = m_ForwardsWfc;
        tempWheelCollider.sidewaysFriction = m_SidewaysWfc;

        if (frontWheel)
        {
            // Front wheels steer unless steering is rear-wheel only, and drive unless drive is
            // rear-wheel only; rear wheels use the mirrored rule.
            data.m_FrontWheel = true;
            if (m_VehicleData.m_SteerOption != VehicleData.SteerTypes.RearWheel)
            {
                data.m_SteerWheel = true;

                // A "Steer Column" object is created under this transform at the wheel's position
                // and layer for each steering wheel.
                wheelColliderInstance = new GameObject(wheelGraphicsTransform.name + " Steer Column");
                wheelColliderInstance.transform.position = localWheelPosition;
                wheelColliderInstance.transform.rotation = wheelGraphicsTransform.rotation;
                wheelColliderInstance.transform.parent = this.transform;
                wheelColliderInstance.layer = m_Parent.layer;
            }

            if (m_VehicleData.m_DriveOption != VehicleData.DriveTypes.RearWheel)
            {
                data.m_DriveWheel = true;
                m_DriveWheelCount++;
            }
        }
        else
        {
            if (m_VehicleData.m_SteerOption != VehicleData.SteerTypes.FrontWheel)
            {
                data.m_SteerWheel = true;

                wheelColliderInstance = new GameObject(wheelGraphicsTransform.name + " Steer Column");
                wheelColliderInstance.transform.position = localWheelPosition;
                wheelColliderInstance.transform.rotation = wheelGraphicsTransform.rotation;
                wheelColliderInstance.transform.parent = this.transform;
                wheelColliderInstance.layer = m_Parent.layer;
            }

            if (m_VehicleData.m_DriveOption != VehicleData.DriveTypes.FrontWheel)
            {
                data.m_DriveWheel = true;
                m_DriveWheelCount++;
            }
        }

        return data;
    }

    private void SetupWheelColliders()
    {
        // The friction templates must exist before SetupWheel copies them onto colliders.
        SetupWheelFrictionCurve();

        //To adjust the direction of the wheel joint rotations based on what the model is set up as.
        if (m_FrontWheelJoints.Count >= 2)
            if (m_FrontWheelJoints[0].transform.up == m_FrontWheelJoints[1].transform.up)
                m_UseUnusualWheelJointSetup = true;

        // The front-joint up-vector check just above compares only the first two joints, so
        // vehicles with fewer front joints keep the default setup.
        int wheelCount = 0;
        m_DriveWheelCount = 0;

        // Front wheels fill m_Wheels first, then rear wheels, which is the index order every
        // per-wheel array follows.
        for (int i = 0; i < m_FrontWheels.Count; i++)
        {
            m_Wheels[wheelCount] = SetupWheel(m_FrontWheelColliders[i], m_FrontWheels[i], m_FrontWheelJoints[i], m_FrontSuspensionJoints[i], true);
            wheelCount++;
        }

        for (int i = 0; i < m_RearWheels.Count; i++)
        {
            m_Wheels[wheelCount] = SetupWheel(m_RearWheelColliders[i], m_RearWheels[i], m_RearWheelJoints[i], m_RearSuspensionJoints[i], false);
            wheelCount++;
        }
    }

    private void SetupCenterOfMass()
    {
        // The marker's localPosition is used as the Rigidbody centre of mass, which is in the
        // body's local space.
        if (m_CenterOfMass != null)
        {
            m_RigidBody.centerOfMass = m_CenterOfMass.localPosition;
        }
    }

    private void SetupSkidmarks()
    {
        // A scene-wide lookup; with no SkidmarkManager, skidmarks and skid particles are skipped
        // everywhere.
        m_Skidmarks = (SkidmarkManager)FindObjectOfType(typeof(SkidmarkManager));

        //Array of skids
        m_SkidmarkTime = new float[m_Wheels.Length];
        for (int i = 0; i < m_SkidmarkTime.Length; i++)
        {
            m_SkidmarkTime[i] = 0.0f;
        }
    }

    private void SetupExhaust()
    {
        // Looks for the smoke object by its plain name and then by its "(Clone)" name.
        GameObject exhaustSmoke = GameObject.Find("ExhaustSmoke");
        if (exhaustSmoke == null)
        {
           exhaustSmoke =  GameObject.Find("ExhaustSmoke(Clone)");
        }
        if (exhaustSmoke != null)
        {
            m_ExhaustSmoke = (ParticleEmitter)exhaustSmoke.GetComponentInChildren(typeof(ParticleEmitter));
        }

        // With no exhaust points, both arrays stay null, which disables smoke emission and nitro
        // effects.
        if (m_ExhaustPoints.Count > 0)
        {
            m_ExhaustData = new ExhaustData[m_ExhaustPoints.Count];
            for (int i = 0; i < m_ExhaustData.Length; ++i)
            {
                m_ExhaustData[i].m_Time = 0.0f;
                m_ExhaustData[i].m_LastTime = Time.time;
                m_ExhaustData[i].m_LastPosition = Vector3.zero;
            }

            m_NitroEffectData = new ParticleVFXData[m_ExhaustPoints.Count];
        }
    }

    /////////////////////////////////////////////////////////////////////
    /// Ground vehicle update functions
    /////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Current throttle state
    /// </summary>
    public float Throttle
    {
        get
        {
            return m_Throttle;
        }
        set
        {
            m_Throttle = value;

            // Values outside -1..1 are clamped, so the decoded magnitudes above 10 in
            // UpdateVehicleState become 1.
            m_Throttle = Mathf.Clamp(m_Throttle, -1.0f, 1.0f);
        }
    }

    /// <summary>
    /// Current steering state
    /// </summary>
    public float Steer
    {
        get
        {
            return m_Steer;
        }
        set
        {
            m_Steer = value;

            // Clamped the same way as throttle.
            m_Steer = Mathf.Clamp(m_Steer, -1.0f, 1.0f);
        }
    }

    /// <summary>
    /// Current handbreak status
    /// </summary>
    public bool Handbrake
    {
        get
        {
            return m_Handbrake;
        }
        set
        {
            // Only edges act. Pressing cuts the sideways drag to its handbrake fraction and tries
            // a stoppie; releasing schedules the drag ramp, which ends m_HandbrakeTime seconds
            // later.
            if (value == true)
            {
                if (m_Handbrake == false)
                {
                    m_Handbrake = value;
                    m_DragMultiplier.x = (m_InitialDragMultiplierX * m_HandbrakeXDragFactor);

                    StoppieKick();
                }
            }
            else
            {
                if (m_Handbrake == true)
                {
                    m_Handbrake = value;
                    m_HandbrakeTimer = Time.time + m_HandbrakeTime;
                }
            }
        }
    }

    /// <summary>
    /// Current firing status
    /// </summary>
    public bool WeaponFiring
    {
        get
        {
            return m_WeaponFiring;
        }
        // Changes are ignored unless weapons are fully deployed, so a fire request during a deploy
        // or retract is dropped; retracting clears firing directly.
        set
        {
            if (value == true && WeaponDeployed)
            {
                m_WeaponFiring = true;
            }
            else if (value == false && WeaponDeployed)
            {
                m_WeaponFiring = false;
            }
        }
    }

    /// <summary>
    /// Restarts each weapon's Fire clip. The vehicle fire clip, when present, is started inside the
    /// loop, once per weapon.
    /// </summary>
    public void PlayWeaponFireAnims()
    {
        if (m_Weapons != null)
        {
            for (int weapon = 0; weapon < m_Weapons.Count; weapon++)
            {
                m_Weapons[weapon].m_WeaponAnimation.Stop(m_Weapons[weapon].m_AnimationController.GetClipName("Fire"));
                m_Weapons[weapon].m_WeaponAnimation.Play(m_Weapons[weapon].m_AnimationController.GetClipName("Fire"), PlayMode.StopAll);

                if (m_AnimationController.HasAnim("VehicleWeaponFire"))
                {
                    string clipName = m_AnimationController.GetClipName("VehicleWeaponFire");
                    if (clipName != null)
                    {
                        m_VehicleAnimation.Play(clipName, PlayMode.StopAll);
                    }
                }
            }
        }
    }

    public bool WeaponDeployed
    {
        get
        {
            // True only in the Deployed state, not during the deploy or retract transitions.
            return (m_WeaponsDeployed == WeaponDeployedState.Weapon_Deployed);
        }
        set
        {
            // With no weapons built, any request just forces the state to hidden.
            if (m_Weapons == null || m_Weapons.Count == 0)
            {
                Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "Cannot set weapon state as no weapon has been setup.");

                m_WeaponsDeployed = WeaponDeployedState.Weapon_Hidden;
                return;
            }

            if (value == true)
            {
                switch (m_WeaponsDeployed)
                {
                    // From hidden, deployment starts: the timer is set to the vehicle spawn clip
                    // length, so a 1.2 s clip started at t=10 ends at 11.2, and each valid weapon
                    // is activated with Spawn followed by Idle.
                    case WeaponDeployedState.Weapon_Hidden:
                        {
                            m_WeaponsDeployed = WeaponDeployedState.Weapon_Deploying;
                            m_WeaponQueuedState = WeaponDeployedState.Weapon_Deploying;

                            m_WeaponSpawnTime = Time.time + m_VehicleAnimation[m_AnimationController.GetClipName("VehicleWeaponSpawn")].length;

                            m_VehicleAnimation.Play(m_AnimationController.GetClipName("VehicleWeaponSpawn"), PlayMode.StopAll);
                            m_VehicleAnimation.PlayQueued(m_AnimationController.GetClipName("VehicleWeaponDeployed"), QueueMode.CompleteOthers);

                            for (int i = 0; i < m_Weapons.Count; i++)
                            {
                                if (m_Weapons[i].m_Weapon == null || m_Weapons[i].m_WeaponAttachmentJoint == null)
                                {
                                    continue;
                                }

                                AnimationController weaponController = m_Weapons[i].m_AnimationController;

                                m_Weapons[i].m_Weapon.SetActive(true);

                                m_Weapons[i].m_WeaponAnimation.Play(weaponController.GetClipName("Spawn"), PlayMode.StopAll);
                                m_Weapons[i].m_WeaponAnimation.PlayQueued(weaponController.GetClipName("Idle"), QueueMode.CompleteOthers);
                            }

                            if (m_WeaponControl.WeaponNamesForAudio != null)
                            {
                                AudioManager.PostEvent(m_WeaponControl.AudioEventNameConfigAsset, "Weapons/", m_WeaponControl.WeaponNamesForAudio, "/Arm", base.gameObject);
                            }
                            break;
                        }
                    case WeaponDeployedState.Weapon_Deploying:
                        break;
                    case WeaponDeployedState.Weapon_Retracting:
                        // A deploy request while retracting is only queued; UpdateWeaponGraphics
                        // turns it around when the retract timer expires.
                        m_WeaponQueuedState = WeaponDeployedState.Weapon_Deploying;
                        break;
                    case WeaponDeployedState.Weapon_Deployed:
                    default:
                        break;
                }
            }
            else
            {
                switch (m_WeaponsDeployed)
                {
                    // From deployed, retraction starts with the despawn clip's length as the
                    // timer; the weapons are deactivated by UpdateWeaponGraphics when it expires.
                    case WeaponDeployedState.Weapon_Deployed:
                        {
                            m_WeaponsDeployed = WeaponDeployedState.Weapon_Retracting;
                            m_WeaponQueuedState = WeaponDeployedState.Weapon_Retracting;

                            m_WeaponSpawnTime = Time.time + m_VehicleAnimation[m_AnimationController.GetClipName("VehicleWeaponDespawn")].length;

                            m_VehicleAnimation.Play(m_AnimationController.GetClipName("VehicleWeaponDespawn"), PlayMode.StopAll);
                            m_VehicleAnimation.PlayQueued(m_AnimationController.GetClipName("VehicleIdle"), QueueMode.CompleteOthers);

                            if (m_WeaponControl.WeaponNamesForAudio != null)
                            {
                                AudioManager.PostEvent(m_WeaponControl.AudioEventNameConfigAsset, "Weapons/", m_WeaponControl.WeaponNamesForAudio, "/Disarm", base.gameObject);
                            }

                            for (int i = 0; i < m_Weapons.Count; i++)
                            {
                                if (m_Weapons[i].m_Weapon == null || m_Weapons[i].m_WeaponAttachmentJoint == null)
                                {
                                    continue;
                                }

                                m_Weapons[i].m_WeaponAnimation.Play(m_Weapons[i].m_AnimationController.GetClipName("Despawn"), PlayMode.StopAll);
                            }

                            // Stop firing when we disarm the weapons. Usability fix, a player might assume the weapons have stopped firing.
                            m_WeaponFiring = false;

                            break;
                        }
                    case WeaponDeployedState.Weapon_Deploying:
                        // A retract request while deploying is queued and handled when the deploy
                        // timer expires.
                        m_WeaponQueuedState = WeaponDeployedState.Weapon_Retracting;
                        break;
                    case WeaponDeployedState.Weapon_Retracting:
                    case WeaponDeployedState.Weapon_Hidden:
                    default:
                        break;
                }
            }
        }
    }

    public GameObject WeaponTarget
    {
        get
        {
            return m_WeaponTarget;
        }
        set
        {
            m_WeaponTarget = value;
        }
    }

    public Vector3 TargetDirection
    {
        get
        {
            return m_TargetDirection;
        }
        set
        {
            m_TargetDirection = value;
        }
    }

    /// <summary>
    /// Uses the last forward speed unless moving backward under reverse throttle. Mathf.Sign(0) is
    /// 1, so at zero speed with throttle -0.5 the signs differ and the forward top speed is
    /// returned.
    /// </summary>
    public float GetTopSpeed(Vector3 localVelocity)
    {
        float topSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1];
        if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0.0f)
        {
            topSpeed = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1];
        }

        return topSpeed;
    }

    /// <summary>
    /// Current gear 
    /// </summary>
    public int CurrentGear
    {
        get
        {
            return m_CurrentGear;
        }
    }

    /// <summary>
    /// The count is the table length minus one, e.g. 5 entries give 4 gears, matching the highest
    /// gear UpdateGear reports.
    /// </summary>
    public int GetNumberOfGears(bool forwards = true)
    {
        if (forwards)
        {
            return m_VehicleData.m_ForwardSpeeds.Length - 1;
        }

        return m_VehicleData.m_ReverseSpeeds.Length - 1;
    }

    //positive if forward gear, negative if reverse cog
    public float GetGearSpeed(int i)
    {
        // Gears are 1-based: gear 2 returns ForwardSpeeds[1] and gear -1 returns ReverseSpeeds[0];
        // 0 or an out-of-range index returns 0.
        if (i > 0)
        {
            if(i <= m_VehicleData.m_ForwardSpeeds.Length)
            {
                return m_VehicleData.m_ForwardSpeeds[i - 1];
            }
        }
        else if (i < 0)
        {
            if( -i < m_VehicleData.m_ReverseSpeeds.Length)
            {
                return m_VehicleData.m_ReverseSpeeds[-i - 1];
            }
        }

        return 0.0f;
    }

    /// <summary>
    /// Plays the horn on whichever audio components are present.
    /// </summary>
    [RPC]
    public void Horn()
    {
        if (m_VehicleAudio)
        {
            m_VehicleAudio.Horn();
        }

        if (m_OLDVehicleAudio)
        {
            m_OLDVehicleAudio.Horn();
        }
    }

    public void Jump()
    {
        // Applies only with every wheel grounded. The force uses the default mode for one physics
        // step, so with a 0.02 s step it adds about 10 m/s of upward speed.
        if (m_WheelsOnGround == m_Wheels.Length)
        {
            m_RigidBody.AddForce(m_Parent.transform.up * m_RigidBody.mass * 500f);
        }
    }

    /// <summary>
    /// Zero when weapon setup has not run.
    /// </summary>
    public int WeaponCount
    {
        get
        {
            if (m_Weapons == null)
                return 0;

            return m_Weapons.Count;
        }
    }

    public GameObject GameObjectWeaponTargetB(int i)
    {
        if (m_Weapons == null)
        {
            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicle::GameObjectWeaponTargetB called with no weapons setup on: " + this.gameObject);
            return null;
        }

        // Indices past the end return null, and the vector accessors below return Vector3.zero
        // instead.
        if (i >= m_Weapons.Count)
            return null;

        return m_Weapons[i].m_WeaponTargetB;
    }

    public GameObject GameObjectWeapon(int i)
    {
        if (m_Weapons == null)
        {
            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicle::GameObjectWeapon called with no weapons setup on: " + this.gameObject);
            return null;
        }

        if (i >= m_Weapons.Count)
            return null;

        return m_Weapons[i].m_Weapon;
    }

    public Vector3 WeaponTargetA(int i)
    {
        if (m_Weapons == null)
        {
            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicle::WeaponTargetA called with no weapons setup on: " + this.gameObject);
            return Vector3.zero;
        }

        if (i >= m_Weapons.Count)
            return Vector3.zero;

        return m_Weapons[i].m_WeaponTargetA.transform.position;
    }

    public Vector3 WeaponTargetB(int i)
    {
        if (m_Weapons == null)
        {
            Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "GroundVehicle::WeaponTargetB called with no weapons setup on: " + this.gameObject);
            return Vector3.zero;
        }

        if (i >= m_Weapons.Count)
            return Vector3.zero;

        return m_Weapons[i].m_WeaponTargetB.transform.position;
    }

    /// <summary>
    /// Applies a velocity and packed controls. For example, 0x365 decodes to throttle -0.6
    /// (magnitude 6 with the negative bit), steer 0.3 and handbrake on.
    /// </summary>
    public void UpdateVehicleState(Vector3 velocity, uint controlFlags)
    {
        if (m_RigidBody)
        {
            // Overwrites the Rigidbody velocity directly.
            m_RigidBody.velocity = velocity;
        }

        uint inputBitField = controlFlags;
        int throttleRaw = (int)(inputBitField >> VehicleControlFlags_ThottleBitShift) & 0xf;
        int steerRaw = (int)(inputBitField >> VehicleControlFlags_SteerBitShift) & 0xf;
        if ((inputBitField & VehicleControlFlags_ThottleNegative) != 0)
        {
            throttleRaw = -throttleRaw;
        }
        if ((inputBitField & VehicleControlFlags_SteerNegative) != 0)
        {
            steerRaw = -steerRaw;
        }
        // Each four-bit magnitude step is 0.1, so 0–15 maps to 0–1.5 before the setters clamp.
        float throttle = throttleRaw * 0.1f;
        float steer = steerRaw * 0.1f;
        bool handbrake = false;
        bool firing = false;
        if ((inputBitField & VehicleControlFlags_Handbrake) != 0)
        {
            handbrake = true;
        }
        if ((inputBitField & VehicleControlFlags_Firing) != 0)
        {
            firing = true;
        }

        // Going through the setters applies clamping, the handbrake edge logic and the deploy
        // check on firing.
        Throttle = throttle;
        Steer = steer;
        Handbrake = handbrake;
        WeaponFiring = firing;
    }



    /// <summary>
    /// Main update function
    /// </summary>
    private void Update()
    {
        // Update handles stoppie exit, weapons, gear, lights, VFX and rider lean; the gear
        // computed here is read later by BikeBalance, stunts and chassis tilt.
        Vector3 localVelocity = m_Parent.transform.InverseTransformDirection(m_RigidBody.velocity);

        CheckStoppie();
        UpdateWeaponGraphics();

        UpdateGear(localVelocity);
        UpdateLights(localVelocity);
        UpdateVFX(localVelocity);
        UpdateBikeRider();
    }

    private void LateUpdate()
    {
        // Posing runs in LateUpdate, after Update has set gear and the steer inputs for this
        // frame.
        Vector3 localVelocity = m_Parent.transform.InverseTransformDirection(m_RigidBody.velocity);

        UpdateWheelGraphics(localVelocity);
        UpdateVehicleGraphics(localVelocity);
        UpdateNitro();

        BikeBalance(localVelocity);
    }

    private void FixedUpdate()
    {
        // CalculateState must run first, because surface sampling, rolling friction, the airborne
        // clamp and extra gravity all read the grounded counts.
        Vector3 localVelocity = m_Parent.transform.InverseTransformDirection(m_RigidBody.velocity);

        CalculateState();

        UpdateSpeedModifiers();
        UpdateFriction(localVelocity);

        PreventUpsidedownInAir();
        ApplyAdditionalGravity();
    }

    /// <summary>
    /// Ends a stoppie once every wheel is grounded or steering exceeds 0.2, but only after the
    /// handbrake is released; while it is held, the stoppie continues.
    /// </summary>
    private void CheckStoppie()
    {
        // Don't stunt if handbrake or can't drive
        if (m_DoingStoppie && !m_Handbrake)
        {
            // Stop stunt if wheels hit ground
            if (m_WheelsOnGround == m_Wheels.Length)
            {
                m_DoingStoppie = false;
            }

            // Stop stunt if steering too hard
            if (Mathf.Abs(m_Steer) > 0.2f)
            {
                m_DoingStoppie = false;
            }
        }
    }

    private void CheckHandbrake()
    {
        // Ramps sideways drag back linearly. With an initial 10 and factor 0.5 it starts at 5;
        // halfway through a 1.5 s ramp it is 5 + 5/1.5 × 0.75 = 7.5, and when the ramp ends it is
        // reset to 10.
        if (m_HandbrakeTimer != 0)
        {
            float time = Time.time;
            if (time > m_HandbrakeTimer)
            {
                // Reset timer (and reset any lost sideways deceleration)
                m_HandbrakeTimer = 0;
                m_DragMultiplier.x = m_InitialDragMultiplierX;
            }
            else
            {
                float minDragMultiplier = m_InitialDragMultiplierX * m_HandbrakeXDragFactor;
                float maxDragMultiplier = m_InitialDragMultiplierX - minDragMultiplier;
                float dragMultiplier = minDragMultiplier + maxDragMultiplier / m_HandbrakeTime * (time - (m_HandbrakeTimer - m_HandbrakeTime));
                m_DragMultiplier.x = dragMultiplier;
            }
        }
    }
    /// <summary>
    /// For each wheel: reset the joint, pose the suspension from the ground hit or droop it, lay
    /// skidmarks, then apply steering or combat angle and spin. Afterwards it switches the
    /// turning-skid particles and skid audio.
    /// </summary>
    private void UpdateWheelGraphics(Vector3 localVelocity)
    {
        bool emitSkid = false;

        float skidAverage = 0.0f;

        for (int i = 0; i < m_Wheels.Length; i++)
        {
            WheelCollider currentWheel = m_Wheels[i].m_Collider;
            WheelHit tempWH = new WheelHit();

            // Restoring the rest angles first keeps the Rotate calls below from accumulating
            // across frames.
            m_Wheels[i].m_Joint.localEulerAngles = m_Wheels[i].m_BaseEA;

            if (currentWheel.GetGroundHit(out tempWH))
            {
                // With the alternate joint setup, odd-index wheels on non-bikes use a negated
                // vertical offset.
                float vmod = 1f;
                if (m_Type != VehicleType.VT_Bike && m_UseUnusualWheelJointSetup && i % 2 == 1)
                {
                    vmod = -1f;
                }

                Vector3 verticalMod = Vector3.up;
                float suspensionRange = m_VehicleData.m_SuspensionRangeFront * 0.5f;

                if (!m_Wheels[i].m_FrontWheel)
                {
                    suspensionRange = m_VehicleData.m_SuspensionRangeRear * 0.5f;
                }

                if (m_Type == VehicleType.VT_Bike)
                {
                    suspensionRange = 0f;
                }

                if (!m_VehicleData.m_DisableWheelGraphicsVertialMovement)
                {
                    Vector3 temp = m_Wheels[i].m_Joint.localPosition;

                    // The hit point's y in collider space is negative. With radius 0.4, a hit at
                    // -0.5 and half-range 0.15, the offset is 0.05, which is added to the
                    // suspension joint's rest y.
                    Vector3 p = verticalMod * vmod * (m_WheelRadius + m_Wheels[i].m_Collider.transform.InverseTransformPoint(tempWH.point).y + suspensionRange);

                    float newY = p.y - temp.y;
                    Vector3 newVector = m_Wheels[i].m_SuspensionJoint.localPosition;
                    newVector.y = m_Wheels[i].m_SuspensionJointY + newY;
                    m_Wheels[i].m_SuspensionJoint.localPosition = newVector;
                }

                // Contact-point velocity expressed in the wheel mesh's frame: z is rolling speed
                // and x is sideways slide.
                m_Wheels[i].m_WheelVel = m_RigidBody.GetPointVelocity(tempWH.point);
                m_Wheels[i].m_GroundSpeed = m_Wheels[i].m_WheelGraphic.InverseTransformDirection(m_Wheels[i].m_WheelVel);

                m_Wheels[i].m_LastGroundSpeedZ = m_Wheels[i].m_GroundSpeed.z;

                if (m_Skidmarks != null)
                {
                    // While a trail is running, marks are limited to about one per 0.02 s; the
                    // frames in between still count as skidding.
                    if (m_SkidmarkTime[i] < 0.02f && m_Wheels[i].m_LastSkidmark != -1)
                    {
                        m_SkidmarkTime[i] += Time.deltaTime;
                        emitSkid = true;
                    }
                    else
                    {
                        // The accumulated time, or this frame's time when none has built up, is
                        // used to lead the mark position by the body's velocity.
                        float deltaTime = m_SkidmarkTime[i] == 0.0f ? Time.deltaTime : m_SkidmarkTime[i];
                        m_SkidmarkTime[i] = 0f;

                        // Handbrake adds 30% of contact speed, on drive wheels only.
                        float handbrakeForceMag = m_Handbrake && m_Wheels[i].m_DriveWheel ? m_Wheels[i].m_WheelVel.magnitude * 0.3f : 0.0f;

                        // Only sideways speed above 2 m/s counts. At 7 m/s the slide is 5, giving
                        // 0.5 × 0.1-scaled force; with a load ratio of 0.8 the total is 0.4.
                        float slideForceMag = Mathf.Abs(m_Wheels[i].m_GroundSpeed.x) - 2.0f;
                        // Suspension load as a fraction of spring strength, kept in 0..1, so a
                        // lightly loaded wheel leaves fainter marks.
                        float forceValue = Mathf.Clamp01(tempWH.force / currentWheel.suspensionSpring.spring);

                        float totalSkidForce = (slideForceMag * 0.1f + handbrakeForceMag) * forceValue;

                        // Nitro forces a minimum skid strength of 0.3 × load.
                        if (m_NitroActive && totalSkidForce < 0.3f * forceValue)
                        {
                            totalSkidForce = 0.3f * forceValue;
                        }

                        if (totalSkidForce > 0.0f && (slideForceMag > 0.0f || handbrakeForceMag > 0.0f || m_NitroActive))
                        {
                            emitSkid = true;

                            skidAverage += slideForceMag;

                            Vector3 effectPosition = tempWH.point + m_RigidBody.velocity * deltaTime;

                            // Fills gaps so marks are at most two wheel widths apart: width 0.275
                            // gives a 0.55 step, and a 2.0 gap adds (int)(3.6) - 1 = 2 extra marks
                            // before the final one.
                            if (m_Wheels[i].m_LastSkidmark != -1)
                            {
                                float dist = (effectPosition - m_Wheels[i].m_LastEmitPosition).magnitude;
                                int interpCount = (int)(dist / (m_WheelWidth * 2f)) - 1;

                                Vector3 interpPosition = m_Wheels[i].m_LastEmitPosition;
                                Vector3 interpVector = (effectPosition - interpPosition).normalized;

                                for (int y = 0; y < interpCount; ++y)
                                {
                                    interpPosition += interpVector * (m_WheelWidth * 2f);
                                    m_Wheels[i].m_LastSkidmark = m_Skidmarks.AddSkidMark(interpPosition, tempWH.normal, totalSkidForce, m_Wheels[i].m_LastSkidmark, m_WheelWidth, m_Wheels[i].m_LastTerrainType);
                                }
                            }

                            m_Wheels[i].m_LastSkidmark = m_Skidmarks.AddSkidMark(effectPosition, tempWH.normal, totalSkidForce, m_Wheels[i].m_LastSkidmark, m_WheelWidth, m_Wheels[i].m_LastTerrainType);

                            m_Wheels[i].m_LastEmitPosition = effectPosition;
                            m_Wheels[i].m_LastEmitTime = Time.time;
                        }
                        else
                        {
                            // A wheel that stops skidding breaks its trail, so the next mark
                            // starts a new chain.
                            m_Wheels[i].m_LastSkidmark = -1;
                        }
                    }
                }
            }
            else
            {
                // Airborne: the suspension droops by half its range, and the stored contact
                // velocity decays.
                float vmod = 1;
                if (m_Type != VehicleType.VT_Bike && m_UseUnusualWheelJointSetup && i % 2 == 1)
                {
                    vmod = -1f;
                }

                if (!m_VehicleData.m_DisableWheelGraphicsVertialMovement)
                {
                    Vector3 temp = m_Wheels[i].m_Joint.localPosition;

                    Vector3 p = Vector3.zero;
                    if (m_Wheels[i].m_FrontWheel)
                    {
                        p = -Vector3.up * vmod * (m_VehicleData.m_SuspensionRangeFront * 0.5f);
                        m_Wheels[i].m_WheelVel *= 0.9f;
                    }
                    else
                    {
                        p = -Vector3.up * vmod * (m_VehicleData.m_SuspensionRangeRear * 0.5f);
                        // Rear wheel velocity decays by 0.9 × (1 - throttle); at throttle 0.5 it
                        // is multiplied by 0.45 each frame.
                        m_Wheels[i].m_WheelVel *= (0.9f * (1f - m_Throttle));
                    }

                    float newY = p.y - temp.y;
                    Vector3 newVector = m_Wheels[i].m_SuspensionJoint.localPosition;
                    newVector.y = m_Wheels[i].m_SuspensionJointY + newY;
                    m_Wheels[i].m_SuspensionJoint.localPosition = newVector;
                }

                if (m_Skidmarks != null)
                {
                    // Leaving the ground breaks any skid trail.
                    m_Wheels[i].m_LastSkidmark = -1;
                }

                if (m_Wheels[i].m_LastGroundSpeedZ != 0f && !m_Wheels[i].m_DriveWheel)
                {
                    // Non-drive wheels lose spin speed by a factor of (1 - deltaTime) per frame,
                    // about 0.983 at 60 fps.
                    float deltaTime = 1f - Time.deltaTime;
                    deltaTime = Mathf.Clamp01(deltaTime);
                    m_Wheels[i].m_LastGroundSpeedZ *= deltaTime;
                }
            }

            // This smoothing sits inside the wheel loop, so it advances once per wheel each frame.
            float newSteer = m_LastSteerValue;

            float steerModifier = 0.5f * Time.deltaTime;

            if (m_Steer > m_LastSteerValue)
            {
                newSteer += steerModifier;
            }
            else if (m_Steer < m_LastSteerValue)
            {
                newSteer -= steerModifier;
            }

            newSteer = Mathf.Clamp(newSteer, -1f, 1f);
            m_LastSteerValue = newSteer;


            // Turn the vehicles into attack mode.
            if (m_VehicleData.m_DebugCombatMode && WeaponDeployed)
            {
                // Combat mode turns wheels by strafe × maxAngle: 90 degrees with no throttle, 45
                // with throttle, negated in reverse, with alternating sign by index. This is the
                // only place in this file that sets the collider's steerAngle; other steering here
                // only rotates joints.
                float hmod1 = 1f;

                if (i % 2 == 1)
                {
                    hmod1 = -1f;
                }

                float maxAngle = 90f;
                if (m_Throttle != 0f)
                {
                    maxAngle = 45f;
                }
                if (m_Throttle < 0f)
                {
                    maxAngle *= -1f;
                }
                m_Wheels[i].m_Joint.Rotate(Vector3.right * hmod1 * (m_Strafe * maxAngle));
                m_Wheels[i].m_Collider.steerAngle = hmod1 * (m_Strafe * maxAngle);
            }
            else if (m_Wheels[i].m_SteerWheel && m_Type != VehicleType.VT_Bike && m_Type != VehicleType.VT_Trike_1_x)
            {
                // Visual steering for cars and single-rear trikes: the joint turns by smoothed
                // steer × MaximumTurn about its local right axis, with the sign flipped for odd
                // indices and again for rear wheels.
                float hmod1 = 1f;

                if (i % 2 == 1)
                {
                    hmod1 = -1f;
                }

                // Reverse any wheels that should be facing reverse
                if (!m_Wheels[i].m_FrontWheel)
                {
                    hmod1 *= -1f;
                }

                m_Wheels[i].m_Joint.Rotate(Vector3.right * hmod1 * newSteer * m_VehicleData.m_MaximumTurn);


            }

            if (m_Type == VehicleType.VT_Bike || m_Type == VehicleType.VT_Trike_1_x)
            {
                // Bikes and single-front trikes instead set the yaw of the handlebar and of the
                // steering wheel's suspension joint directly.
                if (m_BikeHandleBarJoint != null)
                {
                    if (m_Wheels[i].m_SteerWheel)
                    {
                        float wheelRotationMod = 1.0f;

                        float wheelRotation = (newSteer * wheelRotationMod) * m_VehicleData.m_MaximumTurn;

                        Vector3 jointEA = m_BikeHandleBarJoint.localEulerAngles;
                        jointEA.y = wheelRotation;
                        m_BikeHandleBarJoint.localEulerAngles = jointEA;

                        jointEA = m_Wheels[i].m_SuspensionJoint.localEulerAngles;
                        jointEA.y = wheelRotation;
                        m_Wheels[i].m_SuspensionJoint.localEulerAngles = jointEA;
                    }
                }
            }


            // Spin is skipped only for a drive wheel during a stoppie with the handbrake held,
            // which leaves that wheel locked.
            if (m_DoingStoppie == false || ((m_Handbrake == false && m_Wheels[i].m_DriveWheel == true) || (m_Wheels[i].m_DriveWheel == false)))
            {
                // Below 1 m/s the angle is held. Otherwise it advances by v/r radians per second:
                // 10 m/s on a 0.4 radius at 60 fps is about 23.9 degrees per frame.
                if (localVelocity.magnitude > 1f)
                {
                    m_Wheels[i].m_CurrentRotation +=
                        (m_Wheels[i].m_LastGroundSpeedZ / m_WheelRadius) * Time.deltaTime * Mathf.Rad2Deg;

                    m_Wheels[i].m_CurrentRotation = MathUtil.WrapAngleDegreesSigned(m_Wheels[i].m_CurrentRotation);
                }

                // Spin sign depends on wheel index and joint setup so both sides roll the same way
                // on screen.
                float hmod = -1f;
                if (!m_UseUnusualWheelJointSetup && i % 2 == 1)
                {
                    hmod = 1f;
                }
                else if (m_Type == VehicleType.VT_Bike)
                {
                    hmod = 1f;
                }
                m_Wheels[i].m_Joint.Rotate(Vector3.up * hmod * m_Wheels[i].m_CurrentRotation);
            }
        }


        if (emitSkid || m_NitroActive)
        {
            if (m_TurningSkidEffectData[0].m_Data.m_Particle != null)
            {
                if (!m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission)
                {
                    m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = true;
                }
                else if (m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission)
                {
                    m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = false;
                }
            }

            if (m_TurningSkidEffectData[1].m_Data.m_Particle != null)
            {
                if (!m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission)
                {
                    m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = true;
                }
                else if (m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission)
                {
                    m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = false;
                }
            }

            // Skid volume is the slide sum averaged over all wheels × 0.1, kept in 0..1: slides of
            // 5 and 3 on a four-wheel car give 2, so volume 0.2.
            if (skidAverage != 0f)
            {
                skidAverage /= m_Wheels.Length;

                float skidVol = Mathf.Clamp01(skidAverage * 0.1f);

                if (m_VehicleAudio)
                {
                    m_VehicleAudio.Skid(emitSkid, skidVol);
                }

                if (m_OLDVehicleAudio)
                {
                    m_OLDVehicleAudio.Skid(emitSkid, skidVol);
                }

            }
            else if(!emitSkid)
            {
                if (m_VehicleAudio)
                {
                    m_VehicleAudio.Skid(false, 0.0f);
                }

                if (m_OLDVehicleAudio)
                {
                    m_OLDVehicleAudio.Skid(false, 0.0f);
                }
            }
        }
        else
        {
            // With no skid and no nitro, turning-skid emission is switched off and skid audio
            // silenced.
            if (m_TurningSkidEffectData[0].m_Data.m_Particle != null && m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission)
            {
                m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = false;
            }
            if (m_TurningSkidEffectData[1].m_Data.m_Particle != null && m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission)
            {
                m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = false;
            }

            if (m_VehicleAudio)
            {
                m_VehicleAudio.Skid(false, 0.0f);
            }

            if (m_OLDVehicleAudio)
            {
                m_OLDVehicleAudio.Skid(false, 0.0f);
            }

        }
    }

    /// <summary>
    /// Tilts the chassis joint for roll and pitch when forward speed is at least the stop speed.
    /// Each axis moves 12.5% of the way to its target per frame, and snaps to it when within 0.125
    /// degrees.
    /// </summary>
    private void UpdateVehicleGraphics(Vector3 localVelocity)
    {
        if (m_ChassisJoint && Mathf.Abs(localVelocity.z) >= m_VehicleData.m_StopSpeed)
        {
            float chassisHeave = 0f;
            float chassisShake = 0f;

            float leftWheelsSum = 0f;
            float rightWheelsSum = 0f;

            float frontWheelsSum = 0f;
            float rearWheelsSum = 0f;


            // Collect sum of wheel Y coordinates
            for (int i = 0; i < m_FrontWheelJoints.Count; i++)
            {
                // Even joint indices count as right and odd as left. Bikes skip the side sums, so
                // they get heave but no side shake.
                frontWheelsSum += (m_FrontWheelJoints[i].localPosition.y);

                if (m_Type != VehicleType.VT_Bike)
                {
                    if (i % 2 == 1)
                    {
                        leftWheelsSum += (m_FrontWheelJoints[i].localPosition.y);
                    }
                    else
                    {
                        rightWheelsSum += (m_FrontWheelJoints[i].localPosition.y);
                    }
                }
            }

            for (int i = 0; i < m_RearWheelJoints.Count; i++)
            {
                rearWheelsSum += m_RearWheelJoints[i].localPosition.y;
                if (m_Type != VehicleType.VT_Bike)
                {
                    if (i % 2 == 1)
                    {
                        leftWheelsSum += (m_RearWheelJoints[i].localPosition.y);
                    }
                    else
                    {
                        rightWheelsSum += (m_RearWheelJoints[i].localPosition.y);
                    }
                }
            }

            // Heave pitches by the front–rear height difference and shake rolls by the right–left
            // difference, both scaled by the shake factor.
            chassisHeave = m_VehicleData.m_MaxChassisShake * (frontWheelsSum - rearWheelsSum);
            chassisShake = m_VehicleData.m_MaxChassisShake * (rightWheelsSum - leftWheelsSum);



            Vector3 rotation = m_ChassisJoint.localEulerAngles;

            //Roll shake
            float current = rotation.z;
            float eulerAngles = 0f;
            float diffAngle = 0f;

            float topSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1];
            float maxChassisLean = m_VehicleData.m_MaxChassisLean;
            float minChassisLean = m_VehicleData.m_MinChassisLean;
            // In reverse under reverse throttle, the reverse top speed is used and lean limits
            // drop to a third.
            if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0.0f)
            {
                topSpeed = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1];
                maxChassisLean /= 3f;
                minChassisLean /= 3f;
            }

            if (m_Type != VehicleType.VT_Bike)
            {

                // Euler angles are moved into -180..180 before blending and back to 0..360
                // afterwards.
                if (current > 180)
                {
                    current -= 360;
                }
                // Lean grows with speed between the min and max limits: max 6, top 30, speed 15
                // gives 3; at half steer the target is 1.5 degrees plus shake.
                eulerAngles = m_Steer * Mathf.Clamp((maxChassisLean / topSpeed) * Mathf.Abs(localVelocity.z), minChassisLean, maxChassisLean);
                eulerAngles += chassisShake;

                diffAngle = eulerAngles - current;

                if (Mathf.Abs(diffAngle) > 0.125f)
                {
                    current += diffAngle * 0.125f;
                }
                else
                {
                    current = eulerAngles;
                }

                if (current < 0)
                {
                    current += 360;
                }
                rotation.z = current;
            }


            //Pitch shake
            current = rotation.x;
            // Pitch uses the same wrap and blend steps as roll.
            if (current > 180)
            {
                current -= 360;
            }
            eulerAngles = 0;

            if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle > 0.0f && m_CurrentGear == 1)
            {
                // In first gear under forward throttle the nose lifts more at low speed: max 4,
                // first-gear speed 10 and speed 5 give -2 degrees.
                eulerAngles = -1 * Mathf.Clamp((m_VehicleData.m_MaxAccelerationChassisTilt / m_VehicleData.m_ForwardSpeeds[0]) * (m_VehicleData.m_ForwardSpeeds[0] - localVelocity.z), 0f, m_VehicleData.m_MaxAccelerationChassisTilt);
            }
            else if (!HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle != 0.0f)
            {
                float direction = Mathf.Sign(localVelocity.z);
                // Throttle against the direction of travel tips toward the motion in proportion to
                // speed, up to the braking-tilt limit.
                eulerAngles = direction * Mathf.Clamp((m_VehicleData.m_MaxBrakingChassisTilt / topSpeed) * Mathf.Abs(localVelocity.z), 0f, m_VehicleData.m_MaxBrakingChassisTilt);
            }
            else
            {
                eulerAngles = 0;
            }

            eulerAngles += chassisHeave;

            diffAngle = eulerAngles - current;

            if (Mathf.Abs(diffAngle) > 0.125f)
            {
                current += diffAngle * 0.125f;
            }
            else
            {
                current = eulerAngles;
            }

            if (current < 0)
            {
                current += 360;
            }
            rotation.x = current;

            m_ChassisJoint.localEulerAngles = rotation;
        }
    }

    /// <summary>
    /// Aims weapon i's mount. It takes the yaw of the target direction from the parent's forward in
    /// the horizontal plane, clamped to the horizontal limit, and an elevation from the angle to
    /// the parent's up, clamped by the weapon or vehicle limits.
    /// </summary>
    private void UpdateWeaponOrientation(int i)
    {
        Vector3 tempTargetDir = Vector3.zero;

        // The target is used only when the current weapon allows soft or hard lock; otherwise the
        // mount aims straight ahead.
        if (m_WeaponTarget && m_WeaponControl.m_CurrentWeaponData)
        {
            if (m_WeaponControl.m_CurrentWeaponData.AllowSoftLock() ||
                m_WeaponControl.m_CurrentWeaponData.AllowHardLock())
            {

                Vector3 targetCenter = m_WeaponTarget.transform.position;

                // Aims at the collider's bounds centre, or one unit above the target's origin when
                // it has no collider.
                if (m_WeaponTarget.collider != null)
                {
                    targetCenter = m_WeaponTarget.collider.bounds.center;
                }
                else
                {
                    targetCenter += Vector3.up * 1f;
                }

                tempTargetDir = targetCenter - m_Weapons[i].m_Weapon.transform.parent.transform.position;
            }
            else
            {
                tempTargetDir = this.gameObject.transform.forward * 10f;
            }
        }
        else
        {
            tempTargetDir = this.gameObject.transform.forward * 10f;
        }

        Vector3 normTarget = tempTargetDir.normalized;
        float angleToUpVector = Vector3.Angle(normTarget, m_Parent.transform.up.normalized);
        // The vertical component is dropped for the yaw calculation, and the sign comes from the
        // side of the parent's right axis.
        normTarget.y = 0;
        normTarget = normTarget.normalized;
        Vector3 localForward = m_Parent.transform.forward;
        localForward.y = 0;
        float angleToForward = Vector3.Angle(normTarget, localForward);
        float sign = Vector3.Dot(normTarget, m_Parent.transform.right.normalized) > 0f ? 1f : -1f;
        angleToForward = angleToForward * sign;

        Vector3 weaponRotations = Vector3.zero;
        weaponRotations.y = Mathf.Clamp(angleToForward, -m_VehicleData.m_WeaponHorizontalRotation,
            m_VehicleData.m_WeaponHorizontalRotation);

        // Converts the angle from up into elevation: 60 degrees from up becomes -30 (aim above the
        // horizon) and 120 becomes 30.
        if (angleToUpVector <= 90)
        {
            angleToUpVector = -90 + angleToUpVector;
        }
        else
        {
            angleToUpVector -= 90;
        }



        if (m_WeaponControl && m_WeaponControl.m_CurrentWeaponData)
        {
            weaponRotations.x = Mathf.Clamp(angleToUpVector - m_WeaponControl.m_CurrentWeaponData.m_VerticalAngleData.m_Offset, -m_WeaponControl.m_CurrentWeaponData.m_VerticalAngleData.m_Max, -m_WeaponControl.m_CurrentWeaponData.m_VerticalAngleData.m_Min);
        }
        else
        {
            weaponRotations.x = Mathf.Clamp(angleToUpVector, -m_VehicleData.m_WeaponRotationUp, m_VehicleData.m_WeaponRotationDown);
        }


        // Negative angles are moved into 0..360 before being written as Euler angles.
        if (weaponRotations.x < 0.0f)
            weaponRotations.x += 360.0f;
        if (weaponRotations.y < 0.0f)
            weaponRotations.y += 360.0f;

        m_Weapons[i].m_Weapon.transform.parent.transform.localEulerAngles = weaponRotations;
    }

    /// <summary>
    /// Moves each weapon mount to its joint every frame, resolves a finished deploy or retract when
    /// the timer expires, and while deployed plays idle extras and aims.
    /// </summary>
    private void UpdateWeaponGraphics()
    {
        for (int i = 0; i < m_Weapons.Count; i++)
        {
            // Returns for the whole method, so a missing weapon or joint at index i stops
            // processing of later weapons too.
            if (m_Weapons[i].m_Weapon == null ||
                m_Weapons[i].m_WeaponAttachmentJoint == null)
            {
                return;
            }


            AnimationController weaponController = m_Weapons[i].m_AnimationController;

            m_Weapons[i].m_Weapon.transform.parent.transform.position =
                m_Weapons[i].m_WeaponAttachmentJoint.position;

            // Every weapon handles the expired timer, but state and timer changes are made only at
            // the last index, so all weapons see the same state during the loop.
            if (m_WeaponSpawnTime != 0f && Time.time >= m_WeaponSpawnTime)
            {
                switch (m_WeaponsDeployed)
                {
                    case WeaponDeployedState.Weapon_Deploying:
                        {
                            // A retract queued during deployment starts at once: each weapon plays
                            // Despawn and the despawn timer starts.
                            if (m_WeaponQueuedState == WeaponDeployedState.Weapon_Retracting)
                            {
                                if (i == m_Weapons.Count - 1)
                                {
                                    m_WeaponsDeployed = WeaponDeployedState.Weapon_Retracting;
                                    m_WeaponQueuedState = WeaponDeployedState.Weapon_Retracting;

                                    m_WeaponSpawnTime = Time.time + m_VehicleAnimation[m_AnimationController.GetClipName("VehicleWeaponDespawn")].length;
                                }

                                m_Weapons[i].m_WeaponAnimation.Play(weaponController.GetClipName("Despawn"), PlayMode.StopAll);
                            }
                            else
                            {
                                if (m_WeaponQueuedState != WeaponDeployedState.Weapon_Deploying)
                                {
                                    Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "Weapon was deploying and queue state was not an expected state, it was: " + m_WeaponQueuedState);
                                }

                                if (i == m_Weapons.Count - 1)
                                {
                                    m_WeaponSpawnTime = 0f;
                                    m_WeaponsDeployed = WeaponDeployedState.Weapon_Deployed;
                                    m_WeaponQueuedState = WeaponDeployedState.Weapon_Deployed;

                                    // The first idle extra is scheduled 3 to 6 seconds after
                                    // deployment completes.
                                    m_LastIdleExtraTime = Time.time + m_IdleExtraDelay + UnityEngine.Random.Range(0.0f, m_IdleExtraDelay);
                                }
                            }
                            break;
                        }
                    // A timer ending while hidden or deployed is unexpected; it is cleared and
                    // logged.
                    case WeaponDeployedState.Weapon_Hidden:
                    case WeaponDeployedState.Weapon_Deployed:
                        m_WeaponSpawnTime = 0f;
                        Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "Weapon is " + m_WeaponsDeployed + " timer just ran out.  We shouldn't have had one running.  Something screwed up.");
                        break;
                    case WeaponDeployedState.Weapon_Retracting:
                        // A deploy queued during retraction restarts Spawn and Idle and sets a new
                        // spawn timer instead of hiding the weapons.
                        if (m_WeaponQueuedState == WeaponDeployedState.Weapon_Deploying)
                        {
                            m_Weapons[i].m_WeaponAnimation.Play(weaponController.GetClipName("Spawn"), PlayMode.StopAll);
                            m_Weapons[i].m_WeaponAnimation.PlayQueued(weaponController.GetClipName("Idle"), QueueMode.CompleteOthers);

                            if (i == m_Weapons.Count - 1)
                            {
                                m_WeaponSpawnTime = Time.time + m_VehicleAnimation[m_AnimationController.GetClipName("VehicleWeaponSpawn")].length;

                                m_WeaponsDeployed = WeaponDeployedState.Weapon_Deploying;
                                m_WeaponQueuedState = WeaponDeployedState.Weapon_Deploying;
                            }
                        }
                        else
                        {
                            if (m_WeaponQueuedState != WeaponDeployedState.Weapon_Retracting)
                            {
                                Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "Weapon was retracking and queue state was not an expected state, it was: " + m_WeaponQueuedState);
                            }

                            // Retraction ends by deactivating the weapon object.
                            m_Weapons[i].m_Weapon.SetActive(false);

                            if (i == m_Weapons.Count - 1)
                            {
                                m_WeaponSpawnTime = 0f;
                                m_WeaponsDeployed = WeaponDeployedState.Weapon_Hidden;
                                m_WeaponQueuedState = WeaponDeployedState.Weapon_Hidden;
                            }
                        }
                        break;
                    default:
                        Logger.Error<GameLog>(GameLog.PLAYER_VEHICLE, "m_WeaponsDeployed is an unknown state: " + m_WeaponsDeployed);
                        break;
                }
            }
            else if (m_WeaponsDeployed == WeaponDeployedState.Weapon_Deployed)
            {
                // Idle extras play only while not firing; the next delay includes the clip length
                // so they do not overlap.
                if (!m_WeaponFiring && Time.time > m_LastIdleExtraTime)
                {
                    m_Weapons[i].m_WeaponAnimation.Play(m_Weapons[i].m_AnimationController.GetClipName("IdleExtra"), PlayMode.StopAll);
                    m_Weapons[i].m_WeaponAnimation.PlayQueued(m_Weapons[i].m_AnimationController.GetClipName("Idle"), QueueMode.CompleteOthers);


                    if (i == m_Weapons.Count - 1)
                    {
                        float delay = m_IdleExtraDelay + UnityEngine.Random.Range(0.0f, m_IdleExtraDelay) + m_Weapons[i].m_WeaponAnimation[m_Weapons[i].m_AnimationController.GetClipName("IdleExtra")].length;
                        m_LastIdleExtraTime = Time.time + delay;
                    }
                }

                // Aiming happens only in the steady deployed state, not during transitions.
                UpdateWeaponOrientation(i);



            }
        }
    }

    private void UpdateLights(Vector3 localVelocity)
    {
        // Light i uses option i, or HeadLights when the option array is shorter.
        for (int iter = 0; iter < m_Lights.Length; iter++)
        {
            VehicleData.LightOptions currentOption = VehicleData.LightOptions.HeadLights;

            if (iter < m_VehicleData.m_LightOptions.Length)
            {
                currentOption = m_VehicleData.m_LightOptions[iter];
            }

            float intensity = 0f;

            switch (currentOption)
            {
                case VehicleData.LightOptions.BrakeLights:
                    {
                        // Brake lights glow at 3 × |throttle| when throttle opposes motion, e.g.
                        // 1.5 at throttle -0.5. With zero speed, Sign gives 1, so any negative
                        // throttle counts as braking.
                        if (!HaveTheSameSign(localVelocity.z, m_Throttle))
                        {
                            intensity = Mathf.Abs(m_Throttle) * 3f;
                        }
                        break;
                    }

                case VehicleData.LightOptions.HeadLights:
                    {

                        // Headlights are 3 while moving and 1 when below the stop speed.
                        if (Mathf.Abs(localVelocity.z) >= m_VehicleData.m_StopSpeed)
                        {
                            intensity = 3f;
                        }
                        else
                        {
                            intensity = 1f;
                        }
                        break;
                    }

                case VehicleData.LightOptions.FlashingLights:
                    {
                        // The two flashing options are complementary: their intensities always add
                        // up to 3.
                        intensity = Mathf.Abs(3f * Mathf.Sin(Time.time * m_VehicleData.m_LightFlashRate));
                        break;
                    }

                case VehicleData.LightOptions.AltFlashingLights:
                    {
                        intensity = 3f - (Mathf.Abs(3f * Mathf.Sin(Time.time * m_VehicleData.m_LightFlashRate)));
                        break;
                    }
            }
            m_Lights[iter].SetFloat("_Intensity", intensity);

        }
    }
    /// <summary>
    /// Returns when there are no exhaust points. Otherwise it starts nitro audio and retires
    /// current nitro effects, so UpdateNitro creates fresh ones next LateUpdate; calling it again
    /// restarts both.
    /// </summary>
    public void ActivateNitro()
    {
        if(m_NitroEffectData == null)
        {
            return;
        }

        m_NitroActive = true;

        if (m_VehicleAudio)
        {
            m_VehicleAudio.Nitro();
        }

        if (m_OLDVehicleAudio)
        {
            m_OLDVehicleAudio.Nitro();
        }

        for (int i = 0; i < m_NitroEffectData.Length; i++)
        {
            if (m_NitroEffectData[i].m_Effect && m_NitroEffectData[i].m_Particle)
            {
                m_NitroEffectData[i].m_Particle.enableEmission = false;
                m_NitroEffectData[i].m_Particle.Stop(true);

                m_EffectsToKill.Add(m_NitroEffectData[i]);
                m_NitroEffectData[i].m_Particle = null;
                m_NitroEffectData[i].m_Effect = null;
            }
        }
    }

    private void UpdateNitro()
    {
        // While active and not cloaked, each empty slot gets a new nitro effect at its exhaust
        // point, provided the vehicle data has a nitro prefab.
        if (m_NitroActive && !m_PlayerControlProxy.IsCloaked())
        {
            if (m_VehicleData.m_NitroPrefab)
            {
                //Instantiate any null effects
                for (int i = 0; i < m_NitroEffectData.Length; i++)
                {
                    if (m_NitroEffectData[i].m_Effect == null)
                    {
                        m_NitroEffectData[i].m_Effect = Instantiate(m_VehicleData.m_NitroPrefab, this.transform.position, Quaternion.identity) as GameObject;
                        m_NitroEffectData[i].m_Effect.transform.parent = m_ExhaustPoints[i];

                        m_NitroEffectData[i].m_Effect.transform.localPosition = Vector3.zero;
                        m_NitroEffectData[i].m_Effect.transform.localRotation = Quaternion.identity;

                        m_NitroEffectData[i].m_Particle = (ParticleSystem)m_NitroEffectData[i].m_Effect.GetComponentInChildren(typeof(ParticleSystem));
                        if (m_NitroEffectData[i].m_Particle != null)
                        {
                            m_NitroEffectData[i].m_Particle.Play(true);
                            m_NitroEffectData[i].m_Particle.enableEmission = true;
                        }
                    }
                }
            }
        }
        else if (m_NitroActive && m_PlayerControlProxy.IsCloaked())
        {
            // The player can go cloaked while nitro is active without DeactivateNitro being called, so remove the effects here
            for (int i = 0; i < m_NitroEffectData.Length; i++)
            {
                // Cloaking removes the effects while nitro stays active, so they are created again
                // once the player is no longer cloaked.
                if (m_NitroEffectData[i].m_Effect && m_NitroEffectData[i].m_Particle)
                {
                    m_NitroEffectData[i].m_Particle.enableEmission = false;
                    m_NitroEffectData[i].m_Particle.Stop(true);

                    m_EffectsToKill.Add(m_NitroEffectData[i]);
                    m_NitroEffectData[i].m_Particle = null;
                    m_NitroEffectData[i].m_Effect = null;
                }
            }
        }
    }

    public void DeactivateNitro()
    {
        // Does nothing when nitro is not active, so repeated calls do not repeat the end-of-nitro
        // audio.
        if (m_NitroActive)
        {
            m_NitroActive = false;

            if (m_VehicleAudio)
            {
                m_VehicleAudio.EndNitro();
            }

            if (m_OLDVehicleAudio)
            {
                m_OLDVehicleAudio.EndNitro();
            }


            for (int i = 0; i < m_NitroEffectData.Length; i++)
            {
                if (m_NitroEffectData[i].m_Effect && m_NitroEffectData[i].m_Particle)
                {
                    m_NitroEffectData[i].m_Particle.enableEmission = false;
                    m_NitroEffectData[i].m_Particle.Stop(true);

                    m_EffectsToKill.Add(m_NitroEffectData[i]);
                    m_NitroEffectData[i].m_Particle = null;
                    m_NitroEffectData[i].m_Effect = null;
                }
            }
        }
    }

    /// <summary>
    /// Emits exhaust smoke at low speed, turns wheel skid particles on or off by speed ratio, and
    /// destroys retired effects whose particles have all died.
    /// </summary>
    private void UpdateVFX(Vector3 localVelocity)
    {
        float speed = Mathf.Abs(localVelocity.z);

        float topSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1];
        if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0.0f)
        {
            topSpeed = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1];
        }
        // Speed ratio against the top speed for the current direction, e.g. 15 of 30 m/s gives
        // 0.5.
        float spd = (1f / topSpeed) * speed;
        float invSpeed = 1f - spd;


        //fancy exhausts
        if (m_ExhaustSmoke && m_ExhaustPoints.Count > 0)
        {
            float ct = Time.time;
            for (int i = 0; i < m_ExhaustPoints.Count; ++i)
            {
                // Each exhaust emits about once per 0.02 s once it has a previous position; frames
                // in between only add to the timer.
                if (m_ExhaustData[i].m_Time < 0.02f && m_ExhaustData[i].m_LastPosition.sqrMagnitude > 0)
                {
                    //update counter
                    m_ExhaustData[i].m_Time += Time.deltaTime;
                    continue;
                }
                m_ExhaustData[i].m_Time = 0.0f;

                // Smoke appears only while moving and below 40% of top speed, i.e. under 12 m/s
                // when the top speed is 30.
                if (invSpeed > 0.6f && speed >= m_VehicleData.m_StopSpeed)
                {
                    Vector3 worldVelocity = m_Parent.transform.TransformDirection(m_ExhaustSmoke.localVelocity) + m_ExhaustSmoke.worldVelocity;

                    if (m_ExhaustData[i].m_LastPosition.sqrMagnitude > 0)
                    {
                        //avoid emitting particles in big clusters so that the effect looks smoother
                        float emissionCounter = UnityEngine.Random.Range(m_ExhaustSmoke.minEmission, m_ExhaustSmoke.maxEmission);
                        // Counts whole emission ticks between the last and current emission at a
                        // random rate. At rate 50 from t=10.00 to 10.05, ticks 500 to 502.5 give
                        // 3, and j runs 0..3.
                        float lrt = m_ExhaustData[i].m_LastTime * emissionCounter;
                        float ctt = ct * emissionCounter;

                        int cntCnt = Mathf.CeilToInt(ctt) - Mathf.CeilToInt(lrt);
                        int cntOff = Mathf.CeilToInt(lrt);

                        for (int j = 0; j <= cntCnt; ++j)
                        {
                            //the emitters aren't instantaneous, so they have to be spawned in travelling directions
                            float ir = Mathf.InverseLerp(lrt, ctt, cntOff + j);
                            // Places each particle along the path since the last emission, at
                            // fractions 0, 0.4, 0.8 and 1 in the example above. Size is scaled by
                            // speed × 0.1 within 0.5..1.
                            m_ExhaustSmoke.Emit(Vector3.Lerp(m_ExhaustData[i].m_LastPosition, m_ExhaustPoints[i].transform.position, ir) + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), worldVelocity + localVelocity * 0.05f, UnityEngine.Random.Range(m_ExhaustSmoke.minSize, m_ExhaustSmoke.maxSize) * Mathf.Clamp(speed * 0.1f, 0.5f, 1.0f), UnityEngine.Random.Range(m_ExhaustSmoke.minEnergy, m_ExhaustSmoke.maxEnergy), Color.white);
                        }
                    }
                    else
                    {
                        //just spawn a normal particle
                        m_ExhaustSmoke.Emit(m_ExhaustPoints[i].transform.position + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), worldVelocity + localVelocity * 0.05f, UnityEngine.Random.Range(m_ExhaustSmoke.minSize, m_ExhaustSmoke.maxSize) * Mathf.Clamp(speed * 0.1f, 0.5f, 1.0f), UnityEngine.Random.Range(m_ExhaustSmoke.minEnergy, m_ExhaustSmoke.maxEnergy), Color.white);
                    }

                    m_ExhaustData[i].m_LastPosition = m_ExhaustPoints[i].transform.position;
                    m_ExhaustData[i].m_LastTime = ct;
                }
                else
                {
                    // Too fast or stopped clears the last position, so the next emission is a
                    // single particle with no trail.
                    m_ExhaustData[i].m_LastPosition = Vector3.zero;
                }
            }
        }

        // When slow, wheel skid particles stop unless turning slot 0 is emitting. When fast, they
        // start with start speed scaled by the ratio: a maximum of 10 at ratio 0.5 gives 5.
        if (speed <= m_VehicleData.m_StopSpeed || spd < 0.2f)
        {
            for (int i = 0; i < m_Wheels.Length; i++)
            {
                if (m_Wheels[i].m_SkidEffectData.m_Data.m_Particle && m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission)
                {
                    if (!m_TurningSkidEffectData[0].m_Data.m_Particle || !m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission)
                    {
                        m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission = false;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < m_Wheels.Length; i++)
            {
                if (m_Wheels[i].m_SkidEffectData.m_Data.m_Particle && m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission == false)
                {
                    m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission = true;
                    m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.startSpeed = m_Wheels[i].m_SkidEffectData.m_MaxStartSpeed * spd;
                }
            }
        }


        // Retired effects are destroyed only once their particle count is zero, so trails fade out
        // rather than vanishing; backwards iteration keeps RemoveAt safe.
        for (int i = m_EffectsToKill.Count - 1; i >= 0; i--)
        {
            if (m_EffectsToKill[i].m_Particle.particleCount == 0)
            {
                m_EffectsToKill[i].m_Particle.Stop(true);
                Destroy(m_EffectsToKill[i].m_Effect);
                m_EffectsToKill.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Below the stop speed the gear is the throttle's sign, or 0. When moving forward it is 1 plus
    /// the number of speed thresholds passed, capped at the table length minus one; reverse works
    /// the same way with negative numbers.
    /// </summary>
    private void UpdateGear(Vector3 localVelocity)
    {
        m_CurrentGear = 0;

        if (Mathf.Abs(localVelocity.z) < m_VehicleData.m_StopSpeed)
        {
            if (m_Throttle != 0.0f)
            {
                m_CurrentGear = (int)Mathf.Sign(m_Throttle);
            }
        }
        else
        {
            // Work out current forwards gear
            if (localVelocity.z > 0f)
            {
                // Speeds {10,20,30,40} at 25 m/s pass the first two thresholds, giving gear 3; at
                // 35 m/s the loop gives 4, which the cap reduces to 3.
                m_CurrentGear = 1;

                for (int i = 0; i < m_VehicleData.m_ForwardSpeeds.Length - 1; i++)
                {
                    if (localVelocity.z >= m_VehicleData.m_ForwardSpeeds[i])
                    {
                        m_CurrentGear = i + 2;
                    }
                }

                if (m_CurrentGear > m_VehicleData.m_ForwardSpeeds.Length - 1)
                {
                    m_CurrentGear = m_VehicleData.m_ForwardSpeeds.Length - 1;
                }
            }
            else
            {
                // Work out current reverse gear
                m_CurrentGear = -1;

                for (int i = 0; i < m_VehicleData.m_ReverseSpeeds.Length - 1; i++)
                {
                    if (-localVelocity.z >= m_VehicleData.m_ReverseSpeeds[i])
                    {
                        m_CurrentGear = -(i + 2);
                    }
                }

                if (-m_CurrentGear > m_VehicleData.m_ReverseSpeeds.Length - 1)
                {
                    m_CurrentGear = -(m_VehicleData.m_ReverseSpeeds.Length - 1);
                }
            }
        }
    }

    /// <summary>
    /// Lowers grip as lateral speed grows, applies per-surface stiffness to every wheel, swaps rear
    /// skid particles when a wheel's surface changes, and bleeds speed when coasting on the ground.
    /// </summary>
    private void UpdateFriction(Vector3 localVelocity)
    {
        // Squared sideways speed is subtracted from the extremum values and half of it from the
        // asymptotes, each kept within its min..max range. At 0.5 m/s, an extremum max of 2 drops
        // to 1.75.
        float drag = localVelocity.x * localVelocity.x;
        m_ForwardsWfc.extremumValue = Mathf.Clamp(m_VehicleData.m_ForwardWheelFriction.m_FWFExtremumValueMax - (drag), m_VehicleData.m_ForwardWheelFriction.m_FWFExtremumValueMin, m_VehicleData.m_ForwardWheelFriction.m_FWFExtremumValueMax);
        m_ForwardsWfc.asymptoteValue = Mathf.Clamp(m_VehicleData.m_ForwardWheelFriction.m_FWFAsymptoteValueMax - (drag / 2f), m_VehicleData.m_ForwardWheelFriction.m_FWFAsymptoteValueMin, m_VehicleData.m_ForwardWheelFriction.m_FWFAsymptoteValueMax);

        m_SidewaysWfc.extremumValue = Mathf.Clamp(m_VehicleData.m_SidewaysWheelFriction.m_SWFExtremumValueMax - (drag), m_VehicleData.m_SidewaysWheelFriction.m_SWFExtremumValueMin, m_VehicleData.m_SidewaysWheelFriction.m_SWFExtremumValueMax);
        m_SidewaysWfc.asymptoteValue = Mathf.Clamp(m_VehicleData.m_SidewaysWheelFriction.m_SWFAsymptoteValueMax - (drag / 2f), m_VehicleData.m_SidewaysWheelFriction.m_SWFAsymptoteValueMin, m_VehicleData.m_SidewaysWheelFriction.m_SWFAsymptoteValueMax);


        for (int i = 0; i < m_Wheels.Length; i++)
        {

            WheelFrictionCurve tempForwardsWfc = new WheelFrictionCurve();
            WheelFrictionCurve tempSidewaysWfc = new WheelFrictionCurve();
            // The templates are copied per wheel, because each wheel gets a stiffness offset added
            // without changing the templates.
            tempForwardsWfc = m_ForwardsWfc;
            tempSidewaysWfc = m_SidewaysWfc;

            // The offset added here is the shared modifier as it stands before this wheel's own
            // surface check below.
            tempForwardsWfc.stiffness += (m_ForwardStiffnessModifier * m_VehicleData.m_TerrainFrictionAllowanceModifier);
            tempSidewaysWfc.stiffness += (m_SidewaysStiffnessModifier * m_VehicleData.m_TerrainFrictionAllowanceModifier);

            if (m_CurrentSurfaceType && m_TerrainFrictionManager)
            {
                GroundDefinition.TerrainType surfaceType = m_CurrentSurfaceType.GetCurrentSurface(m_Wheels[i].m_Collider.transform.position);

                if (surfaceType != m_Wheels[i].m_LastTerrainType)
                {
                    m_ForwardStiffnessModifier = m_TerrainFrictionManager.GetForwardsStiffnessAdjust(surfaceType);
                    m_SidewaysStiffnessModifier = m_TerrainFrictionManager.GetSidewaysStiffnessAdjust(surfaceType);

                    m_Wheels[i].m_LastTerrainType = surfaceType;

                    // Only rear wheels own skid particles: bikes use the middle anchor, and other
                    // vehicles put even indices on the left anchor and odd on the right.
                    if (m_Wheels[i].m_FrontWheel == false && m_Skidmarks != null)
                    {
                        SkidmarkManager.SkidParticleType spt = SkidmarkManager.SkidParticleType.Middle;
                        Transform particleParent = m_SkidMiddle;
                        if (m_Type != VehicleType.VT_Bike)
                        {
                            if (i % 2 == 0)
                            {
                                spt = SkidmarkManager.SkidParticleType.Left;
                                particleParent = m_SkidLeft;
                            }
                            else
                            {
                                spt = SkidmarkManager.SkidParticleType.Right;
                                particleParent = m_SkidRight;
                            }
                        }

                        GameObject particleSystemPrefab = m_Skidmarks.GetParticleSystemPrefab(surfaceType, spt);

                        bool createNewSkidParticles = true;
                        // No new instance is made when the surface has no prefab, the anchor is
                        // missing, or the prefab is the one this wheel's effect came from.
                        if (particleSystemPrefab && particleParent)
                        {
                            if (particleSystemPrefab == m_Wheels[i].m_SkidEffectData.m_EffectGameObject)
                            {
                                createNewSkidParticles = false;
                            }
                        }
                        else
                        {
                            createNewSkidParticles = false;
                        }



                        bool effectIsEmitting = false;
                        // Any live effect is retired whether or not it is replaced, and its
                        // emitting state carries over to a replacement.
                        if (m_Wheels[i].m_SkidEffectData.m_Data.m_Effect && m_Wheels[i].m_SkidEffectData.m_Data.m_Particle)
                        {
                            effectIsEmitting = m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission;

                            if (effectIsEmitting)
                            {
                                m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission = false;

                                m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.Stop(true);
                            }

                            m_EffectsToKill.Add(m_Wheels[i].m_SkidEffectData.m_Data);

                            m_Wheels[i].m_SkidEffectData.m_Data.m_Particle = null;
                            m_Wheels[i].m_SkidEffectData.m_Data.m_Effect = null;
                        }


                        if (createNewSkidParticles)
                        {
                            m_Wheels[i].m_SkidEffectData.m_EffectGameObject = particleSystemPrefab;
                            m_Wheels[i].m_SkidEffectData.m_Data.m_Effect = Instantiate(particleSystemPrefab, this.transform.position, Quaternion.identity) as GameObject;
                            m_Wheels[i].m_SkidEffectData.m_Data.m_Effect.transform.parent = particleParent;

                            m_Wheels[i].m_SkidEffectData.m_Data.m_Effect.transform.localPosition = Vector3.zero;
                            m_Wheels[i].m_SkidEffectData.m_Data.m_Effect.transform.localRotation = Quaternion.identity;

                            m_Wheels[i].m_SkidEffectData.m_Data.m_Particle = (ParticleSystem)m_Wheels[i].m_SkidEffectData.m_Data.m_Effect.GetComponentInChildren(typeof(ParticleSystem));
                            if (m_Wheels[i].m_SkidEffectData.m_Data.m_Particle != null)
                            {
                                m_Wheels[i].m_SkidEffectData.m_MaxStartSpeed = m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.startSpeed;
                                m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.Play(true);
                                if (effectIsEmitting)
                                {
                                    m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission = true;
                                }
                                else
                                {
                                    m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission = false;
                                }
                            }
                        }
                        else if (m_Wheels[i].m_SkidEffectData.m_Data.m_Effect != null && m_Wheels[i].m_SkidEffectData.m_Data.m_Particle != null)
                        {
                            m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.Play(true);
                            if (effectIsEmitting)
                            {
                                m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission = true;
                            }
                            else
                            {
                                m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission = false;
                            }
                        }
                    }
                }
            }

            // Assigning the copies is what pushes the new curves into the physics wheel.
            m_Wheels[i].m_Collider.sidewaysFriction = tempSidewaysWfc;
            m_Wheels[i].m_Collider.forwardFriction = tempForwardsWfc;
        }


        // Rolling friction when there is no throttle
        if (m_Throttle == 0.0f)
        {
            // With no throttle and a wheel on the ground, velocity drops by the friction fraction
            // each physics step, e.g. 2% at 0.02, and snaps to zero below the stop speed.
            if (m_WheelsOnGround > 0 && m_RigidBody)
            {
                m_RigidBody.velocity -= m_RigidBody.velocity * m_VehicleData.m_RollingFriction;

                if (m_RigidBody.velocity.magnitude < m_VehicleData.m_StopSpeed)
                {
                    m_RigidBody.velocity = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// Counts grounded wheels and grounded drive wheels from the colliders, recomputed from scratch
    /// each physics step.
    /// </summary>
    private void CalculateState()
    {
        m_DriveWheelsOnGround = 0;
        m_WheelsOnGround = 0;

        foreach (WheelData wh in m_Wheels)
        {
            if (wh.m_Collider.isGrounded)
            {
                if (wh.m_DriveWheel)
                {
                    m_DriveWheelsOnGround++;
                }

                m_WheelsOnGround++;
            }
        }
    }

    /// <summary>
    /// For bikes only, sets the body's roll toward a steer-based lean and adjusts pitch and yaw for
    /// stoppies and wheelies, writing the angles directly to the Rigidbody's transform.
    /// </summary>
    private void BikeBalance(Vector3 localVelocity)
    {
        if (m_Type == VehicleType.VT_Bike)
        {
            Vector3 rotation = m_RigidBody.transform.localEulerAngles;
            float currentRotation = 0.0f;

            bool enableLean = true;
            float dampenSpeed = 1.0f;
            // Bikes with at most two forward speeds lean less at low speed. At a top speed of 20
            // and 3 m/s, the ratio is 0.6, then (0.6 - 0.1) / 0.9 ≈ 0.56; at or below 10% of the
            // quarter-speed mark, lean is zero.
            if (m_VehicleData.m_ForwardSpeeds.Length <= 2)
            {
                // Quad-flippy special speed code!
                float topForwardSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1];
                // The dampening applies only under a quarter of top speed; above it the full lean
                // is used.
                if (localVelocity.z < topForwardSpeed * 0.25f)
                {
                    dampenSpeed = localVelocity.z / (topForwardSpeed * 0.25f);
                    // Turn off lean if under 10% max speed
                    dampenSpeed = Mathf.Clamp01((dampenSpeed - 0.1f) / 0.9f);
                }
            }
            else
            {
                // +1 is first forward gear
                if (m_CurrentGear <= 1)
                {
                    // Force no lean while in first gear
                    enableLean = false;
                }
            }

            // Other bikes lean only above first gear. Steering right gives a negative roll target
            // through the minus sign.
            if (enableLean)
            {
                currentRotation = MathUtil.WrapAngleDegreesSigned(m_Steer * dampenSpeed * -m_VehicleData.m_MaxChassisLean);
            }

            // Go back upright
            float tiltUpSpeed = 60.0f;
            // Roll moves toward the target at 60 degrees per second, which also returns the bike
            // upright when steering stops.
            m_CurrentLean = Mathf.MoveTowardsAngle(m_CurrentLean, currentRotation, Time.deltaTime * tiltUpSpeed);

            rotation.z = m_CurrentLean;

            if (m_DoingStoppie)
            {
                // Don't allow wheelies, very strongly encourage stoppies
                if (rotation.x < 180.0f && rotation.x > 60.0f)
                {
                    // During a stoppie, pitch between 60 and 180 is clamped to 60, and yaw is held
                    // at the angle captured when the stoppie began.
                    rotation.x = 60.0f;
                }

                // Need to lock Y axis or wheelies with lock up
                rotation.y = m_StoppieAngle;
            }

            // Life is easier if my wheelie stays up!
            if (m_DriveWheelsOnGround == 0 && m_WheelsOnGround == 1 && !m_DoingStoppie)
            {
                // With only a non-drive wheel on the ground and no stoppie, pitch drops one degree
                // per LateUpdate.
                rotation.x--;
            }

            m_RigidBody.transform.localEulerAngles = rotation;
        }
    }

    private void UpdateBikeRider()
    {
        // Needs a bike, a rider object and both lean clips. Beyond ±0.15 steer it plays the
        // matching lean, and layer 2 is weighted by the steer magnitude.
        if (m_Type == VehicleType.VT_Bike && m_BikeRiderObject != null && m_AnimationController.HasAnim("RiderLeanLeft") &&
            m_AnimationController.HasAnim("RiderLeanRight"))
        {

            if (m_Steer > 0.15f)
            {
                m_AnimationController.PlayAnim("RiderLeanRight");
            }
            else if (m_Steer < -0.15f)
            {
                m_AnimationController.PlayAnim("RiderLeanLeft");
            }

            m_AnimationController.BlendAnimOnLayer(2, Mathf.Abs(m_Steer), 0.1f);
        }
    }

    /// <summary>
    /// Roll and pitch limit in degrees while airborne; the negative bound below uses the same value
    /// written out.
    /// </summary>
    private const float m_MaximumRoll = 80f;
    private void PreventUpsidedownInAir()
    {
        // Airborne only: pitch and roll are kept within ±80 degrees. 250 degrees wraps to -110 and
        // is clamped to -80, stored as 280, while 300 degrees (-60) is left alone.
        if (m_WheelsOnGround == 0)
        {
            Vector3 r = m_RigidBody.transform.localEulerAngles;
            float currentRotationX = r.x;
            float currentRotationZ = r.z;

            if (currentRotationX > 180)
            {
                currentRotationX -= 360;
            }

            if (currentRotationZ > 180)
            {
                currentRotationZ -= 360;
            }

            if (currentRotationX > m_MaximumRoll)
            {
                currentRotationX = m_MaximumRoll;
            }
            else if (currentRotationX < -80f)
            {
                currentRotationX = -80f;
            }

            if (currentRotationZ > m_MaximumRoll)
            {
                currentRotationZ = m_MaximumRoll;
            }
            else if (currentRotationZ < -80f)
            {
                currentRotationZ = -80f;
            }

            if (currentRotationX < 0)
            {
                currentRotationX += 360;
            }

            if (currentRotationZ < 0)
            {
                currentRotationZ += 360;
            }

            r.x = currentRotationX;
            r.z = currentRotationZ;

            m_RigidBody.transform.localEulerAngles = r;
        }
    }

    private void ApplyAdditionalGravity()
    {
        // Add some gravity while in mid-air to make vehicle more snappy
        if (m_WheelsOnGround == 0 && m_VehicleData.m_AdditionalGravityFactor > 0.0f)
        {
            // Adds a downward force of mass × factor × deltaTime at the centre of mass each
            // physics step; in FixedUpdate, deltaTime is the fixed step.
            Vector3 gravityCenter = m_CenterOfMass.position;
            Vector3 gravityAmount = Vector3.down * m_RigidBody.mass * m_VehicleData.m_AdditionalGravityFactor * Time.deltaTime;
            m_RigidBody.AddForceAtPosition(gravityAmount, gravityCenter);
        }
    }

    /////////////////////////////////////////////////////////////////////
    // Misc. helper functions
    /////////////////////////////////////////////////////////////////////

    private float ConvertMilesPerHourToMetersPerSecond(float mph)
    {
        // 1 mph is exactly 0.44704 m/s.
        return mph * 0.44704f;
    }

    /// <summary>
    /// The reciprocal of the factor above, to the precision shown.
    /// </summary>
    private float ConvertMetersPerSecondToMilesPerHour(float mps)
    {
        return mps * 2.2369363f;
    }

    private bool HaveTheSameSign(float a, float b)
    {
        // Mathf.Sign returns 1 for zero, so zero counts as positive: (0, 0.5) is true and (0,
        // -0.5) is false.
        if (Mathf.Sign(a) == Mathf.Sign(b))
        {
            return true;
        }

        return false;
    }

    private float EvaluateSpeedToTurn(float speed, bool inverseSpeed, float bikeTurnModifier)
    {
        // Turn angle falls linearly from MaximumTurn at rest to MinimumTurn at half top speed and
        // stays there. With top 40, speed 10, min 10 and max 30, the reference is 0.5, giving 20.
        float topSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1];
        if (inverseSpeed)
        {
            topSpeed = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1];
        }

        if (speed > topSpeed / 2f)
        {
            return m_VehicleData.m_MinimumTurn * bikeTurnModifier;
        }

        float referenceSpeed = 1f - speed / (topSpeed / 2f);
        return m_VehicleData.m_MinimumTurn * bikeTurnModifier + referenceSpeed * ((m_VehicleData.m_MaximumTurn - m_VehicleData.m_MinimumTurn) * bikeTurnModifier);
    }

    private float EvaluateNormPower(float x)
    {
        // Falls from 10 at 0 to 1 at 1, then more slowly: 0.1 at 2, and below zero past about
        // 2.11. Both branches meet at 1.
        if (x < 1f)
        {
            return 10f - x * 9;
        }

        return 1.9f - x * 0.9f;
    }

    private void WheelieKick(bool inverseOffset)
    {
        // Needs stunts enabled and every wheel grounded. It pushes up with mass × wheelie factor
        // at a point offset sideways from the centre of mass (left when inverseOffset is set), or
        // forward for bikes.
        if (m_VehicleData.m_EnableStunts == false)
        {
            return;
        }

        // Check the entire vehicle is on the ground before having a big wheelie!
        if (m_WheelsOnGround != m_Wheels.Length)
        {
            return;
        }

        Vector3 offsetPoint = m_CenterOfMass.position;

        // Work out where wheelie force should be applied
        if (m_Type != VehicleType.VT_Bike)
        {
            if (inverseOffset)
            {
                offsetPoint += (m_RigidBody.transform.right * -m_VehicleData.m_WheelieOffsetValue);
            }
            else
            {
                offsetPoint += (m_RigidBody.transform.right * m_VehicleData.m_WheelieOffsetValue);
            }
        }
        else
        {
            offsetPoint += (m_RigidBody.transform.forward * m_VehicleData.m_WheelieOffsetValue);
        }

        // And the force value
        Vector3 force = m_RigidBody.transform.up * m_RigidBody.mass * m_VehicleData.m_WheelieForceFactor;

        m_RigidBody.AddForceAtPosition(force, offsetPoint);
    }

    private void StoppieKick()
    {
        // Needs stunts enabled, every wheel grounded, a bike in gear 2 or higher, and steer within
        // ±0.2. It pushes up behind the centre of mass and records the current yaw for BikeBalance
        // to hold.
        if (m_VehicleData.m_EnableStunts == false)
        {
            return;
        }

        // Check the entire vehicle is on the ground before having a big wheelie!
        if (m_WheelsOnGround != m_Wheels.Length)
        {
            return;
        }

        // Can't stunt untill in a forward gear (gets rid of fly-off-ness as throttle was applied AND vehicle was in a backwards gear)
        if (m_Type != VehicleType.VT_Bike || m_CurrentGear <= 1 || Mathf.Abs(m_Steer) > 0.2f)
        {
            return;
        }

        Vector3 offsetPoint = m_CenterOfMass.position;

        // This only applies to bikes, so don't worry about work out which direction is forward
        offsetPoint -= (m_RigidBody.transform.forward * m_VehicleData.m_StoppieOffsetValue);

        // And the force value
        Vector3 force = m_RigidBody.transform.up * m_RigidBody.mass * m_VehicleData.m_WheelieForceFactor;

        m_RigidBody.AddForceAtPosition(force, offsetPoint);

        // Remember we're doing a stoppie (cancel when back on the ground, or no handbrake - check CheckStoppie())
        m_DoingStoppie = true;

        // Grab the current angle so we can keep going in that direction
        Vector3 rotation = m_RigidBody.transform.localEulerAngles;
        m_StoppieAngle = rotation.y;
    }


    // Draws lines representing wheelie/stoppie offset
    private void DrawStuntInfo()
    {
        // Draws the wheelie and stoppie force lines, 10 units long, from the same offset points
        // the kick methods use: red and green for the two sides on cars, and red for wheelie and
        // green for stoppie on bikes.
        if (m_VehicleData.m_DrawStuntDebug == false)
        {
            return;
        }

        Vector3 offsetPoint = m_CenterOfMass.position;

        if (m_Type != VehicleType.VT_Bike)
        {
            offsetPoint += (m_RigidBody.transform.right * -m_VehicleData.m_WheelieOffsetValue);
            Debug.DrawLine(offsetPoint, offsetPoint + m_RigidBody.transform.up * 10f, Color.red);

            offsetPoint = m_CenterOfMass.position;
            offsetPoint += (m_RigidBody.transform.right * m_VehicleData.m_WheelieOffsetValue);
            Debug.DrawLine(offsetPoint, offsetPoint + m_RigidBody.transform.up * 10f, Color.green);
        }
        else
        {
            offsetPoint += (m_RigidBody.transform.forward * m_VehicleData.m_WheelieOffsetValue);
            Debug.DrawLine(offsetPoint, offsetPoint + m_RigidBody.transform.up * 10f, Color.red);

            offsetPoint = m_CenterOfMass.position;
            offsetPoint -= (m_RigidBody.transform.forward * m_VehicleData.m_StoppieOffsetValue);
            Debug.DrawLine(offsetPoint, offsetPoint + m_RigidBody.transform.up * 10f, Color.green);
        }
    }
}
