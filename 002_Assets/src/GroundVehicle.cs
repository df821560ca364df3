/*
 * Runs a player-driven wheeled vehicle on Unity's Rigidbody and WheelCollider physics. Start finds
 * named wheel, joint, collider and exhaust children, sorts the layout into car, bike or trike, and
 * builds the wheel colliders, anti-roll bars, per-gear force tables, weapons and effects. Each
 * frame, Update reads input and advances gears, lights, weapons, effects and nitro. FixedUpdate
 * applies friction, drag, engine force and in-air control. LateUpdate poses the wheel and chassis
 * graphics and applies steering through the parent's Locomotion component. Named speed modifiers
 * (terrain, nitro, combat) multiply into one factor that rescales the force tables, so the
 * per-frame methods depend on the lists, arrays and tables that Start fills first.
 */
using System;
using System.Collections.Generic;
using Fabric;
using Logging;
using UnityEngine;
using MathUtils = MathExtensions;

[RequireComponent(typeof(AntiRollBars))]
[Serializable]
public class GroundVehicle : MonoBehaviour
{
	private const float m_MaximumRoll = 20f;

	/// <summary>
	/// When true, GetInput reads no input at all, so throttle, steer and handbrake keep whatever
	/// was last set through the Throttle, Steer and Handbrake properties.
	/// </summary>
	public bool m_DisableControls;

	/// <summary>
	/// Allows GetInput to steer toward the camera's desired yaw when the mouse control option is
	/// chosen and no direct steer value has been set.
	/// </summary>
	public bool m_EnableMouseSteer;

	[HideInInspector]
	public Rigidbody m_RigidBody;

	[HideInInspector]
	public WeaponControlClient m_WeaponControl;

	private AnimationController m_AnimationController;

	[NonSerialized]
	public VehicleData m_VehicleData;

	/// <summary>
	/// Child transform whose local position becomes the body's center of mass. It is also the point
	/// where stunt forces, extra gravity, handbrake kickout and strafe forces are applied.
	/// </summary>
	private Transform m_CenterOfMass;

	/// <summary>
	/// Pivot, in local space, that ApplySteering passes to Locomotion when it rotates the vehicle.
	/// </summary>
	private Transform m_TurnPoint;

	/// <summary>
	/// Visual chassis joint that UpdateVehicleGraphics tilts. UpdateSpeedModifiers samples the
	/// terrain just above it.
	/// </summary>
	private Transform m_ChassisJoint;

	/// <summary>
	/// The eight wheel lists are filled by SetupReferences in the order the names are searched.
	/// SetupWheelColliders pairs them by index, so entry i of each front list and entry i of each
	/// rear list must describe the same wheel.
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
	/// Handlebar joint rotated about its local up axis by the smoothed steer value on bikes and
	/// front-single trikes, relative to the rotation stored next.
	/// </summary>
	private Transform m_BikeHandleBarJoint;

	private Quaternion m_InitalBikeHanldeBarRotation;

	/// <summary>
	/// Rider object that UpdateBikeRider needs before it plays lean animations. If it is unset,
	/// OnEnable looks for a child named Rider_01.
	/// </summary>
	public GameObject m_BikeRiderObject;

	/// <summary>
	/// Materials whose _Intensity value UpdateLights sets each frame. Index i uses light option i
	/// from the vehicle data, and any extra material is treated as a headlight.
	/// </summary>
	public Material[] m_Lights;

	/// <summary>
	/// Exhaust locators used for smoke emission and as parents for nitro effects. One nitro effect
	/// slot is made per point.
	/// </summary>
	private List<Transform> m_ExhaustPoints;

	/// <summary>
	/// If set in the inspector, Start uses this object as the initial weapon target.
	/// </summary>
	public GameObject m_DebugWeaponTarget;

	/// <summary>
	/// Seconds of debug combat mode left. It drains while weapons are deployed and refills while
	/// they are not, between 0 and the configured combat mode time.
	/// </summary>
	private float m_DebugCombatModeRemainingTime;

	/// <summary>
	/// One-row red bar texture that OnGUI destroys and rebuilds on every call to match the
	/// remaining combat time.
	/// </summary>
	private Texture2D m_DebugTexture;

	/// <summary>
	/// Throttle input in -1 to 1, where positive drives forward. It is forced to 0 during
	/// tutorials, spawning, when the game mode is not running, and when the total speed modifier is
	/// 0.
	/// </summary>
	private float m_Throttle;

	private float m_Steer;

	/// <summary>
	/// Sideways drive input, used only while debug combat mode has weapons deployed. Steering is
	/// then zeroed and the wheels turn sideways.
	/// </summary>
	private float m_Strafe;

	/// <summary>
	/// Bike lean in degrees. BikeBalance moves it in the physics step and LateUpdate writes it into
	/// the body roll after other graphics updates.
	/// </summary>
	private float m_CurrentLean;

	/// <summary>
	/// Seconds during which both throttle and steer have been held beyond 0.1. After 1.5 seconds
	/// Update reports the mouse-steer progress hint. It is reset only through ResetSteerTime.
	/// </summary>
	private float m_SteerTime;

	private bool m_Handbrake;

	/// <summary>
	/// Front wheels first, then rear, in list order. Several methods treat an odd index as a
	/// right-hand wheel and an even index as a left-hand wheel.
	/// </summary>
	private WheelData[] m_Wheels;

	/// <summary>
	/// Base friction curves. UpdateFriction rewrites their extremum and asymptote values from
	/// lateral speed each step, then copies them to every wheel with per-wheel stiffness.
	/// </summary>
	private WheelFrictionCurve m_ForwardsWfc;

	private WheelFrictionCurve m_SidewaysWfc;

	/// <summary>
	/// Seconds the vehicle has spent both rolled past 80 degrees and slower than the stop speed.
	/// Exceeding the configured reset time triggers FlipCar.
	/// </summary>
	private float m_ResetTimer;

	/// <summary>
	/// Engine power ceilings per gear, one entry shorter than the matching speed array. Gear g is
	/// clamped between entries g-2 and g-1, and gear 1 between 0 and 1.1 times entry 0. The arrays
	/// stay null if SetupGears rejects the data.
	/// </summary>
	private float[] m_ForwardEngineForceValues;

	private float[] m_ReverseEngineForceValues;

	/// <summary>
	/// Positive values are forward gears from 1, negative values are reverse gears from -1. 0 means
	/// stopped with no throttle. Set each frame by UpdateGear from speed, not by player shifting.
	/// </summary>
	private int m_CurrentGear;

	/// <summary>
	/// Drive acceleration per unit mass. CalculateEnginePower raises or lowers it and clamps it to
	/// the current gear's band, and ApplyThrottle multiplies it by mass to get force.
	/// </summary>
	private float m_CurrentEnginePower;

	private float m_CurrentStrafeEnginePower;

	/// <summary>
	/// Time at which lateral drag finishes returning to normal after the handbrake is released. 0
	/// means no recovery is running.
	/// </summary>
	private float m_HandbrakeTimer;

	private bool m_CanSteer;

	/// <summary>
	/// Multiplier on steering rotation that rises by 4 per second up to 1 in CalculateState.
	/// </summary>
	private float m_SteerBlend;

	/// <summary>
	/// Count of grounded drive wheels over total drive wheels. ApplyThrottle scales force by this
	/// ratio, so a vehicle with half its drive wheels down gets half the push.
	/// </summary>
	private float m_DriveWheelsOnGround;

	private float m_DriveWheelCount;

	private int m_WheelsOnGround;

	/// <summary>
	/// Random tilt target between -20 and 20 degrees, picked once each time the vehicle leaves the
	/// ground. InAirControl eases pitch and roll toward it.
	/// </summary>
	private float m_InAirTiltOffset;

	private bool _isAirborne;

	private AntiRollBar[] m_AntiRollBars;

	/// <summary>
	/// Set by ApplyKnockback. For 3 seconds it keeps UpdateFriction from applying coasting
	/// friction, so the knockback impulse is not bled off at once.
	/// </summary>
	private bool m_KnockedBack;

	private float m_KnockBackStartTime;

	private VehicleType m_Type;

	/// <summary>
	/// While set, BikeBalance locks yaw to the stored stoppie angle and caps pitch. CheckStoppie
	/// clears it when every wheel lands or steer passes 0.2.
	/// </summary>
	private bool m_DoingStoppie;

	private float m_StoppieAngle;

	private Locomotion m_Locomotion;

	private Animation m_VehicleAnimation;

	/// <summary>
	/// Current weapon animation state. WeaponDeployed reports true only in Weapon_Deployed.
	/// </summary>
	private WeaponDeployedState m_WeaponsDeployed = WeaponDeployedState.Weapon_Hidden;

	/// <summary>
	/// Requested end state, used to reverse a deploy or retract that is already under way once its
	/// timer expires.
	/// </summary>
	private WeaponDeployedState m_WeaponQueuedState;

	private List<VehicleWeaponData> m_Weapons;

	/// <summary>
	/// Time at which the running deploy or retract step finishes and UpdateWeaponGraphics moves the
	/// state on. 0 means no step is pending.
	/// </summary>
	private float m_WeaponSpawnTime;

	/// <summary>
	/// Time after which deployed weapons play their IdleExtra clip, rescheduled 1 to 2 idle delays
	/// later plus the clip length.
	/// </summary>
	private float m_LastIdleExtraTime;

	private GameObject m_WeaponTarget;

	private bool m_WeaponFiring;

	private SkidmarkManager m_Skidmarks;

	/// <summary>
	/// Per-wheel seconds since the last skid mark. Marks are emitted at most once per 0.02 seconds
	/// while a skid trail continues.
	/// </summary>
	private float[] m_SkidmarkTime;

	/// <summary>
	/// Two surface skid effects. Entry 0 sits under SkidMiddle, or under SkidLeft when skid effects
	/// are wheels-only. Entry 1 is used only in the wheels-only case, under SkidRight.
	/// </summary>
	private SkidEffectData[] m_TurningSkidEffectData;

	/// <summary>
	/// Effects detached from their owners and waiting for their particle count to reach 0 before
	/// UpdateVFX destroys them. OnDisable destroys them all at once.
	/// </summary>
	private List<ParticleVFXData> m_EffectsToKill;

	private Transform m_SkidLeft;

	private Transform m_SkidRight;

	private Transform m_SkidMiddle;

	/// <summary>
	/// Scene-wide smoke emitter shared by all exhaust points, found by name in SetupExhaust.
	/// </summary>
	private ParticleEmitter m_ExhaustSmoke;

	private ExhaustData[] m_ExhaustData;

	private ParticleVFXData[] m_NitroEffectData;

	public float m_TimeWeaponDeployed;

	/// <summary>
	/// Set when the first two front wheel joints share the same up vector. Odd-index wheels then
	/// have their vertical offset direction flipped and keep the default spin direction.
	/// </summary>
	private bool m_UseUnusualWheelJointSetup;

	private List<SpeedModifier> m_SpeedModifiers;

	/// <summary>
	/// Two audio components are supported. Every audio call site feeds whichever of them is
	/// present.
	/// </summary>
	private OLDVehicleAudio m_OLDVehicleAudio;

	private VehicleAudio m_VehicleAudio;

	/// <summary>
	/// Prefab instantiated as a child in Awake to provide the VehicleAudio component.
	/// </summary>
	public GameObject m_VehicleAudioPrefab;

	private TerrainFrictionManager m_TerrainFrictionManager;

	private CurrentSurfaceType m_CurrentSurfaceType;

	/// <summary>
	/// Surface under the chassis on the last check. A change triggers the terrain speed modifier
	/// update, the audio surface change and the turning skid effect swap.
	/// </summary>
	private TerrainSurfaceType m_LastTerrainType;

	/// <summary>
	/// Steer value smoothed at 0.5 per second, or taken directly from mouse steering, for wheel
	/// graphics and the bike rider blend.
	/// </summary>
	private float m_LastSteerValue;

	private ThirdPersonCamera m_CameraCar;

	private bool m_MouseSteering;

	/// <summary>
	/// Root object holding the Rigidbody, Locomotion and player components. Every local velocity in
	/// this class is measured in its frame, with z forward and x to the right.
	/// </summary>
	private GameObject m_Parent;

	/// <summary>
	/// Time of the last Start or OnEnable. Camera-driven in-air pitch control waits 30 seconds
	/// after it.
	/// </summary>
	private float m_ActivatedTime;

	private SimpleBotStatInterface m_SimpleBotStatInterface;

	private CombatEffect m_CombatEffect;

	private NetPlayerClient m_NetPlayer;

	private PlayerInterface m_PlayerInterface;

	public bool m_EnableTelemetryOverlay = true;

	/// <summary>
	/// Default wheel size. SetupWheel overwrites both values from each wheel mesh's renderer
	/// bounds, so they end up holding the size of the last wheel set up, which every collider and
	/// skid mark uses.
	/// </summary>
	private float m_WheelRadius = 0.4f;

	private float m_WheelWidth = 0.275f;

	/// <summary>
	/// Lateral drag is multiplied by this factor while the handbrake is held, so 0.5 halves
	/// sideways grip drag and lets the rear slide.
	/// </summary>
	private float m_HandbrakeXDragFactor = 0.5f;

	/// <summary>
	/// Lateral drag multiplier before any handbrake or combat mode change, captured in Start.
	/// Whenever the current value is below this, the handbrake phase is in effect.
	/// </summary>
	private float m_InitialDragMultiplierX = 10f;

	/// <summary>
	/// Seconds over which lateral drag ramps back to normal after the handbrake is released.
	/// </summary>
	private float m_HandbrakeTime = 1.5f;

	private float m_IdleExtraDelay = 3f;

	/// <summary>
	/// Toggled with F12 in GetInput. The overlay also needs m_EnableTelemetryOverlay.
	/// </summary>
	private bool m_ShowTelemetry = true;

	/// <summary>
	/// Parent rotation saved by SetupReferences before the parent is zeroed for setup, and restored
	/// at the end of Start.
	/// </summary>
	private Quaternion m_ParentRotation = Quaternion.identity;

	/// <summary>
	/// 1000 marks that no camera pitch baseline has been taken yet.
	/// </summary>
	private float m_LastCameraPitch = 1000f;

	/// <summary>
	/// Time nitro last ended. Recharge starts 0.1 seconds after it.
	/// </summary>
	private float m_LastNitroUseTimeStamp;

	private float m_NitroStartTime;

	/// <summary>
	/// Seconds of nitro consumed from capacity. It recharges at half real time while nitro is off,
	/// and also in bulk for time spent disabled.
	/// </summary>
	private float m_NitroTimeUsed;

	private bool _m_UnlimitedNitro;

	public bool m_ActivateWeaponAfterNitro;

	public bool m_FireAfterWeaponIsDeployed;

	/// <summary>
	/// Stiffness offsets from the terrain manager. They are shared by all wheels and updated
	/// whenever any wheel's surface changes.
	/// </summary>
	private float m_ForwardStiffnessModifier;

	private float m_SidewaysStiffnessModifier;

	/// <summary>
	/// Per-axis drag scale for lateral (x), vertical (y) and forward (z) motion. Start replaces it
	/// with the vehicle data value, and the handbrake and combat mode change x.
	/// </summary>
	private Vector3 m_DragMultiplier = new Vector3(2f, 5f, 1f);

	private PlayerRotationControl m_PlayerRotationControl;

	/// <summary>
	/// Product of all active speed multipliers. 0 freezes the vehicle: handbrake forced on,
	/// throttle zeroed, horizontal velocity cleared.
	/// </summary>
	private float m_TotalSpeedModifier = 1f;

	/// <summary>
	/// While set, UpdateFriction uses the blender's value as wheel stiffness. The blender restarts
	/// from 0 on each enable and the blend ends when it reaches 1.
	/// </summary>
	private bool m_BlendWheelStiffness;

	private Blender m_WheelStiffnessBlender;

	/// <summary>
	/// Base nitro capacity in seconds, multiplied by the vehicle's nitro stat modifier.
	/// </summary>
	private float m_NitroStatTime = 5f;

	/// <summary>
	/// Nitro seconds used so far in the current activation. GetNitroPercentUsed updates it and the
	/// unlimited-nitro setter uses it to rebase the start time.
	/// </summary>
	private float m_timeUsedLastFrame;

	public bool m_NitroRecharging;

	/// <summary>
	/// Velocity captured at the top of Start and written back at its end and again on the first
	/// Update, so the setup steps do not lose the speed the vehicle spawned with.
	/// </summary>
	private Vector3 m_FirstTimeStoredVelocity;

	/// <summary>
	/// Keyboard steer value of the previous frame, which BlendToSteerValue moves toward the raw
	/// input.
	/// </summary>
	private float m_SteerLastFrame;

	/// <summary>
	/// -1, 0 or 1: the side on which the mouse steer angle was capped to 60 degrees last frame. The
	/// cap stays on that side until the difference falls back within range.
	/// </summary>
	private int m_CappedLastFrame;

	/// <summary>
	/// Sideways handbrake kickout force. ActivateHandbrakeKickout sets it and
	/// UpdateHandbrakeKickout decays it toward 0.
	/// </summary>
	private float m_HandbrakeKickoutForce;

	public void ResetSteerTime()
	{
		m_SteerTime = 0f;
	}

	/// <summary>
	/// Reading this updates state: on the first read after all wheels leave the ground it picks a
	/// new random in-air tilt. It depends on the grounded count from the last CalculateState.
	/// </summary>
	public bool m_IsAirborne
	{
		get
		{
			if (m_WheelsOnGround == 0 && !_isAirborne)
			{
				_isAirborne = true;
				m_InAirTiltOffset = UnityEngine.Random.Range(-20f, 20f);
			}
			else if (m_WheelsOnGround != 0)
			{
				_isAirborne = false;
			}
			return _isAirborne;
		}
	}

	public bool m_NitroActive { get; private set; }

	public float m_Weapon_Retract_time { get; private set; }

	public float LastSteerValue => m_LastSteerValue;

	/// <summary>
	/// Turning unlimited off while nitro runs moves the start time back by the time already
	/// counted, so usage continues from that point. Turning it on stops recharging.
	/// </summary>
	public bool m_UnlimitedNitro
	{
		get
		{
			return _m_UnlimitedNitro;
		}
		set
		{
			_m_UnlimitedNitro = value;
			if (m_NitroActive && !_m_UnlimitedNitro)
			{
				m_NitroStartTime = Time.time - m_timeUsedLastFrame;
			}
			if (_m_UnlimitedNitro)
			{
				m_NitroRecharging = false;
			}
		}
	}

	public VehicleData GetVehicleData()
	{
		return m_VehicleData;
	}

	public float GetNitroTimeUsed()
	{
		return m_NitroTimeUsed;
	}

	public float GetNitroStartTime()
	{
		return m_NitroStartTime;
	}

	public float GetLastNitroUseTimeStamp()
	{
		return m_LastNitroUseTimeStamp;
	}

	public void SetPlayerRotationControl(PlayerRotationControl rotationControl)
	{
		m_PlayerRotationControl = rotationControl;
	}

	/// <summary>
	/// Returns nitro use as a fraction from 0 to 1. For example, a 5 second stat with modifier 2
	/// gives 10 seconds; 3 already used plus 4 of an active burst gives 0.7. A limited active burst
	/// also refreshes m_timeUsedLastFrame, and an unlimited one keeps the last value.
	/// </summary>
	public float GetNitroPercentUsed()
	{
		float maxTime = m_NitroStatTime * m_VehicleData.m_NitroStatModifier;
		float timeUsed = m_NitroTimeUsed;
		if (m_NitroActive)
		{
			if (m_UnlimitedNitro)
			{
				timeUsed = m_NitroTimeUsed + m_timeUsedLastFrame;
			}
			else
			{
				m_timeUsedLastFrame = Time.time - m_NitroStartTime;
				timeUsed += m_timeUsedLastFrame;
			}
		}
		if (timeUsed >= maxTime)
		{
			timeUsed = maxTime;
		}
		return timeUsed / maxTime;
	}

	/// <summary>
	/// Setup order matters: references and wheel lists come first, then wheel colliders before the
	/// anti-roll bars that hold them, and gear tables after speeds are converted to meters per
	/// second.
	/// </summary>
	private void Start()
	{
		SetupReferences();
		NetworkUserClient networkUserClient = GetComponent<NetworkUserClient>();
		// Velocity is saved before setup and written back at the end of Start.
		m_FirstTimeStoredVelocity = m_RigidBody.velocity;
		if (networkUserClient != null)
		{
			NetworkUserClientState clientState = networkUserClient.GetComponent<NetworkUserClientState>();
			if (clientState != null && clientState.Character != null)
			{
				m_VehicleData.m_DebugCombatMode = clientState.Character.DebugVehicleCombat;
			}
		}
		if (m_VehicleData.m_DebugCombatMode)
		{
			m_DebugCombatModeRemainingTime = m_VehicleData.m_DebugCombatModeTime;
		}
		m_DragMultiplier = m_VehicleData.m_DragMultiplier;
		m_OLDVehicleAudio = (OLDVehicleAudio)base.gameObject.GetComponentInChildren(typeof(OLDVehicleAudio));
		m_VehicleAudio = (VehicleAudio)base.gameObject.GetComponentInChildren(typeof(VehicleAudio));
		m_CameraCar = (ThirdPersonCamera)UnityEngine.Object.FindObjectOfType(typeof(ThirdPersonCamera));
		// Sized here from the found wheel meshes and filled by SetupWheelColliders.
		m_Wheels = new WheelData[m_FrontWheels.Count + m_RearWheels.Count];
		Transform physicsVehicle = GameObjectExtensions.FindChildTransformByTag(base.gameObject, "PhysicsVehicle");
		if (physicsVehicle != null)
		{
			m_VehicleAnimation = (Animation)physicsVehicle.gameObject.GetComponentInChildren(typeof(Animation));
			if (m_VehicleAnimation != null)
			{
				m_VehicleAnimation.Play(m_AnimationController.GetClipName("VehicleIdle"));
			}
		}
		m_TurningSkidEffectData = new SkidEffectData[2];
		m_SkidLeft = base.transform.Find("SkidLeft");
		m_SkidRight = base.transform.Find("SkidRight");
		m_SkidMiddle = base.transform.Find("SkidMiddle");
		m_EffectsToKill = new List<ParticleVFXData>();
		// One front and one rear wheel makes a bike, which never uses anti-roll bars. One front
		// wheel with several rear wheels is a 1_x trike, several front wheels with one rear wheel
		// is an x_1 trike, and anything else is a normal vehicle.
		if (m_FrontWheels.Count == 1)
		{
			if (m_RearWheels.Count == 1)
			{
				m_Type = VehicleType.VT_Bike;
				m_VehicleData.m_UseAntiRollBars = false;
			}
			else
			{
				m_Type = VehicleType.VT_Trike_1_x;
			}
		}
		else if (m_RearWheels.Count == 1)
		{
			m_Type = VehicleType.VT_Trike_x_1;
		}
		else
		{
			m_Type = VehicleType.VT_Normal;
		}
		SetupWheelColliders();
		SetupAntiRollBars();
		SetupCenterOfMass();
		// Converted values are written back into the vehicle data arrays, so all later gear, drag
		// and steering maths reads meters per second.
		if (m_VehicleData.m_SpeedInMPH)
		{
			for (int i = 0; i < m_VehicleData.m_ForwardSpeeds.Length; i++)
			{
				m_VehicleData.m_ForwardSpeeds[i] = ConvertMilesPerHourToMetersPerSecond(m_VehicleData.m_ForwardSpeeds[i]);
			}
			for (int j = 0; j < m_VehicleData.m_ReverseSpeeds.Length; j++)
			{
				m_VehicleData.m_ReverseSpeeds[j] = ConvertMilesPerHourToMetersPerSecond(m_VehicleData.m_ReverseSpeeds[j]);
			}
		}
		// Converts turn limits from radians to degrees by multiplying by 180/pi.
		if (!m_VehicleData.m_TurnInDegress)
		{
			m_VehicleData.m_MaximumTurn *= 180f / (float)Math.PI;
			m_VehicleData.m_MinimumTurn *= 180f / (float)Math.PI;
		}
		SetupGears();
		SetupSkidmarks();
		SetupExhaust();
		// Captured only after m_DragMultiplier has been replaced from vehicle data, so handbrake
		// recovery returns to the configured value.
		m_InitialDragMultiplierX = m_DragMultiplier.x;
		m_SpeedModifiers = new List<SpeedModifier>();
		SetupWeapon();
		SetupLights();
		if ((bool)m_VehicleData.m_TerrainFrictionObject)
		{
			m_TerrainFrictionManager = m_VehicleData.m_TerrainFrictionObject.GetComponent<TerrainFrictionManager>();
			m_CurrentSurfaceType = (CurrentSurfaceType)base.gameObject.GetComponentInChildren(typeof(CurrentSurfaceType));
		}
		if ((bool)m_DebugWeaponTarget)
		{
			m_WeaponTarget = m_DebugWeaponTarget;
		}
		// Restores the parent rotation that SetupReferences zeroed, now that colliders and joints
		// have been placed in an unrotated frame.
		m_Parent.transform.rotation = m_ParentRotation;
		m_ActivatedTime = Time.time;
		// Needs the gear tables from SetupGears. It also applies any modifiers already added
		// before Start.
		CalculateSpeedModifierEffect();
		BoxCollider boxCollider = GetComponentInChildren<BoxCollider>();
		if ((bool)boxCollider)
		{
			// Sets the player's target height offset to the box collider's center height plus its
			// full height.
			m_PlayerInterface.SetVehicleTargetYOffset(boxCollider.center.y + boxCollider.size.y);
		}
		m_Weapon_Retract_time = 3f;
		m_RigidBody.velocity = m_FirstTimeStoredVelocity;
	}

	/// <summary>
	/// Runs before Start, so the instantiated audio child already exists when Start searches the
	/// children for audio components.
	/// </summary>
	private void Awake()
	{
		if ((bool)m_VehicleAudioPrefab)
		{
			GameObject audioObject = UnityEngine.Object.Instantiate(m_VehicleAudioPrefab, base.transform.position, base.transform.rotation) as GameObject;
			audioObject.transform.parent = base.transform;
			m_VehicleAudio = audioObject.GetComponent<VehicleAudio>();
		}
	}

	private void Update()
	{
		// Reapplies the spawn velocity once on the first frame, then clears it so later frames
		// leave physics alone.
		if (m_FirstTimeStoredVelocity != Vector3.zero)
		{
			m_RigidBody.velocity = m_FirstTimeStoredVelocity;
			m_FirstTimeStoredVelocity = Vector3.zero;
		}
		// Advances the stiffness blend until it reaches 1, then clears the flag so UpdateFriction
		// returns to terrain-based stiffness.
		if (m_BlendWheelStiffness && m_WheelStiffnessBlender.m_CurrentVal != 1f)
		{
			m_WheelStiffnessBlender.Update();
		}
		else
		{
			m_BlendWheelStiffness = false;
		}
		Vector3 localVelocity = m_Parent.transform.InverseTransformDirection(m_RigidBody.velocity);
		GetInput(localVelocity);
		CheckIfCarIsFlipped(localVelocity);
		UpdateWeaponGraphics();
		UpdateGear(localVelocity);
		DrawStuntInfo();
		UpdateLights(localVelocity);
		UpdateVFX(localVelocity);
		UpdateNitro();
		UpdateKnockback();
		UpdateBikeRider();
		if (Mathf.Abs(m_Throttle) > 0.1f && Mathf.Abs(m_Steer) > 0.1f)
		{
			m_SteerTime += Time.deltaTime;
			if (m_SteerTime > 1.5f)
			{
				m_PlayerInterface.SetPlayerProgressState(ProgressStateFlags.UseMouseSteer);
			}
		}
	}

	/// <summary>
	/// Runs after animation so wheel and chassis poses override animated values. Steering rotation
	/// happens before the camera positions itself, so the camera follows this frame's heading.
	/// </summary>
	private void LateUpdate()
	{
		Vector3 localVelocity = m_Parent.transform.InverseTransformDirection(m_RigidBody.velocity);
		UpdateWheelGraphics(localVelocity);
		UpdateVehicleGraphics(localVelocity);
		ApplySteering(localVelocity);
		m_PlayerRotationControl.SetCameraPositionAndRotation();
		m_CameraCar.CalcCameraPosAndRot();
		// Bike lean is written last so it overrides any roll set by steering or physics this
		// frame.
		if (m_Type == VehicleType.VT_Bike)
		{
			Vector3 localEulerAngles = m_RigidBody.transform.localEulerAngles;
			localEulerAngles.z = m_CurrentLean;
			m_RigidBody.transform.localEulerAngles = localEulerAngles;
		}
	}

	/// <summary>
	/// CalculateState runs first so grounded counts and the airborne flag are current for every
	/// force step after it.
	/// </summary>
	private void FixedUpdate()
	{
		Vector3 localVelocity = m_Parent.transform.InverseTransformDirection(m_RigidBody.velocity);
		CalculateState();
		UpdateSpeedModifiers();
		UpdateFriction(localVelocity);
		BikeBalance(localVelocity);
		UpdateDrag(localVelocity);
		CalculateEnginePower(localVelocity);
		ApplyThrottle(localVelocity);
		if (m_VehicleData.m_UseAntiRollBars)
		{
			AntiRollBar[] antiRollBars = m_AntiRollBars;
			foreach (AntiRollBar antiRollBar in antiRollBars)
			{
				antiRollBar.FixedUpdate();
			}
		}
		InAirControl(localVelocity);
		ApplyAdditionalGravity();
	}

	/// <summary>
	/// OnEnable runs before Start on first activation, when m_Parent is still null, so the
	/// rigidbody rebinding only happens on later re-enables.
	/// </summary>
	public void OnEnable()
	{
		if (m_Parent != null)
		{
			m_RigidBody = m_Parent.GetComponent<Rigidbody>();
			SetupCenterOfMass();
			if (m_AntiRollBars != null)
			{
				for (int i = 0; i < m_AntiRollBars.Length; i++)
				{
					m_AntiRollBars[i].ResetRigidBody(m_RigidBody);
				}
			}
			if ((bool)m_VehicleAudio)
			{
				m_VehicleAudio.ResetRigidBody(m_RigidBody);
			}
			if ((bool)m_OLDVehicleAudio)
			{
				m_OLDVehicleAudio.ResetRigidBody(m_RigidBody);
			}
		}
		m_ActivatedTime = Time.time;
		CalculateSpeedModifierEffect();
		// Recharges nitro for the time spent disabled at half rate. For example, 6 seconds away
		// restores 3 seconds of capacity.
		float rechargedTime = (Time.time - m_LastNitroUseTimeStamp) * 0.5f;
		m_NitroTimeUsed -= rechargedTime;
		if (m_NitroTimeUsed < 0f)
		{
			m_NitroRecharging = false;
			m_NitroTimeUsed = 0f;
		}
		// Wheel stiffness restarts from 0 and blends up, so the vehicle does not grab full grip on
		// the frame it reappears.
		m_BlendWheelStiffness = true;
		if (m_WheelStiffnessBlender == null)
		{
			m_WheelStiffnessBlender = new Blender();
		}
		m_WheelStiffnessBlender.SetInitialAndDest(0f, 1f, 1f, 0f);
		if (m_BikeRiderObject == null)
		{
			Transform rider = GameObjectExtensions.FindChildTransformByName(base.gameObject, "Rider_01", true);
			if ((bool)rider)
			{
				m_BikeRiderObject = rider.gameObject;
			}
		}
	}

	/// <summary>
	/// Releases the rigidbody, resets handbrake drag and speed modifiers, destroys every particle
	/// effect right away instead of waiting for it to fade, and snaps weapons back to hidden.
	/// </summary>
	public void OnDisable()
	{
		m_RigidBody = null;
		Handbrake = false;
		m_HandbrakeTimer = 0f;
		m_DragMultiplier.x = m_InitialDragMultiplierX;
		if (m_SpeedModifiers != null)
		{
			RemoveAllSpeedModifiers();
		}
		if (m_TurningSkidEffectData != null)
		{
			for (int i = 0; i < m_TurningSkidEffectData.Length; i++)
			{
				if ((bool)m_TurningSkidEffectData[i].m_Data.m_Effect && (bool)m_TurningSkidEffectData[i].m_Data.m_Particle)
				{
					if (m_TurningSkidEffectData[i].m_Data.m_Particle.enableEmission)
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
			for (int j = 0; j < m_Wheels.Length; j++)
			{
				if ((bool)m_Wheels[j].m_SkidEffectData.m_Data.m_Effect && (bool)m_Wheels[j].m_SkidEffectData.m_Data.m_Particle)
				{
					if (m_Wheels[j].m_SkidEffectData.m_Data.m_Particle.enableEmission)
					{
						m_Wheels[j].m_SkidEffectData.m_Data.m_Particle.enableEmission = false;
						m_Wheels[j].m_SkidEffectData.m_Data.m_Particle.Stop(true);
					}
					m_EffectsToKill.Add(m_Wheels[j].m_SkidEffectData.m_Data);
					m_Wheels[j].m_SkidEffectData.m_Data.m_Particle = null;
					m_Wheels[j].m_SkidEffectData.m_Data.m_Effect = null;
				}
			}
		}
		if (m_EffectsToKill != null)
		{
			// Iterates backwards so RemoveAt does not shift entries still to be visited.
			for (int index = m_EffectsToKill.Count - 1; index >= 0; index--)
			{
				m_EffectsToKill[index].m_Particle.Stop(true);
				UnityEngine.Object.Destroy(m_EffectsToKill[index].m_Effect);
				m_EffectsToKill.RemoveAt(index);
			}
		}
		if (m_WeaponsDeployed != WeaponDeployedState.Weapon_Hidden)
		{
			m_WeaponSpawnTime = 0f;
			m_WeaponsDeployed = WeaponDeployedState.Weapon_Hidden;
			m_WeaponQueuedState = WeaponDeployedState.Weapon_Hidden;
			if ((bool)m_VehicleAnimation && (bool)m_AnimationController)
			{
				m_VehicleAnimation.Play(m_AnimationController.GetClipName("VehicleIdle"), PlayMode.StopAll);
			}
			for (int k = 0; k < m_Weapons.Count; k++)
			{
				m_Weapons[k].m_Weapon.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Immediate-mode debug drawing: a combat mode timer bar and, while enabled, a telemetry panel
	/// of speed, gear, input and per-wheel suspension and friction values.
	/// </summary>
	private void OnGUI()
	{
		if (m_VehicleData.m_DebugCombatMode)
		{
			GUI.Box(new Rect(Screen.width - 148, 8f, 140f, 32f), "Combat Mode");
			if ((bool)m_DebugTexture)
			{
				UnityEngine.Object.DestroyImmediate(m_DebugTexture);
			}
			// The bar is 500 pixels for a full timer. For example, 5 of 10 seconds left gives 250
			// pixels.
			int barWidth = (int)(500f / m_VehicleData.m_DebugCombatModeTime * m_DebugCombatModeRemainingTime);
			m_DebugTexture = new Texture2D(barWidth, 8, TextureFormat.ARGB32, false);
			Color[] pixels = new Color[barWidth * 8];
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = Color.red;
			}
			m_DebugTexture.SetPixels(pixels);
			m_DebugTexture.Apply();
			GUI.Label(new Rect(Screen.width - 140, 28f, 128f, 8f), m_DebugTexture);
		}
		if (!m_EnableTelemetryOverlay || !m_ShowTelemetry)
		{
			return;
		}
		int labelY = 280;
		int labelX = 16;
		int columnWidth = 300;
		Vector3 localVelocity = m_Parent.transform.InverseTransformDirection(m_RigidBody.velocity);
		// Panel height grows by 140 pixels per wheel, so 4 wheels give 240 + 560 = 800.
		GUI.Box(new Rect(8f, 8f, 500f, 240 + m_Wheels.Length * labelY / 2), "Telemetry (Press F12 to toggle)");
		GUI.Label(new Rect(16f, 28f, 600f, 205f), "Speed (MPS): " + localVelocity.z);
		GUI.Label(new Rect(16f, 48f, 600f, 205f), "Speed (MPH): " + ConvertMetersPerSecondToMilesPerHour(localVelocity.z));
		GUI.Label(new Rect(16f, 68f, 600f, 205f), "Current Gear: " + m_CurrentGear);
		GUI.Label(new Rect(16f, 88f, 600f, 205f), "Lateral Speed (MPS): " + localVelocity.x);
		GUI.Label(new Rect(16f, 108f, 600f, 205f), "Vertical Speed (MPS): " + localVelocity.y);
		GUI.Label(new Rect(16f, 128f, 600f, 205f), "Throttle: " + Throttle);
		GUI.Label(new Rect(16f, 148f, 600f, 205f), "Steer: " + Steer);
		GUI.Label(new Rect(16f, 168f, 600f, 205f), "Wheels: " + m_Wheels.Length + "  On Ground: " + m_WheelsOnGround);
		GUI.Label(new Rect(16f, 188f, 600f, 205f), "Drive Wheels: " + m_DriveWheelCount + "  On Ground: " + m_DriveWheelsOnGround);
		GUI.Label(new Rect(16f, 208f, 600f, 205f), "Current Terrain: " + m_LastTerrainType);
		GUI.Label(new Rect(16f, 228f, 600f, 205f), "X Rotation: " + m_RigidBody.transform.localEulerAngles.x.ToString("#0.0"));
		GUI.Label(new Rect(16f, 248f, 600f, 205f), "Z Rotation: " + m_RigidBody.transform.localEulerAngles.z.ToString("#0.0"));
		GUI.Label(new Rect(16f, 268f, 600f, 205f), "Y Rotation: " + m_RigidBody.transform.localEulerAngles.y.ToString("#0.0"));
		// Lays wheel panels out two per row: x moves one column right for the second panel, then
		// back, and y moves down 220 per row.
		for (int i = 0; i < m_Wheels.Length / 2; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				GUI.Label(new Rect(labelX, labelY + 20, 600f, 205f), "Terrain: " + m_Wheels[j].m_LastTerrainType);
				GUI.Label(new Rect(labelX, labelY + 40, 600f, 205f), "Drive: " + m_Wheels[j].m_DriveWheel);
				GUI.Label(new Rect(labelX, labelY + 60, 600f, 205f), "Grounded: " + m_Wheels[j].m_Collider.isGrounded);
				GUI.Label(new Rect(labelX, labelY + 80, 600f, 205f), "Spring Compression: " + m_Wheels[j].m_Joint.localPosition.y.ToString("#0.000"));
				GUI.Label(new Rect(labelX, labelY + 100, 600f, 205f), "Forwards Extremum: " + m_Wheels[j].m_Collider.forwardFriction.extremumValue.ToString("#0.00"));
				GUI.Label(new Rect(labelX, labelY + 120, 600f, 205f), "Forwards Asymptote: " + m_Wheels[j].m_Collider.forwardFriction.asymptoteValue.ToString("#0.00"));
				GUI.Label(new Rect(labelX, labelY + 140, 600f, 205f), "Forwards Stiffness: " + m_Wheels[j].m_Collider.forwardFriction.stiffness);
				GUI.Label(new Rect(labelX, labelY + 160, 600f, 205f), "Sideways Extremum: " + m_Wheels[j].m_Collider.sidewaysFriction.extremumValue.ToString("#0.00"));
				GUI.Label(new Rect(labelX, labelY + 180, 600f, 205f), "Sideways Asymptote: " + m_Wheels[j].m_Collider.sidewaysFriction.asymptoteValue.ToString("#0.00"));
				GUI.Label(new Rect(labelX, labelY + 200, 600f, 205f), "Sideways Stiffness: " + m_Wheels[j].m_Collider.sidewaysFriction.stiffness);
				if (j < 1)
				{
					labelX += columnWidth;
				}
			}
			labelX -= columnWidth;
			labelY += 220;
		}
	}

	/// <summary>
	/// Adds a named multiplier for a duration in seconds, where 0 or less means unending. It does
	/// nothing when a network player component is present, since that path takes its boost from bot
	/// stats instead.
	/// </summary>
	public void AddSpeedModifier(string name, float modifier, float duration)
	{
		if (m_NetPlayer != null)
		{
			return;
		}
		// A nitro request with negative duration, meaning capacity is used up, is ignored.
		if (duration < 0f && name.Equals("nitro"))
		{
			return;
		}
		// A negative modifier or a duplicate name throws ArgumentException. If the name is nitro,
		// nitro is switched off first.
		if (modifier < 0f)
		{
			if (name.Equals("nitro"))
			{
				DeactivateNitro();
			}
			throw new ArgumentException("AddSpeedModifier sName: " + name + " fModifier is negative, this isn't allowed.");
		}
		if (FindSpeedModifier(name) != -1)
		{
			if (name.Equals("nitro"))
			{
				DeactivateNitro();
			}
			throw new ArgumentException("AddSpeedModifier sName: " + name + " is already in the list, you can't add it twice use UpdateSpeedModifier instead.");
		}
		SpeedModifier item;
		item.m_ModName = name;
		item.m_Multiplier = modifier;
		// End time 0 marks an unending modifier. UpdateSpeedModifiers only expires entries with a
		// positive end time.
		if (duration > 0f)
		{
			item.m_EndTime = Time.time + duration;
		}
		else
		{
			item.m_EndTime = 0f;
		}
		m_SpeedModifiers.Add(item);
		CalculateSpeedModifierEffect();
		if (name.Equals("nitro"))
		{
			ActivateNitro();
		}
	}

	/// <summary>
	/// Adds the modifier if the name is new, or else replaces its multiplier and adjusts its end
	/// time. Only the add path turns on nitro for the name nitro.
	/// </summary>
	public void UpdateOrAddSpeedModifier(string name, float modifier, float duration)
	{
		if (m_NetPlayer != null)
		{
			return;
		}
		int index = FindSpeedModifier(name);
		if (index == -1)
		{
			SpeedModifier item;
			item.m_ModName = name;
			item.m_Multiplier = modifier;
			if (duration > 0f)
			{
				item.m_EndTime = Time.time + duration;
			}
			else
			{
				item.m_EndTime = 0f;
			}
			m_SpeedModifiers.Add(item);
			if (name.Equals("nitro"))
			{
				ActivateNitro();
			}
		}
		else
		{
			SpeedModifier existing = m_SpeedModifiers[index];
			existing.m_Multiplier = modifier;
			// Extending an unending modifier with a duration turns it into a timed one lasting that
			// duration from now; a zero duration keeps it unending. A timed modifier has its
			// remaining time lengthened instead of replaced.
			if (existing.m_EndTime == 0f)
			{
				existing.m_EndTime = ((duration > 0f) ? (Time.time + duration) : 0f);
			}
			else
			{
				// For example, an end time of 12 extended by 3 becomes 15, whatever the current
				// time.
				existing.m_EndTime += duration;
			}
			m_SpeedModifiers[index] = existing;
		}
		CalculateSpeedModifierEffect();
	}

	/// <summary>
	/// Returns false when a network player component is present or the name is not found. Removing
	/// nitro turns off the nitro effects and records usage.
	/// </summary>
	public bool RemoveSpeedModifier(string name)
	{
		if (m_NetPlayer != null)
		{
			return false;
		}
		int index = FindSpeedModifier(name);
		if (index == -1)
		{
			return false;
		}
		m_SpeedModifiers.RemoveAt(index);
		if (name.Equals("nitro"))
		{
			DeactivateNitro();
		}
		CalculateSpeedModifierEffect();
		return true;
	}

	/// <summary>
	/// Clears every modifier, including terrain and combat ones, and ends nitro.
	/// </summary>
	public void RemoveAllSpeedModifiers()
	{
		if (m_NetPlayer == null)
		{
			m_SpeedModifiers.Clear();
			DeactivateNitro();
			CalculateSpeedModifierEffect();
		}
	}

	/// <summary>
	/// Recomputes the total speed multiplier and rescales both force tables with it. Returns
	/// without effect until SetupGears has built the tables.
	/// </summary>
	private void CalculateSpeedModifierEffect()
	{
		if (m_ForwardEngineForceValues == null || m_ReverseEngineForceValues == null)
		{
			return;
		}
		float previousSpeedModifier = m_TotalSpeedModifier;
		m_TotalSpeedModifier = 1f;
		if (m_NetPlayer != null)
		{
			if ((bool)m_SimpleBotStatInterface)
			{
				m_TotalSpeedModifier = m_SimpleBotStatInterface.GetVehicleBoostModifier();
			}
		}
		else if (m_SpeedModifiers != null)
		{
			for (int i = 0; i < m_SpeedModifiers.Count; i++)
			{
				m_TotalSpeedModifier *= m_SpeedModifiers[i].m_Multiplier;
			}
		}
		if (m_VehicleData != null)
		{
			for (int j = 0; j < m_ForwardEngineForceValues.Length; j++)
			{
				if (m_TotalSpeedModifier == 0f)
				{
					m_ForwardEngineForceValues[j] = 0f;
					continue;
				}
				// The multiplier cancels in the ratio, so each entry is speed[j] squared times the
				// multiplier squared times top speed over speed[j]. With speeds {10,20,30} and
				// multiplier 1.5, entry 0 is 15 squared times 3 = 675.
				float topSpeedRatio = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1] * m_TotalSpeedModifier / (m_VehicleData.m_ForwardSpeeds[j] * m_TotalSpeedModifier);
				float scaledSpeed = m_VehicleData.m_ForwardSpeeds[j] * m_TotalSpeedModifier;
				float scaledSpeedSquared = scaledSpeed * scaledSpeed;
				m_ForwardEngineForceValues[j] = scaledSpeedSquared * topSpeedRatio;
			}
			for (int k = 0; k < m_ReverseEngineForceValues.Length; k++)
			{
				if (m_TotalSpeedModifier == 0f)
				{
					m_ReverseEngineForceValues[k] = 0f;
					continue;
				}
				float reverseTopSpeedRatio = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1] * m_TotalSpeedModifier / (m_VehicleData.m_ReverseSpeeds[k] * m_TotalSpeedModifier);
				float reverseScaledSpeed = m_VehicleData.m_ReverseSpeeds[k] * m_TotalSpeedModifier;
				float reverseScaledSpeedSquared = reverseScaledSpeed * reverseScaledSpeed;
				m_ReverseEngineForceValues[k] = reverseScaledSpeedSquared * reverseTopSpeedRatio;
			}
			// Reads the airborne property, which may pick a new in-air tilt. Dropping to 0 on the
			// ground keeps vertical velocity and clears horizontal velocity.
			if (previousSpeedModifier != 0f && m_TotalSpeedModifier == 0f && !m_IsAirborne)
			{
				Vector3 localVelocity = m_Parent.transform.InverseTransformDirection(m_RigidBody.velocity);
				localVelocity.x = 0f;
				localVelocity.z = 0f;
				m_RigidBody.velocity = m_Parent.transform.TransformDirection(localVelocity);
			}
			else if (previousSpeedModifier == 0f && m_TotalSpeedModifier != 0f && !InputManager.IsActionHeld(InputToAction.ActionIndex.Handbrake, InputToAction.Context.InGame))
			{
				Handbrake = false;
			}
		}
	}

	/// <summary>
	/// Hook for external boost changes, which only recomputes the combined effect.
	/// </summary>
	public void OnVehicleBoostModifier()
	{
		CalculateSpeedModifierEffect();
	}

	/// <summary>
	/// Handles terrain effects and modifier expiry each physics step, then recharges nitro.
	/// </summary>
	private void UpdateSpeedModifiers()
	{
		if ((bool)m_CurrentSurfaceType && (bool)m_TerrainFrictionManager)
		{
			float onGroundTolerance = m_CurrentSurfaceType.onGroundTolerance;
			// Widens the ground tolerance to 1 only for the chassis sample, then restores the
			// caller's value.
			m_CurrentSurfaceType.onGroundTolerance = 1f;
			TerrainSurfaceType currentSurface = m_CurrentSurfaceType.GetCurrentSurface(m_ChassisJoint.position + Vector3.up * 0.1f);
			m_CurrentSurfaceType.onGroundTolerance = onGroundTolerance;
			// Any airborne moment counts as NoSurface, so landing on the same surface still counts
			// as a change.
			if (m_WheelsOnGround == 0)
			{
				currentSurface = TerrainSurfaceType.NoSurface;
			}
			if (currentSurface != m_LastTerrainType)
			{
				if (!(m_NetPlayer != null))
				{
					float speedModifier = m_TerrainFrictionManager.GetSpeedModifier(currentSurface);
					if (speedModifier == 1f)
					{
						RemoveSpeedModifier("TerrainModifier");
					}
					else
					{
						if (speedModifier < 1f)
						{
							// Softens slowdowns by the allowance modifier. For example, 0.6 with
							// allowance 0.5 becomes 1 - 0.4 * 0.5 = 0.8. Speedups pass unchanged.
							speedModifier = 1f - (1f - speedModifier) * m_VehicleData.m_TerrainFrictionSpeedAllowanceModifier;
						}
						UpdateOrAddSpeedModifier("TerrainModifier", speedModifier, 0f);
					}
				}
				m_LastTerrainType = currentSurface;
				if ((bool)m_VehicleAudio)
				{
					m_VehicleAudio.CurrentTerrain = currentSurface;
				}
				if ((bool)m_OLDVehicleAudio)
				{
					m_OLDVehicleAudio.CurrentTerrain = currentSurface;
				}
				if (m_Skidmarks != null)
				{
					// A turning skid effect is replaced only when the surface's prefab differs
					// from the one already in use. Its emitting state is carried over to the new
					// instance.
					GameObject particleSystemPrefab = m_Skidmarks.GetParticleSystemPrefab(currentSurface, SkidmarkManager.SkidParticleType.Turning);
					bool createEffect = true;
					if (particleSystemPrefab != null)
					{
						if (particleSystemPrefab == m_TurningSkidEffectData[0].m_EffectGameObject)
						{
							createEffect = false;
						}
					}
					else
					{
						createEffect = false;
					}
					bool wasEmitting = false;
					// The old effect is detached and queued for destruction rather than destroyed,
					// so its existing particles can fade out.
					if ((bool)m_TurningSkidEffectData[0].m_Data.m_Effect && (bool)m_TurningSkidEffectData[0].m_Data.m_Particle)
					{
						wasEmitting = m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission;
						if (wasEmitting)
						{
							m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = false;
							m_TurningSkidEffectData[0].m_Data.m_Particle.Stop(true);
						}
						m_EffectsToKill.Add(m_TurningSkidEffectData[0].m_Data);
						m_TurningSkidEffectData[0].m_Data.m_Particle = null;
						m_TurningSkidEffectData[0].m_Data.m_Effect = null;
						m_TurningSkidEffectData[0].m_EffectGameObject = null;
					}
					if (createEffect)
					{
						m_TurningSkidEffectData[0].m_EffectGameObject = particleSystemPrefab;
						m_TurningSkidEffectData[0].m_Data.m_Effect = UnityEngine.Object.Instantiate(particleSystemPrefab, base.transform.position, Quaternion.identity) as GameObject;
						if (!m_VehicleData.m_SkidVFXWheelsOnly && (bool)m_SkidMiddle)
						{
							m_TurningSkidEffectData[0].m_Data.m_Effect.transform.parent = m_SkidMiddle;
						}
						else if (m_VehicleData.m_SkidVFXWheelsOnly && (bool)m_SkidLeft)
						{
							m_TurningSkidEffectData[0].m_Data.m_Effect.transform.parent = m_SkidLeft;
						}
						else
						{
							Logger.Error(GameLog.PLAYER_VEHICLE, "m_TurningSkidEffectData parent set to main transform as SkidMiddle, SkidLeft, SkidRight not setup.");
							m_TurningSkidEffectData[0].m_Data.m_Effect.transform.parent = base.transform;
						}
						m_TurningSkidEffectData[0].m_Data.m_Effect.transform.localPosition = Vector3.zero;
						m_TurningSkidEffectData[0].m_Data.m_Effect.transform.localRotation = Quaternion.identity;
						m_TurningSkidEffectData[0].m_Data.m_Particle = (ParticleSystem)m_TurningSkidEffectData[0].m_Data.m_Effect.GetComponentInChildren(typeof(ParticleSystem));
						if (m_TurningSkidEffectData[0].m_Data.m_Particle != null)
						{
							m_TurningSkidEffectData[0].m_MaxStartSpeed = m_TurningSkidEffectData[0].m_Data.m_Particle.startSpeed;
							m_TurningSkidEffectData[0].m_Data.m_Particle.Play(true);
							if (wasEmitting)
							{
								m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = true;
							}
							else
							{
								m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = false;
							}
						}
					}
					else if ((bool)m_TurningSkidEffectData[0].m_Data.m_Effect && (bool)m_TurningSkidEffectData[0].m_Data.m_Particle)
					{
						m_TurningSkidEffectData[0].m_Data.m_Particle.Play(true);
						if (wasEmitting)
						{
							m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = true;
						}
						else
						{
							m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = false;
						}
					}
					if (m_VehicleData.m_SkidVFXWheelsOnly)
					{
						if ((bool)m_TurningSkidEffectData[1].m_Data.m_Effect && (bool)m_TurningSkidEffectData[1].m_Data.m_Particle)
						{
							wasEmitting = m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission;
							if (wasEmitting)
							{
								m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = false;
								m_TurningSkidEffectData[1].m_Data.m_Particle.Stop(true);
							}
							m_EffectsToKill.Add(m_TurningSkidEffectData[1].m_Data);
							m_TurningSkidEffectData[1].m_Data.m_Particle = null;
							m_TurningSkidEffectData[1].m_Data.m_Effect = null;
							m_TurningSkidEffectData[1].m_EffectGameObject = null;
						}
						if (createEffect)
						{
							m_TurningSkidEffectData[1].m_EffectGameObject = particleSystemPrefab;
							m_TurningSkidEffectData[1].m_Data.m_Effect = UnityEngine.Object.Instantiate(particleSystemPrefab, base.transform.position, Quaternion.identity) as GameObject;
							if ((bool)m_SkidRight)
							{
								m_TurningSkidEffectData[1].m_Data.m_Effect.transform.parent = m_SkidRight;
							}
							else
							{
								Logger.Error(GameLog.PLAYER_VEHICLE, "m_TurningSkidEffectData parent set to main transform as SkidMiddle, SkidLeft, SkidRight not setup.");
								m_TurningSkidEffectData[1].m_Data.m_Effect.transform.parent = base.transform;
							}
							m_TurningSkidEffectData[1].m_Data.m_Effect.transform.localPosition = Vector3.zero;
							m_TurningSkidEffectData[1].m_Data.m_Effect.transform.localRotation = Quaternion.identity;
							m_TurningSkidEffectData[1].m_Data.m_Particle = (ParticleSystem)m_TurningSkidEffectData[1].m_Data.m_Effect.GetComponentInChildren(typeof(ParticleSystem));
							if (m_TurningSkidEffectData[1].m_Data.m_Particle != null)
							{
								m_TurningSkidEffectData[1].m_MaxStartSpeed = m_TurningSkidEffectData[1].m_Data.m_Particle.startSpeed;
								m_TurningSkidEffectData[1].m_Data.m_Particle.Play(true);
								if (wasEmitting)
								{
									m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = true;
								}
								else
								{
									m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = false;
								}
							}
						}
						else if ((bool)m_TurningSkidEffectData[1].m_Data.m_Effect && (bool)m_TurningSkidEffectData[1].m_Data.m_Particle)
						{
							m_TurningSkidEffectData[1].m_Data.m_Particle.Play(true);
							if (wasEmitting)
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
		if (m_NetPlayer == null)
		{
			bool modifiersChanged = false;
			float time = Time.time;
			// Walks backwards so removals do not skip entries. Expired nitro also turns off the
			// nitro effects.
			for (int i = m_SpeedModifiers.Count - 1; i >= 0; i--)
			{
				if (m_SpeedModifiers[i].m_EndTime > 0f && time > m_SpeedModifiers[i].m_EndTime)
				{
					if (m_SpeedModifiers[i].m_ModName.Equals("nitro"))
					{
						m_SpeedModifiers.RemoveAt(i);
						DeactivateNitro();
					}
					else
					{
						m_SpeedModifiers.RemoveAt(i);
					}
					modifiersChanged = true;
				}
			}
			if (modifiersChanged)
			{
				CalculateSpeedModifierEffect();
			}
		}
		// Recharges at half real time once nitro has been off for 0.1 seconds. A 0.02 second step
		// restores 0.01 seconds of capacity, and recharging ends at 0.
		if (Time.time - m_LastNitroUseTimeStamp > 0.1f && m_NitroTimeUsed != 0f && !m_NitroActive)
		{
			m_NitroTimeUsed -= Time.deltaTime * 0.5f;
			if (m_NitroTimeUsed < 0f)
			{
				m_NitroTimeUsed = 0f;
			}
			if (m_NitroTimeUsed <= 0f)
			{
				m_NitroRecharging = false;
			}
		}
	}

	/// <summary>
	/// Linear search by exact name. Returns -1 when the name is not found.
	/// </summary>
	public int FindSpeedModifier(string name)
	{
		for (int i = 0; i < m_SpeedModifiers.Count; i++)
		{
			if (m_SpeedModifiers[i].m_ModName == name)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Appends only when a child with that name exists, so each list's order follows the order of
	/// calls.
	/// </summary>
	private void SetVehicleArrayEntry(string name, ref List<Transform> list)
	{
		Transform transform = GameObjectExtensions.FindChildTransformByName(base.gameObject, name);
		if (transform != null)
		{
			list.Add(transform);
		}
	}

	/// <summary>
	/// Only logs an empty list. Later setup can still fail on the missing entries.
	/// </summary>
	private void CheckVehicleArrayEntry(ref List<Transform> list, string message)
	{
		if (list.Count == 0)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "CheckVehicleArrayEntry() : " + message);
		}
	}

	/// <summary>
	/// Collects components and named child transforms. The parent's rotation is stored and zeroed
	/// so that colliders built in Start align with local axes. Without a PlayerInterface it stops
	/// early and leaves most references unset.
	/// </summary>
	private void SetupReferences()
	{
		m_Parent = base.transform.parent.gameObject;
		base.gameObject.layer = m_Parent.layer;
		GameObject instancer = GameObjectExtensions.FindChildGameObjectByTag(m_Parent, "PhysicsVehicleInstancer");
		if ((bool)instancer)
		{
			m_AnimationController = instancer.GetComponentInChildren<AnimationController>();
		}
		else
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::SetupReferences - failed to find gameObjectByTag('PhysicsVehicleInstancer'). Can't setup animations.");
		}
		m_PlayerInterface = m_Parent.GetComponent<PlayerInterface>();
		if (m_PlayerInterface == null)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::SetupReferences Error: failed to get PlayerInterface - unable to setup vehicle");
			return;
		}
		m_VehicleData = m_PlayerInterface.GetBotData().m_VehicleData;
		m_ParentRotation = m_Parent.transform.rotation;
		m_Parent.transform.rotation = Quaternion.identity;
		m_Locomotion = base.transform.parent.GetComponent<Locomotion>();
		m_RigidBody = base.transform.parent.GetComponent<Rigidbody>();
		m_WeaponControl = base.transform.parent.GetComponent<WeaponControlClient>();
		m_NetPlayer = (NetPlayerClient)m_Parent.GetComponentInChildren(typeof(NetPlayerClient));
		if (m_NetPlayer == null)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle failed to get NetPlayerClient script");
		}
		m_SimpleBotStatInterface = ComponentUtil.GetComponentInParents<SimpleBotStatInterface>(this);
		if (m_SimpleBotStatInterface == null)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle failed to get SimpleBotStatInterface");
		}
		m_CombatEffect = ComponentUtil.GetComponentInParents<CombatEffect>(this);
		if (m_CombatEffect == null)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle failed to get CombatEffect");
		}
		m_CenterOfMass = GameObjectExtensions.FindChildTransformByName(base.gameObject, "CenterOfMass");
		m_TurnPoint = GameObjectExtensions.FindChildTransformByName(base.gameObject, "TurnPoint");
		m_ChassisJoint = GameObjectExtensions.FindChildTransformByName(base.gameObject, "T_ChassisJ");
		m_BikeHandleBarJoint = GameObjectExtensions.FindChildTransformByName(base.gameObject, "T_HandleBarsPVJ");
		if ((bool)m_BikeHandleBarJoint)
		{
			m_InitalBikeHanldeBarRotation = m_BikeHandleBarJoint.localRotation;
		}
		m_FrontWheels = new List<Transform>();
		m_RearWheels = new List<Transform>();
		m_FrontWheelJoints = new List<Transform>();
		m_FrontSuspensionJoints = new List<Transform>();
		m_RearWheelJoints = new List<Transform>();
		m_FrontWheelColliders = new List<Transform>();
		m_RearWheelColliders = new List<Transform>();
		m_RearSuspensionJoints = new List<Transform>();
		// Three name sets per wheel kind: the first set has no number, and later ones use
		// two-digit 02 and 03. Collider names use plain 1, 2 and 3. Each set tries left, right and
		// single-wheel names.
		for (int i = 0; i < 3; i++)
		{
			int wheelNumber = i + 1;
			string paddedNumber = ((wheelNumber != 1) ? wheelNumber.ToString("D2") : string.Empty);
			string colliderSuffix = wheelNumber.ToString();
			SetVehicleArrayEntry("WheelFL" + paddedNumber + "_01_Lod1", ref m_FrontWheels);
			SetVehicleArrayEntry("WheelFR" + paddedNumber + "_01_Lod1", ref m_FrontWheels);
			SetVehicleArrayEntry("WheelF" + paddedNumber + "_01_Lod1", ref m_FrontWheels);
			SetVehicleArrayEntry("T_lFrontWheel" + paddedNumber + "J", ref m_FrontWheelJoints);
			SetVehicleArrayEntry("T_rFrontWheel" + paddedNumber + "J", ref m_FrontWheelJoints);
			SetVehicleArrayEntry("T_FrontWheel" + paddedNumber + "J", ref m_FrontWheelJoints);
			SetVehicleArrayEntry("T_FrontSuspension" + paddedNumber + "J", ref m_FrontSuspensionJoints);
			SetVehicleArrayEntry("T_lFrontSuspension" + paddedNumber + "J", ref m_FrontSuspensionJoints);
			SetVehicleArrayEntry("T_rFrontSuspension" + paddedNumber + "J", ref m_FrontSuspensionJoints);
			SetVehicleArrayEntry("ColliderFL" + colliderSuffix, ref m_FrontWheelColliders);
			SetVehicleArrayEntry("ColliderFR" + colliderSuffix, ref m_FrontWheelColliders);
			SetVehicleArrayEntry("ColliderF" + colliderSuffix, ref m_FrontWheelColliders);
			SetVehicleArrayEntry("WheelBL" + paddedNumber + "_01_Lod1", ref m_RearWheels);
			SetVehicleArrayEntry("WheelBR" + paddedNumber + "_01_Lod1", ref m_RearWheels);
			SetVehicleArrayEntry("WheelB" + paddedNumber + "_01_Lod1", ref m_RearWheels);
			SetVehicleArrayEntry("T_lRearWheel" + paddedNumber + "J", ref m_RearWheelJoints);
			SetVehicleArrayEntry("T_rRearWheel" + paddedNumber + "J", ref m_RearWheelJoints);
			SetVehicleArrayEntry("T_RearWheel" + paddedNumber + "J", ref m_RearWheelJoints);
			SetVehicleArrayEntry("T_RearSuspension" + paddedNumber + "J", ref m_RearSuspensionJoints);
			SetVehicleArrayEntry("T_lRearSuspension" + paddedNumber + "J", ref m_RearSuspensionJoints);
			SetVehicleArrayEntry("T_rRearSuspension" + paddedNumber + "J", ref m_RearSuspensionJoints);
			SetVehicleArrayEntry("ColliderBL" + colliderSuffix, ref m_RearWheelColliders);
			SetVehicleArrayEntry("ColliderBR" + colliderSuffix, ref m_RearWheelColliders);
			SetVehicleArrayEntry("ColliderB" + colliderSuffix, ref m_RearWheelColliders);
		}
		CheckVehicleArrayEntry(ref m_FrontWheels, "Front wheel meshes missing!");
		CheckVehicleArrayEntry(ref m_FrontWheelJoints, "Front wheel joints missing!");
		CheckVehicleArrayEntry(ref m_FrontWheelColliders, "Front wheel colliders missing!");
		CheckVehicleArrayEntry(ref m_FrontSuspensionJoints, "Front suspension joints missing!");
		CheckVehicleArrayEntry(ref m_RearWheels, "Rear wheel meshes missing!");
		CheckVehicleArrayEntry(ref m_RearWheelJoints, "Rear wheel joints missing!");
		CheckVehicleArrayEntry(ref m_RearWheelColliders, "Rear wheel colliders missing!");
		CheckVehicleArrayEntry(ref m_RearSuspensionJoints, "Rear suspension joints missing!");
		if (m_FrontWheels.Count == 1 && m_BikeHandleBarJoint == null)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle SetupReferences() : only one front wheel, but no T_HandleBarsPVJ joint for handle bars.  Bike won't work correctly");
		}
		m_ExhaustPoints = new List<Transform>();
		// Looks for Exhaust1 to Exhaust4, and only if none exist tries Loc_Exhaust1 to
		// Loc_Exhaust4.
		for (int i = 0; i < 4; i++)
		{
			SetVehicleArrayEntry("Exhaust" + (i + 1), ref m_ExhaustPoints);
		}
		if (m_ExhaustPoints.Count == 0)
		{
			for (int i = 0; i < 4; i++)
			{
				SetVehicleArrayEntry("Loc_Exhaust" + (i + 1), ref m_ExhaustPoints);
			}
		}
	}

	/// <summary>
	/// Instantiates up to two vehicle weapons from weapon slot 3, each at its own attach joint.
	/// Every instance gets LODs, an animation controller and targeting locators, and starts
	/// inactive until deployed.
	/// </summary>
	private void SetupWeapon()
	{
		m_Weapons = new List<VehicleWeaponData>();
		WeaponData weaponData = m_PlayerInterface.GetBotData().m_WeaponData[3];
		MaterialManager materialManager = m_Parent.GetComponent<MaterialManager>();
		CachedWeaponAttachInfo cachedWeaponAttachInfo = m_WeaponControl.GetCachedWeaponAttachInfo(3);
		for (int i = 0; i < 2; i++)
		{
			GameObject weaponPrefab = m_PlayerInterface.GetWeaponPrefabData().m_WeaponPrefabs[3][i];
			if (!(cachedWeaponAttachInfo.m_AttachJoints[i] != null) || !(weaponPrefab != null))
			{
				continue;
			}
			Transform attachJoint = cachedWeaponAttachInfo.m_AttachJoints[i];
			if (!(attachJoint != null))
			{
				continue;
			}
			GameObject weaponInstance = UnityEngine.Object.Instantiate(weaponPrefab) as GameObject;
			if (weaponInstance != null)
			{
				if ((bool)materialManager)
				{
					materialManager.AddMaterialsToCache(weaponInstance.transform, MaterialManager.Type.VehicleWeapon);
				}
				weaponInstance.transform.parent = base.gameObject.transform;
				GameObject weaponObject = GameObjectExtensions.FindChildGameObjectByTag(weaponInstance, "VehicleWeapon");
				if (weaponObject == null)
				{
					Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::SetupWeapon: Unable to find tag VehicleWeapon for VehicleWeapon " + i + " on: " + base.gameObject);
					UnityEngine.Object.Destroy(weaponInstance);
					// A weapon without the VehicleWeapon tag is destroyed, and the loop stops, so
					// later weapons are not set up either.
					break;
				}
				Vector3 localScale = weaponObject.transform.localScale;
				// Reduces each scale axis to plus or minus 1, keeping mirroring, before applying
				// the configured scale. For example, (-2,3,1) becomes (-1,1,1).
				localScale.x /= Mathf.Abs(localScale.x);
				localScale.y /= Mathf.Abs(localScale.y);
				localScale.z /= Mathf.Abs(localScale.z);
				localScale.Scale(weaponData.m_WeaponAttachInfo[i].m_XYZScale);
				weaponObject.transform.localScale = localScale;
				float[] lodHeights = ((i != 0) ? m_PlayerInterface.GetWeaponPrefabData().m_WeaponPrefabs[3].m_Weapon2LodTransitionHeights : m_PlayerInterface.GetWeaponPrefabData().m_WeaponPrefabs[3].m_Weapon1LodTransitionHeights);
				if (lodHeights != null && lodHeights.Length > 0)
				{
					LODGroup lodGroup = GameObjectExtensions.GetOrAddComponent<LODGroup>(weaponObject);
					Renderer[] renderers = weaponObject.GetComponentsInChildren<Renderer>(true);
					LOD[] lods = new LOD[3];
					// Builds three LOD levels from renderers whose names end in _lod0, _lod1 and
					// _lod2. It reads three transition heights, so a non-empty height array needs
					// at least three entries.
					for (int j = 0; j < lods.Length; j++)
					{
						List<Renderer> lodRenderers = new List<Renderer>();
						renderers.ForEach(delegate(Renderer renderer)
						{
							if (renderer.name.EndsWith("_lod" + j, StringComparison.OrdinalIgnoreCase))
							{
								lodRenderers.Add(renderer);
							}
						});
						lods[j] = new LOD(lodHeights[j], lodRenderers.ToArray());
					}
					lodGroup.SetLODS(lods);
				}
				AnimationController animationController = (AnimationController)weaponInstance.GetComponentInChildren(typeof(AnimationController));
				if (animationController == null)
				{
					animationController = weaponObject.AddComponent<AnimationController>();
				}
				animationController.m_AnimationTables = weaponData.m_WeaponAttachInfo[i].m_WeaponAnimTables;
				animationController.m_AnimationList = weaponData.m_WeaponAttachInfo[i].m_WeaponAnimList;
				animationController.m_ObjectTag = "VehicleWeapon";
				animationController.Init(weaponInstance, true);
				VehicleWeaponData item;
				item = default(VehicleWeaponData);
				item.m_Weapon = weaponObject;
				item.m_WeaponAttachmentJoint = attachJoint;
				item.m_AnimationController = animationController;
				item.m_WeaponAnimation = (Animation)weaponInstance.GetComponentInChildren(typeof(Animation));
				if (item.m_WeaponAnimation == null)
				{
					Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::SetupWeapon: Unable to find animation for weapon " + i + " on: " + base.gameObject);
				}
				GameObject rootJoint = GameObjectExtensions.FindChildGameObjectByName(weaponInstance.gameObject, "T_ROOTJ");
				if (rootJoint != null)
				{
					item.m_WeaponRoot = rootJoint.transform;
				}
				else
				{
					Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::SetupWeapon: Unable to find root joint for weapon " + i + " on: " + base.gameObject);
					item.m_WeaponRoot = null;
				}
				item.m_WeaponTargetA = GameObjectExtensions.FindChildGameObjectByName(weaponInstance, "Loc_TargetingA");
				item.m_WeaponTargetB = GameObjectExtensions.FindChildGameObjectByName(weaponInstance, "Loc_TargetingB");
				item.m_Weapon.SetActive(false);
				m_Weapons.Add(item);
			}
		}
	}

	/// <summary>
	/// Only warns on a count mismatch. UpdateLights treats lights without an option as headlights.
	/// </summary>
	private void SetupLights()
	{
		if (m_Lights.Length != m_VehicleData.m_LightOptions.Length)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "SetupLights number of lights doesn't match number of light options.  All lights without an option set will be treated as headlights");
		}
	}

	/// <summary>
	/// Starts both friction curves at the configured maximum values. UpdateFriction lowers them
	/// with sideways speed.
	/// </summary>
	private void SetupWheelFrictionCurve()
	{
		m_ForwardsWfc = default(WheelFrictionCurve);
		m_SidewaysWfc = default(WheelFrictionCurve);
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
	/// Creates one WheelCollider under the given parent at the joint, with suspension from front or
	/// rear settings, and returns the wheel's state record. It also counts drive wheels and records
	/// the mesh size.
	/// </summary>
	private WheelData SetupWheel(Transform colliderParent, Transform wheelGraphic, Transform joint, Transform suspensionJoint, bool frontWheel)
	{
		Vector3 colliderPosition = joint.position;
		// Raises the collider by half the suspension range so the rest position matches the joint.
		// For example, a 0.4 range moves it up 0.2. Bikes keep the joint height.
		if (m_Type != VehicleType.VT_Bike && m_VehicleData.m_AllowSuspensionAdjust)
		{
			if (frontWheel)
			{
				colliderPosition += Vector3.up * (m_VehicleData.m_SuspensionRangeFront * 0.5f);
			}
			else
			{
				colliderPosition += Vector3.up * (m_VehicleData.m_SuspensionRangeRear * 0.5f);
			}
		}
		GameObject wheelObject = new GameObject(wheelGraphic.name + " Collider");
		wheelObject.transform.position = colliderPosition;
		wheelObject.transform.parent = colliderParent;
		wheelObject.transform.rotation = wheelGraphic.rotation;
		wheelObject.layer = m_Parent.layer;
		WheelCollider wheelCollider = wheelObject.AddComponent(typeof(WheelCollider)) as WheelCollider;
		if (frontWheel)
		{
			wheelCollider.suspensionDistance = m_VehicleData.m_SuspensionRangeFront;
		}
		else
		{
			wheelCollider.suspensionDistance = m_VehicleData.m_SuspensionRangeRear;
		}
		JointSpring suspensionSpring = wheelCollider.suspensionSpring;
		if (frontWheel)
		{
			suspensionSpring.spring = m_VehicleData.m_SuspensionSpringFront;
			suspensionSpring.damper = m_VehicleData.m_SuspensionDamperFront;
		}
		else
		{
			suspensionSpring.spring = m_VehicleData.m_SuspensionSpringRear;
			suspensionSpring.damper = m_VehicleData.m_SuspensionDamperRear;
		}
		wheelCollider.suspensionSpring = suspensionSpring;
		WheelData result = default(WheelData);
		result.m_DriveWheel = false;
		result.m_SteerWheel = false;
		result.m_FrontWheel = false;
		result.m_WheelVel = Vector3.zero;
		result.m_GroundSpeed = Vector3.zero;
		result.m_Collider = wheelCollider;
		result.m_WheelGraphic = wheelGraphic;
		result.m_Joint = joint;
		result.m_SuspensionJoint = suspensionJoint;
		result.m_SuspensionJointY = suspensionJoint.localPosition.y;
		result.m_InitialSuspensionJointRotation = suspensionJoint.localRotation;
		result.m_BaseEA = joint.localEulerAngles;
		result.m_CurrentRotation = result.m_BaseEA.y;
		result.m_LastSkidmark = -1;
		result.m_LastEmitTime = Time.time;
		result.m_LastEmitPosition = Vector3.zero;
		result.m_LastGroundSpeedZ = 0f;
		result.m_LastTerrainType = TerrainSurfaceType.NoSurface;
		result.m_SkidEffectData.m_Data.m_Effect = null;
		result.m_SkidEffectData.m_Data.m_Particle = null;
		result.m_SkidEffectData.m_MaxStartSpeed = 0f;
		result.m_SkidEffectData.m_EffectGameObject = null;
		// Wheel radius is half the mesh bounds height and width is the bounds width. The shared
		// fields end up holding the last wheel's values.
		m_WheelRadius = wheelGraphic.renderer.bounds.size.y / 2f;
		m_WheelWidth = wheelGraphic.renderer.bounds.size.x;
		result.m_Collider.radius = m_WheelRadius;
		wheelCollider.forwardFriction = m_ForwardsWfc;
		wheelCollider.sidewaysFriction = m_SidewaysWfc;
		if (frontWheel)
		{
			result.m_FrontWheel = true;
			// Front wheels steer unless steering is rear only, and drive unless drive is rear
			// only. Rear wheels use the mirrored rule.
			if (m_VehicleData.m_SteerOption != VehicleData.SteerTypes.RearWheel)
			{
				result.m_SteerWheel = true;
				wheelObject = new GameObject(wheelGraphic.name + " Steer Column");
				wheelObject.transform.position = colliderPosition;
				wheelObject.transform.rotation = wheelGraphic.rotation;
				wheelObject.transform.parent = base.transform;
				wheelObject.layer = m_Parent.layer;
			}
			if (m_VehicleData.m_DriveOption != VehicleData.DriveTypes.RearWheel)
			{
				result.m_DriveWheel = true;
				m_DriveWheelCount += 1f;
			}
		}
		else
		{
			if (m_VehicleData.m_SteerOption != VehicleData.SteerTypes.FrontWheel)
			{
				result.m_SteerWheel = true;
				wheelObject = new GameObject(wheelGraphic.name + " Steer Column");
				wheelObject.transform.position = colliderPosition;
				wheelObject.transform.rotation = wheelGraphic.rotation;
				wheelObject.transform.parent = base.transform;
				wheelObject.layer = m_Parent.layer;
			}
			if (m_VehicleData.m_DriveOption != VehicleData.DriveTypes.FrontWheel)
			{
				result.m_DriveWheel = true;
				m_DriveWheelCount += 1f;
			}
		}
		result.m_OffGroundTime = 0f;
		return result;
	}

	/// <summary>
	/// Friction curves are built first because every wheel copies them. Front wheels fill m_Wheels
	/// first, then rear wheels follow them.
	/// </summary>
	private void SetupWheelColliders()
	{
		SetupWheelFrictionCurve();
		if (m_FrontWheelJoints.Count >= 2 && m_FrontWheelJoints[0].transform.up == m_FrontWheelJoints[1].transform.up)
		{
			m_UseUnusualWheelJointSetup = true;
		}
		int wheelIndex = 0;
		m_DriveWheelCount = 0f;
		for (int i = 0; i < m_FrontWheels.Count; i++)
		{
			m_Wheels[wheelIndex] = SetupWheel(m_FrontWheelColliders[i], m_FrontWheels[i], m_FrontWheelJoints[i], m_FrontSuspensionJoints[i], true);
			wheelIndex++;
		}
		for (int j = 0; j < m_RearWheels.Count; j++)
		{
			m_Wheels[wheelIndex] = SetupWheel(m_RearWheelColliders[j], m_RearWheels[j], m_RearWheelJoints[j], m_RearSuspensionJoints[j], false);
			wheelIndex++;
		}
	}

	/// <summary>
	/// Links consecutive pairs of wheels on each axle. For example, 2 front and 2 rear give two
	/// bars, while 3 front wheels give one bar for the first pair and leave the third unlinked.
	/// </summary>
	private void SetupAntiRollBars()
	{
		if (!m_VehicleData.m_UseAntiRollBars)
		{
			return;
		}
		int barIndex = 0;
		int barCount = m_FrontWheels.Count / 2 + m_RearWheels.Count / 2;
		m_AntiRollBars = new AntiRollBar[barCount];
		for (int i = 0; i < m_FrontWheels.Count; i += 2)
		{
			if (i + 1 < m_FrontWheels.Count)
			{
				// Passes the wheel's collider field by reference from the m_Wheels entry.
				m_AntiRollBars[barIndex] = new AntiRollBar((int)m_VehicleData.m_AntiRollType, ref m_Wheels[i].m_Collider, ref m_Wheels[i + 1].m_Collider, m_RigidBody, m_VehicleData.m_FrontAntiRoll, m_VehicleData.m_FrontAntiRollFactor, m_VehicleData.m_FrontAntiRollBias);
				barIndex++;
			}
		}
		for (int j = 0; j < m_RearWheels.Count; j += 2)
		{
			if (j + 1 < m_RearWheels.Count)
			{
				m_AntiRollBars[barIndex] = new AntiRollBar((int)m_VehicleData.m_AntiRollType, ref m_Wheels[m_FrontWheels.Count + j].m_Collider, ref m_Wheels[m_FrontWheels.Count + j + 1].m_Collider, m_RigidBody, m_VehicleData.m_RearAntiRoll, m_VehicleData.m_RearAntiRollFactor, m_VehicleData.m_RearAntiRollBias);
				barIndex++;
			}
		}
	}

	private void SetupCenterOfMass()
	{
		if (m_CenterOfMass != null)
		{
			m_RigidBody.centerOfMass = m_CenterOfMass.localPosition;
		}
	}

	/// <summary>
	/// Needs at least two speeds in each direction; otherwise the tables stay null and speed
	/// modifier recalculation does nothing. The last speed is the top speed and has no entry of its
	/// own.
	/// </summary>
	private void SetupGears()
	{
		if (m_VehicleData.m_ForwardSpeeds.Length < 2)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "SetupGears: m_ForwardSpeeds.Length < 2, you must have at least 2 values.");
			return;
		}
		if (m_VehicleData.m_ReverseSpeeds.Length < 2)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "SetupGears: m_ReverseSpeeds.Length < 2, you must have at least 2 values.");
			return;
		}
		m_ForwardEngineForceValues = new float[m_VehicleData.m_ForwardSpeeds.Length - 1];
		m_ReverseEngineForceValues = new float[m_VehicleData.m_ReverseSpeeds.Length - 1];
		for (int i = 0; i < m_ForwardEngineForceValues.Length; i++)
		{
			// Entry i is speed[i] squared times top speed over speed[i]. With {10,20,30}, entry 0
			// is 100 * 3 = 300 and entry 1 is 400 * 1.5 = 600.
			float topSpeedRatio = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1] / m_VehicleData.m_ForwardSpeeds[i];
			float speedSquared = m_VehicleData.m_ForwardSpeeds[i] * m_VehicleData.m_ForwardSpeeds[i];
			m_ForwardEngineForceValues[i] = speedSquared * topSpeedRatio;
		}
		for (int j = 0; j < m_ReverseEngineForceValues.Length; j++)
		{
			float reverseTopSpeedRatio = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1] / m_VehicleData.m_ReverseSpeeds[j];
			float reverseSpeedSquared = m_VehicleData.m_ReverseSpeeds[j] * m_VehicleData.m_ReverseSpeeds[j];
			m_ReverseEngineForceValues[j] = reverseSpeedSquared * reverseTopSpeedRatio;
		}
	}

	private void SetupSkidmarks()
	{
		m_Skidmarks = (SkidmarkManager)UnityEngine.Object.FindObjectOfType(typeof(SkidmarkManager));
		m_SkidmarkTime = new float[m_Wheels.Length];
		for (int i = 0; i < m_SkidmarkTime.Length; i++)
		{
			m_SkidmarkTime[i] = 0f;
		}
	}

	/// <summary>
	/// Finds the shared smoke emitter by name, or by its clone name. Exhaust and nitro arrays exist
	/// only when exhaust points were found, and ActivateNitro refuses to run without them.
	/// </summary>
	private void SetupExhaust()
	{
		GameObject exhaustSmoke = GameObject.Find("ExhaustSmoke");
		if (exhaustSmoke == null)
		{
			exhaustSmoke = GameObject.Find("ExhaustSmoke(Clone)");
		}
		if (exhaustSmoke != null)
		{
			m_ExhaustSmoke = (ParticleEmitter)exhaustSmoke.GetComponentInChildren(typeof(ParticleEmitter));
		}
		if (m_ExhaustPoints.Count <= 0)
		{
			return;
		}
		m_ExhaustData = new ExhaustData[m_ExhaustPoints.Count];
		for (int i = 0; i < m_ExhaustData.Length; i++)
		{
			m_ExhaustData[i].m_Time = 0f;
			m_ExhaustData[i].m_LastTime = Time.time;
			m_ExhaustData[i].m_LastPosition = Vector3.zero;
		}
		m_NitroEffectData = new ParticleVFXData[m_ExhaustPoints.Count];
	}

	/// <summary>
	/// Moves the keyboard steer toward raw input at 2.5 per second, or 7.5 per second when input
	/// points the other way. At 0.02 seconds per frame that is 0.05 or 0.15. Mathf.Sign treats 0 as
	/// positive.
	/// </summary>
	private float BlendToSteerValue()
	{
		float blendRate = 2.5f;
		if (Mathf.Sign(m_SteerLastFrame) != Mathf.Sign(InputManager.Horizontal(InputToAction.Context.InGame)))
		{
			blendRate = 7.5f;
		}
		float maxDelta = Time.deltaTime * blendRate;
		return Mathf.MoveTowards(m_SteerLastFrame, InputManager.Horizontal(InputToAction.Context.InGame), maxDelta);
	}

	/// <summary>
	/// Turns input into throttle, steer, strafe, handbrake, firing and combat mode state. Each
	/// early return leaves the remaining values as they were.
	/// </summary>
	private void GetInput(Vector3 localVelocity)
	{
		if (!TutorialSequence.ArePlayerControlsEnabled(TutorialSequence.PlayerControls.Movement))
		{
			m_Throttle = 0f;
			return;
		}
		if (!m_DisableControls)
		{
			if ((GameModeManager.IsInitialised && !GameModeManagerClient.Get().IsRunning) || m_Parent.GetComponent<PlayerControl>().IsSpawning())
			{
				m_Steer = 0f;
				m_Throttle = 0f;
				return;
			}
			m_Throttle = InputManager.Vertical(InputToAction.Context.InGame);
			if (m_Throttle > 0.1f)
			{
				m_PlayerInterface.SetPlayerProgressState(ProgressStateFlags.UseVehicleAccelerate);
			}
			bool isVehicleControlMouse = OptionsManager.GetIsVehicleControlMouse();
			m_Steer = 0f;
			// In debug combat mode with weapons out, horizontal input strafes instead of steering,
			// and the mouse-steer path is used for heading.
			if (m_VehicleData.m_DebugCombatMode && WeaponDeployed)
			{
				m_Strafe = InputManager.Horizontal(InputToAction.Context.InGame);
				m_Steer = 0f;
				isVehicleControlMouse = true;
			}
			else if (!isVehicleControlMouse)
			{
				m_SteerLastFrame = BlendToSteerValue();
				m_Steer = m_SteerLastFrame;
			}
			m_MouseSteering = false;
			// Steers toward the camera's desired yaw. Both yaws are negated when the vehicle is
			// moving backwards, so the wheels turn the way needed to face the camera while
			// reversing.
			if (m_EnableMouseSteer && (bool)m_PlayerRotationControl && m_Steer == 0f && isVehicleControlMouse)
			{
				float currentYaw = base.transform.eulerAngles.y;
				float desiredYaw = m_PlayerRotationControl.m_DesiredRotation.y;
				if (Mathf.Abs(localVelocity.z) > 0.2f && ((HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0f) || (!HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle > 0f) || (m_Throttle == 0f && Mathf.Sign(localVelocity.z) == -1f)))
				{
					currentYaw = 0f - currentYaw;
					desiredYaw = 0f - desiredYaw;
				}
				if (desiredYaw != currentYaw)
				{
					float angleDifference = MathUtils.WrapAngleDegreesSigned(desiredYaw - currentYaw);
					if (!HaveTheSameSign(localVelocity.z, m_Throttle))
					{
						m_CappedLastFrame = 0;
					}
					// Caps the signed yaw difference to 60 degrees. Once capped on one side it
					// stays capped on that side even if the difference swings past the other
					// limit, so a target directly behind does not make the steer flip every frame.
					if ((angleDifference > 60f && m_CappedLastFrame != -1 && m_Throttle != 0f) || (m_CappedLastFrame == 1 && angleDifference < -60f))
					{
						m_CappedLastFrame = 1;
						angleDifference = 60f;
					}
					else if ((angleDifference < -60f && m_CappedLastFrame != 1 && m_Throttle != 0f) || (m_CappedLastFrame == -1 && angleDifference > 60f))
					{
						m_CappedLastFrame = -1;
						angleDifference = -60f;
					}
					else
					{
						m_CappedLastFrame = 0;
					}
					// When reversing with the target almost directly behind, no steering is
					// needed.
					if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0f && Mathf.Abs(angleDifference) > 175f)
					{
						angleDifference = 0f;
					}
					if (Mathf.Abs(angleDifference) > 0.05f && Mathf.Abs(angleDifference) < 175f)
					{
						// Converts the yaw difference into a steer fraction. For example, 30
						// degrees with multiplier 1 and maximum turn 30 gives full steer 1.
						m_Steer = Mathf.Clamp(angleDifference * m_VehicleData.m_MouseSteerMultiplier / m_VehicleData.m_MaximumTurn, -1f, 1f);
						if (m_Steer != 0f)
						{
							m_MouseSteering = true;
						}
					}
					else
					{
						m_Steer = 0f;
					}
				}
				else
				{
					m_Steer = 0f;
				}
			}
			if ((bool)m_CombatEffect && m_CombatEffect.TurnBlocked())
			{
				m_Steer = 0f;
			}
			if (InputManager.IsActionPressed(InputToAction.ActionIndex.Handbrake, InputToAction.Context.InGame))
			{
				if (m_VehicleData.m_DebugCombatMode && WeaponDeployed)
				{
					Jump();
				}
				else if (localVelocity.magnitude > 5f)
				{
					Handbrake = true;
				}
			}
			else if (InputManager.IsActionReleased(InputToAction.ActionIndex.Handbrake, InputToAction.Context.InGame) || m_IsAirborne)
			{
				Handbrake = false;
			}
			// A zero speed multiplier holds the vehicle with the handbrake and ignores throttle.
			if (m_TotalSpeedModifier == 0f)
			{
				Handbrake = true;
				m_Throttle = 0f;
			}
			CheckHandbrake();
			// Firing is not allowed during nitro. The WeaponFiring property also ignores changes
			// while weapons are not deployed.
			if (InputManager.IsActionHeld(InputToAction.ActionIndex.FireWeapon, InputToAction.Context.InGame) && !m_NitroActive)
			{
				WeaponFiring = true;
			}
			else if (WeaponFiring)
			{
				WeaponFiring = false;
			}
			if (m_VehicleData.m_DebugCombatMode)
			{
				if (InputManager.IsActionPressed(InputToAction.ActionIndex.LockOn, InputToAction.Context.InGame) && !WeaponDeployed && m_DebugCombatModeRemainingTime > 0f)
				{
					WeaponDeployed = true;
				}
				if ((InputManager.IsActionReleased(InputToAction.ActionIndex.LockOn, InputToAction.Context.InGame) || m_DebugCombatModeRemainingTime == 0f) && WeaponDeployed)
				{
					WeaponDeployed = false;
				}
			}
			if (Input.GetKeyDown(KeyCode.F12))
			{
				m_ShowTelemetry = !m_ShowTelemetry;
			}
			CheckStoppie();
		}
	}

	/// <summary>
	/// Nitro needs more than a quarter of forward throttle.
	/// </summary>
	public bool AbleToNitro()
	{
		if (m_Throttle > 0.25f)
		{
			return true;
		}
		return false;
	}

	private void CheckStoppie()
	{
		if (m_DoingStoppie && !m_Handbrake)
		{
			if (m_WheelsOnGround == m_Wheels.Length)
			{
				m_DoingStoppie = false;
			}
			if (Mathf.Abs(m_Steer) > 0.2f)
			{
				m_DoingStoppie = false;
			}
		}
	}

	/// <summary>
	/// While recovery runs, lateral drag rises linearly from its handbrake value back to normal.
	/// With initial 10, factor 0.5 and 1.5 seconds, it is 5 at release and 7.5 after 0.75 seconds,
	/// and restored after 1.5 seconds. The kickout force decays in the same period.
	/// </summary>
	private void CheckHandbrake()
	{
		if (m_HandbrakeTimer != 0f)
		{
			float time = Time.time;
			if (time > m_HandbrakeTimer)
			{
				m_HandbrakeTimer = 0f;
				m_DragMultiplier.x = m_InitialDragMultiplierX;
			}
			else
			{
				float minDrag = m_InitialDragMultiplierX * m_HandbrakeXDragFactor;
				float dragRange = m_InitialDragMultiplierX - minDrag;
				float drag = minDrag + dragRange / m_HandbrakeTime * (time - (m_HandbrakeTimer - m_HandbrakeTime));
				m_DragMultiplier.x = drag;
			}
			UpdateHandbrakeKickout();
		}
	}

	/// <summary>
	/// Counts time while roll is between 80 and 280 degrees and forward speed is under the stop
	/// speed. Any frame outside that resets the count.
	/// </summary>
	private void CheckIfCarIsFlipped(Vector3 localVelocity)
	{
		if (m_Parent.transform.localEulerAngles.z > 80f && m_Parent.transform.localEulerAngles.z < 280f && Mathf.Abs(localVelocity.z) < m_VehicleData.m_StopSpeed)
		{
			m_ResetTimer += Time.deltaTime;
		}
		else
		{
			m_ResetTimer = 0f;
		}
		if (m_ResetTimer > m_VehicleData.m_ResetTime)
		{
			FlipCar();
		}
	}

	/// <summary>
	/// LookRotation with only a forward vector gives an upright rotation with the same heading. The
	/// small lift keeps the wheels clear of the ground.
	/// </summary>
	private void FlipCar()
	{
		m_Parent.transform.rotation = Quaternion.LookRotation(m_Parent.transform.forward);
		m_Parent.transform.position += Vector3.up * 0.5f;
		m_ResetTimer = 0f;
		m_CurrentEnginePower = 0f;
	}

	/// <summary>
	/// Poses every wheel from its collider and lays skid marks. It also smooths the steer value,
	/// turns and spins wheel joints, and drives turning skid particles and skid audio.
	/// </summary>
	private void UpdateWheelGraphics(Vector3 localVelocity)
	{
		bool skidding = false;
		float totalSlip = 0f;
		for (int i = 0; i < m_Wheels.Length; i++)
		{
			WheelCollider collider = m_Wheels[i].m_Collider;
			WheelHit hit = default(WheelHit);
			// Each joint is reset to its base angles before steer and spin rotations are added, so
			// the Rotate calls do not build up across frames.
			m_Wheels[i].m_Joint.localEulerAngles = m_Wheels[i].m_BaseEA;
			if (collider.GetGroundHit(out hit))
			{
				float jointDirection = 1f;
				if (m_Type != VehicleType.VT_Bike && m_UseUnusualWheelJointSetup && i % 2 == 1)
				{
					jointDirection = -1f;
				}
				Vector3 up = Vector3.up;
				float suspensionOffset = m_VehicleData.m_SuspensionRangeFront * 0.5f;
				if (!m_Wheels[i].m_FrontWheel)
				{
					suspensionOffset = m_VehicleData.m_SuspensionRangeRear * 0.5f;
				}
				if (m_Type == VehicleType.VT_Bike)
				{
					suspensionOffset = 0f;
				}
				if (!m_VehicleData.m_DisableWheelGraphicsVertialMovement)
				{
					Vector3 localPosition = m_Wheels[i].m_Joint.localPosition;
					// Places the wheel joint at the contact height: wheel radius plus the hit
					// point's height in the collider's frame, plus half the suspension range
					// except on bikes.
					m_Wheels[i].m_Joint.localPosition = up * jointDirection * (m_WheelRadius + collider.transform.InverseTransformPoint(hit.point).y + suspensionOffset);
					localPosition.y = m_Wheels[i].m_Joint.localPosition.y;
					m_Wheels[i].m_Joint.localPosition = localPosition;
					Vector3 currentJointPosition = m_Wheels[i].m_Joint.localPosition;
					Vector3 targetJointPosition = up * jointDirection * (m_WheelRadius + collider.transform.InverseTransformPoint(hit.point).y + suspensionOffset);
					float suspensionDelta = targetJointPosition.y - currentJointPosition.y;
					Vector3 suspensionPosition = m_Wheels[i].m_SuspensionJoint.localPosition;
					suspensionPosition.y = m_Wheels[i].m_SuspensionJointY + suspensionDelta;
					m_Wheels[i].m_SuspensionJoint.localPosition = suspensionPosition;
				}
				m_Wheels[i].m_WheelVel = m_RigidBody.GetPointVelocity(hit.point);
				m_Wheels[i].m_GroundSpeed = m_Wheels[i].m_WheelGraphic.InverseTransformDirection(m_Wheels[i].m_WheelVel);
				m_Wheels[i].m_LastGroundSpeedZ = m_Wheels[i].m_GroundSpeed.z;
				if (m_Skidmarks != null)
				{
					if (m_SkidmarkTime[i] < 0.02f && m_Wheels[i].m_LastSkidmark != -1)
					{
						m_SkidmarkTime[i] += Time.deltaTime;
						skidding = true;
					}
					else
					{
						float emitDeltaTime = ((m_SkidmarkTime[i] == 0f) ? Time.deltaTime : m_SkidmarkTime[i]);
						m_SkidmarkTime[i] = 0f;
						// Skid strength combines sideways slip above 2 m/s and, for drive wheels
						// under handbrake, 0.3 times wheel speed, scaled by load from 0 to 1. For
						// example, 8 m/s sideways at full load gives 0.6, which makes a mark
						// because lateral slip 6 is above 5.
						float handbrakeSlip = ((!m_Handbrake || !m_Wheels[i].m_DriveWheel) ? 0f : (m_Wheels[i].m_WheelVel.magnitude * 0.3f));
						float lateralSlip = Mathf.Abs(m_Wheels[i].m_GroundSpeed.x) - 2f;
						float loadFactor = Mathf.Clamp01(hit.force / collider.suspensionSpring.spring);
						float skidIntensity = (lateralSlip * 0.1f + handbrakeSlip) * loadFactor;
						if (m_NitroActive && skidIntensity < 0.3f * loadFactor)
						{
							skidIntensity = 0.3f * loadFactor;
						}
						if (skidIntensity > 0.3f && (lateralSlip > 5f || handbrakeSlip > 0f || m_NitroActive))
						{
							skidding = true;
							totalSlip += lateralSlip;
							Vector3 emitPosition = hit.point + m_RigidBody.velocity * emitDeltaTime;
							if (m_Wheels[i].m_LastSkidmark != -1)
							{
								float distance = (emitPosition - m_Wheels[i].m_LastEmitPosition).magnitude;
								// Fills gaps with marks spaced two wheel widths apart. For
								// example, 2.2 m at width 0.275 gives a 0.55 spacing and 4 - 1 = 3
								// fill marks.
								int gapMarks = (int)(distance / (m_WheelWidth * 2f)) - 1;
								Vector3 lastEmitPosition = m_Wheels[i].m_LastEmitPosition;
								Vector3 direction = (emitPosition - lastEmitPosition).normalized;
								for (int j = 0; j < gapMarks; j++)
								{
									lastEmitPosition += direction * (m_WheelWidth * 2f);
									m_Wheels[i].m_LastSkidmark = m_Skidmarks.AddSkidMark(lastEmitPosition, hit.normal, skidIntensity, m_Wheels[i].m_LastSkidmark, m_WheelWidth, m_Wheels[i].m_LastTerrainType);
								}
							}
							m_Wheels[i].m_LastSkidmark = m_Skidmarks.AddSkidMark(emitPosition, hit.normal, skidIntensity, m_Wheels[i].m_LastSkidmark, m_WheelWidth, m_Wheels[i].m_LastTerrainType);
							m_Wheels[i].m_LastEmitPosition = emitPosition;
							m_Wheels[i].m_LastEmitTime = Time.time;
						}
						else
						{
							m_Wheels[i].m_LastSkidmark = -1;
						}
					}
				}
			}
			else
			{
				float jointDirection = 1f;
				if (m_Type != VehicleType.VT_Bike && m_UseUnusualWheelJointSetup && i % 2 == 1)
				{
					jointDirection = -1f;
				}
				if (!m_VehicleData.m_DisableWheelGraphicsVertialMovement)
				{
					Vector3 jointPosition = m_Wheels[i].m_Joint.localPosition;
					jointPosition.y = m_Wheels[i].m_Joint.localPosition.y;
					m_Wheels[i].m_Joint.localPosition = jointPosition;
					Vector3 currentJointPosition = m_Wheels[i].m_Joint.localPosition;
					Vector3 targetJointPosition = Vector3.zero;
					if (m_Wheels[i].m_FrontWheel)
					{
						targetJointPosition = -Vector3.up * jointDirection * (m_VehicleData.m_SuspensionRangeFront * 0.5f);
						m_Wheels[i].m_WheelVel *= 0.9f;
					}
					else
					{
						targetJointPosition = -Vector3.up * jointDirection * (m_VehicleData.m_SuspensionRangeRear * 0.5f);
						m_Wheels[i].m_WheelVel *= 0.9f * (1f - m_Throttle);
					}
					float suspensionDelta = targetJointPosition.y - currentJointPosition.y;
					Vector3 suspensionPosition = m_Wheels[i].m_SuspensionJoint.localPosition;
					suspensionPosition.y = m_Wheels[i].m_SuspensionJointY + suspensionDelta;
					m_Wheels[i].m_SuspensionJoint.localPosition = suspensionPosition;
				}
				if (m_Skidmarks != null)
				{
					m_Wheels[i].m_LastSkidmark = -1;
				}
				// A non-drive wheel off the ground keeps spinning but slows by a factor of 1 -
				// deltaTime each frame.
				if (m_Wheels[i].m_LastGroundSpeedZ != 0f && !m_Wheels[i].m_DriveWheel)
				{
					float decay = 1f - Time.deltaTime;
					decay = Mathf.Clamp01(decay);
					m_Wheels[i].m_LastGroundSpeedZ *= decay;
				}
			}
			float steerValue = m_LastSteerValue;
			if (m_EnableMouseSteer && m_MouseSteering)
			{
				steerValue = m_Steer;
			}
			else
			{
				float steerStep = 0.5f * Time.deltaTime;
				if (m_Steer > m_LastSteerValue)
				{
					steerValue += steerStep;
				}
				else if (m_Steer < m_LastSteerValue)
				{
					steerValue -= steerStep;
				}
				steerValue = Mathf.Clamp(steerValue, -1f, 1f);
			}
			m_LastSteerValue = steerValue;
			if (m_VehicleData.m_DebugCombatMode && WeaponDeployed)
			{
				float strafeDirection = 1f;
				if (i % 2 == 1)
				{
					strafeDirection = -1f;
				}
				// Combat strafing turns wheels 90 degrees when stopped or 45 degrees under
				// throttle, mirrored when reversing and opposite on odd-index wheels.
				float strafeAngle = 90f;
				if (m_Throttle != 0f)
				{
					strafeAngle = 45f;
				}
				if (m_Throttle < 0f)
				{
					strafeAngle *= -1f;
				}
				m_Wheels[i].m_Joint.Rotate(Vector3.right * strafeDirection * (m_Strafe * strafeAngle));
				m_Wheels[i].m_Collider.steerAngle = strafeDirection * (m_Strafe * strafeAngle);
			}
			else if (m_Wheels[i].m_SteerWheel && m_Type != VehicleType.VT_Bike && m_Type != VehicleType.VT_Trike_1_x)
			{
				// Odd-index wheels rotate the other way, and rear steer wheels are inverted again
				// so they turn against the fronts.
				float steerDirection = 1f;
				if (i % 2 == 1)
				{
					steerDirection = -1f;
				}
				if (!m_Wheels[i].m_FrontWheel)
				{
					steerDirection *= -1f;
				}
				m_Wheels[i].m_Joint.Rotate(Vector3.right * steerDirection * steerValue * m_VehicleData.m_MaximumTurn);
			}
			if (m_Type == VehicleType.VT_Bike || m_Type == VehicleType.VT_Trike_1_x)
			{
				if (m_BikeHandleBarJoint != null && m_Wheels[i].m_SteerWheel)
				{
					float angle = 1f;
					angle *= steerValue * m_VehicleData.m_MaximumTurn;
					Quaternion steerRotation = Quaternion.AngleAxis(angle, Vector3.up);
					m_BikeHandleBarJoint.localRotation = m_InitalBikeHanldeBarRotation * steerRotation;
					m_Wheels[i].m_SuspensionJoint.localRotation = m_Wheels[i].m_InitialSuspensionJointRotation * steerRotation;
				}
			}
			if (!m_DoingStoppie || (!m_Handbrake && m_Wheels[i].m_DriveWheel) || !m_Wheels[i].m_DriveWheel)
			{
				if (localVelocity.magnitude > 1f)
				{
					// Adds ground speed over radius in degrees per second. For example, 10 m/s on
					// a 0.4 m wheel at 0.02 seconds per frame adds about 28.6 degrees.
					m_Wheels[i].m_CurrentRotation += m_Wheels[i].m_LastGroundSpeedZ / m_WheelRadius * Time.deltaTime * 57.29578f;
					MathUtils.WrapAngleDegreesSigned(m_Wheels[i].m_CurrentRotation);
				}
				float spinDirection = -1f;
				if (!m_UseUnusualWheelJointSetup && i % 2 == 1)
				{
					spinDirection = 1f;
				}
				else if (m_Type == VehicleType.VT_Bike)
				{
					spinDirection = 1f;
				}
				m_Wheels[i].m_Joint.Rotate(Vector3.up * spinDirection * m_Wheels[i].m_CurrentRotation);
			}
		}
		if (skidding || m_NitroActive)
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
			if (totalSlip != 0f)
			{
				// Skid volume is the average sideways slip times 0.1, from 0 to 1. For example, 12
				// over 4 wheels gives 0.3.
				totalSlip /= (float)m_Wheels.Length;
				float skidVolume = Mathf.Clamp01(totalSlip * 0.1f);
				if ((bool)m_VehicleAudio)
				{
					m_VehicleAudio.Skid(skidding, skidVolume);
				}
				if ((bool)m_OLDVehicleAudio)
				{
					m_OLDVehicleAudio.Skid(skidding, skidVolume);
				}
			}
			else if (!skidding)
			{
				if ((bool)m_VehicleAudio)
				{
					m_VehicleAudio.Skid(false, 0f);
				}
				if ((bool)m_OLDVehicleAudio)
				{
					m_OLDVehicleAudio.Skid(false, 0f);
				}
			}
		}
		else
		{
			if (m_TurningSkidEffectData[0].m_Data.m_Particle != null && m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission)
			{
				m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission = false;
			}
			if (m_TurningSkidEffectData[1].m_Data.m_Particle != null && m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission)
			{
				m_TurningSkidEffectData[1].m_Data.m_Particle.enableEmission = false;
			}
			if ((bool)m_VehicleAudio)
			{
				m_VehicleAudio.Skid(false, 0f);
			}
			if ((bool)m_OLDVehicleAudio)
			{
				m_OLDVehicleAudio.Skid(false, 0f);
			}
		}
	}

	/// <summary>
	/// Tilts the chassis joint to fake body roll and pitch from steering, acceleration, braking and
	/// the wheel height differences. It does nothing below 0.5 m/s forward speed or without a
	/// chassis joint.
	/// </summary>
	private void UpdateVehicleGraphics(Vector3 localVelocity)
	{
		if (!m_ChassisJoint || !(Mathf.Abs(localVelocity.z) >= 0.5f))
		{
			return;
		}
		float pitchShake = 0f;
		float rollShake = 0f;
		float frontHeight = 0f;
		float rearHeight = 0f;
		float leftHeight = 0f;
		float rightHeight = 0f;
		for (int i = 0; i < m_FrontWheelJoints.Count; i++)
		{
			frontHeight += m_FrontWheelJoints[i].localPosition.y;
			if (m_Type != VehicleType.VT_Bike)
			{
				if (i % 2 == 1)
				{
					rightHeight += m_FrontWheelJoints[i].localPosition.y;
				}
				else
				{
					leftHeight += m_FrontWheelJoints[i].localPosition.y;
				}
			}
		}
		for (int j = 0; j < m_RearWheelJoints.Count; j++)
		{
			rearHeight += m_RearWheelJoints[j].localPosition.y;
			if (m_Type != VehicleType.VT_Bike)
			{
				if (j % 2 == 1)
				{
					rightHeight += m_RearWheelJoints[j].localPosition.y;
				}
				else
				{
					leftHeight += m_RearWheelJoints[j].localPosition.y;
				}
			}
		}
		// Height differences between front and rear, and left and right, wheel joints become pitch
		// and roll shake. Bikes get no left-right split.
		pitchShake = m_VehicleData.m_MaxChassisShake * (frontHeight - rearHeight);
		rollShake = m_VehicleData.m_MaxChassisShake * (leftHeight - rightHeight);
		Vector3 localEulerAngles = m_ChassisJoint.localEulerAngles;
		float angle = localEulerAngles.z;
		float targetAngle = 0f;
		float angleDelta = 0f;
		float topSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1];
		float maxLean = m_VehicleData.m_MaxChassisLean;
		float minLean = m_VehicleData.m_MinChassisLean;
		if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0f)
		{
			topSpeed = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1];
			maxLean /= 3f;
			minLean /= 3f;
		}
		if (m_Type != VehicleType.VT_Bike)
		{
			if (angle > 180f)
			{
				angle -= 360f;
			}
			// Roll grows with speed between the minimum and maximum lean, times steer. For
			// example, lean max 6 at top speed 30 and speed 15 gives 3 degrees. Reverse uses a
			// third of the lean.
			targetAngle = m_Steer * Mathf.Clamp(maxLean / topSpeed * Mathf.Abs(localVelocity.z), minLean, maxLean);
			targetAngle += rollShake;
			angle = targetAngle;
			if (angle < 0f)
			{
				angle += 360f;
			}
			localEulerAngles.z = angle;
		}
		angle = localEulerAngles.x;
		if (angle > 180f)
		{
			angle -= 360f;
		}
		targetAngle = 0f;
		if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle > 0f && m_CurrentGear == 1)
		{
			// In first gear under forward throttle the nose lifts by up to the acceleration tilt,
			// most at standstill and none at first-gear speed.
			targetAngle = -1f * Mathf.Clamp(m_VehicleData.m_MaxAccelerationChassisTilt / m_VehicleData.m_ForwardSpeeds[0] * (m_VehicleData.m_ForwardSpeeds[0] - localVelocity.z), 0f, m_VehicleData.m_MaxAccelerationChassisTilt);
		}
		else if (!HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle != 0f)
		{
			float direction = Mathf.Sign(localVelocity.z);
			targetAngle = direction * Mathf.Clamp(m_VehicleData.m_MaxBrakingChassisTilt / topSpeed * Mathf.Abs(localVelocity.z), 0f, m_VehicleData.m_MaxBrakingChassisTilt);
		}
		else
		{
			targetAngle = 0f;
		}
		targetAngle += pitchShake;
		angleDelta = targetAngle - angle;
		// Pitch eases an eighth of the remaining gap per frame, and snaps once within 0.125
		// degrees.
		if (Mathf.Abs(angleDelta) > 0.125f)
		{
			angle += angleDelta * 0.125f;
		}
		else
		{
			angle = targetAngle;
		}
		if (angle < 0f)
		{
			angle += 360f;
		}
		localEulerAngles.x = angle;
		m_ChassisJoint.localEulerAngles = localEulerAngles;
	}

	/// <summary>
	/// Points the weapon's parent at the target's collider center, or 1 unit above it, when the
	/// current weapon can lock. Otherwise it aims 50 units beyond the screen center. Yaw and pitch
	/// are clamped to the allowed ranges.
	/// </summary>
	private void UpdateWeaponOrientation(int index)
	{
		Vector3 toTarget = Vector3.zero;
		if ((bool)m_WeaponTarget && (bool)m_WeaponControl.m_CurrentWeaponData && (m_WeaponControl.m_CurrentWeaponData.AllowSoftLock() || m_WeaponControl.m_CurrentWeaponData.AllowHardLock()))
		{
			Vector3 targetPosition = m_WeaponTarget.transform.position;
			if (m_WeaponTarget.collider != null)
			{
				targetPosition = m_WeaponTarget.collider.bounds.center;
			}
			else
			{
				targetPosition += Vector3.up * 1f;
			}
			toTarget = targetPosition - m_Weapons[index].m_Weapon.transform.parent.transform.position;
		}
		else
		{
			Vector3 screenCenter = m_CameraCar.camera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 50f));
			toTarget = screenCenter - m_Weapons[index].m_Weapon.transform.parent.transform.position;
		}
		Vector3 direction = toTarget.normalized;
		float verticalAngle = Vector3.Angle(direction, m_Parent.transform.up.normalized);
		direction.y = 0f;
		direction = direction.normalized;
		Vector3 forward = m_Parent.transform.forward;
		forward.y = 0f;
		float horizontalAngle = Vector3.Angle(direction, forward);
		// Vector3.Angle is unsigned, so the sign comes from which side of the vehicle's right axis
		// the target lies.
		float side = ((!(Vector3.Dot(direction, m_Parent.transform.right.normalized) > 0f)) ? (-1f) : 1f);
		horizontalAngle *= side;
		Vector3 rotation = Vector3.zero;
		rotation.y = Mathf.Clamp(horizontalAngle, 0f - m_VehicleData.m_WeaponHorizontalRotation, m_VehicleData.m_WeaponHorizontalRotation);
		// Angle from the vehicle's up axis minus 90 gives 0 for level aim and positive values
		// below level.
		verticalAngle -= 90f;
		if ((bool)m_WeaponControl && (bool)m_WeaponControl.m_CurrentWeaponData)
		{
			rotation.x = Mathf.Clamp(verticalAngle - m_WeaponControl.m_CurrentWeaponData.m_VerticalAngleData.m_Offset, 0f - m_WeaponControl.m_CurrentWeaponData.m_VerticalAngleData.m_Max, 0f - m_WeaponControl.m_CurrentWeaponData.m_VerticalAngleData.m_Min);
		}
		else
		{
			rotation.x = Mathf.Clamp(verticalAngle, 0f - m_VehicleData.m_WeaponRotationUp, m_VehicleData.m_WeaponRotationDown);
		}
		// Negative angles are wrapped into 0 to 360 before being written as Euler angles.
		if (rotation.x < 0f)
		{
			rotation.x += 360f;
		}
		if (rotation.y < 0f)
		{
			rotation.y += 360f;
		}
		m_Weapons[index].m_Weapon.transform.parent.transform.localEulerAngles = rotation;
	}

	/// <summary>
	/// Runs the deploy and retract state machine. Each weapon is handled in the loop, but state and
	/// timers change only at the last index, so every weapon gets the same step before the state
	/// moves on. A missing weapon or joint ends the loop.
	/// </summary>
	private void UpdateWeaponGraphics()
	{
		for (int i = 0; i < m_Weapons.Count; i++)
		{
			if (m_Weapons[i].m_Weapon == null || m_Weapons[i].m_WeaponAttachmentJoint == null)
			{
				break;
			}
			AnimationController animationController = m_Weapons[i].m_AnimationController;
			m_Weapons[i].m_Weapon.transform.parent.transform.position = m_Weapons[i].m_WeaponAttachmentJoint.position;
			if (m_WeaponSpawnTime != 0f && Time.time >= m_WeaponSpawnTime)
			{
				switch (m_WeaponsDeployed)
				{
				case WeaponDeployedState.Weapon_Deploying:
					// A retract queued during deploy starts the despawn timer and animations
					// instead of finishing the deploy.
					if (m_WeaponQueuedState == WeaponDeployedState.Weapon_Retracting)
					{
						if (i == m_Weapons.Count - 1)
						{
							m_WeaponsDeployed = WeaponDeployedState.Weapon_Retracting;
							m_WeaponQueuedState = WeaponDeployedState.Weapon_Retracting;
							m_WeaponSpawnTime = Time.time + m_VehicleAnimation[m_AnimationController.GetClipName("VehicleWeaponDespawn")].length;
						}
						m_Weapons[i].m_WeaponAnimation.Play(animationController.GetClipName("Despawn"), PlayMode.StopAll);
					}
					else
					{
						if (m_WeaponQueuedState != WeaponDeployedState.Weapon_Deploying)
						{
							Logger.Error(GameLog.PLAYER_VEHICLE, "Weapon was deploying and queue state was not an expected state, it was: " + m_WeaponQueuedState);
						}
						UpdateWeaponOrientation(i);
						if (i == m_Weapons.Count - 1)
						{
							m_WeaponSpawnTime = 0f;
							m_WeaponsDeployed = WeaponDeployedState.Weapon_Deployed;
							m_WeaponQueuedState = WeaponDeployedState.Weapon_Deployed;
							m_LastIdleExtraTime = Time.time + m_IdleExtraDelay + UnityEngine.Random.Range(0f, m_IdleExtraDelay);
							if ((bool)m_WeaponControl.m_CurrentWeaponData && m_WeaponControl.m_CurrentWeaponData.m_FireType == WeaponData.FireType.Single && m_FireAfterWeaponIsDeployed)
							{
								m_WeaponControl.ForceFireAfterAnimation();
							}
							m_FireAfterWeaponIsDeployed = false;
							if (m_VehicleData.m_DebugCombatMode)
							{
								AddSpeedModifier("CombatMode", m_VehicleData.m_DebugCombatSpeedModifier, 0f);
								m_DragMultiplier.x = m_DragMultiplier.z;
							}
						}
					}
					break;
				case WeaponDeployedState.Weapon_Hidden:
				case WeaponDeployedState.Weapon_Deployed:
					m_WeaponSpawnTime = 0f;
					Logger.Error(GameLog.PLAYER_VEHICLE, "Weapon is " + m_WeaponsDeployed + " timer just ran out.  We shouldn't have had one running.  Something screwed up.");
					break;
				case WeaponDeployedState.Weapon_Retracting:
					if (m_WeaponQueuedState == WeaponDeployedState.Weapon_Deploying)
					{
						m_VehicleAnimation.Play(m_AnimationController.GetClipName("VehicleWeaponSpawn"), PlayMode.StopAll);
						m_VehicleAnimation.PlayQueued(m_AnimationController.GetClipName("VehicleWeaponDeployed"));
						m_Weapons[i].m_Weapon.SetActive(true);
						m_Weapons[i].m_WeaponAnimation.Play(animationController.GetClipName("Spawn"), PlayMode.StopAll);
						m_Weapons[i].m_WeaponAnimation.PlayQueued(animationController.GetClipName("Idle"));
						if (i == m_Weapons.Count - 1)
						{
							// Deploy finishes after a quarter of the vehicle's spawn clip length,
							// not the full clip.
							m_WeaponSpawnTime = Time.time + m_VehicleAnimation[m_AnimationController.GetClipName("VehicleWeaponSpawn")].length * 0.25f;
							m_WeaponsDeployed = WeaponDeployedState.Weapon_Deploying;
							m_WeaponQueuedState = WeaponDeployedState.Weapon_Deploying;
						}
					}
					else
					{
						if (m_WeaponQueuedState != WeaponDeployedState.Weapon_Retracting)
						{
							Logger.Error(GameLog.PLAYER_VEHICLE, "Weapon was retracking and queue state was not an expected state, it was: " + m_WeaponQueuedState);
						}
						m_Weapons[i].m_Weapon.transform.parent.transform.localEulerAngles = Vector3.zero;
						m_Weapons[i].m_Weapon.SetActive(false);
						if (i == m_Weapons.Count - 1)
						{
							m_WeaponSpawnTime = 0f;
							m_WeaponsDeployed = WeaponDeployedState.Weapon_Hidden;
							m_WeaponQueuedState = WeaponDeployedState.Weapon_Hidden;
							if (m_VehicleData.m_DebugCombatMode)
							{
								RemoveSpeedModifier("CombatMode");
								m_DragMultiplier.x = m_InitialDragMultiplierX;
							}
						}
					}
					break;
				default:
					Logger.Error(GameLog.PLAYER_VEHICLE, "m_WeaponsDeployed is an unknown state: " + m_WeaponsDeployed);
					break;
				}
			}
			else if (m_WeaponsDeployed == WeaponDeployedState.Weapon_Deployed)
			{
				if (i == m_Weapons.Count - 1 && m_VehicleData.m_DebugCombatMode && m_DebugCombatModeRemainingTime > 0f)
				{
					m_DebugCombatModeRemainingTime -= Time.deltaTime;
					if (m_DebugCombatModeRemainingTime < 0f)
					{
						m_DebugCombatModeRemainingTime = 0f;
					}
				}
				if (!m_WeaponFiring && Time.time > m_LastIdleExtraTime)
				{
					m_Weapons[i].m_WeaponAnimation.Play(animationController.GetClipName("IdleExtra"), PlayMode.StopAll);
					m_Weapons[i].m_WeaponAnimation.PlayQueued(animationController.GetClipName("Idle"));
					if (i == m_Weapons.Count - 1)
					{
						float nextIdleDelay = m_IdleExtraDelay + UnityEngine.Random.Range(0f, m_IdleExtraDelay) + m_Weapons[i].m_WeaponAnimation[animationController.GetClipName("IdleExtra")].length;
						m_LastIdleExtraTime = Time.time + nextIdleDelay;
					}
				}
				UpdateWeaponOrientation(i);
			}
			else
			{
				if (i != m_Weapons.Count - 1 || !m_VehicleData.m_DebugCombatMode || !(m_DebugCombatModeRemainingTime < m_VehicleData.m_DebugCombatModeTime))
				{
					continue;
				}
				// Combat time refills at full time over the recharge time per second. For example,
				// 10 seconds over 20 restores 0.5 seconds per second, up to the maximum.
				m_DebugCombatModeRemainingTime += m_VehicleData.m_DebugCombatModeTime / m_VehicleData.m_DebugComatModeRechargeTime * Time.deltaTime;
				if (m_DebugCombatModeRemainingTime > m_VehicleData.m_DebugCombatModeTime)
				{
					m_DebugCombatModeRemainingTime = m_VehicleData.m_DebugCombatModeTime;
				}
			}
		}
	}

	/// <summary>
	/// Sets each light material's intensity from its option: brake lights at 3 times throttle when
	/// it opposes motion, headlights at 3 when moving and 1 when stopped, and flashing lights as
	/// the size of a sine wave and its complement.
	/// </summary>
	private void UpdateLights(Vector3 localVelocity)
	{
		for (int i = 0; i < m_Lights.Length; i++)
		{
			VehicleData.LightOptions lightOptions = VehicleData.LightOptions.HeadLights;
			if (i < m_VehicleData.m_LightOptions.Length)
			{
				lightOptions = m_VehicleData.m_LightOptions[i];
			}
			float intensity = 0f;
			switch (lightOptions)
			{
			case VehicleData.LightOptions.BrakeLights:
				if (!HaveTheSameSign(localVelocity.z, m_Throttle))
				{
					intensity = Mathf.Abs(m_Throttle) * 3f;
				}
				break;
			case VehicleData.LightOptions.HeadLights:
				if (Mathf.Abs(localVelocity.z) >= m_VehicleData.m_StopSpeed)
				{
					intensity = 3f;
				}
				else
				{
					intensity = 1f;
				}
				break;
			case VehicleData.LightOptions.FlashingLights:
				intensity = Mathf.Abs(3f * Mathf.Sin(Time.time * m_VehicleData.m_LightFlashRate));
				break;
			case VehicleData.LightOptions.AltFlashingLights:
				intensity = 3f - Mathf.Abs(3f * Mathf.Sin(Time.time * m_VehicleData.m_LightFlashRate));
				break;
			}
			m_Lights[i].SetFloat("_Intensity", intensity);
		}
	}

	/// <summary>
	/// Marks nitro active and queues old exhaust effects for fading. UpdateNitro spawns fresh ones
	/// on the next frame. Nothing happens without exhaust points.
	/// </summary>
	public void ActivateNitro()
	{
		if (m_NitroEffectData == null)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "Vehicle does not have any m_NitroEffectData. Check for exhaust points");
			return;
		}
		m_NitroActive = true;
		if ((bool)m_VehicleAudio)
		{
			m_VehicleAudio.Nitro();
		}
		if ((bool)m_OLDVehicleAudio)
		{
			m_OLDVehicleAudio.Nitro();
		}
		m_NitroStartTime = Time.time;
		for (int i = 0; i < m_NitroEffectData.Length; i++)
		{
			if ((bool)m_NitroEffectData[i].m_Effect && (bool)m_NitroEffectData[i].m_Particle)
			{
				m_NitroEffectData[i].m_Particle.enableEmission = false;
				m_NitroEffectData[i].m_Particle.Stop(true);
				m_EffectsToKill.Add(m_NitroEffectData[i]);
				m_NitroEffectData[i].m_Particle = null;
				m_NitroEffectData[i].m_Effect = null;
			}
		}
		m_NitroRecharging = false;
		m_CameraCar.m_IsNitroActive = true;
	}

	/// <summary>
	/// Spawns a nitro effect at every exhaust point that lacks one, while nitro is active and a
	/// nitro prefab is configured.
	/// </summary>
	private void UpdateNitro()
	{
		if (m_NitroActive)
		{
			BotData botData = m_PlayerInterface.GetBotData();
			if (!botData.m_VehicleData.m_NitroPrefab)
			{
				return;
			}
			for (int i = 0; i < m_NitroEffectData.Length; i++)
			{
				if (m_NitroEffectData[i].m_Effect == null)
				{
					m_NitroEffectData[i].m_Effect = UnityEngine.Object.Instantiate(botData.m_VehicleData.m_NitroPrefab, base.transform.position, Quaternion.identity) as GameObject;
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

	public void DeactivateNitro()
	{
		if (!m_NitroActive)
		{
			return;
		}
		// Cleared before RemoveSpeedModifier, which calls this method again and then returns at
		// the guard above.
		m_NitroActive = false;
		if ((bool)m_VehicleAudio)
		{
			m_VehicleAudio.EndNitro();
		}
		if ((bool)m_OLDVehicleAudio)
		{
			m_OLDVehicleAudio.EndNitro();
		}
		if (m_NetPlayer == null)
		{
			RemoveSpeedModifier("nitro");
		}
		if (!m_UnlimitedNitro)
		{
			// Adds the burst's length to usage. For example, started at 10 and ended at 13 adds 3
			// seconds.
			m_LastNitroUseTimeStamp = Time.time;
			m_NitroTimeUsed += m_LastNitroUseTimeStamp - m_NitroStartTime;
		}
		for (int i = 0; i < m_NitroEffectData.Length; i++)
		{
			if ((bool)m_NitroEffectData[i].m_Effect && (bool)m_NitroEffectData[i].m_Particle)
			{
				m_NitroEffectData[i].m_Particle.enableEmission = false;
				m_NitroEffectData[i].m_Particle.Stop(true);
				m_EffectsToKill.Add(m_NitroEffectData[i]);
				m_NitroEffectData[i].m_Particle = null;
				m_NitroEffectData[i].m_Effect = null;
			}
		}
		m_CameraCar.m_IsNitroActive = false;
		m_timeUsedLastFrame = 0f;
		m_NitroRecharging = true;
		// Deploys slot 3 weapons right after nitro when requested, with a network player present,
		// and reports it.
		if ((bool)m_NetPlayer && m_ActivateWeaponAfterNitro)
		{
			WeaponDeployed = true;
			m_WeaponControl.m_RequestedWeaponIndex = 3;
			m_WeaponControl.m_RequestedModuleIndex = 0;
			m_NetPlayer.VehicleWeaponDeployed(true);
			m_ActivateWeaponAfterNitro = false;
		}
	}

	/// <summary>
	/// Emits exhaust smoke at low speed and switches wheel skid particles by speed. It also
	/// destroys queued effects once their particles are gone.
	/// </summary>
	private void UpdateVFX(Vector3 localVelocity)
	{
		float speed = Mathf.Abs(localVelocity.z);
		float topSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1];
		if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0f)
		{
			topSpeed = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1];
		}
		// Speed as a fraction of top speed for the current direction. Smoke only appears while
		// that fraction is under 0.4 and speed is at least the stop speed.
		float speedRatio = 1f / topSpeed * speed;
		float idleFactor = 1f - speedRatio;
		if ((bool)m_ExhaustSmoke && m_ExhaustPoints.Count > 0)
		{
			for (int i = 0; i < m_ExhaustPoints.Count; i++)
			{
				if (m_ExhaustData[i].m_Time < 0.02f && m_ExhaustData[i].m_LastPosition.sqrMagnitude > 0f)
				{
					m_ExhaustData[i].m_Time += Time.deltaTime;
					continue;
				}
				m_ExhaustData[i].m_Time = 0f;
				if (idleFactor > 0.6f && speed >= m_VehicleData.m_StopSpeed)
				{
					Vector3 smokeVelocity = m_Parent.transform.TransformDirection(m_ExhaustSmoke.localVelocity) + m_ExhaustSmoke.worldVelocity;
					if (m_ExhaustData[i].m_LastPosition.sqrMagnitude > 0f)
					{
						float emissionRate = UnityEngine.Random.Range(m_ExhaustSmoke.minEmission, m_ExhaustSmoke.maxEmission);
						float lastEmitCount = m_ExhaustData[i].m_LastTime * emissionRate;
						float currentEmitCount = Time.time * emissionRate;
						// Emits particles at the rate's whole-number steps between the last time
						// and now, placed along the exhaust's path. For example, at rate 50 from
						// 1.00 to 1.03 seconds the counts are 50 and 51.5, so the loop emits at
						// 50, 51 and 52.
						int emitCount = Mathf.CeilToInt(currentEmitCount) - Mathf.CeilToInt(lastEmitCount);
						int firstEmit = Mathf.CeilToInt(lastEmitCount);
						for (int j = 0; j <= emitCount; j++)
						{
							float t = Mathf.InverseLerp(lastEmitCount, currentEmitCount, firstEmit + j);
							m_ExhaustSmoke.Emit(Vector3.Lerp(m_ExhaustData[i].m_LastPosition, m_ExhaustPoints[i].transform.position, t) + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), smokeVelocity + localVelocity * 0.05f, UnityEngine.Random.Range(m_ExhaustSmoke.minSize, m_ExhaustSmoke.maxSize) * Mathf.Clamp(speed * 0.1f, 0.5f, 1f), UnityEngine.Random.Range(m_ExhaustSmoke.minEnergy, m_ExhaustSmoke.maxEnergy), Color.white);
						}
					}
					else
					{
						m_ExhaustSmoke.Emit(m_ExhaustPoints[i].transform.position + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), smokeVelocity + localVelocity * 0.05f, UnityEngine.Random.Range(m_ExhaustSmoke.minSize, m_ExhaustSmoke.maxSize) * Mathf.Clamp(speed * 0.1f, 0.5f, 1f), UnityEngine.Random.Range(m_ExhaustSmoke.minEnergy, m_ExhaustSmoke.maxEnergy), Color.white);
					}
					m_ExhaustData[i].m_LastPosition = m_ExhaustPoints[i].transform.position;
					m_ExhaustData[i].m_LastTime = Time.time;
				}
				else
				{
					m_ExhaustData[i].m_LastPosition = Vector3.zero;
				}
			}
		}
		// Skid particles stop when slow unless the turning skid is emitting. Above that, stopped
		// particles restart with start speed scaled by the speed fraction.
		if (speed <= m_VehicleData.m_StopSpeed || speedRatio < 0.2f)
		{
			for (int k = 0; k < m_Wheels.Length; k++)
			{
				if ((bool)m_Wheels[k].m_SkidEffectData.m_Data.m_Particle && m_Wheels[k].m_SkidEffectData.m_Data.m_Particle.enableEmission && (!m_TurningSkidEffectData[0].m_Data.m_Particle || !m_TurningSkidEffectData[0].m_Data.m_Particle.enableEmission))
				{
					m_Wheels[k].m_SkidEffectData.m_Data.m_Particle.enableEmission = false;
				}
			}
		}
		else
		{
			for (int l = 0; l < m_Wheels.Length; l++)
			{
				if ((bool)m_Wheels[l].m_SkidEffectData.m_Data.m_Particle && !m_Wheels[l].m_SkidEffectData.m_Data.m_Particle.enableEmission)
				{
					m_Wheels[l].m_SkidEffectData.m_Data.m_Particle.enableEmission = true;
					m_Wheels[l].m_SkidEffectData.m_Data.m_Particle.startSpeed = m_Wheels[l].m_SkidEffectData.m_MaxStartSpeed * speedRatio;
				}
			}
		}
		for (int index = m_EffectsToKill.Count - 1; index >= 0; index--)
		{
			if (m_EffectsToKill[index].m_Particle.particleCount == 0)
			{
				m_EffectsToKill[index].m_Particle.Stop(true);
				UnityEngine.Object.Destroy(m_EffectsToKill[index].m_Effect);
				m_EffectsToKill.RemoveAt(index);
			}
		}
	}

	/// <summary>
	/// Picks the gear from speed. With forward speeds {10,20,30}, 15 m/s gives gear 2, and 25 m/s
	/// would give 3 but is capped to 2, so forward gears run 1 to length - 1. Below the stop speed
	/// the gear is the throttle's sign, or 0.
	/// </summary>
	private void UpdateGear(Vector3 localVelocity)
	{
		m_CurrentGear = 0;
		if (Mathf.Abs(localVelocity.z) < m_VehicleData.m_StopSpeed)
		{
			if (m_Throttle != 0f)
			{
				m_CurrentGear = (int)Mathf.Sign(m_Throttle);
			}
		}
		else if (localVelocity.z > 0f)
		{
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
			m_CurrentGear = -1;
			for (int j = 0; j < m_VehicleData.m_ReverseSpeeds.Length - 1; j++)
			{
				if (0f - localVelocity.z >= m_VehicleData.m_ReverseSpeeds[j])
				{
					m_CurrentGear = -(j + 2);
				}
			}
			if (-m_CurrentGear > m_VehicleData.m_ReverseSpeeds.Length - 1)
			{
				m_CurrentGear = -(m_VehicleData.m_ReverseSpeeds.Length - 1);
			}
		}
	}

	/// <summary>
	/// Applies drag scaled by mass and deltaTime. In the air it is quadratic against the velocity.
	/// On the ground it is quadratic per local axis with lateral grip rules, and the sliding rules
	/// apply while the handbrake keeps lateral drag reduced.
	/// </summary>
	private void UpdateDrag(Vector3 localVelocity)
	{
		if (localVelocity != Vector3.zero)
		{
			if (m_IsAirborne)
			{
				float speed = localVelocity.magnitude;
				Vector3 velocity = m_RigidBody.velocity;
				Vector3 drag = -Vector3.Normalize(velocity) * speed * speed;
				Vector3 airDrag = default(Vector3);
				airDrag = new Vector3();
				airDrag.x = drag.x * m_DragMultiplier.z * 0.15f;
				airDrag.z = drag.z * m_DragMultiplier.z * 0.15f;
				// Vertical air drag applies only above 20 m/s, so normal jumps fall under plain
				// gravity.
				if (speed < 20f)
				{
					airDrag.y = 0f;
				}
				else
				{
					airDrag.y = drag.y * m_DragMultiplier.y;
				}
				m_RigidBody.AddForce(airDrag * m_RigidBody.mass * Time.deltaTime);
			}
			else
			{
				Vector3 dragBase = new Vector3((0f - localVelocity.x) * Mathf.Abs(localVelocity.x), (0f - localVelocity.y) * Mathf.Abs(localVelocity.y), (0f - localVelocity.z) * Mathf.Abs(localVelocity.z));
				Vector3 groundDrag = Vector3.Scale(m_DragMultiplier, dragBase);
				float topSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1];
				if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0f)
				{
					topSpeed = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1];
				}
				if (m_InitialDragMultiplierX > m_DragMultiplier.x)
				{
					// While the handbrake has lowered lateral drag, sideways drag falls as speed
					// rises and forward drag grows with how closely motion follows the heading,
					// which lets the rear slide.
					groundDrag.x /= localVelocity.magnitude / (topSpeed / (1f + 2f * m_HandbrakeXDragFactor));
					groundDrag.z *= 1f + Mathf.Abs(Vector3.Dot(m_RigidBody.velocity.normalized, m_Parent.transform.forward));
					groundDrag += m_RigidBody.velocity * Mathf.Clamp01(m_RigidBody.velocity.magnitude / topSpeed);
				}
				else if (localVelocity.magnitude > 0f)
				{
					groundDrag.x *= topSpeed / localVelocity.magnitude;
				}
				// Below 5 m/s sideways without the handbrake, lateral drag becomes linear, so
				// small sideways drift is removed firmly.
				if (Mathf.Abs(localVelocity.x) < 5f && !m_Handbrake)
				{
					groundDrag.x = (0f - localVelocity.x) * m_DragMultiplier.x;
				}
				if (float.IsNaN(groundDrag.x) || float.IsNaN(groundDrag.y) || float.IsNaN(groundDrag.z))
				{
					Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::UpdateDrag drag values are NAN.");
					return;
				}
				Vector3 force = m_Parent.transform.TransformDirection(groundDrag) * m_RigidBody.mass * Time.deltaTime;
				m_RigidBody.AddForce(force);
			}
		}
	}

	/// <summary>
	/// Lowers friction curve values as sideways speed rises. With max 2, min 1 and 1.2 m/s
	/// sideways, the extremum becomes 2 - 1.44 = 0.56, clamped to 1. Also updates terrain stiffness
	/// and rear skid particles, then applies rolling friction.
	/// </summary>
	private void UpdateFriction(Vector3 localVelocity)
	{
		float lateralSpeedSquared = localVelocity.x * localVelocity.x;
		m_ForwardsWfc.extremumValue = Mathf.Clamp(m_VehicleData.m_ForwardWheelFriction.m_FWFExtremumValueMax - lateralSpeedSquared, m_VehicleData.m_ForwardWheelFriction.m_FWFExtremumValueMin, m_VehicleData.m_ForwardWheelFriction.m_FWFExtremumValueMax);
		m_ForwardsWfc.asymptoteValue = Mathf.Clamp(m_VehicleData.m_ForwardWheelFriction.m_FWFAsymptoteValueMax - lateralSpeedSquared / 2f, m_VehicleData.m_ForwardWheelFriction.m_FWFAsymptoteValueMin, m_VehicleData.m_ForwardWheelFriction.m_FWFAsymptoteValueMax);
		m_SidewaysWfc.extremumValue = Mathf.Clamp(m_VehicleData.m_SidewaysWheelFriction.m_SWFExtremumValueMax - lateralSpeedSquared, m_VehicleData.m_SidewaysWheelFriction.m_SWFExtremumValueMin, m_VehicleData.m_SidewaysWheelFriction.m_SWFExtremumValueMax);
		m_SidewaysWfc.asymptoteValue = Mathf.Clamp(m_VehicleData.m_SidewaysWheelFriction.m_SWFAsymptoteValueMax - lateralSpeedSquared / 2f, m_VehicleData.m_SidewaysWheelFriction.m_SWFAsymptoteValueMin, m_VehicleData.m_SidewaysWheelFriction.m_SWFAsymptoteValueMax);
		for (int i = 0; i < m_Wheels.Length; i++)
		{
			WheelFrictionCurve forwardFriction = default(WheelFrictionCurve);
			WheelFrictionCurve sidewaysFriction = default(WheelFrictionCurve);
			forwardFriction = m_ForwardsWfc;
			sidewaysFriction = m_SidewaysWfc;
			// During the enable blend, stiffness comes only from the blender, so terrain
			// adjustments are ignored until it completes.
			if (m_BlendWheelStiffness)
			{
				forwardFriction.stiffness = m_WheelStiffnessBlender.m_CurrentVal;
				sidewaysFriction.stiffness = m_WheelStiffnessBlender.m_CurrentVal;
			}
			else
			{
				forwardFriction.stiffness += m_ForwardStiffnessModifier * m_VehicleData.m_TerrainFrictionAllowanceModifier;
				sidewaysFriction.stiffness += m_SidewaysStiffnessModifier * m_VehicleData.m_TerrainFrictionAllowanceModifier;
			}
			if ((bool)m_CurrentSurfaceType && (bool)m_TerrainFrictionManager)
			{
				TerrainSurfaceType currentSurface = m_CurrentSurfaceType.GetCurrentSurface(m_Wheels[i].m_Collider.transform.position);
				if (currentSurface != m_Wheels[i].m_LastTerrainType)
				{
					m_ForwardStiffnessModifier = m_TerrainFrictionManager.GetForwardsStiffnessAdjust(currentSurface);
					m_SidewaysStiffnessModifier = m_TerrainFrictionManager.GetSidewaysStiffnessAdjust(currentSurface);
					m_Wheels[i].m_LastTerrainType = currentSurface;
					// Only rear wheels carry surface skid particles: bikes use the middle anchor,
					// and other layouts use left for even and right for odd indices.
					if (!m_Wheels[i].m_FrontWheel && m_Skidmarks != null)
					{
						SkidmarkManager.SkidParticleType skidParticleType = SkidmarkManager.SkidParticleType.Middle;
						Transform parent = m_SkidMiddle;
						if (m_Type != VehicleType.VT_Bike)
						{
							if (i % 2 == 0)
							{
								skidParticleType = SkidmarkManager.SkidParticleType.Left;
								parent = m_SkidLeft;
							}
							else
							{
								skidParticleType = SkidmarkManager.SkidParticleType.Right;
								parent = m_SkidRight;
							}
						}
						GameObject particleSystemPrefab = m_Skidmarks.GetParticleSystemPrefab(currentSurface, skidParticleType);
						bool createEffect = true;
						if (particleSystemPrefab != null && parent != null)
						{
							if (particleSystemPrefab == m_Wheels[i].m_SkidEffectData.m_EffectGameObject)
							{
								createEffect = false;
							}
						}
						else
						{
							createEffect = false;
						}
						bool wasEmitting = false;
						if ((bool)m_Wheels[i].m_SkidEffectData.m_Data.m_Effect && (bool)m_Wheels[i].m_SkidEffectData.m_Data.m_Particle)
						{
							wasEmitting = m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission;
							if (wasEmitting)
							{
								m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.enableEmission = false;
								m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.Stop(true);
							}
							m_EffectsToKill.Add(m_Wheels[i].m_SkidEffectData.m_Data);
							m_Wheels[i].m_SkidEffectData.m_Data.m_Particle = null;
							m_Wheels[i].m_SkidEffectData.m_Data.m_Effect = null;
						}
						if (createEffect)
						{
							m_Wheels[i].m_SkidEffectData.m_EffectGameObject = particleSystemPrefab;
							m_Wheels[i].m_SkidEffectData.m_Data.m_Effect = UnityEngine.Object.Instantiate(particleSystemPrefab, base.transform.position, Quaternion.identity) as GameObject;
							m_Wheels[i].m_SkidEffectData.m_Data.m_Effect.transform.parent = parent;
							m_Wheels[i].m_SkidEffectData.m_Data.m_Effect.transform.localPosition = Vector3.zero;
							m_Wheels[i].m_SkidEffectData.m_Data.m_Effect.transform.localRotation = Quaternion.identity;
							m_Wheels[i].m_SkidEffectData.m_Data.m_Particle = (ParticleSystem)m_Wheels[i].m_SkidEffectData.m_Data.m_Effect.GetComponentInChildren(typeof(ParticleSystem));
							if (m_Wheels[i].m_SkidEffectData.m_Data.m_Particle != null)
							{
								m_Wheels[i].m_SkidEffectData.m_MaxStartSpeed = m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.startSpeed;
								m_Wheels[i].m_SkidEffectData.m_Data.m_Particle.Play(true);
								if (wasEmitting)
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
							if (wasEmitting)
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
			m_Wheels[i].m_Collider.sidewaysFriction = sidewaysFriction;
			m_Wheels[i].m_Collider.forwardFriction = forwardFriction;
		}
		if (m_VehicleData.m_DebugCombatMode && WeaponDeployed)
		{
			// In combat mode with no input or engine power left, velocity bleeds by the rolling
			// friction fraction and stops below the stop speed.
			if (m_Throttle == 0f && m_Strafe == 0f && m_CurrentEnginePower <= 0f && m_CurrentStrafeEnginePower <= 0f && m_WheelsOnGround > 0 && m_RigidBody != null)
			{
				m_RigidBody.velocity -= m_RigidBody.velocity * m_VehicleData.m_RollingFriction;
				if (m_RigidBody.velocity.magnitude < m_VehicleData.m_StopSpeed)
				{
					m_RigidBody.velocity = Vector3.zero;
				}
			}
		}
		else if (m_Throttle == 0f && m_CurrentEnginePower <= 0f && !m_IsAirborne && !m_KnockedBack && m_RigidBody != null)
		{
			// Coasting on flat ground, when not rolled more than about 0.2 on the right axis,
			// bleeds all velocity and stops the body below the stop speed. Otherwise only the
			// world z component is reduced, so gravity still carries the vehicle down slopes.
			if (!IsVehicleOnSlope())
			{
				if (base.transform.right.y <= 0.2)
				{
					m_RigidBody.velocity -= m_RigidBody.velocity * m_VehicleData.m_RollingFriction;
					if (m_RigidBody.velocity.magnitude < m_VehicleData.m_StopSpeed)
					{
						m_RigidBody.velocity = Vector3.zero;
						m_RigidBody.angularVelocity = Vector3.zero;
					}
					return;
				}
			}
			Vector3 velocity = m_RigidBody.velocity;
			velocity.z -= velocity.z * m_VehicleData.m_RollingFriction;
			m_RigidBody.velocity = velocity;
		}
	}

	/// <summary>
	/// Raises or lowers engine power depending on whether throttle agrees with the direction of
	/// motion, then clamps it to the current gear's band. Braking against motion builds power at
	/// the brake factor.
	/// </summary>
	private void CalculateEnginePower(Vector3 localVelocity)
	{
		bool reversing = false;
		// With no throttle, slow and handbraked, velocity drops to a quarter each step and then to
		// zero.
		if (m_Throttle == 0f && Mathf.Abs(localVelocity.z) <= 2f && m_Handbrake)
		{
			m_RigidBody.velocity *= 0.25f;
			if (m_RigidBody.velocity.magnitude < m_VehicleData.m_StopSpeed)
			{
				m_RigidBody.velocity = Vector3.zero;
			}
		}
		else if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle > 0f)
		{
			if (m_ForwardEngineForceValues[m_ForwardEngineForceValues.Length - 1] == 0f)
			{
				m_CurrentEnginePower = 0f;
			}
			else
			{
				// Normalized power is twice the current power over the top gear's force. The power
				// curve then gives fast growth from zero and slower growth near the top.
				float normPower = m_CurrentEnginePower / m_ForwardEngineForceValues[m_ForwardEngineForceValues.Length - 1] * 2f;
				m_CurrentEnginePower += Time.deltaTime * m_VehicleData.m_EnginePowerFactor * EvaluateNormPower(normPower);
			}
		}
		else if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0f)
		{
			if (m_ReverseEngineForceValues[m_ReverseEngineForceValues.Length - 1] == 0f)
			{
				m_CurrentEnginePower = 0f;
			}
			else
			{
				float normPower = m_CurrentEnginePower / m_ReverseEngineForceValues[m_ReverseEngineForceValues.Length - 1] * 2f;
				m_CurrentEnginePower += Time.deltaTime * m_VehicleData.m_EnginePowerFactor * EvaluateNormPower(normPower);
			}
			reversing = true;
		}
		else if (!HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle > 0f)
		{
			if (m_ReverseEngineForceValues[m_ReverseEngineForceValues.Length - 1] == 0f)
			{
				m_CurrentEnginePower = 0f;
			}
			else
			{
				float normPower = m_CurrentEnginePower / m_ReverseEngineForceValues[m_ReverseEngineForceValues.Length - 1] * 2f;
				m_CurrentEnginePower += Time.deltaTime * m_VehicleData.m_EngineBrakePowerFactor * EvaluateNormPower(normPower);
			}
			reversing = true;
		}
		else if (!HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0f)
		{
			if (m_ForwardEngineForceValues[m_ForwardEngineForceValues.Length - 1] == 0f)
			{
				m_CurrentEnginePower = 0f;
			}
			else
			{
				float normPower = m_CurrentEnginePower / m_ForwardEngineForceValues[m_ForwardEngineForceValues.Length - 1] * 2f;
				m_CurrentEnginePower += Time.deltaTime * m_VehicleData.m_EngineBrakePowerFactor * EvaluateNormPower(normPower);
			}
		}
		else
		{
			m_CurrentEnginePower -= Time.deltaTime * m_VehicleData.m_EngineBrakePowerFactor;
		}
		if (reversing || m_CurrentGear < 0)
		{
			int gear = Mathf.Abs(m_CurrentGear);
			if (gear == 0)
			{
				gear = 1;
			}
			if (gear == 1)
			{
				// First gear is capped at 1.1 times its table entry. A near-vertical body gets no
				// power and its velocity halved, and a slope scales the cap unless nitro is on.
				float maxPower = m_ReverseEngineForceValues[0] * 1.1f;
				if (IsVehicleVertical(true))
				{
					maxPower = 0f;
					m_RigidBody.velocity = m_RigidBody.velocity * 0.5f;
				}
				else if (IsVehicleOnSlope(true) && !m_NitroActive)
				{
					maxPower *= m_VehicleData.m_SlopeEnginePowerModifier;
				}
				m_CurrentEnginePower = Mathf.Clamp(m_CurrentEnginePower, 0f, maxPower);
			}
			else
			{
				// Higher gears keep power between the previous and current table entries. For
				// example, gear 2 with {300,600} stays between 300 and 600.
				m_CurrentEnginePower = Mathf.Clamp(m_CurrentEnginePower, m_ReverseEngineForceValues[gear - 2], m_ReverseEngineForceValues[gear - 1]);
			}
		}
		else
		{
			int gear = Mathf.Abs(m_CurrentGear);
			if (gear == 0)
			{
				gear = 1;
			}
			if (gear == 1)
			{
				float maxPower = m_ForwardEngineForceValues[0] * 1.1f;
				if (IsVehicleVertical())
				{
					maxPower = 0f;
					m_RigidBody.velocity = m_RigidBody.velocity * 0.5f;
				}
				else if (IsVehicleOnSlope() && !m_NitroActive)
				{
					maxPower *= m_VehicleData.m_SlopeEnginePowerModifier;
				}
				m_CurrentEnginePower = Mathf.Clamp(m_CurrentEnginePower, 0f, maxPower);
			}
			else
			{
				m_CurrentEnginePower = Mathf.Clamp(m_CurrentEnginePower, m_ForwardEngineForceValues[gear - 2], m_ForwardEngineForceValues[gear - 1]);
			}
		}
		if (m_VehicleData.m_DebugCombatMode && WeaponDeployed)
		{
			if (HaveTheSameSign(localVelocity.x, m_Strafe) && m_Strafe != 0f)
			{
				float normPower = m_CurrentStrafeEnginePower / m_ForwardEngineForceValues[m_ForwardEngineForceValues.Length - 1] * 2f;
				m_CurrentStrafeEnginePower += Time.deltaTime * m_VehicleData.m_EnginePowerFactor * EvaluateNormPower(normPower);
			}
			else if (!HaveTheSameSign(localVelocity.x, m_Strafe) && m_Strafe != 0f)
			{
				float normPower = m_CurrentStrafeEnginePower / m_ForwardEngineForceValues[m_ForwardEngineForceValues.Length - 1] * 2f;
				m_CurrentStrafeEnginePower += Time.deltaTime * m_VehicleData.m_EngineBrakePowerFactor * EvaluateNormPower(normPower);
			}
			else
			{
				m_CurrentStrafeEnginePower -= Time.deltaTime * m_VehicleData.m_EngineBrakePowerFactor;
			}
			// Strafe power uses a gear picked from sideways speed against the forward speed table,
			// with the same clamps as forward driving.
			int strafeGear = 1;
			float lateralSpeed = Mathf.Abs(localVelocity.x);
			for (int i = 0; i < m_VehicleData.m_ForwardSpeeds.Length - 1; i++)
			{
				if (lateralSpeed >= m_VehicleData.m_ForwardSpeeds[i])
				{
					strafeGear = i + 2;
				}
			}
			if (strafeGear > m_VehicleData.m_ForwardSpeeds.Length - 1)
			{
				strafeGear = m_VehicleData.m_ForwardSpeeds.Length - 1;
			}
			if (strafeGear == 1)
			{
				m_CurrentStrafeEnginePower = Mathf.Clamp(m_CurrentStrafeEnginePower, 0f, m_ForwardEngineForceValues[0] * 1.1f);
			}
			else
			{
				m_CurrentStrafeEnginePower = Mathf.Clamp(m_CurrentStrafeEnginePower, m_ForwardEngineForceValues[strafeGear - 2], m_ForwardEngineForceValues[strafeGear - 1]);
			}
		}
	}

	/// <summary>
	/// Counts grounded wheels and drive wheels for this step, advances the steer blend, and sets
	/// whether steering has grip.
	/// </summary>
	private void CalculateState()
	{
		m_DriveWheelsOnGround = 0f;
		m_WheelsOnGround = 0;
		for (int i = 0; i < m_Wheels.Length; i++)
		{
			if (m_Wheels[i].m_Collider.isGrounded)
			{
				m_Wheels[i].m_OffGroundTime = 0f;
			}
			else
			{
				m_Wheels[i].m_OffGroundTime += Time.deltaTime;
			}
			// A wheel counts as grounded only if it touched down this step, since any air time
			// makes the timer positive.
			if (m_Wheels[i].m_OffGroundTime <= 0f)
			{
				if (m_Wheels[i].m_DriveWheel)
				{
					m_DriveWheelsOnGround += 1f;
				}
				m_WheelsOnGround++;
			}
		}
		m_SteerBlend = Mathf.Min(m_SteerBlend + Time.deltaTime * 4f, 1f);
		m_CanSteer = !m_IsAirborne;
	}

	/// <summary>
	/// Pushes the body along its forward axis from engine and brake power, and adds sideways strafe
	/// force in combat mode. Nothing is applied when no drive wheel touches the ground.
	/// </summary>
	private void ApplyThrottle(Vector3 localVelocity)
	{
		if (!(m_DriveWheelsOnGround > 0f))
		{
			return;
		}
		float drivePower = 0f;
		float brakePower = 0f;
		float lateralPower = 0f;
		if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle != 0f)
		{
			if (!m_Handbrake)
			{
				drivePower = Mathf.Sign(m_Throttle) * m_CurrentEnginePower * m_RigidBody.mass;
			}
			else if (m_Type == VehicleType.VT_Bike && m_DoingStoppie)
			{
				brakePower = Mathf.Sign(0f - m_Throttle) * m_CurrentEnginePower * m_RigidBody.mass;
			}
			if (!m_VehicleData.m_DebugCombatMode || !WeaponDeployed)
			{
				float lateralSpeed = Mathf.Abs(localVelocity.x);
				float forwardSpeed = Mathf.Abs(localVelocity.z);
				if (lateralSpeed > 1f && m_Steer != 0f && forwardSpeed > 1f)
				{
					// When sliding while steering, extra forward force grows with the slide. For
					// example, 3 m/s sideways at 10 m/s forward gives 0.6 before the lateral
					// friction factor.
					float lateralFactor = 1f / Mathf.Abs(localVelocity.z) * lateralSpeed * 2f;
					lateralFactor *= m_VehicleData.m_LateralFrictionFactor;
					lateralPower = Mathf.Sign(m_Throttle) * lateralFactor * m_CurrentEnginePower * m_RigidBody.mass;
				}
			}
		}
		else
		{
			if (m_CurrentEnginePower == 0f && m_Throttle != 0f)
			{
				// Seeds engine power at 1 so that braking or a direction change does not stay
				// stuck at zero power.
				m_CurrentEnginePower = 1f;
			}
			float brakeDirection = Mathf.Sign(m_Throttle);
			if (m_Throttle == 0f)
			{
				brakeDirection = 0f - Mathf.Sign(localVelocity.z);
			}
			else if (m_Throttle > 0f)
			{
				drivePower = 1.15f * (m_CurrentEnginePower * m_RigidBody.mass);
			}
			else if (m_Throttle < 0f)
			{
				drivePower = -1f * (m_CurrentEnginePower * m_RigidBody.mass);
			}
			brakePower = brakeDirection * m_VehicleData.m_EngineBrakePowerFactor * m_RigidBody.mass;
			// Below 1 m/s, brake force shrinks with speed so it eases to a stop instead of pushing
			// backwards.
			if (Mathf.Abs(localVelocity.z) < 1f)
			{
				brakePower *= Mathf.Abs(localVelocity.z);
			}
		}
		// Scaled by the grounded fraction of drive wheels. For example, 1 of 2 gives half force.
		Vector3 force = m_Parent.transform.forward * Time.deltaTime * (drivePower + brakePower + lateralPower) * (m_DriveWheelsOnGround / m_DriveWheelCount);
		m_RigidBody.AddForce(force);
		if (!m_VehicleData.m_DebugCombatMode || !WeaponDeployed)
		{
			return;
		}
		if (HaveTheSameSign(localVelocity.x, m_Strafe) && m_Strafe != 0f)
		{
			if (!m_Handbrake)
			{
				drivePower = Mathf.Sign(m_Strafe) * m_CurrentStrafeEnginePower * m_RigidBody.mass;
			}
			else if (m_Type == VehicleType.VT_Bike && m_DoingStoppie)
			{
				brakePower = Mathf.Sign(0f - m_Strafe) * m_CurrentStrafeEnginePower * m_RigidBody.mass;
			}
		}
		else
		{
			if (m_CurrentStrafeEnginePower == 0f && m_Strafe != 0f)
			{
				m_CurrentStrafeEnginePower = 1f;
			}
			float strafeBrakeDirection = Mathf.Sign(m_Strafe);
			if (m_Strafe == 0f)
			{
				strafeBrakeDirection = 0f - Mathf.Sign(localVelocity.x);
			}
			brakePower = strafeBrakeDirection * (m_CurrentStrafeEnginePower * (1.5f + m_VehicleData.m_RollingFriction)) * m_RigidBody.mass;
		}
		// Strafe force is applied at the center of mass horizontally, but at the body's height, to
		// limit roll.
		Vector3 position = m_CenterOfMass.position;
		position.y = m_RigidBody.transform.position.y;
		m_RigidBody.AddForceAtPosition(m_Parent.transform.right * Time.deltaTime * (drivePower + brakePower + lateralPower) * (m_DriveWheelsOnGround / m_DriveWheelCount), position);
	}

	/// <summary>
	/// Turns the vehicle through Locomotion from steer, speed and direction. While the handbrake
	/// phase lasts on the ground, it adds a spin about the steering axle. In combat mode, yaw
	/// simply follows the camera.
	/// </summary>
	private void ApplySteering(Vector3 localVelocity)
	{
		if (m_VehicleData.m_DebugCombatMode && WeaponDeployed)
		{
			Vector3 localEulerAngles = m_RigidBody.transform.localEulerAngles;
			localEulerAngles.y = m_CameraCar.CurrentAngle;
			m_RigidBody.transform.localEulerAngles = localEulerAngles;
			return;
		}
		bool reversing = false;
		if ((HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0f) || (m_Throttle == 0f && Mathf.Sign(localVelocity.z) == -1f))
		{
			reversing = true;
		}
		float steerFactor = 1f;
		if (!m_CanSteer)
		{
			steerFactor = m_VehicleData.m_InAirSteerFactor;
		}
		float skidMultiplier = 1f;
		if (m_CanSteer && !reversing && Mathf.Abs(localVelocity.x) > 1f && m_Steer != 0f && (!m_VehicleData.m_DebugCombatMode || !WeaponDeployed))
		{
			skidMultiplier = m_VehicleData.m_SkidSteerAngleMultiplier;
		}
		float maxTurn = m_VehicleData.m_MaximumTurn;
		if (!OptionsManager.GetIsVehicleControlMouse())
		{
			// With keyboard control, maximum steering angle drops to a quarter above half top
			// speed.
			float halfTopSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1] * 0.5f;
			if (m_RigidBody.velocity.magnitude > halfTopSpeed)
			{
				maxTurn *= 0.25f;
			}
		}
		// Radius shrinks with steer angle. For example, full steer at 30 degrees gives 3 / sin 60,
		// about 3.46, and no steer gives 3.
		float turnRadius = 3f / Mathf.Sin((90f - m_Steer * maxTurn) * ((float)Math.PI / 180f));
		float turnRate = EvaluateSpeedToTurn(m_RigidBody.velocity.magnitude, reversing, skidMultiplier);
		if (m_NitroActive)
		{
			turnRate *= 0.75f;
		}
		// Turn rate in radians per second is forward speed over radius, limited to a tenth of the
		// speed-based turn limit, then turned into degrees for this frame.
		float angle = Mathf.Clamp(localVelocity.z / turnRadius, (0f - turnRate) / 10f, turnRate / 10f);
		if (m_Type == VehicleType.VT_Bike)
		{
			float leanSteer = m_CurrentLean * m_Steer;
			// A bike turns only when upright or leaning into the turn (lean and steer of opposite
			// sign), or when reversing.
			if (leanSteer <= 0f || reversing)
			{
				m_Locomotion.RotateAroundBike(m_TurnPoint.localPosition, turnRadius * (m_Steer * steerFactor), angle * 57.29578f * Time.deltaTime * (m_Steer * steerFactor * m_SteerBlend));
			}
		}
		else
		{
			m_Locomotion.RotateAround(m_TurnPoint.localPosition, turnRadius * (m_Steer * steerFactor), angle * 57.29578f * Time.deltaTime * (m_Steer * steerFactor * m_SteerBlend));
		}
		if (!m_CanSteer || !(m_InitialDragMultiplierX > m_DragMultiplier.x))
		{
			return;
		}
		float spinDirection = Mathf.Sign(m_Steer);
		if (m_Steer == 0f)
		{
			// With no steer, spin follows the current yaw rate, or a random direction when that
			// rate is below 1.
			spinDirection = ((m_RigidBody.angularVelocity.y < 1f) ? UnityEngine.Random.Range(-1f, 1f) : m_RigidBody.angularVelocity.y);
		}
		float topSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1];
		if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0f)
		{
			topSpeed = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1];
		}
		Vector3 pivot;
		if (m_VehicleData.m_SteerOption == VehicleData.SteerTypes.RearWheel)
		{
			pivot = ((m_Type != VehicleType.VT_Bike && m_Type != VehicleType.VT_Trike_x_1) ? ((m_RearWheels[0].localPosition + m_RearWheels[1].localPosition) * 0.5f) : m_RearWheels[0].localPosition);
		}
		else if (m_VehicleData.m_SteerOption == VehicleData.SteerTypes.FrontWheel)
		{
			pivot = ((m_Type != VehicleType.VT_Bike && m_Type != VehicleType.VT_Trike_x_1) ? ((m_FrontWheels[0].localPosition + m_FrontWheels[1].localPosition) * 0.5f) : m_FrontWheels[0].localPosition);
		}
		else
		{
			pivot = Vector3.zero;
		}
		// Spin peaks at half top speed. For example, with top speed 30 at 15 m/s, it is 15 * 0.5 *
		// 2 = 15 degrees per second.
		m_Locomotion.RotateAround(pivot, 0f, m_RigidBody.velocity.magnitude * Mathf.Clamp01(1f - m_RigidBody.velocity.magnitude / topSpeed) * spinDirection * Time.deltaTime * 2f);
	}

	/// <summary>
	/// Sets bike lean from steer and speed, avoids leaning into nearby walls, holds stoppie pose,
	/// and tips the nose when only the non-drive wheel touches the ground.
	/// </summary>
	private void BikeBalance(Vector3 localVelocity)
	{
		if (m_Type != VehicleType.VT_Bike)
		{
			return;
		}
		Vector3 localEulerAngles = m_RigidBody.transform.localEulerAngles;
		float targetLean = 0f;
		bool canLean = true;
		float speedFactor = 1f;
		if (m_VehicleData.m_ForwardSpeeds.Length <= 2)
		{
			float topSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1];
			if (localVelocity.z < topSpeed * 0.25f)
			{
				// With a two-speed table, lean fades in below a quarter of top speed. For example,
				// top speed 40 at 5 m/s gives 0.5, then (0.5 - 0.1) / 0.9, about 0.44.
				speedFactor = localVelocity.z / (topSpeed * 0.25f);
				speedFactor = Mathf.Clamp01((speedFactor - 0.1f) / 0.9f);
			}
		}
		else if (m_CurrentGear <= 1)
		{
			canLean = false;
		}
		if (Mathf.Abs(m_CurrentLean) < 5f)
		{
			Vector3 rayOrigin = m_RigidBody.position;
			rayOrigin.y += 1f;
			Vector3 right = base.gameObject.transform.right;
			// Casts 2 m toward the steer side from 1 m above the body, ignoring player layers. A
			// hit blocks leaning while the bike is nearly upright.
			int mask = ~(LayerUtils.AutobotPlayersBit | LayerUtils.DecepticonPlayersBit);
			if (Physics.Raycast(rayOrigin, right * Mathf.Sign(m_Steer), 2f, mask))
			{
				canLean = false;
			}
		}
		if (canLean)
		{
			targetLean = MathUtils.WrapAngleDegreesSigned(m_Steer * m_SteerBlend * speedFactor * (0f - m_VehicleData.m_MaxChassisLean));
		}
		float leanRate = 40f;
		m_CurrentLean = Mathf.MoveTowardsAngle(m_CurrentLean, targetLean, Time.fixedDeltaTime * leanRate);
		localEulerAngles.z = m_CurrentLean;
		if (m_DoingStoppie)
		{
			if (localEulerAngles.x < 180f && localEulerAngles.x > 60f)
			{
				localEulerAngles.x = 60f;
			}
			localEulerAngles.y = m_StoppieAngle;
		}
		if (m_DriveWheelsOnGround == 0f && m_WheelsOnGround == 1 && !m_DoingStoppie)
		{
			localEulerAngles.x--;
		}
		m_RigidBody.transform.localEulerAngles = localEulerAngles;
	}

	/// <summary>
	/// While airborne, limits pitch and roll to about 20 degrees and damps spin. After 30 seconds
	/// it lets camera pitch tip the nose, and otherwise drifts toward the random tilt. On the
	/// ground it records the camera pitch as the baseline.
	/// </summary>
	private void InAirControl(Vector3 localVelocity)
	{
		if (m_IsAirborne)
		{
			Vector3 localEulerAngles = m_RigidBody.transform.localEulerAngles;
			float pitch = localEulerAngles.x;
			float roll = localEulerAngles.z;
			float cameraPitch = m_CameraCar.CurrentPitch;
			if (pitch > 180f)
			{
				pitch -= 360f;
			}
			if (roll > 180f)
			{
				roll -= 360f;
			}
			if (cameraPitch > 180f)
			{
				cameraPitch -= 360f;
			}
			bool clamped = false;
			if (Time.time > m_ActivatedTime + 30f)
			{
				if (m_LastCameraPitch == 1000f)
				{
					m_LastCameraPitch = cameraPitch;
				}
				if (Mathf.Abs(m_LastCameraPitch - cameraPitch) > 0.125f)
				{
					float targetPitch = 0f;
					if (cameraPitch > m_LastCameraPitch)
					{
						// Maps camera movement to a share of its remaining range, times 20
						// degrees. For example, from -10 toward a max of 30, moving to 10 gives 20
						// / 40 = 0.5 and a target of 10.
						float pitchFactor = 1f / (m_CameraCar.m_VehicleMaxCameraXAngle - m_LastCameraPitch);
						pitchFactor *= cameraPitch - m_LastCameraPitch;
						targetPitch = 20f * pitchFactor;
					}
					else if (cameraPitch < m_LastCameraPitch)
					{
						float pitchFactor = 1f / (m_LastCameraPitch - m_CameraCar.m_VehicleMinCameraXAngle);
						pitchFactor *= m_LastCameraPitch - cameraPitch;
						targetPitch = -20f * pitchFactor;
					}
					float pitchDelta = targetPitch - pitch;
					pitch += pitchDelta * 0.125f;
					clamped = true;
				}
			}
			// Values past 20 degrees are pulled back to 19, so the next step is inside the limit.
			if (pitch > 20f)
			{
				clamped = true;
				pitch = 19f;
			}
			else if (pitch < -20f)
			{
				clamped = true;
				pitch = -19f;
			}
			if (roll > 20f)
			{
				clamped = true;
				roll = 19f;
			}
			else if (roll < -20f)
			{
				clamped = true;
				roll = -19f;
			}
			if (pitch < 0f)
			{
				pitch += 360f;
			}
			if (roll < 0f)
			{
				roll += 360f;
			}
			// Angular velocity is cut by 20 percent each physics step while airborne.
			m_RigidBody.angularVelocity *= 0.8f;
			float tiltRate = 15f;
			if (clamped)
			{
				localEulerAngles.x = pitch;
				if (m_Type != VehicleType.VT_Bike)
				{
					localEulerAngles.z = roll;
				}
			}
			else
			{
				localEulerAngles.x = Mathf.MoveTowardsAngle(localEulerAngles.x, m_InAirTiltOffset, Time.fixedDeltaTime * tiltRate);
			}
			if (m_Type != VehicleType.VT_Bike)
			{
				localEulerAngles.z = Mathf.MoveTowardsAngle(localEulerAngles.z, m_InAirTiltOffset, Time.fixedDeltaTime * tiltRate);
			}
			if (!float.IsNaN(localEulerAngles.x) && !float.IsInfinity(localEulerAngles.x) && !float.IsNaN(localEulerAngles.z) && !float.IsInfinity(localEulerAngles.z))
			{
				m_RigidBody.transform.localEulerAngles = localEulerAngles;
			}
			return;
		}
		m_LastCameraPitch = m_CameraCar.CurrentPitch;
		if (m_LastCameraPitch > 180f)
		{
			m_LastCameraPitch -= 360f;
		}
	}

	/// <summary>
	/// Adds downward force at the center of mass, scaled by mass and the vehicle's gravity factor.
	/// Bikes always get it, and other vehicles only in the air with a positive factor.
	/// </summary>
	private void ApplyAdditionalGravity()
	{
		if ((m_IsAirborne && m_VehicleData.m_AdditionalGravityFactor > 0f) || m_Type == VehicleType.VT_Bike)
		{
			Vector3 position = m_CenterOfMass.position;
			Vector3 force = Vector3.down * m_RigidBody.mass * m_VehicleData.m_AdditionalGravityFactor * Time.deltaTime;
			m_RigidBody.AddForceAtPosition(force, position);
		}
	}

	private float ConvertMilesPerHourToMetersPerSecond(float milesPerHour)
	{
		return milesPerHour * 0.44704f;
	}

	private float ConvertMetersPerSecondToMilesPerHour(float metersPerSecond)
	{
		return metersPerSecond * 2.2369363f;
	}

	/// <summary>
	/// Mathf.Sign returns 1 for 0, so a zero value counts as positive. Zero throttle while moving
	/// forward counts as the same sign.
	/// </summary>
	private bool HaveTheSameSign(float first, float second)
	{
		if (Mathf.Sign(first) == Mathf.Sign(second))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turn limit falls linearly from maximum at standstill to minimum at half top speed, and stays
	/// at minimum above it. For example, min 10, max 40, half top 15 at 5 m/s gives 10 + (2/3) * 30
	/// = 30.
	/// </summary>
	private float EvaluateSpeedToTurn(float speed, bool reversing, float multiplier)
	{
		float halfTopSpeed = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1] * 0.5f;
		if (reversing)
		{
			halfTopSpeed = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1] * 0.5f;
		}
		if (speed > halfTopSpeed)
		{
			return m_VehicleData.m_MinimumTurn * multiplier;
		}
		float factor = 1f - speed / halfTopSpeed;
		return (m_VehicleData.m_MinimumTurn + factor * (m_VehicleData.m_MaximumTurn - m_VehicleData.m_MinimumTurn)) * multiplier;
	}

	/// <summary>
	/// Power gain factor: 10 at zero down to 1 at normalized power 1, then 0.1 at 2. Above about
	/// 2.11 it turns negative and power falls.
	/// </summary>
	private float EvaluateNormPower(float normPower)
	{
		if (normPower < 1f)
		{
			return 10f - normPower * 9f;
		}
		return 1.9f - normPower * 0.9f;
	}

	private void WheelieKick(bool left)
	{
		if (!m_VehicleData.m_EnableStunts || m_WheelsOnGround != m_Wheels.Length)
		{
			return;
		}
		Vector3 position = m_CenterOfMass.position;
		if (m_Type != VehicleType.VT_Bike)
		{
			if (left)
			{
				position += m_RigidBody.transform.right * (0f - m_VehicleData.m_WheelieOffsetValue);
			}
			else
			{
				position += m_RigidBody.transform.right * m_VehicleData.m_WheelieOffsetValue;
			}
		}
		else
		{
			position += m_RigidBody.transform.forward * m_VehicleData.m_WheelieOffsetValue;
		}
		Vector3 force = m_RigidBody.transform.up * m_RigidBody.mass * m_VehicleData.m_WheelieForceFactor;
		m_RigidBody.AddForceAtPosition(force, position);
	}

	/// <summary>
	/// Lifts the bike's rear by pushing up behind the center of mass and locks its yaw. It runs
	/// only with stunts enabled, all wheels grounded, above first gear and with steer under 0.2.
	/// </summary>
	private void StoppieKick()
	{
		if (!m_VehicleData.m_EnableStunts || m_WheelsOnGround != m_Wheels.Length || m_Type != VehicleType.VT_Bike || m_CurrentGear <= 1 || Mathf.Abs(m_Steer) > 0.2f)
		{
			return;
		}
		Vector3 position = m_CenterOfMass.position;
		position -= m_RigidBody.transform.forward * m_VehicleData.m_StoppieOffsetValue;
		Vector3 force = m_RigidBody.transform.up * m_RigidBody.mass * m_VehicleData.m_WheelieForceFactor;
		m_RigidBody.AddForceAtPosition(force, position);
		m_DoingStoppie = true;
		Vector3 localEulerAngles = m_RigidBody.transform.localEulerAngles;
		m_StoppieAngle = localEulerAngles.y;
	}

	/// <summary>
	/// Draws debug lines where stunt forces would act: left and right wheelie points for cars,
	/// front and stoppie points for bikes.
	/// </summary>
	private void DrawStuntInfo()
	{
		if (!m_VehicleData.m_DrawStuntDebug)
		{
			return;
		}
		Vector3 position = m_CenterOfMass.position;
		if (m_Type != VehicleType.VT_Bike)
		{
			position += m_RigidBody.transform.right * (0f - m_VehicleData.m_WheelieOffsetValue);
			Debug.DrawLine(position, position + m_RigidBody.transform.up * 10f, Color.red);
			position = m_CenterOfMass.position;
			position += m_RigidBody.transform.right * m_VehicleData.m_WheelieOffsetValue;
			Debug.DrawLine(position, position + m_RigidBody.transform.up * 10f, Color.green);
		}
		else
		{
			position += m_RigidBody.transform.forward * m_VehicleData.m_WheelieOffsetValue;
			Debug.DrawLine(position, position + m_RigidBody.transform.up * 10f, Color.red);
			position = m_CenterOfMass.position;
			position -= m_RigidBody.transform.forward * m_VehicleData.m_StoppieOffsetValue;
			Debug.DrawLine(position, position + m_RigidBody.transform.up * 10f, Color.green);
		}
	}

	private void ActivateHandbrakeKickout()
	{
		if (!m_IsAirborne)
		{
			// Sideways kick against the steer. For example, mass 1000, factor 5, full throttle and
			// steer 0.5 give -2500 along the right axis, with no vertical part, at the rear
			// suspension's z.
			m_HandbrakeKickoutForce = m_RigidBody.mass * (m_VehicleData.m_HandbrakeForceFactor * m_Throttle * (0f - m_Steer));
			Vector3 force = m_RigidBody.transform.right * m_HandbrakeKickoutForce;
			force.y = 0f;
			Vector3 position = m_CenterOfMass.position;
			position.z = m_RearSuspensionJoints[0].position.z;
			m_RigidBody.AddForceAtPosition(force, position, ForceMode.Force);
		}
	}

	private void UpdateHandbrakeKickout()
	{
		if (!m_IsAirborne)
		{
			// Lerp with t = deltaTime removes that fraction each frame, about 2 percent at 0.02
			// seconds.
			m_HandbrakeKickoutForce = Mathf.Lerp(m_HandbrakeKickoutForce, 0f, 1f * Time.deltaTime);
			Vector3 force = m_RigidBody.transform.right * m_HandbrakeKickoutForce;
			Vector3 position = m_CenterOfMass.position;
			position.z = m_RearSuspensionJoints[0].position.z;
			m_RigidBody.AddForceAtPosition(force, position, ForceMode.Force);
		}
	}

	/// <summary>
	/// Applies an instant acceleration and pauses coasting friction for 3 seconds so the push
	/// carries.
	/// </summary>
	public void ApplyKnockback(Vector3 force)
	{
		m_KnockedBack = true;
		m_KnockBackStartTime = Time.time;
		m_RigidBody.AddForce(force, ForceMode.Acceleration);
	}

	private void UpdateKnockback()
	{
		if (m_KnockedBack && m_KnockBackStartTime + 3f < Time.time)
		{
			m_KnockedBack = false;
		}
	}

	/// <summary>
	/// Plays the rider lean animation for the steer side and sets layer 2's blend weight to the
	/// absolute steer, using the smoothed value near center so it eases back.
	/// </summary>
	private void UpdateBikeRider()
	{
		if (m_Type != VehicleType.VT_Bike || !(m_BikeRiderObject != null) || !m_AnimationController.HasAnim("RiderLeanLeft") || !m_AnimationController.HasAnim("RiderLeanRight"))
		{
			return;
		}
		if (m_Steer > 0.05f)
		{
			m_AnimationController.PlayAnim("RiderLeanRight");
		}
		else if (m_Steer < -0.05f)
		{
			m_AnimationController.PlayAnim("RiderLeanLeft");
		}
		float valToBlend = m_Steer;
		if (Mathf.Abs(m_Steer) < 0.1f)
		{
			valToBlend = m_LastSteerValue;
		}
		m_AnimationController.BlendAnimOnLayer(2, Mathf.Abs(valToBlend));
	}

	public float Throttle
	{
		get
		{
			return m_Throttle;
		}
		set
		{
			m_Throttle = value;
			m_Throttle = Mathf.Clamp(m_Throttle, -1f, 1f);
		}
	}

	public float Steer
	{
		get
		{
			return m_Steer;
		}
		set
		{
			m_Steer = value;
			m_Steer = Mathf.Clamp(m_Steer, -1f, 1f);
		}
	}

	/// <summary>
	/// Changes are applied only on a transition. Engaging lowers lateral drag and tries a stoppie
	/// and a kickout. Releasing starts the drag recovery timer.
	/// </summary>
	public bool Handbrake
	{
		get
		{
			return m_Handbrake;
		}
		set
		{
			if (value && !m_Handbrake)
			{
				m_Handbrake = value;
				m_DragMultiplier.x = m_InitialDragMultiplierX * m_HandbrakeXDragFactor;
				StoppieKick();
				ActivateHandbrakeKickout();
			}
			else if (!value && m_Handbrake)
			{
				m_Handbrake = value;
				m_HandbrakeTimer = Time.time + m_HandbrakeTime;
			}
		}
	}

	/// <summary>
	/// Changes only while weapons are fully deployed, and otherwise keeps the current value.
	/// </summary>
	public bool WeaponFiring
	{
		get
		{
			return m_WeaponFiring;
		}
		set
		{
			if (value && WeaponDeployed)
			{
				m_WeaponFiring = true;
			}
			else if (!value && WeaponDeployed)
			{
				m_WeaponFiring = false;
			}
		}
	}

	/// <summary>
	/// Restarts each weapon's fire clip and plays the vehicle fire clip when one exists.
	/// </summary>
	public void PlayWeaponFireAnims()
	{
		if (m_Weapons != null)
		{
			for (int i = 0; i < m_Weapons.Count; i++)
			{
				m_Weapons[i].m_WeaponAnimation.Stop(m_Weapons[i].m_AnimationController.GetClipName("Fire"));
				m_Weapons[i].m_WeaponAnimation.Play(m_Weapons[i].m_AnimationController.GetClipName("Fire"), PlayMode.StopAll);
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

	/// <summary>
	/// Setting true starts the spawn, or queues a deploy during retract. Setting false starts the
	/// despawn, or queues a retract during deploy. With no weapons it forces hidden.
	/// </summary>
	public bool WeaponDeployed
	{
		get
		{
			return m_WeaponsDeployed == WeaponDeployedState.Weapon_Deployed;
		}
		set
		{
			if (m_Weapons == null || m_Weapons.Count == 0)
			{
				Logger.Error(GameLog.PLAYER_VEHICLE, "Cannot set weapon state as no weapon has been setup.");
				m_WeaponsDeployed = WeaponDeployedState.Weapon_Hidden;
				if (m_VehicleData.m_DebugCombatMode)
				{
					m_CameraCar.m_DebugVehicleCombatMode = false;
				}
				return;
			}
			if (value)
			{
				if (m_VehicleData.m_DebugCombatMode)
				{
					m_CameraCar.m_DebugVehicleCombatMode = true;
				}
				switch (m_WeaponsDeployed)
				{
				case WeaponDeployedState.Weapon_Hidden:
					m_WeaponsDeployed = WeaponDeployedState.Weapon_Deploying;
					m_WeaponQueuedState = WeaponDeployedState.Weapon_Deploying;
					// Deploy completes after a quarter of the spawn clip. Retract waits for the
					// full despawn clip.
					m_WeaponSpawnTime = Time.time + m_VehicleAnimation[m_AnimationController.GetClipName("VehicleWeaponSpawn")].length * 0.25f;
					m_VehicleAnimation.Play(m_AnimationController.GetClipName("VehicleWeaponSpawn"), PlayMode.StopAll);
					m_VehicleAnimation.PlayQueued(m_AnimationController.GetClipName("VehicleWeaponDeployed"));
					for (int i = 0; i < m_Weapons.Count; i++)
					{
						if (!(m_Weapons[i].m_Weapon == null) && !(m_Weapons[i].m_WeaponAttachmentJoint == null))
						{
							AnimationController animationController = m_Weapons[i].m_AnimationController;
							m_Weapons[i].m_Weapon.SetActive(true);
							m_Weapons[i].m_WeaponAnimation.Play(animationController.GetClipName("Spawn"), PlayMode.StopAll);
							m_Weapons[i].m_WeaponAnimation.PlayQueued(animationController.GetClipName("Idle"));
						}
					}
					if (m_WeaponControl.WeaponNamesForAudio != null)
					{
						AudioManager.PostEvent(m_WeaponControl.AudioEventNameConfigAsset, "Weapons/", m_WeaponControl.WeaponNamesForAudio, "/Arm", base.gameObject);
					}
					m_WeaponFiring = false;
					m_CameraCar.m_IsWeaponDeployed = true;
					break;
				case WeaponDeployedState.Weapon_Deploying:
					break;
				case WeaponDeployedState.Weapon_Retracting:
					m_WeaponQueuedState = WeaponDeployedState.Weapon_Deploying;
					break;
				}
				return;
			}
			switch (m_WeaponsDeployed)
			{
			case WeaponDeployedState.Weapon_Deployed:
				m_WeaponsDeployed = WeaponDeployedState.Weapon_Retracting;
				m_WeaponQueuedState = WeaponDeployedState.Weapon_Retracting;
				m_WeaponSpawnTime = Time.time + m_VehicleAnimation[m_AnimationController.GetClipName("VehicleWeaponDespawn")].length;
				m_VehicleAnimation.Play(m_AnimationController.GetClipName("VehicleWeaponDespawn"), PlayMode.StopAll);
				m_VehicleAnimation.PlayQueued(m_AnimationController.GetClipName("VehicleIdle"));
				if (m_WeaponControl.WeaponNamesForAudio != null)
				{
					AudioManager.PostEvent(m_WeaponControl.AudioEventNameConfigAsset, "Weapons/", m_WeaponControl.WeaponNamesForAudio, "/Disarm", base.gameObject);
				}
				for (int j = 0; j < m_Weapons.Count; j++)
				{
					if (!(m_Weapons[j].m_Weapon == null) && !(m_Weapons[j].m_WeaponAttachmentJoint == null))
					{
						m_Weapons[j].m_WeaponAnimation.Play(m_Weapons[j].m_AnimationController.GetClipName("Despawn"), PlayMode.StopAll);
					}
				}
				m_WeaponFiring = false;
				m_CameraCar.m_IsWeaponDeployed = false;
				break;
			case WeaponDeployedState.Weapon_Retracting:
				break;
			case WeaponDeployedState.Weapon_Deploying:
				m_WeaponQueuedState = WeaponDeployedState.Weapon_Retracting;
				m_VehicleAnimation.Play(m_AnimationController.GetClipName("VehicleWeaponDespawn"), PlayMode.StopAll);
				m_VehicleAnimation.PlayQueued(m_AnimationController.GetClipName("VehicleIdle"));
				break;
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

	public float GetTopSpeed(Vector3 localVelocity)
	{
		float result = m_VehicleData.m_ForwardSpeeds[m_VehicleData.m_ForwardSpeeds.Length - 1];
		if (HaveTheSameSign(localVelocity.z, m_Throttle) && m_Throttle < 0f)
		{
			result = m_VehicleData.m_ReverseSpeeds[m_VehicleData.m_ReverseSpeeds.Length - 1];
		}
		return result;
	}

	public int CurrentGear => m_CurrentGear;

	public int GetNumberOfGears(bool forward = true)
	{
		if (forward)
		{
			return m_VehicleData.m_ForwardSpeeds.Length - 1;
		}
		return m_VehicleData.m_ReverseSpeeds.Length - 1;
	}

	/// <summary>
	/// Returns the speed for a gear number, or 0 when out of range. With forward speeds {10,20,30},
	/// gear 1 gives 10, gear 3 gives 30 and gear 4 gives 0. Reverse gear -n reads entry n-1 and
	/// needs n below the array length.
	/// </summary>
	public float GetGearSpeed(int gear)
	{
		if (gear > 0)
		{
			if (gear <= m_VehicleData.m_ForwardSpeeds.Length)
			{
				return m_VehicleData.m_ForwardSpeeds[gear - 1];
			}
		}
		else if (gear < 0 && -gear < m_VehicleData.m_ReverseSpeeds.Length)
		{
			return m_VehicleData.m_ReverseSpeeds[-gear - 1];
		}
		return 0f;
	}

	/// <summary>
	/// A forward y of 0.5 or more is a climb of 30 degrees or more. Downhill counts too when asked.
	/// </summary>
	public bool IsVehicleOnSlope(bool includeDownhill = false)
	{
		if (base.transform.forward.y >= 0.5f || (includeDownhill && base.transform.forward.y <= -0.5f))
		{
			return true;
		}
		return false;
	}

	public bool IsVehicleVertical(bool includeDownhill = false)
	{
		if (base.transform.forward.y >= m_VehicleData.m_VerticleSlopeThreshold || (includeDownhill && base.transform.forward.y <= 0f - m_VehicleData.m_VerticleSlopeThreshold))
		{
			return true;
		}
		return false;
	}

	public void Horn()
	{
		if ((bool)m_VehicleAudio)
		{
			m_VehicleAudio.Horn();
		}
		if ((bool)m_OLDVehicleAudio)
		{
			m_OLDVehicleAudio.Horn();
		}
	}

	/// <summary>
	/// Pushes up with 500 times mass in default force mode, and only when every wheel is grounded.
	/// </summary>
	public void Jump()
	{
		if (m_WheelsOnGround == m_Wheels.Length)
		{
			m_RigidBody.AddForce(m_Parent.transform.up * m_RigidBody.mass * 500f);
		}
	}

	/// <summary>
	/// Requests a burst lasting the remaining capacity. For example, 5 seconds at modifier 1 with 2
	/// used gives 3 seconds. A negative remainder is ignored by AddSpeedModifier.
	/// </summary>
	public void Nitro()
	{
		AddSpeedModifier("nitro", m_VehicleData.m_NitroBoostMultiplier, m_NitroStatTime * m_VehicleData.m_NitroStatModifier - m_NitroTimeUsed);
	}

	public Vector3 WeaponTargetA(int index)
	{
		if (m_Weapons == null)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::WeaponTargetA called with no weapons setup on: " + base.gameObject);
			return Vector3.zero;
		}
		if (index >= m_Weapons.Count)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::WeaponTargetA called with nIndex: " + index + " greater than count: " + m_Weapons.Count);
			return Vector3.zero;
		}
		return m_Weapons[index].m_WeaponTargetA.transform.position;
	}

	public Vector3 WeaponTargetB(int index)
	{
		if (m_Weapons == null)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::WeaponTargetB called with no weapons setup on: " + base.gameObject);
			return Vector3.zero;
		}
		if (index >= m_Weapons.Count)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::WeaponTargetB called with nIndex: " + index + " greater than count: " + m_Weapons.Count);
			return Vector3.zero;
		}
		return m_Weapons[index].m_WeaponTargetB.transform.position;
	}

	public int WeaponCount
	{
		get
		{
			if (m_Weapons == null)
			{
				return 0;
			}
			return m_Weapons.Count;
		}
	}

	public GameObject GameObjectWeaponTargetB(int index)
	{
		if (m_Weapons == null)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::GameObjectWeaponTargetB called with no weapons setup on: " + base.gameObject);
			return null;
		}
		if (index >= m_Weapons.Count)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::GameObjectWeaponTargetB called with nIndex: " + index + " greater than count: " + m_Weapons.Count);
			return null;
		}
		return m_Weapons[index].m_WeaponTargetB;
	}

	public GameObject GameObjectWeapon(int index)
	{
		if (m_Weapons == null)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::GameObjectWeapon called with no weapons setup on: " + base.gameObject);
			return null;
		}
		if (index >= m_Weapons.Count)
		{
			Logger.Error(GameLog.PLAYER_VEHICLE, "GroundVehicle::GameObjectWeapon called with nIndex: " + index + " greater than count: " + m_Weapons.Count);
			return null;
		}
		return m_Weapons[index].m_Weapon;
	}

	/// <summary>
	/// Airborne wheels count as NoSurface. It returns the first wheel's surface whose matches among
	/// wheels from index 1 on reach half the grounded count, using integer division, and otherwise
	/// NoSurface.
	/// </summary>
	public TerrainSurfaceType GetMostCommonTerrainType()
	{
		TerrainSurfaceType[] terrainTypes = new TerrainSurfaceType[m_Wheels.Length];
		int index = 0;
		WheelData[] wheels = m_Wheels;
		foreach (WheelData wheelData in wheels)
		{
			if (wheelData.m_Collider.isGrounded)
			{
				terrainTypes[index] = wheelData.m_LastTerrainType;
			}
			else
			{
				terrainTypes[index] = TerrainSurfaceType.NoSurface;
			}
			index++;
		}
		int matches = 0;
		index = 0;
		while (index < m_Wheels.Length)
		{
			for (int j = 1; j < m_Wheels.Length; j++)
			{
				if (terrainTypes[index] == terrainTypes[j])
				{
					matches++;
				}
			}
			if (matches >= m_WheelsOnGround / 2)
			{
				return terrainTypes[index];
			}
			matches = 0;
			index++;
		}
		return TerrainSurfaceType.NoSurface;
	}

	/// <summary>
	/// Debug command handler that switches vehicle combat mode on the character state and the
	/// vehicle data, and returns a status message.
	/// </summary>
	public object SetVehicleCombat(string argument, uLink.NetworkPlayer player)
	{
		NetworkUserClientState clientState = GetComponent<NetworkUserClientState>();
		bool enabled = DebugCommands.IsOn(argument);
		clientState.Character.DebugVehicleCombat = enabled;
		m_VehicleData.m_DebugCombatMode = enabled;
		return "Vehicle Combat " + (enabled ? "enabled" : "disabled");
	}

	/// <summary>
	/// Per-exhaust smoke timing: time since the last emit check, when it last emitted, and where. A
	/// zero position means no trail is in progress.
	/// </summary>
	private struct ExhaustData
	{
		public float m_Time;

		public float m_LastTime;

		public Vector3 m_LastPosition;
	}

	private struct ParticleVFXData
	{
		public GameObject m_Effect;

		public ParticleSystem m_Particle;
	}

	/// <summary>
	/// m_EffectGameObject holds the prefab the current instance came from, so a surface change with
	/// the same prefab keeps the effect.
	/// </summary>
	private struct SkidEffectData
	{
		public ParticleVFXData m_Data;

		public float m_MaxStartSpeed;

		public GameObject m_EffectGameObject;
	}

	/// <summary>
	/// An m_EndTime of 0 means the modifier never expires. Otherwise it is the Time.time after
	/// which it is removed.
	/// </summary>
	private struct SpeedModifier
	{
		public string m_ModName;

		public float m_Multiplier;

		public float m_EndTime;
	}

	private enum VehicleType
	{
		VT_NotSet = 0,
		VT_Normal = 1,
		VT_Bike = 2,
		VT_Trike_1_x = 3,
		VT_Trike_x_1 = 4
	}

	private struct VehicleWeaponData
	{
		public GameObject m_Weapon;

		public GameObject m_WeaponTargetA;

		public GameObject m_WeaponTargetB;

		public Transform m_WeaponAttachmentJoint;

		public AnimationController m_AnimationController;

		public Animation m_WeaponAnimation;

		public Transform m_WeaponRoot;
	}

	private enum WeaponDeployedState
	{
		Weapon_Hidden = 0,
		Weapon_Deploying = 1,
		Weapon_Deployed = 2,
		Weapon_Retracting = 3
	}

	/// <summary>
	/// Per-wheel collider, graphics and state. m_BaseEA is the joint's rest rotation,
	/// m_SuspensionJointY its rest height, and m_LastSkidmark the previous mark index, with -1 when
	/// no trail is open.
	/// </summary>
	private struct WheelData
	{
		public WheelCollider m_Collider;

		public Transform m_WheelGraphic;

		public Transform m_Joint;

		public Transform m_SuspensionJoint;

		public Quaternion m_InitialSuspensionJointRotation;

		public float m_SuspensionJointY;

		public bool m_DriveWheel;

		public bool m_SteerWheel;

		public bool m_FrontWheel;

		public Vector3 m_WheelVel;

		public Vector3 m_GroundSpeed;

		public Vector3 m_BaseEA;

		public float m_CurrentRotation;

		public int m_LastSkidmark;

		public float m_LastEmitTime;

		public Vector3 m_LastEmitPosition;

		public float m_LastGroundSpeedZ;

		public TerrainSurfaceType m_LastTerrainType;

		public SkidEffectData m_SkidEffectData;

		public float m_OffGroundTime;
	}
}
