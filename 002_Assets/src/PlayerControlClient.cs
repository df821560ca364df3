/*
 * Drives the locally owned player character on the client. Each frame it reads input and turns it
 * into movement, weapon, equipment, shield, nitro and robot/vehicle transformation requests, and
 * mirrors the relevant ones to the server by RPC. Update handles input, cooldowns, landing, stuck
 * detection and then either vehicle control or robot turning, motion and animation. FixedUpdate
 * copies the input that Update gathered into the values SetupMotion reads, and LateUpdate applies
 * spine rotations, moves the controller and places the camera. Animation is a per-frame state
 * machine: the clip playing on each layer is looked up by name in m_AnimationHandlers, and its
 * handler picks the next clip. Transforming searches for a clear spot with capsule checks and
 * swaps between CharacterController and Rigidbody movement, and spawning runs as the DoSpawn
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fabric;
using Logging;
using WelreLia;
using UnityEngine;
using CapsuleData = CollisionCapsule;
using MathUtils = MathExtensions;

public class PlayerControlClient : PlayerControl
{
	/// <summary>
	/// Set by the TransformInvalidate RPC. While it is not NotActive, HandleInput presses transform
	/// every frame that no transformation is running, until m_RigIndex matches the requested form,
	/// and then resets it to NotActive.
	/// </summary>
	public enum InvalidatedTransform
	{
		NotActive,
		GotoRobot,
		GotoVehicle,
	}

	/// <summary>
	/// Chosen by HandlePlayerStuck once the player has tried to move without moving for
	/// m_PlayerStuckTimeOut seconds. MessageOnly shows a notification and ForceTransform presses
	/// transform for the player.
	/// </summary>
	public enum PlayerStuckAction
	{
		MessageOnly,
		ForceTransform,
	}

	/// <summary>
	/// Shield cycle run by HandleInput: Idle goes to Active on hold, Active goes to Reloading on
	/// release or when the factor reaches 1, Reloading goes to Cooling after m_CooldownDuration,
	/// and Cooling goes to Idle when the factor drains to 0. Cooling can also go straight back to
	/// Active.
	/// </summary>
	public enum ShieldState
	{
		Idle,
		Active,
		Reloading,
		Cooling
	}

	/// <summary>
	/// Snapshot of pose and form. LateUpdate appends one at most every m_StoreGoodPositionTime
	/// seconds, and CheckTransform and StorePositionOnPhysicsChange append one around
	/// transformations. Only the LateUpdate append trims the list, and it removes one entry per
	/// append.
	/// </summary>
	public struct PreviousGoodPositions
	{
		public Vector3 m_Position;
		public Quaternion m_Rotation;
		public bool m_RobotForm;
	}

	/// <summary>
	/// Raised with true after DoSpawn finishes, on both the broken-bot and normal paths, and after
	/// ReviveRPC.
	/// </summary>
	public delegate void OnPlayerSpawned(
		bool value
		);
	public static event OnPlayerSpawned OnPlayerSpawnedHandler;

	/// <summary>
	/// When true, HandleInput skips weapon switching, equipment and consumables, and also
	/// suppresses the "cannot use" notifications for them.
	/// </summary>
	public bool m_BlockWeaponEquipmentInput;
	public bool m_BlockScannerInput;
	/// <summary>
	/// Ramp from 0 to 1 used by HandleUpperBodyRotationBlend. It grows by deltaTime, so it reaches
	/// 1 after one second of blending out, and it returns to 0 whenever blending out stops.
	/// </summary>
	float m_UpperBodyRotationBlend;
	public PlayerStuckAction m_PlayerStuckAction;
	public bool m_PlayerStuckTutorialOnly;
	/// <summary>
	/// Last time the player was moving, or was not trying to move. HandlePlayerStuck measures the
	/// stuck timeout from here.
	/// </summary>
	float m_LastMovedTime;
	bool m_PlayerStuckMessage;
	float m_StoreGoodPositionCountdownTimer;
	/// <summary>
	/// Seconds the controller has been continuously ungrounded. It returns to 0 on any grounded
	/// frame, and CheckFall needs more than 0.1.
	/// </summary>
	float m_NotGroundedTimer;
	protected NetPlayerClient m_NetClient;
	GroundVehicle m_GroundVehicle;
	SimpleBotStatInterface m_SimpleBotStatInterface;
	CombatEffect m_CombatEffect;
	NetworkUserClientState m_NetworkUserClientState;
	NetworkUserClient m_NetworkUserClient;
	EventTracker m_NetworkUserEventTracker;
	PlayerRotationControl m_PlayerRotationControl;
	HealthComponent m_HealthComponent;
	GameObject m_Camera;
	ThirdPersonCamera m_ThirdPersonCamera;
	/// <summary>
	/// HandleInput writes m_DestinationInput during Update, BlendInputValues copies it into
	/// m_CurrentInput in FixedUpdate, and SetupMotion reads m_CurrentInput.
	/// </summary>
	protected Vector2 m_CurrentInput;
	protected Vector2 m_DestinationInput;
	/// <summary>
	/// Slope direction and contact point recorded by OnControllerColliderHit. SetupMotion reads
	/// them when m_NumSlopeImpacts was non-zero and then resets the count to 0 each frame.
	/// </summary>
	Vector3 m_SlopeDirection;
	Vector3 m_SlopeOrigin;
	public int m_NumSlopeImpacts;
	bool m_WasOnSlope;
	float m_JumpBlendTime;
	/// <summary>
	/// Height at jump launch, recorded by CheckJump and used by HandleJump to time the blend into
	/// the fall clip.
	/// </summary>
	float m_JumpYPos;
	/// <summary>
	/// Middle of the allowed upper-body yaw range that a stationary turn snaps back towards.
	/// </summary>
	float m_DestinationTurnAngle;
	/// <summary>
	/// Degrees rotated by the current snap-back. HandleTurning ends the turn once this exceeds 40.
	/// </summary>
	float m_TotalTurnAmount;
	/// <summary>
	/// Stationary-turn state: 1 or -1 while the root is being turned after the aim passed a limit,
	/// 0 otherwise. The idle and turn handlers pick their turn clip from it.
	/// </summary>
	int m_Turning;
	/// <summary>
	/// Holds the Time.time of the last accepted nitro, despite the name. Nitro needs 0.25 s to have
	/// passed since then.
	/// </summary>
	float m_fTimeSinceLastNitro;
	/// <summary>
	/// Absolute time after which the next consumable may be sent, set by ActivateConsumable.
	/// </summary>
	float m_ConsumableCooldownTimer;
	Chat m_ChatComponent;
	/// <summary>
	/// Absolute time before which SendRadioMessage drops new messages. 0 means no limit yet.
	/// </summary>
	float m_RadioRepeatTime;
	float m_LastLongCombatVOTime;
	GameObject m_spawnPortal;
	float m_SpawnTime;
	InvalidatedTransform m_InvalidatedTransform;
	ShieldState m_ShieldState;
	float m_ShieldStartTime;
	/// <summary>
	/// Shield fill from 0 to 1. It rises while Active and drains while Cooling.
	/// </summary>
	float m_CurrentShieldFactor;
	/// <summary>
	/// Fill level captured when the shield enters Active or Cooling. Those states measure their
	/// fill from here.
	/// </summary>
	float m_StartShieldFactor;
	ShieldData m_ShieldData;
	EnergonStoreComponent m_EnergonStoreComponent;
	bool m_PreviousIsAirborne;
	GameModeManagerClient m_GameModeManagerClient;
	TUUIConnectorClient m_TUUIConnectorClient;
	/// <summary>
	/// Displacement queued by OnControllerColliderHit. ControllerColliderHitMoveRequired applies it
	/// once in LateUpdate, before HandleMotion, and then clears it.
	/// </summary>
	Vector3 m_ControllerColliderHitMoveRequired;
	/// <summary>
	/// Result of the latest FindClearTransformPosition call. TogglePhysicsCar teleports the player
	/// there in both directions.
	/// </summary>
	Vector3 m_SafeTransformationPosition;
	bool m_WasOnRightFoot;
	int m_LastFrameWeProcessedFootSounds;
	bool m_WasOnLowerFoley;

	public float m_PlayerStuckTimeOut = 3.0f;
	public float m_StoreGoodPositionTime = 1.0f;
	public int m_MaxGoodPositionsToStore = 6;
	/// <summary>
	/// Grows with appended snapshots. LateUpdate caps it at m_MaxGoodPositionsToStore by dropping
	/// the oldest entry.
	/// </summary>
	List<PreviousGoodPositions> m_PreviousGoodPositions = new List<PreviousGoodPositions>();
	Vector3 m_LastPosition = Vector3.zero;
	/// <summary>
	/// Time.time at which each of the five equipment slots was activated, with 0 meaning ready.
	/// Slot 3 is the vehicle equipment, and the transformation action also has a slot here.
	/// </summary>
	float[] m_EquipmentCooldownStartTime = new float[5];
	/// <summary>
	/// Forces the shield button to be released before a shield can be reactivated from Cooling. It
	/// is also set when the button is up during Reloading.
	/// </summary>
	bool m_CanActivateShield = true;
	bool m_PreviousIsGrounded = true;
	/// <summary>
	/// Scratch list. HandleTriggerAndSpawnBarrierColliders stores the trigger colliders it disabled
	/// here so it can re-enable exactly those.
	/// </summary>
	List<Collider> m_TransformationCheckColliderList = new List<Collider>(64);
	/// <summary>
	/// Collision shapes for each form, built once in Start. There is one upright capsule for the
	/// robot and a row of capsules along the vehicle's width.
	/// </summary>
	List<CapsuleData> m_RobotTransformationCapsules = new List<CapsuleData>(1);
	List<CapsuleData> m_VehicleTransformationCapsules = new List<CapsuleData>(8);

	public ShieldState CurrentShieldState()
	{
		return m_ShieldState;
	}

	/// <summary>
	/// The local state changes first. The server is told only when a NetPlayerClient exists, and it
	/// can push its own state back through InvalidateShieldState.
	/// </summary>
	public void ChangeShieldState(ShieldState state)
	{
		m_ShieldState = state;
		if (m_NetClient)
		{
			networkView.RPC("ChangeShieldState", uLink.RPCMode.Server, m_ShieldState);
		}
	}

	public float GetLocomotionSpineYAdjust()
	{
		return m_LocomotionSpineYAdjust;
	}

	public float GetBotRootYRotationAdjust()
	{
		return m_BotUpperBodyRotationOffset;
	}

    public bool GetKnockedBack()
    {
        return m_Locomotion.KnockbackActive();
    }

	public ShieldData GetShieldData()
	{
		return m_ShieldData;
	}

	public float GetShieldStartTime()
	{
		return m_ShieldStartTime;
	}

	/// <summary>
	/// Being inside a spawn area blocks equipment use as well as any explicit block from the combat
	/// effect.
	/// </summary>
	public bool GetEquipmentDisabled()
	{
        return m_CombatEffect.EquipmentUseBlocked() || m_CombatEffect.InSpawnArea();
	}

	public bool GetEnergonShieldDisabled()
	{
		return m_CombatEffect.EnergonShieldBlocked() || m_CombatEffect.InSpawnArea();
	}

	public bool GetWeaponChangeBlocked()
	{
		return m_CombatEffect.WeaponChangeBlocked();
	}

	public bool GetInSpawnArea()
	{
		return m_CombatEffect.InSpawnArea();
	}

	public float GetSpawnTime()
	{
		return m_SpawnTime;
	}

	// Used for getting a safe position when entering/leaving transformation state
	public Vector3 SafeTransformationPosition()
	{
        return m_SafeTransformationPosition;
	}

    /// <summary>
    /// Set to this object in Start and cleared in OnDestroy.
    /// </summary>
    public static GameObject localPlayer { get; private set; }

    /// <summary>
    /// Returns the absolute time at which the slot becomes ready, not the time remaining. Example:
    /// activated at 20.0 with an 8 s cooldown gives 28.0. An idle slot returns Time.time - 1, which
    /// is already past, and an index outside either array returns 0.
    /// </summary>
    public float GetEquipmentCooldownTimer(int equipmentIndex)
    {
        EquipmentData[] equipmentData = m_PlayerInterface.GetBotData().m_EquipmentData;
        if ((equipmentIndex < m_EquipmentCooldownStartTime.Length) && (equipmentIndex < equipmentData.Length))
        {
            if (m_EquipmentCooldownStartTime[equipmentIndex] == 0.0f)
            {
                return Time.time - 1.0f;
            }
            return m_EquipmentCooldownStartTime[equipmentIndex] + equipmentData[equipmentIndex].cooldownDuration;
        }
        return 0.0f;
    }

    public AbilityCategory GetEquipmentAbilityCategory(int equipmentIndex)
    {
        EquipmentData equipmentData = m_PlayerInterface.GetBotData().m_EquipmentData[equipmentIndex];
        return equipmentData.m_AbilityCategory;
    }

    public float GetConsumableCooldownTimer()
    {
        return m_ConsumableCooldownTimer;
    }

    /// <summary>
    /// The allowed yaw range depends on both the bot's rig and the current weapon's animation
    /// prefix. The minimum comes from the entry's m_Right.
    /// </summary>
    float MinUpperBodyAngle()
    {
        WeaponData.WeaponAnimsPrefix weaponAnimsPrefix = m_WeaponControl.GetCurrentWeaponAnimPrefixIndex();
        int index = (int)m_PlayerInterface.GetBotData().m_BotRig;
        return m_UpperBodyRotationValues[index].MinValue(weaponAnimsPrefix);
    }

    /// <summary>
    /// The maximum comes from the entry's m_Left.
    /// </summary>
    float MaxUpperBodyAngle()
    {
        WeaponData.WeaponAnimsPrefix weaponAnimsPrefix = m_WeaponControl.GetCurrentWeaponAnimPrefixIndex();
        int index = (int)m_PlayerInterface.GetBotData().m_BotRig;
        return m_UpperBodyRotationValues[index].MaxValue(weaponAnimsPrefix);
    }

	/// <summary>
	/// Maps each clip name to the handler that runs while that clip plays. Dictionary.Add throws on
	/// a duplicate key, so every name here must be unique, must not already be added by the base
	/// class, and this must run only once, which Start does.
	/// </summary>
	protected override void RegisterAnimationHandlers()
	{
		base.RegisterAnimationHandlers();

		m_AnimationHandlers.Add("Slide", HandleSlide);
		m_AnimationHandlers.Add("ReviveStart", HandleReviveStart);
		m_AnimationHandlers.Add("ReviveLoop", HandleReviveLoop);
		m_AnimationHandlers.Add("ReviveEnd", HandleReviveEnd);

		// Adds one set of locomotion and jump clip names for every WeaponAnimsPrefix name, so each
		// weapon stance has its own clips. Both the launch and the up-pose clips route to
		// HandleJump.
		string[] electionNames = Enum.GetNames(typeof(WeaponData.WeaponAnimsPrefix));
		foreach (string weaponPrefix in electionNames)
		{
			m_AnimationHandlers.Add(weaponPrefix + "_Idle", HandleIdle);
			m_AnimationHandlers.Add(weaponPrefix + "_WalkForwards", HandleRunForwards);
			m_AnimationHandlers.Add(weaponPrefix + "_WalkBackwards", HandleRunBackwards);
			m_AnimationHandlers.Add(weaponPrefix + "_StationaryTurnLeft", HandleTurnLeft);
			m_AnimationHandlers.Add(weaponPrefix + "_StationaryTurnRight", HandleTurnRight);

			m_AnimationHandlers.Add(weaponPrefix + "_JumpLaunch", HandleJump);
			m_AnimationHandlers.Add(weaponPrefix + "_JumpUpPose", HandleJump);
			m_AnimationHandlers.Add(weaponPrefix + "_Fall", HandleFall);
			m_AnimationHandlers.Add(weaponPrefix + "_FastFall", HandleFastFall);
			m_AnimationHandlers.Add(weaponPrefix + "_Land", HandleLand);
		}
        // Three override variants, suffixed 0 to 2, reuse the normal idle and run handlers.
        for (int i = 0; i < 3; i++)
        {
            m_AnimationHandlers.Add("Idle_Override" + i, HandleIdle);
            m_AnimationHandlers.Add("WalkForwards_Override" + i, HandleRunForwards);
            m_AnimationHandlers.Add("WalkBackwards_Override" + i, HandleRunBackwards);
        }
		m_AnimationHandlers.Add("TransformationActionA", HandleTransformationActionA);
		m_AnimationHandlers.Add("TransformationActionB", HandleTransformationActionB);
		m_AnimationHandlers.Add("TransformationActionC", HandleTransformationActionC);
		m_AnimationHandlers.Add("TransformationActionD", HandleTransformationActionD);
		m_AnimationHandlers.Add("KnockDown01A", HandleKnockdownStart);
		m_AnimationHandlers.Add("KnockDown01B", HandleKnockdownLoop);
		m_AnimationHandlers.Add("KnockDown01C", HandleKnockdownEnd);
		m_AnimationHandlers.Add("Stunned01A", HandleStunnedStart);
		m_AnimationHandlers.Add("Stunned01B", HandleStunnedLoop);
		m_AnimationHandlers.Add("Stunned01C", HandleStunnedEnd);
		m_AnimationHandlers.Add("EnergonShield", HandleEnergonShield);
	}

	public float m_SlopeVelocity = 30.0f;
	public float m_SlopeLimit = 50.0f;
	public Vector3 m_LastNonZeroDestinationVelocity = Vector3.zero;

    /// <summary>
    /// Inspector-editable table of upper-body yaw limits: one instance per rig and, inside it, one
    /// entry per weapon animation prefix.
    /// </summary>
    [System.Serializable]
    public class UpperBodyRotationValues
    {
        /// <summary>
        /// Creates an entry for every WeaponAnimsPrefix, so an array index equals the prefix's
        /// integer value.
        /// </summary>
        public UpperBodyRotationValues(BotRigType Rig)
        {
            m_Rig = Rig.ToString();
            int NumWeaponPrefixes = Enum.GetNames(typeof(WeaponData.WeaponAnimsPrefix)).Length;
            m_Values = new EntryStruct[NumWeaponPrefixes];
            for (int loop = 0; loop < NumWeaponPrefixes; ++loop)
            {
                m_Values[loop] = new EntryStruct(loop);
            }
        }

        /// <summary>
        /// The left limit serves as the maximum yaw and the right limit as the minimum.
        /// </summary>
        public float MaxValue(WeaponData.WeaponAnimsPrefix StanceIndex)
        {
            return m_Values[(int)StanceIndex].m_Left;
        }

        public float MinValue(WeaponData.WeaponAnimsPrefix StanceIndex)
        {
            return m_Values[(int)StanceIndex].m_Right;
        }

        [System.Serializable]
        public class EntryStruct
        {
            /// <summary>
            /// Defaults give a range of -50 to 10 degrees, so the stationary-turn midpoint is -20.
            /// </summary>
            public EntryStruct(int StanceIndex)
            {
                m_Stance = ((WeaponData.WeaponAnimsPrefix)StanceIndex).ToString();
                m_Left = 10.0f;
                m_Right = -50.0f;
            }

            public string m_Stance;
            public float m_Left;
            public float m_Right;
        }

        public string m_Rig;
        public EntryStruct[] m_Values;
    }

    /// <summary>
    /// Indexed by the integer value of the bot's rig type, so the order here must line up with
    /// those enum values.
    /// </summary>
    public UpperBodyRotationValues[] m_UpperBodyRotationValues = new UpperBodyRotationValues[]
    {
        new UpperBodyRotationValues(BotRigType.RigA),
        new UpperBodyRotationValues(BotRigType.RigB),
        new UpperBodyRotationValues(BotRigType.RigC),
    };

	/// <summary>
	/// Moves current towards destination along the short way and returns the new wrapped angle,
	/// passing the step actually taken out through delta. Differences beyond 200 (not 180) are
	/// folded, so gaps between 180 and 200 degrees still go the long way. The step is scaled by the
	/// frame-compensated rate and clamped to maxSpeed degrees per second. Example: 170 towards -170
	/// gives -340, folded to 20. With a frame factor of 0.5 that is 10, which is capped at 9.6 when
	/// maxSpeed is 600 and deltaTime is 0.016, so the result is 179.6.
	/// </summary>
	private float BlendAngleToDestination(float current, float destination, float rate, float maxSpeed, ref float delta)
	{
		current = MathUtils.WrapAngleDegreesSigned(current);
		destination = MathUtils.WrapAngleDegreesSigned(destination);
		delta = destination - current;
		if (Mathf.Abs(delta) > 200.0f)
		{
			delta = ((delta >= 0.0f) ? (delta - 360.0f) : (delta + 360.0f));
		}
		delta = delta * MathUtils.FrameCompensatedInterpRate(rate, Time.deltaTime);
		maxSpeed *= Time.deltaTime;
		if (delta > maxSpeed)
		{
			delta = maxSpeed;
		}
		else if (delta < -maxSpeed)
		{
			delta = -maxSpeed;
		}
		current = MathUtils.WrapAngleDegreesSigned(current + delta);
		return current;
	}

	public override void Awake()
	{
		// The camera target is parented to this object's parent, not to this object, so it does
		// not inherit the player's rotation. It is created before base.Awake runs, and Start hands
		// it to the third-person camera.
		m_CameraTarget = new GameObject();
		m_CameraTarget.transform.parent = this.transform.parent;
		m_CameraTarget.name = "Camera Target";

		base.Awake();
	}

	/// <summary>
	/// One-time setup. The order matters: components are looked up first, the camera is wired to
	/// the camera target and player interface, and then the collision capsules are measured from
	/// the briefly enabled physics vehicle.
	/// </summary>
	public override void Start()
	{
		RegisterAnimationHandlers();

		m_UpperBodyRotationBlend = 0.0f;
		m_DestinationTurnAngle = 0.0f;
		m_Turning = 0;
		m_fTimeSinceLastNitro = 0.0f;
		base.Start();
		// Marks this instance as the locally controlled player rather than a network proxy.
		m_IsProxy = false;
		m_GroundVehicle = this.GetPhysicsVehicleObject().GetComponent<GroundVehicle>();
		if (m_GroundVehicle == null)
		{
			Logger.Error(GameLog.PLAYER, "PlayerControl failed to get GroundVehicle script");
		}
        m_Locomotion = this.GetComponent<Locomotion>();
        m_PlayerTargeting = this.GetComponent<PlayerTargeting>();
		m_Camera = null;

		// Falls back to a tag search when Camera.main returns nothing.
		if ((bool)Camera.main)
		{
			m_Camera = Camera.main.gameObject;
		}
		else
		{
            m_Camera = GameObject.FindGameObjectWithTag("MainCamera");
		}
		m_ThirdPersonCamera = m_Camera.GetComponent<ThirdPersonCamera>();
        m_ThirdPersonCamera.m_TargetObject = m_CameraTarget;
		m_ThirdPersonCamera.Initialise();
        m_ThirdPersonCamera.SetPlayerInterface(m_PlayerInterface);

		m_PlayerRotationControl = this.gameObject.GetComponent<PlayerRotationControl>();
		m_GroundVehicle.SetPlayerRotationControl(m_PlayerRotationControl);
		m_PlayerRotationControl.Initialise();
		m_Locomotion.SetControllerType(m_CharacterController);
		m_Locomotion.m_DestinationVelocity = Vector3.zero;
        m_Locomotion.m_DestinationRotationVelocity = Vector3.zero;
		m_NetClient = GetComponent<NetPlayerClient>();

        // Published statically so other code can find the local player object.
        localPlayer = gameObject;

		// Register this player with the Radar system.
        IGameUI.EnableRadar();

		m_SimpleBotStatInterface = GetComponent<SimpleBotStatInterface>();
		if (m_SimpleBotStatInterface == null)
		{
			Logger.Error(GameLog.PLAYER, "PlayerControl failed to get SimpleBotStatInterface");
		}
		else
		{
			m_ForwardsDepthBlend.Init(5.5f, m_SimpleBotStatInterface.DefaultRobotSpeed);
		}

		m_CombatEffect = GetComponent<CombatEffect>();
		if (m_CombatEffect == null)
		{
			Logger.Error(GameLog.PLAYER, "PlayerControl failed to get CombatEffect");
		}

		m_HealthComponent = GetComponent<HealthComponent>();
		if (m_HealthComponent == null)
		{
			Logger.Error(GameLog.PLAYER, "PlayerControl failed to get HealthComponent");
		}

		// Uses the first Chat in the scene, or null if there is none. HandleInput then ignores
		// input while it reports typing.
		Chat[] chatList = FindObjectsOfType(typeof(Chat)) as Chat[];
		m_ChatComponent = (chatList.Length > 0) ? chatList[0] : null;

		// Single player starts visible and in control. Multiplayer stays hidden with m_isSpawning
		// set until the SpawnPlayer RPC runs DoSpawn.
		if (m_PlayerInterface.IsSinglePlayer())
		{
			m_isSpawning = false;
			SetIsVisible(true);
			InputManager.SetContext(InputToAction.Context.InGame);
		}
		else
		{
			m_isSpawning = true;
			HidePlayer();
		}

		// Destroy any existing triggers
		if (ContextSystem.s_contextSystem)
		{
			ContextSystem.s_contextSystem.RemoveAllTriggers();
		}
		else
		{
			Logger.Error(GameLog.PLAYER, "ContextSytem instance is null!");
		}

		if (m_MaterialManager)
		{
            // The bot's tint is applied only when its uid is valid and the item database has a
            // matching entry.
            WelreLia.Tint botTint = LoadoutHelper.Tint(m_PlayerInterface.GetBotData().BotUID);
			if (WelreLia.UidUtils.IsUidValid<WelreLia.Tint>(botTint))
			{
				TintData itemData = GameItemDatabase.GetItem<TintData>((int)botTint);
				if (itemData != null)
				{
					m_MaterialManager.SetBaseTint(itemData.GetColourA(), itemData.GetColourB());
				}
			}
		}

        // All equipment slots start ready.
        for (int loop = 0; loop < m_EquipmentCooldownStartTime.Length; ++loop)
        {
            m_EquipmentCooldownStartTime[loop] = 0.0f;
        }

        HangarManagerClient.WithdrawlBotEnergon();

        // Every player here uses the same shield definition.
        m_ShieldData = ShieldManager.GetShield(WelreLia.Shield.S1_Block);

		m_NetworkUserClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (m_NetworkUserClient)
        {
            m_EnergonStoreComponent = m_NetworkUserClient.GetComponentInChildren<EnergonStoreComponent>();
            m_NetworkUserEventTracker = m_NetworkUserClient.GetOrAddComponent<EventTracker>();
        }

        m_NetworkUserClientState = gameObject.GetComponentInParents<NetworkUserClientState>(true);
        if (m_NetworkUserClientState == null)
        {
            Logger.Error(GameLog.PLAYER, "PlayerControl failed to get NetworkUserClientState");
        }

        m_ThirdPersonCamera.SetNetworkUserClientState(m_NetworkUserClientState);

		// The physics vehicle is enabled only long enough to read its box collider, then disabled
		// again.
		GetPhysicsVehicleObject().SetActive(true);

		BoxCollider collider = GetPhysicsVehicleObject().GetComponentInChildren<BoxCollider>();
		const float PhysicsSkinWidth = 0.1f;
		// Robot capsule: the controller radius is padded by the controller skin plus a 0.1 physics
		// skin, and the length is never less than the diameter. Example: radius 1, height 4, skin
		// 0.08 gives a padding of 0.18, a radius of 1.18 and a length of max(4.36, 2) = 4.36.
		float ExtraSkin = m_ControllerSkinWidth + PhysicsSkinWidth;
		float rad = (m_CharacterController.radius + ExtraSkin);
		float length = Mathf.Max((m_CharacterController.height + ExtraSkin * 2), (m_CharacterController.radius * 2));
		m_RobotTransformationCapsules.Add( new CapsuleData(m_CharacterController.center, Vector3.up, length, rad));

		// Vehicle capsules form a row along local x, each lying along z, with a radius of half the
		// scaled box height. The width and length are padded by one diameter so the rounded ends
		// reach the box edges.
		float vehicleScale = GetPhysicsVehicleObject().transform.localScale.x;
		float[] vehicleBounds = { collider.size.x * vehicleScale, collider.size.y * vehicleScale, collider.size.z * vehicleScale };
		float rad2 = vehicleBounds[1] * 0.5f;
		Vector3 startVehicleCapsulePosition = collider.center * vehicleScale;
		// The first capsule starts at the box's left edge.
		startVehicleCapsulePosition.x -= vehicleBounds[0] * 0.5f;
		vehicleBounds[0] += rad2 * 2.0f;
		vehicleBounds[2] += rad2 * 2.0f;

		Vector3 capsuleSpacing = Vector3.right;
		// Capsule count is the padded width divided by the diameter, rounded up. Example: a 2 x 1
		// x 4 box at scale 1 gives radius 0.5, a padded width of 3, exactly 3 capsules, and a
		// spacing of (3 - 1) / 2 = 1, so centres sit at -1, 0 and 1 from the box centre.
		float vertCount = (vehicleBounds[0] / (rad2 * 2.0f));
		int vertCountTruncated = (int)vertCount;
		if (vertCount - vertCountTruncated > 0.0f) vertCountTruncated++;
		// With a single capsule the spacing stays Vector3.right, but the loop never applies it.
		if (vertCountTruncated > 1)
		{
			float capsuleDistToDistribute = vehicleBounds[0] - (rad2 * 2.0f);
			capsuleSpacing *= capsuleDistToDistribute / (vertCountTruncated - 1);
		}

		for (; vertCountTruncated > 0; vertCountTruncated--)
		{
			CapsuleData data = new CapsuleData(startVehicleCapsulePosition, Vector3.forward, vehicleBounds[2], rad2);
			m_VehicleTransformationCapsules.Add(data);
			startVehicleCapsulePosition += capsuleSpacing;
		}

		// Extra VFX attach points go at the box centre raised by the full scaled box height.
		SetupExtraVFXAttachPoints(collider.center * vehicleScale + new Vector3(0.0f, vehicleBounds[1], 0.0f));

		GetPhysicsVehicleObject().SetActive(false);

        m_GameModeManagerClient = GameModeManagerClient.Get();
        if (m_GameModeManagerClient == null)
        {
			Logger.Error(GameLog.PLAYER, "PlayerControl failed to get GameModeManagerClient");
        }

        if (m_NetworkUserClientState)
        {
            m_TUUIConnectorClient = m_NetworkUserClientState.GetComponent<TUUIConnectorClient>();
            if (m_TUUIConnectorClient == null)
            {
				Logger.Error(GameLog.PLAYER, "PlayerControl failed to get TUUIConnectorClient");
            }
        }

		GetRobotAnimationController().PlayAnim("AnimatedPanels");

		// Input switches to the in-game context here only when the player is not blocked and the
		// game mode closes the loading screen itself.
		if (!GetBlockedFromPlay() && GameModeManager.Get().GameMode.AutoCloseLoadingScreen)
		{
			InputManager.SetContext(InputToAction.Context.InGame);
		}

		if (networkView)
		{
			// Sends the local UTC offset in whole minutes to the server.
			int utcOffset = (int)System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).TotalMinutes;
			networkView.RPC("SetUtcOffset", uLink.RPCMode.Server, utcOffset);
		}
	}

	/// <summary>
	/// Runs the handler for the clip currently on the FullBody and Additive layers of the active
	/// rig. It then walks every rig index from Robot up to but not including PhysicsVehicle,
	/// running TransformationPanels handlers for rigs whose object is active. That loop relies on
	/// the enum's declared order. Unknown clip names are logged and skipped.
	/// </summary>
	void HandleAnimation()
	{
		string animName;
		if (m_AnimationController[RigIndex()].GetAnimPlayingOnLayer((int)AnimationData.AnimLayers.FullBody, out animName))
		{
			if (m_AnimationHandlers.ContainsKey(animName))
			{
				m_AnimationHandlers[animName]();
			}
			else
			{
				Logger.Error(GameLog.PLAYER, "(Fullbody - Missing animation handler for " + animName);
			}
		}
		if (m_AnimationController[RigIndex()].GetAnimPlayingOnLayer((int)AnimationData.AnimLayers.Additive, out animName))
		{
			if (m_AnimationHandlers.ContainsKey(animName))
			{
				m_AnimationHandlers[animName]();
			}
			else
			{
				Logger.Error(GameLog.PLAYER, "(Additive - Missing animation handler for " + animName);
			}
		}
		for (RigIndices loop = RigIndices.Robot; loop != RigIndices.PhysicsVehicle; ++loop)
		{
			if (m_PlayerObject[(int)loop].activeInHierarchy && m_AnimationController[(int)loop].GetAnimPlayingOnLayer((int)AnimationData.AnimLayers.TransformationPanels, out animName))
			{
				if (m_AnimationHandlers.ContainsKey(animName))
				{
					m_AnimationHandlers[animName]();
				}
				else
				{
					Logger.Error(GameLog.PLAYER, "(TransformationPanels - Missing animation handler for " + animName);
				}
			}
		}
	}

	protected override void Update()
	{
		// The blend-out flag is cleared every frame. Only the run, jump, knockdown and stun
		// handlers, which run later in this Update through HandleAnimation, set it again, so it is
		// true only on frames where one of them ran.
		SetBlendOutUpperBodyRotation(false);

		base.Update();

		// Grows by deltaTime while airborne and drops to 0 on any grounded frame.
		m_NotGroundedTimer = m_CharacterController.isGrounded ? 0.0f : m_NotGroundedTimer + Time.deltaTime;

		// Input is read before cooldowns, landing and motion so that the rest of the frame sees
		// this frame's requests.
		HandleInput();

        UpdateEquipmentCooldown();

        if (m_NetClient)
        {
            m_NetClient.SetHoldingFire(IsHoldingFire());
        }

        // Slope state only applies to the robot rig.
        if (m_RigIndex != RigIndices.Robot)
        {
            SetIsOnSlope(false);
        }

        // Edge detection. OnLand is sent once, on the first grounded frame after being airborne;
        // the vehicle uses its own airborne flag instead.
        if (IsRobot() && m_CharacterController.enabled)
        {
            if (m_CharacterController.isGrounded && !m_PreviousIsGrounded && m_NetClient != null)
            {
                networkView.RPC("OnLand", uLink.RPCMode.Server);
            }
            m_PreviousIsGrounded = m_CharacterController.isGrounded;
        }
        else if (IsPhysicsVehicle())
        {
            if (!m_GroundVehicle.m_IsAirborne && m_PreviousIsAirborne && m_NetClient != null)
            {
                networkView.RPC("OnLand", uLink.RPCMode.Server);
            }
            m_PreviousIsAirborne = m_GroundVehicle.m_IsAirborne;
        }

        UpdateContextualRadioChatter();

		HandlePlayerStuck();
        UpdateMiniMapData();

        // Vehicle frames steer by mouse, stop nitro once it can no longer run, and keep the best
        // target's highlight switched off.
        if (IsPhysicsVehicle())
        {
            m_PlayerRotationControl.ProcessVehicleMouseControl();

            if (m_GroundVehicle.m_NitroActive && !m_GroundVehicle.AbleToNitro())
            {
                DeactivateNitro();
            }

            HandleAnimation();

			if (m_PlayerTargeting.m_MostViableTarget.Highlight() != null)
			{
				m_PlayerTargeting.m_MostViableTarget.Highlight().ConstantOff();
			}
        }
        else
        {
			// Robot order: mouse rotation, turning, stun and knockdown check, motion, run speed,
			// and finally the animation handlers that react to all of these.
			m_PlayerRotationControl.ProcessRobotMouseControl();
			if (!RotationBlocked())
			{
				HandleTurning(false);
			}

			if (!IsTransforming())
			{
				CheckStunAndKnockdown();
			}

			SetupMotion();
			UpdateRunSpeed();
			HandleAnimation();
        }
	}

	/// <summary>
	/// Keeps a three-deep weapon history (last, previous, before-previous) used by
	/// ToggleLastWeapon. The server is told only when the request changes. Example: last 0,
	/// previous 1, before 2, selecting 1 gives before 1, previous 0, last 1. The weapon request
	/// always resets to module 0, and notify decides whether the weapon change plays its
	/// animations.
	/// </summary>
	void SetLastBotWeaponUsed(int weaponIndex, bool notify)
	{
		if (networkView && m_RequestedWeaponIndex != weaponIndex)
		{
			networkView.RPC("SetLastBotWeaponUsed", uLink.NetworkPlayer.server, weaponIndex);
		}

		if (weaponIndex != m_LastBotWeaponUsed && m_LastBotWeaponUsed != -1)
		{
			m_BeforePreviousBotWeaponUsed = m_PreviousBotWeaponUsed;
			m_PreviousBotWeaponUsed = m_LastBotWeaponUsed;
		}
		else if (m_PreviousBotWeaponUsed == weaponIndex)
		{
			// If we are swapping back twice to the same weapon then use previous-previous
			m_PreviousBotWeaponUsed = m_BeforePreviousBotWeaponUsed;
			m_BeforePreviousBotWeaponUsed = weaponIndex;
		}

		// The request set here is only sent and applied when a handler next calls
		// SetWeaponRequest.
		m_LastBotWeaponUsed = weaponIndex;
		m_RequestedWeaponIndex = weaponIndex;
		m_RequestedModuleIndex = 0;
		m_WeaponControl.m_PlayAnimsOnWeaponChange = notify;
	}

	/// <summary>
	/// False when there is no player interface, in single player, or when the game mode is missing.
	/// </summary>
	public bool IsInInnerBase()
	{
		if (m_PlayerInterface == null) return false;
		if (m_PlayerInterface.IsSinglePlayer()) return false;
		IGameMode gameMode = GameModeManager.Get().GameMode;
		if (gameMode != null)
		{
			return gameMode.IsInnerBase;
		}
		return false;
	}

	/// <summary>
	/// Converts this frame's input into flags and m_DestinationInput. The input flag bits are
	/// cleared first, so pressed flags last only one frame.
	/// </summary>
	void HandleInput()
	{
		bool isInInnerBase = IsInInnerBase();

		SetWasRunningForwards(IsRunningForward());

		m_PlayerFlags.SetBits(PlayerFlags_InputMask, false);

		// A dead vehicle keeps pressing transform. While transforming, the destination keeps the
		// current input; otherwise it is zeroed.
		if (IsDead())
		{
			if (IsPhysicsVehicle())
			{
				SetPressedTransform(true);
			}

			if (IsTransforming())
			{
				m_DestinationInput = m_CurrentInput;
			}
			else
			{
				m_DestinationInput.x = m_DestinationInput.y = 0.0f;
			}
		}
		else
		{
			// Returns without touching m_DestinationInput, so the forward run DoSpawn sets during
			// spawning is not overwritten.
			if (m_isSpawning)
			{
				return;
			}

			// Returns without touching m_DestinationInput. While the game is not running, movement
			// is zeroed before returning.
			if (GameModeManager.IsInitialised && !GameModeManagerClient.Get().IsRunning)
			{
				m_DestinationInput.x = m_DestinationInput.y = 0.0f;
				return; // skip all input handling, as the game is not running. otherwise bots can move during the pre-game
			}

			// While typing in chat this returns before reading movement, so m_DestinationInput
			// keeps its previous value.
			if (m_ChatComponent)
			{
				if (m_ChatComponent.isTyping == true)
				{
					return;
				}
			}

            // Radio shortcuts are disabled in the InnerBase ruleset. Each message also passes
            // through the repeat limit in SendRadioMessage.
            if (m_GameModeManagerClient != null)
            {
                if (m_GameModeManagerClient.GameModeRuleset.rulesetId != GameModeRulesetId.InnerBase)
                {
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.RadioMessageRepair, InputToAction.Context.InGame))
                    {
                        SendRadioMessage(BotSpeech.Message.Repair);
                    }
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.RadioMessageBackup, InputToAction.Context.InGame))
                    {
                        SendRadioMessage(BotSpeech.Message.Backup);
                    }
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.RadioMessageWait, InputToAction.Context.InGame))
                    {
                        SendRadioMessage(BotSpeech.Message.Wait);
                    }
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.RadioMessageFollow, InputToAction.Context.InGame))
                    {
                        SendRadioMessage(BotSpeech.Message.Follow);
                    }
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.RadioMessageHello, InputToAction.Context.InGame))
                    {
                        SendRadioMessage(BotSpeech.Message.Hello);
                    }
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.RadioMessageBye, InputToAction.Context.InGame))
                    {
                        SendRadioMessage(BotSpeech.Message.Bye);
                    }
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.RadioMessageThanks, InputToAction.Context.InGame))
                    {
                        SendRadioMessage(BotSpeech.Message.Thanks);
                    }
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.RadioMessageSorry, InputToAction.Context.InGame))
                    {
                        SendRadioMessage(BotSpeech.Message.Sorry);
                    }
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.RadioMessageTaunt, InputToAction.Context.InGame))
                    {
                        SendRadioMessage(BotSpeech.Message.Taunt);
                    }
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.RadioMessageBattlecry, InputToAction.Context.InGame))
                    {
                        SendRadioMessage(BotSpeech.Message.Battlecry);
                    }
                }
            }

			// Transform checks run in priority order: blocked by a combat effect, not allowed in
			// the inner base, transformation action from the vehicle, then a plain transform. A
			// transformation-action press while in robot form falls through to the plain branch
			// and does nothing unless transform is also pressed.
			if (!IsTransforming())
			{
				bool robotTransformPressed = InputManager.IsActionPressed(InputToAction.ActionIndex.Transform, InputToAction.Context.InGame);
				bool transformActionPressed = InputManager.IsActionPressed(InputToAction.ActionIndex.TransformationAction, InputToAction.Context.InGame);
				if ((robotTransformPressed || transformActionPressed) && m_CombatEffect.TransformBlocked())
				{
					IGameUI.SecondaryNotification(TextManager.Text(TextID.UIGameTransformBlocked), true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
				}
				else if (robotTransformPressed && isInInnerBase)
				{
					IGameUI.SecondaryNotification(TextManager.Text(TextID.UIGameNotAllowedTransform), true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
				}
				else if (transformActionPressed && IsPhysicsVehicle() && TutorialSequence.ArePlayerControlsEnabled(TutorialSequence.PlayerControls.Transform) && m_EquipmentCooldownStartTime[(int)EquipmentData.EquipmentIndex.TransformationAction] == 0.0f && !EquipmentRestrictedByTier() && !WaitingToStartGame())
				{
					// The transformation action needs its equipment slot to be ready, the tier to
					// allow equipment, and the match to have started.
					SetPerformTransformationAction(true);
					SetPressedTransform(true);
					m_PlayerInterface.SetPlayerProgressState(ProgressStateFlags.AttemptTransform);
				}
				else
				{
					if (robotTransformPressed && TutorialSequence.ArePlayerControlsEnabled(TutorialSequence.PlayerControls.Transform))
					{
						SetPerformTransformationAction(false);
						SetPressedTransform(true);
						m_PlayerInterface.SetPlayerProgressState(ProgressStateFlags.AttemptTransform);
					}
				}
			}

            // Keeps pressing transform until the server-requested form is reached.
            if (m_InvalidatedTransform != InvalidatedTransform.NotActive && !IsTransforming())
            {
                if (m_InvalidatedTransform == InvalidatedTransform.GotoRobot)
                {
                    if (m_RigIndex == RigIndices.Robot)
                    {
                        m_InvalidatedTransform = InvalidatedTransform.NotActive;
                    }
                    else
                    {
                        SetPressedTransform(true);
                    }
				}
				else if (m_InvalidatedTransform == InvalidatedTransform.GotoVehicle)
				{
					if (m_RigIndex == RigIndices.PhysicsVehicle)
					{
						m_InvalidatedTransform = InvalidatedTransform.NotActive;
					}
					else
					{
						SetPressedTransform(true);
					}
				}
			}

			// Vehicle controls. Nitro fires on press, or on hold once recharging has finished, and
			// stops on release.
			if (IsPhysicsVehicle())
			{
				// Records that nitro fired this frame so that holding fire does not also deploy
				// the weapon on the same frame.
				bool activatedNitro = false;
				if (InputManager.IsActionPressed(InputToAction.ActionIndex.Nitro, InputToAction.Context.InGame) && !m_GroundVehicle.m_NitroActive)
				{
					Nitro();
					activatedNitro = true;
				}
				else if (InputManager.IsActionHeld(InputToAction.ActionIndex.Nitro, InputToAction.Context.InGame) && !m_GroundVehicle.m_NitroActive && !m_GroundVehicle.m_NitroRecharging)
				{
					Nitro();
					activatedNitro = true;
				}
				else if (InputManager.IsActionReleased(InputToAction.ActionIndex.Nitro, InputToAction.Context.InGame))
				{
					DeactivateNitro();
				}

				// The horn goes to the server for others and plays locally as well.
				if (InputManager.IsActionPressed(InputToAction.ActionIndex.Horn, InputToAction.Context.InGame))
				{
					if (m_NetClient)
					{
						m_NetClient.HornSend();
					}
					if (m_GroundVehicle)
					{
						m_GroundVehicle.Horn();
					}
				}

				// Holster toggles the vehicle weapon, which is always weapon index 3 on module 0.
				// Retracting sets both requests to -1.
				if (InputManager.IsActionPressed(InputToAction.ActionIndex.HolsterWeapon, InputToAction.Context.InGame))
				{
					if (m_GroundVehicle && !m_CombatEffect.WeaponChangeBlocked() && !isInInnerBase && !m_GroundVehicle.m_NitroActive)
					{
						if (m_GroundVehicle.WeaponDeployed)
						{
							m_GroundVehicle.WeaponDeployed = false;
							m_WeaponControl.m_RequestedWeaponIndex = -1;
							m_WeaponControl.m_RequestedModuleIndex = -1;
							if (m_NetClient) 
							{
								m_NetClient.VehicleWeaponDeployed(false);
							}
						}
						else if (!IsTransforming())
						{
							m_GroundVehicle.WeaponDeployed = true;
							m_WeaponControl.m_RequestedWeaponIndex = 3;
							m_WeaponControl.m_RequestedModuleIndex = 0;
							if (m_NetClient)
							{
								m_NetClient.VehicleWeaponDeployed(true);
							}
						}
					}
				}

                // Any weapon key deploys the vehicle weapon, but never retracts it.
                if (InputManager.IsActionPressed(InputToAction.ActionIndex.Weapon1, InputToAction.Context.InGame)
                    || InputManager.IsActionPressed(InputToAction.ActionIndex.ToggleLastWeapon, InputToAction.Context.InGame)
					|| InputManager.IsActionPressed(InputToAction.ActionIndex.WeaponUp, InputToAction.Context.InGame)
					|| InputManager.IsActionPressed(InputToAction.ActionIndex.WeaponDown, InputToAction.Context.InGame))
				{
					if (!m_GroundVehicle.WeaponDeployed && !IsTransforming())
					{
						m_GroundVehicle.WeaponDeployed = true;
						m_WeaponControl.m_RequestedWeaponIndex = 3;
						m_WeaponControl.m_RequestedModuleIndex = 0;
						if (m_NetClient)
						{
							m_NetClient.VehicleWeaponDeployed(true);
						}
					}
				}

				// While deployed, lock-on, fire and held fire become the normal flags.
				if (m_GroundVehicle.WeaponDeployed)
				{
					if (InputManager.IsActionHeld(InputToAction.ActionIndex.LockOn, InputToAction.Context.InGame))
					{
						SetPressedAim(true);
					}

					if (InputManager.IsActionPressed(InputToAction.ActionIndex.FireWeapon, InputToAction.Context.InGame))
					{
						SetPressedFire(true);
					}

					if (InputManager.IsActionHeld(InputToAction.ActionIndex.FireWeapon, InputToAction.Context.InGame))
					{
						SetHoldingFire(true);
					}
				}
				else if (InputManager.IsActionHeld(InputToAction.ActionIndex.FireWeapon, InputToAction.Context.InGame) &&
					!m_CombatEffect.WeaponChangeBlocked() && !isInInnerBase && !m_GroundVehicle.m_NitroActive && !activatedNitro)
				{
					// Holding fire with the weapon stowed deploys it and queues a shot for when
					// deployment completes.
					m_GroundVehicle.WeaponDeployed = true;
					m_WeaponControl.m_RequestedWeaponIndex = 3;
					m_WeaponControl.m_RequestedModuleIndex = 0;
					if (m_NetClient)
					{
						m_NetClient.VehicleWeaponDeployed(true);
					}
					m_GroundVehicle.m_FireAfterWeaponIsDeployed = true;
				}
				else if (InputManager.IsActionPressed(InputToAction.ActionIndex.FireWeapon, InputToAction.Context.InGame) && m_GroundVehicle.m_NitroActive)
				{
					// Fire during nitro queues both deployment and a shot for after the nitro
					// ends.
					m_GroundVehicle.m_ActivateWeaponAfterNitro = true;
					m_GroundVehicle.m_FireAfterWeaponIsDeployed = true;
				}

                // Vehicle equipment always uses slot 3.
                if (!isInInnerBase && !m_BlockWeaponEquipmentInput && !EquipmentRestrictedByTier() && !WaitingToStartGame())
				{
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.VehicleEquipment, InputToAction.Context.InGame))
                    {
						ActivateEquipment(3);
                    }
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.Consumable, InputToAction.Context.InGame))
                    {
                        ActivateConsumable();
                    }
                }
                else
                {
                    // The "cannot use" notice is shown only for the equipment key, and not while
                    // input is blocked.
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.VehicleEquipment, InputToAction.Context.InGame) && !m_BlockWeaponEquipmentInput)
                    {
                        IGameUI.SecondaryNotification(TextLookup.Lookup("UIGameCannotUseEquipment", true), true, 2, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
                    }
                }
            }
			else
			{			
				// Activate group
				if (InputManager.IsActionPressed(InputToAction.ActionIndex.Group, InputToAction.Context.InGame) && m_RequestedWeaponIndex == -1 &&
                    m_PlayerTargeting.m_MostViableTarget.m_TargetableObject != null && !IsTransforming())
				{
					// Opens the radial menu on the best target, but only with no weapon requested
					// and outside transformation.
					ClientApplication.instance.GetComponentInChildren<TUUIPlayerRadialMenu>().OnPlayerTarget(m_PlayerTargeting.m_MostViableTarget.Object());
				}

                // Robot weapon switching. Each key uses SetLastBotWeaponUsed, and all but holster
                // are refused in the inner base.
                if (!IsTransforming() && !m_CombatEffect.WeaponChangeBlocked() && !m_BlockWeaponEquipmentInput)
                {
                    if (InputManager.IsActionPressed(InputToAction.ActionIndex.ToggleLastWeapon, InputToAction.Context.InGame) && !isInInnerBase)
                    {
                        // Toggles to the previous weapon, or redraws the last one when currently
                        // holstered.
                        int weaponID = m_PreviousBotWeaponUsed;
                        if (m_WeaponControl.m_CurrentWeaponIndex == -1)
                        {
                            weaponID = m_LastBotWeaponUsed;
                        }
                        SetLastBotWeaponUsed(weaponID, true);
                    }

					if (InputManager.IsActionPressed(InputToAction.ActionIndex.WeaponUp, InputToAction.Context.InGame) && !isInInnerBase)
					{
						// Cycles 0, 1, 2, 0. From holstered it starts at 0.
						int currentweapon = 0;
						if (m_WeaponControl.m_CurrentWeaponIndex != -1)
						{
							currentweapon = (m_WeaponControl.m_CurrentWeaponIndex + 1 < 3) ? m_WeaponControl.m_CurrentWeaponIndex + 1 : 0;
						}

                        SetLastBotWeaponUsed(currentweapon, true);
					}
					else if (InputManager.IsActionPressed(InputToAction.ActionIndex.WeaponDown, InputToAction.Context.InGame) && !isInInnerBase)
					{
						// Cycles 2, 1, 0, 2. From holstered it starts at 2.
						int currentweapon = 2;
						if (m_WeaponControl.m_CurrentWeaponIndex != -1)
						{
							currentweapon = (m_WeaponControl.m_CurrentWeaponIndex - 1 >= 0) ? m_WeaponControl.m_CurrentWeaponIndex - 1 : 2;
						}

                        SetLastBotWeaponUsed(currentweapon, true);
					}
					else if (InputManager.IsActionPressed(InputToAction.ActionIndex.Weapon1, InputToAction.Context.InGame) && !isInInnerBase)
					{
                        SetLastBotWeaponUsed(0, true);
                    }
                    else if (InputManager.IsActionPressed(InputToAction.ActionIndex.Weapon2, InputToAction.Context.InGame) && !isInInnerBase)
                    {
                        SetLastBotWeaponUsed(1, true);
                    }
                    else if (InputManager.IsActionPressed(InputToAction.ActionIndex.Weapon3, InputToAction.Context.InGame) && !isInInnerBase)
                    {
                        SetLastBotWeaponUsed(2, true);
                    }
                    else if (InputManager.IsActionPressed(InputToAction.ActionIndex.HolsterWeapon, InputToAction.Context.InGame))
                    {
                        // Holster toggles: it redraws the last weapon (or 0) when empty-handed,
                        // otherwise it puts the weapon away.
                        if (m_WeaponControl.m_CurrentWeaponIndex == -1 && !isInInnerBase)
                        {
                            SetLastBotWeaponUsed(m_LastBotWeaponUsed == -1 ? 0 : m_LastBotWeaponUsed, true);
                        }
                        else
                        {
                            // SetLastBotWeaponUsed(-1) would overwrite the history, so the last
                            // weapon is restored afterwards so that redrawing knows what to pick.
                            int before = m_LastBotWeaponUsed;
                            SetLastBotWeaponUsed(-1, true);
                            m_LastBotWeaponUsed = before; // We have to keep last weapon from herebefore
                        }
                    }
                    else if((InputManager.IsActionPressed(InputToAction.ActionIndex.Weapon1, InputToAction.Context.InGame)
                        || InputManager.IsActionPressed(InputToAction.ActionIndex.Weapon2, InputToAction.Context.InGame) ||
                        InputManager.IsActionPressed(InputToAction.ActionIndex.Weapon3, InputToAction.Context.InGame)) && isInInnerBase)
                    {
                        // Reached only in the inner base, because the weapon key branches above
                        // require being outside it.
                        IGameUI.SecondaryNotification(TextLookup.Lookup("UIGameCannotUseWeapons", true), true, 2, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
                    }
                }
            }

			// Stunned or knocked-down players cannot move.
			if (IsStunned() || IsKnockedDown())
			{
				m_DestinationInput = Vector2.zero;
			}
			else
			{
				m_DestinationInput.x = InputManager.Horizontal(InputToAction.Context.InGame);
				m_DestinationInput.y = InputManager.Vertical(InputToAction.Context.InGame);
			}

			if (InputManager.IsActionHeld(InputToAction.ActionIndex.LockOn, InputToAction.Context.InGame))
			{
				SetPressedAim(true);
			}

            // With no weapon drawn, fire draws the last weapon (or weapon 0) instead of firing.
            if (InputManager.IsActionPressed(InputToAction.ActionIndex.FireWeapon, InputToAction.Context.InGame))
            {
                if (m_WeaponControl.m_CurrentWeaponIndex != -1)
                {
                    SetPressedFire(true);
                }
                else if (!IsTransforming() && !m_CombatEffect.WeaponChangeBlocked() && !isInInnerBase)
                {
                    if (m_LastBotWeaponUsed != -1)
                    {
                        SetLastBotWeaponUsed(m_LastBotWeaponUsed, true);
                    }
                    else
                    {
                        SetLastBotWeaponUsed(0, true);
                    }
                }
            }

            if (InputManager.IsActionPressed(InputToAction.ActionIndex.FireSpecial, InputToAction.Context.InGame) && !SpecialRestrictedByTier())
            {
                SetPressedFireSpecial(true);
            }

            if (InputManager.IsActionHeld(InputToAction.ActionIndex.FireWeapon, InputToAction.Context.InGame))
            {
                SetHoldingFire(true);
			}

			if (InputManager.IsActionPressed(InputToAction.ActionIndex.Jump, InputToAction.Context.InGame))
			{
				SetPressedJump(true);
			}

			// Shield state machine. It is skipped without an energon store or shield data, in
			// restricted tiers, and before the match starts.
			if (m_EnergonStoreComponent && m_ShieldData && !EquipmentRestrictedByTier() && !WaitingToStartGame())
			{
				switch (CurrentShieldState())
				{
					case ShieldState.Idle:
						// Activation needs the button held with no fire input this frame, enough
						// energon for one second in main store plus trickle bucket, robot form,
						// and no transformation, inner base or blocking effect.
						if (InputManager.IsActionHeld(InputToAction.ActionIndex.Shield, InputToAction.Context.InGame) &&
							!HasPressedFire() && !HasPressedFireSpecial() && !IsHoldingFire() &&
							m_NetworkUserClientState.Character.EnergonMainStore + m_NetworkUserClientState.Character.TrickleBucket >= m_ShieldData.EnergonCostForOneSecond() &&
							!isInInnerBase && !IsTransforming() && !IsTransformingToVehicle() && !m_CombatEffect.EquipmentUseBlocked() && !m_CombatEffect.EnergonShieldBlocked() && !IsPhysicsVehicle() && !m_CombatEffect.WeaponChangeBlocked())
						{
							ActivateShield();
						}
						break;
					case ShieldState.Active:
						// While held and not yet full, the fill rises at 1 / m_ActiveDuration per
						// second from the captured start. Example: a 4 s duration from 0 gives 0.5
						// after 2 s; after 4 s it is 1, and the next frame drops into Reloading.
						if (InputManager.IsActionHeld(InputToAction.ActionIndex.Shield, InputToAction.Context.InGame) && !HasPressedFire() && !HasPressedFireSpecial() && !IsHoldingFire() && !m_CombatEffect.EnergonShieldBlocked() && m_CurrentShieldFactor < 1.0f && m_ShieldStartTime > 0.0f)
						{
							if (m_ShieldStartTime != 0.0f)
							{
								m_CurrentShieldFactor = m_StartShieldFactor + (1.0f / m_ShieldData.m_ActiveDuration) * (Time.time - m_ShieldStartTime);
								m_CurrentShieldFactor = Mathf.Clamp01(m_CurrentShieldFactor);
							}
							m_CanActivateShield = false;
						}
						else
						{
							// Releasing, firing, being blocked or filling up ends the shield. The
							// start time is reused as the reload clock.
							ChangeShieldState(ShieldState.Reloading);
							m_ShieldStartTime = Time.time;
							m_CanActivateShield = false;
						}
						break;
					// Releasing the button here also re-arms activation for the Cooling state.
					case ShieldState.Reloading:
						if (!InputManager.IsActionHeld(InputToAction.ActionIndex.Shield, InputToAction.Context.InGame))
						{
							m_CanActivateShield = true;
						}
						// Once m_CooldownDuration has passed, Cooling starts draining from the
						// current fill.
						if (m_ShieldData.m_CooldownDuration + m_ShieldStartTime < Time.time)
						{
							ChangeShieldState(ShieldState.Cooling);
							m_ShieldStartTime = Time.time;
							m_StartShieldFactor = m_CurrentShieldFactor;
						}
						break;
					case ShieldState.Cooling:
						// Reactivating from Cooling starts from the partly drained fill, because
						// ActivateShield captures the current factor.
						if (m_CanActivateShield && InputManager.IsActionHeld(InputToAction.ActionIndex.Shield, InputToAction.Context.InGame) && m_NetworkUserClientState.Character.EnergonMainStore + m_NetworkUserClientState.Character.TrickleBucket >= m_ShieldData.EnergonCostForOneSecond() &&
							!isInInnerBase && !IsTransforming() && !IsTransformingToVehicle() && !m_CombatEffect.EquipmentUseBlocked() && !m_CombatEffect.EnergonShieldBlocked() && !IsPhysicsVehicle() && !m_CombatEffect.WeaponChangeBlocked())
						{
							ActivateShield();
						}
						if (!InputManager.IsActionHeld(InputToAction.ActionIndex.Shield, InputToAction.Context.InGame))
						{
							m_CanActivateShield = true;
						}
						// Drains at 1 / m_RechargeDuration per second. Example: 0.5 with a 2 s
						// recharge reaches 0 after 1 s, and the state returns to Idle.
						m_CurrentShieldFactor = m_StartShieldFactor - (1.0f / m_ShieldData.m_RechargeDuration) * (Time.time - m_ShieldStartTime);
						m_CurrentShieldFactor = Mathf.Clamp01(m_CurrentShieldFactor);
						if (m_CurrentShieldFactor <= 0.0f)
						{
							ChangeShieldState(ShieldState.Idle);
							m_ShieldStartTime = 0.0f;
							m_CanActivateShield = true;
						}
						break;
				}
			}

            // Robot equipment slots 0 to 2 and the consumable. They are also refused while a
            // transform is running or was pressed this frame, or inside a spawn area.
            if (!isInInnerBase && !m_BlockWeaponEquipmentInput && !EquipmentRestrictedByTier() && !WaitingToStartGame() && !IsTransforming() && !HasPressedTransform() && !GetInSpawnArea())
            {
                if (InputManager.IsActionPressed(InputToAction.ActionIndex.Equipment1, InputToAction.Context.InGame)) 
                { 
					ActivateEquipment(0);
                }

                if (InputManager.IsActionPressed(InputToAction.ActionIndex.Equipment2, InputToAction.Context.InGame)) 
                {
					ActivateEquipment(1);
                }

                if (InputManager.IsActionPressed(InputToAction.ActionIndex.Equipment3, InputToAction.Context.InGame)) 
                {
					ActivateEquipment(2);
                }

				if (InputManager.IsActionPressed(InputToAction.ActionIndex.Consumable, InputToAction.Context.InGame))
				{
					ActivateConsumable();
                }
            }
            else
            {
                // Explains the refusal, with a separate message when a transformation is the
                // cause.
                if (InputManager.IsActionPressed(InputToAction.ActionIndex.Equipment1, InputToAction.Context.InGame) || InputManager.IsActionPressed(InputToAction.ActionIndex.Equipment2, InputToAction.Context.InGame) || InputManager.IsActionPressed(InputToAction.ActionIndex.Equipment3, InputToAction.Context.InGame))
                {
                    if (!m_BlockWeaponEquipmentInput)
                    {
                        if (IsTransforming() || HasPressedTransform())
                        {
                            IGameUI.SecondaryNotification(TextID.UIGameCannotUseEquipmentTransform, true, 2, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
                        }
                        else
                        {
                            IGameUI.SecondaryNotification(TextID.UIGameCannotUseEquipment, true, 2, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
                        }
                    }
                }
            }
		}
	}

	/// <summary>
	/// Blends the visual body yaw towards the movement direction at up to 600 degrees per second.
	/// Spine bones 1 to 3 are counter-rotated so the upper body keeps facing while the legs turn.
	/// Then the root yaw is set to the aim root plus the visual offset.
	/// </summary>
	public void HandleUpperBodyLocomotionRotations()
	{
		float extraAngle = 0.0f;

		if (!IsTransforming())
		{
			m_BotVisualYRotation = BlendAngleToDestination(m_BotVisualYRotation, m_BotMotionYRotation, m_VisualTurnBlend, 600.0f, ref extraAngle);
			// Half counter-rotation without a ready weapon and full with one. Example: a visual
			// yaw of 40 gives a spine adjust of -20 or -40.
			float amount = 0.5f + (m_PlayerInterface.m_WeaponControlClient.IsWeaponReady() ? 0.5f : 0.0f);
			m_LocomotionSpineYAdjust = -(m_BotVisualYRotation * amount);
			for (int i = 1; i < 4; ++i)
			{
				m_SpineBones[i].Rotate(Vector3.up, m_LocomotionSpineYAdjust * m_SpineRotationWeights[i], Space.World);
			}
		}

		if (!IsPhysicsVehicle())
		{
			// Only yaw is kept on the root; any pitch or roll is discarded.
			Vector3 rootRot = transform.rotation.eulerAngles;
			rootRot.y = m_BotRootYRotation + m_BotVisualYRotation;

			// Make sure we don't weigh the bot down
			if (rootRot.x != 0.0f || rootRot.z != 0.0f)
			{
				rootRot.x = 0.0f;
				rootRot.z = 0.0f;
			}
			transform.rotation = Quaternion.Euler(rootRot);
		}
	}

	/// <summary>
	/// While blending out, moves part of the upper-body yaw offset into the root each frame, with
	/// the fraction ramping to 1 over one second. Example: offset 30 with blend 0.5 moves 15,
	/// leaving an offset of 15, turning the root by -15 and passing 15 to the aim spine adjust.
	/// </summary>
	public void HandleUpperBodyRotationBlend()
	{
		if (!BlendOutUpperBodyRotation())
		{
			m_UpperBodyRotationBlend = 0.0f;
			return;
		}

		m_UpperBodyRotationBlend = Mathf.Min(m_UpperBodyRotationBlend + Time.deltaTime, 1.0f);

		float addAmount = m_BotUpperBodyRotationOffset * m_UpperBodyRotationBlend;
		m_BotUpperBodyRotationOffset = MathUtils.WrapAngleDegreesSigned(m_BotUpperBodyRotationOffset - addAmount);
		m_BotRootYRotation = MathUtils.WrapAngleDegreesSigned(m_BotRootYRotation - addAmount);
		ModifyAimSpineYAdjust(addAmount);
	}

	/// <summary>
	/// Keeps the upper body aimed at the camera's desired yaw within the rig and weapon limits. Aim
	/// beyond a limit turns the root instead. When stationary is true and a turn is flagged, the
	/// upper body snaps back towards the middle of its range.
	/// </summary>
	public void HandleTurning(bool stationary)
	{
		if (IsKnockedDown() || IsStunned())
		{
			return;
		}

		// While transforming, all offsets are zeroed and the root follows the desired yaw
		// directly.
		if (IsTransforming())
		{
			m_UpperBodyRotationBlend = 0.0f;
			m_BotUpperBodyRotationOffset = m_BotMotionYRotation = m_BotVisualYRotation = 0.0f;
			m_BotRootYRotation = MathUtils.WrapAngleDegreesSigned(Mathf.LerpAngle(m_BotRootYRotation, m_PlayerRotationControl.m_DesiredRotation.y, MathUtils.FrameCompensatedInterpRate(30.0f, Time.deltaTime)));
		}
		else
		{
			WeaponControlClient weapon = m_WeaponControl as WeaponControlClient;
			// Angle between the desired yaw and the root, adjusted by the weapon before the limits
			// are checked.
			float angle = Mathf.DeltaAngle(m_PlayerRotationControl.m_DesiredRotation.y, MathUtils.WrapAngleDegreesSigned(m_BotRootYRotation));
			angle = weapon.CalcAimSpineY(angle);
			float minAngle = MinUpperBodyAngle();
			float maxAngle = MaxUpperBodyAngle();

			bool snapToLimits = true;
			if (angle < minAngle)
			{
				m_BotUpperBodyRotationOffset = minAngle;
				// The overshoot plus 0.1 degree goes into the root. Example: limits -50 to 10 with
				// an angle of -60 gives an offset of -50 and an addAmount of -10.1, so the root
				// turns by 10.1 and m_Turning becomes 1.
				float addAmount = MathUtils.WrapAngleDegreesSigned(angle - minAngle) - 0.1f;
				m_BotRootYRotation -= addAmount;
				ModifyAimSpineYAdjust(addAmount);
				m_Turning = 1;
				m_TotalTurnAmount = 0.0f;
				snapToLimits = false;
			}
			else if (angle > maxAngle)
			{
				m_BotUpperBodyRotationOffset = maxAngle;
				// Mirror of the case above for the upper limit, with 0.1 degree added the other
				// way and m_Turning set to -1.
				float addAmount = MathUtils.WrapAngleDegreesSigned(angle - maxAngle) + 0.1f;
				m_BotRootYRotation -= addAmount;
				ModifyAimSpineYAdjust(addAmount);
				m_Turning = -1;
				m_TotalTurnAmount = 0.0f;
				snapToLimits = false;
			}
			else
			{
				m_BotUpperBodyRotationOffset = angle;
			}

			// The snap-back only runs on calls with stationary set. Update calls this with false.
			if (m_Turning != 0 && snapToLimits && stationary)
			{
				// Moves at up to 100 degrees per second towards the range midpoint, turning the
				// root by the same amount. The turn ends once the step is under 0.1 degree or 40
				// degrees have been turned in total.
				m_DestinationTurnAngle = MathUtils.WrapAngleDegreesSigned((minAngle + maxAngle) * 0.5f);

				float addAmount = 0.0f;
				m_BotUpperBodyRotationOffset = BlendAngleToDestination(m_BotUpperBodyRotationOffset, m_DestinationTurnAngle, 15.0f, 100.0f, ref addAmount);
				m_BotRootYRotation += addAmount;
				ModifyAimSpineYAdjust(-addAmount);
				m_TotalTurnAmount += Mathf.Abs(addAmount);
				if (Mathf.Abs(addAmount) < 0.1f || m_TotalTurnAmount > 40.0f)
				{
					m_Turning = 0;
				}
			}
			m_BotRootYRotation = MathUtils.WrapAngleDegreesSigned(m_BotRootYRotation);
		}
	}

	/// <summary>
	/// Applies the aim pose to the spine. The yaw offset is spread over bones 1 to 3 by their
	/// weights, and a third of the pitch goes to each bone. The root yaw is then set again.
	/// </summary>
	public void HandleUpperBodyAimRotations()
	{
		if (IsPhysicsVehicle())
		{
			return;
		}
		if (IsDead())
		{
			return;
		}

		if (!IsTransforming() && SpineBaseBone() != null)
		{
			Vector3 xAxisB = SpineBaseBone().right;
			if (!m_WeaponControl.IsMeleeWeapon())
			{
				// The spine base is un-yawed around the read so that the weapon's x axis is
				// measured as if the upper body faced the root, then rotated back.
				SpineBaseBone().Rotate(Vector3.up, -m_BotUpperBodyRotationOffset, Space.World);
				xAxisB = m_WeaponControl.GetWeaponXAxis();
				SpineBaseBone().Rotate(Vector3.up, m_BotUpperBodyRotationOffset, Space.World);
			}
			float yB = -m_BotUpperBodyRotationOffset;
			// The pitch is divided evenly across the three spine bones.
			float xB = m_AimSpineXAdjust / 3.0f;

			for (int i = 1; i < 4; ++i)
			{
				m_SpineBones[i].Rotate(Vector3.up, (yB) * m_SpineRotationWeights[i], Space.World);
				m_SpineBones[i].Rotate(xAxisB, xB, Space.World);
			}
		}

		Vector3 rot = transform.rotation.eulerAngles;
		rot.y = m_BotRootYRotation + m_BotVisualYRotation;
		transform.rotation = Quaternion.Euler(rot);
	}

	/// <summary>
	/// Turns m_CurrentInput into m_Locomotion.m_DestinationVelocity, choosing running forward or
	/// back and the motion yaw, and layers slope behaviour on top.
	/// </summary>
	void SetupMotion()
	{
		Vector3 baseMotion = Vector3.zero;

		// Nothing moves while the tutorial has movement disabled, not even the slope slide.
		if (!TutorialSequence.ArePlayerControlsEnabled(TutorialSequence.PlayerControls.Movement))
		{
			return;
		}

		// locks player when positive direction
		if (m_CurrentInput.y > 0.0f && this.IsMeleeTargeting())
		{
			// Forward input is cancelled once the melee target is within two controller radii
			// horizontally.
			if (m_PlayerTargeting.m_CurrentTarget != null)
			{
				Vector3 inRadius = this.transform.position - m_PlayerTargeting.m_CurrentTarget.WorldPosition;
				if (inRadius.MagnitudeXZ() < m_CharacterController.radius * 2)
				{
					m_CurrentInput.y = 0.0f;
				}
			}
		}

		// An active shield, a turn block or sniping freezes movement input.
		if (RotationBlocked())
		{
			m_CurrentInput = Vector2.zero;
		}

		if (m_CombatEffect != null && m_CombatEffect.IsSniping())
		{
			m_CurrentInput = Vector2.zero;
		}

		if (m_CurrentInput.x != 0.0f || m_CurrentInput.y != 0.0f)
		{
			// Angle between the camera's yaw and the direction the body faces, meaning the root
			// minus the upper-body offset.
			float angleFromRobot = Mathf.DeltaAngle(m_PlayerRotationControl.m_DesiredRotation.y, m_BotRootYRotation - m_BotUpperBodyRotationOffset);
			// Stick direction in degrees, clockwise from forward. Example: (1, 0) gives 90 and (0,
			// -1) gives 180.
			float desiredAngle = Mathf.Atan2(m_CurrentInput.x, m_CurrentInput.y) * Mathf.Rad2Deg;
			float desiredAngleFromRobot = MathUtils.WrapAngleDegreesSigned(Mathf.DeltaAngle(angleFromRobot, desiredAngle));
			float desiredRequestedAngle = MathUtils.WrapAngleDegreesSigned(m_PlayerRotationControl.m_DesiredRotation.y + desiredAngle);

			// How far the requested world direction is from where the body faces. This picks
			// running forward or back.
			float desiredAngleFromBot = MathUtils.WrapAngleDegreesSigned(Mathf.DeltaAngle(m_BotRootYRotation - m_BotUpperBodyRotationOffset, desiredRequestedAngle));
			// Hysteresis for direction switching
			const float HysteresisAmount = 25.0f;
			// Hysteresis: the forward cone is 95 degrees, widened to 120 while already running
			// forward, so small changes do not flip the run direction.
			float test = 95.0f + (WasRunningForwards() ? HysteresisAmount : 0.0f);
			if (Mathf.Abs(desiredAngleFromBot) < test)
			{
				SetRunningForward(true);
			}
			else
			{
				// Running back flips the motion yaw by 180 so the legs face away from the travel
				// direction.
				SetRunningBack(true);
				desiredAngleFromRobot = MathUtils.WrapAngleDegreesSigned(desiredAngleFromRobot + 180.0f);
			}

			if (IsMeleeTargeting())
			{
				float cameraTargetingAngleOffset = 0.0f;
				if (WeaponControl() != null && WeaponControl().m_CurrentWeaponData != null)
				{
					cameraTargetingAngleOffset = WeaponControl().m_CurrentWeaponData.m_TargetingData.m_MeleeCameraTargetingAngleOffset;
				}
				m_BotMotionYRotation = MathUtils.WrapAngleDegreesSigned(desiredAngleFromRobot + cameraTargetingAngleOffset);
			}
			else
			{
				m_BotMotionYRotation = desiredAngleFromRobot;
			}

			Quaternion rotate;
			// Undoes the 180-degree flip so the velocity still points where the stick asked.
			if (IsRunningBack())
			{
				rotate = Quaternion.Euler(0, m_BotRootYRotation + m_BotMotionYRotation - 180, 0);
			}
			else
			{
				rotate = Quaternion.Euler(0, m_BotRootYRotation + m_BotMotionYRotation, 0);
			}
			baseMotion = rotate * Vector3.forward;
			m_LastNonZeroDestinationVelocity = baseMotion;
		}
		else
		{
			m_BotMotionYRotation = 0.0f;
		}
		// Slope contacts recorded by OnControllerColliderHit since the last frame decide
		// IsOnSlope, and then the count restarts.
		SetIsOnSlope(m_NumSlopeImpacts > 0);
		m_NumSlopeImpacts = 0;

		float bouncePreventAmount = 0.25f; // gives base bounce time, this can be added on in collision detection if on slope
		// When the requested direction is more than 90 degrees from the slope direction, movement
		// turns sideways along the slope, scaled from 1 at 90 degrees down to 0 at 180. Example:
		// 135 degrees gives 0.5.
		if (IsOnSlope())
		{
			float directionMul = 0.0f;
			Vector3 destVelWithCurrentSpeed = m_LastNonZeroDestinationVelocity * m_CurrentRunspeed;
			float slopeDirAngle = Mathf.Atan2(m_SlopeDirection.x, m_SlopeDirection.z) * Mathf.Rad2Deg;
			// Uses the root's yaw when there is no remembered travel direction.
			float destVelAngle = destVelWithCurrentSpeed.sqrMagnitude > 0.001f ? (Mathf.Atan2(destVelWithCurrentSpeed.x, destVelWithCurrentSpeed.z) * Mathf.Rad2Deg) : transform.rotation.eulerAngles.y;
			float angleBetween = Mathf.DeltaAngle(slopeDirAngle, destVelAngle);
			if (Mathf.Abs(angleBetween) > 90.0f)
			{
				Vector3 dir = (m_SlopeDirection).WithY(0.0f).normalized;

				float yAngle = Mathf.Sign(angleBetween) < 0.0f ? -90.0f : 90.0f;
				Quaternion rot = Quaternion.Euler(0.0f, yAngle, 0.0f);

				dir = rot * dir;
				directionMul = 1.0f - ((Mathf.Abs(angleBetween) - 90.0f) / 90.0f);
				baseMotion = dir * directionMul;
			}

			RaycastHit hitInfo = new RaycastHit();
			Vector3 locatedOnSlope = m_SlopeOrigin;
			// Probes 5 units along the slope from the contact point. Without a hit, the end point
			// is taken as 5 units along.
			bool ok = PhysicsUtils.RaycastAllIgnoreFaction(new Ray(locatedOnSlope, m_SlopeDirection), 5.0f, Faction.UNKNOWN, out hitInfo, m_CharacterController.collider);
			Vector3 endPos = ok ? hitInfo.point : locatedOnSlope + m_SlopeDirection * 5.0f;
			// On the first slope frame, when not just landed and with a below-limit surface at the
			// probe, the sideways motion is applied as velocity and the slope state is dropped.
			if (!m_WasOnSlope && ok && directionMul > 0.0f && !m_Locomotion.JustLanded())
			{
				float slopeAngle = Mathf.Acos(Vector3.Dot(hitInfo.normal, Vector3.up)) * Mathf.Rad2Deg;
				if (slopeAngle < m_SlopeLimit)
				{
					m_Locomotion.SetCurrentVelocity((baseMotion * m_CurrentRunspeed), m_PlayerInterface.GetBotData().Gravity * 2.0f);
					SetIsOnSlope(false);
				}
			}
			// Larger drops below the player speed up the slide ramp. Example: a 2.5 unit drop
			// gives 0.25 + 0.5 = 0.75.
			bouncePreventAmount += Mathf.Max(transform.position.y - endPos.y, 0.0f) / 5.0f;
		}
		Vector3 slopeMotion = Vector3.zero;
		if (IsOnSlope())
		{
			// Captured before the update so the fall clip starts only when the multiplier crosses
			// 0.5.
			bool wasSlopeVelocityMinimum = m_SlopeVelMult < 0.5f;
			if (m_Locomotion.JustLanded())
			{
				m_SlopeVelMult = 1.0f;
			}
			// The slide multiplier ramps by bouncePreventAmount per second. It is capped at the
			// slope direction's vertical size, so steeper slopes allow faster slides, and landing
			// resets it to 1 before the cap applies.
			m_SlopeVelMult = Mathf.Min(m_SlopeVelMult + Time.deltaTime * bouncePreventAmount, Mathf.Abs(m_SlopeDirection.y));
			slopeMotion = m_SlopeDirection.WithY(0.0f) * m_SlopeVelocity * m_SlopeVelMult;
			m_Locomotion.SetCurrentYVelocity(m_PlayerInterface.GetBotData().Gravity * 2.0f);

			if (!wasSlopeVelocityMinimum && m_SlopeVelMult > 0.5f)
			{
				GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("Fall"));
			}
		}
		// Final velocity is the run motion plus the horizontal slide.
		m_Locomotion.m_DestinationVelocity = baseMotion * m_CurrentRunspeed + slopeMotion;
		m_WasOnSlope = IsOnSlope();
	}

	/// <summary>
	/// A straight copy with no smoothing. It runs in FixedUpdate, so motion uses the last input
	/// gathered in Update.
	/// </summary>
	void BlendInputValues()
	{
		m_CurrentInput.x = m_DestinationInput.x;
		m_CurrentInput.y = m_DestinationInput.y;
	}

	protected override void FixedUpdate() 
	{
		BlendInputValues();
		base.FixedUpdate();
	}

	/// <summary>
	/// Sets m_CurrentRunspeed from the movement state. It accelerates towards the destination
	/// speed, decelerates from above the cap, and then updates the visual blend.
	/// </summary>
	void UpdateRunSpeed()
	{
        // The large default means idle, and running back without stats, never take the over-cap
        // branch below.
        float maxRunspeed = 10000.0f;
        // Transforming into a vehicle adds a forward boost to both speed and acceleration.
        float boostDependingOnHorzVelocity = IsTransforming() && IsTransformingToVehicle() ? m_PlayerInterface.GetBotData().m_IntoVehicleTransformationForwardBoost : 0.0f;
		if (IsRunningForward())
		{
            if (m_SimpleBotStatInterface)
            {
                m_DestinationRunspeed = m_SimpleBotStatInterface.RobotSpeed + boostDependingOnHorzVelocity;
                maxRunspeed = m_DestinationRunspeed;
            }
            else
            {
                m_DestinationRunspeed = m_PlayerInterface.GetBotData().m_MaxForwardRunSpeed + boostDependingOnHorzVelocity;
                maxRunspeed = m_DestinationRunspeed;
            }
		}
		else if (IsRunningBack())
		{
			m_DestinationRunspeed = m_PlayerInterface.GetBotData().m_MaxBackwardRunSpeed;
            if (m_SimpleBotStatInterface)
            {
                maxRunspeed = m_DestinationRunspeed *= m_SimpleBotStatInterface.GetRobotSpeedModifier();
            }
		}
		else
		{
			m_DestinationRunspeed = 0.0f;
		}

		// Below the target it accelerates, scaled by the stat-based factor when one is present.
		if (m_CurrentRunspeed < m_DestinationRunspeed)
		{
			float accelRate = m_PlayerInterface.GetBotData().m_AccelerationRate + boostDependingOnHorzVelocity;
            if (m_SimpleBotStatInterface)
            {
                accelRate *= m_SimpleBotStatInterface.RobotSpeedFactorToApplyToAcceleration();
            }
			m_CurrentRunspeed = Mathf.Min(m_CurrentRunspeed + accelRate * Time.deltaTime, m_DestinationRunspeed);
		}
        else if (m_CurrentRunspeed > maxRunspeed)
        {
            // Above the cap (for example after leaving the vehicle), grounded players ease down at
            // the vehicle-exit deceleration rate, while airborne players lose only 1 unit per
            // second.
            if (m_CharacterController.isGrounded && !IsTransforming())
            {
                m_CurrentRunspeed = Mathf.Lerp(m_CurrentRunspeed, m_DestinationRunspeed, MathUtils.FrameCompensatedInterpRate(m_PlayerInterface.GetBotData().m_FromVehicleTransformationDecelerationRate, Time.deltaTime));
            }
            else
            {
                m_CurrentRunspeed = Mathf.Max(m_CurrentRunspeed - 1.0f * Time.deltaTime, m_DestinationRunspeed);
            }
        }
        else if (m_CurrentRunspeed > m_DestinationRunspeed)
        {
            // Otherwise excess speed drops at 75 units per second. Example: 20 down to 0 takes
            // about 0.27 s.
            m_CurrentRunspeed = Mathf.Max(m_CurrentRunspeed - 75.0f * Time.deltaTime, m_DestinationRunspeed);
        }

		BlendVisualRunSpeed();
	}

	/// <summary>
	/// After base.LateUpdate it reports speed to the module controller, records good positions,
	/// merges ally map data, and then moves the player and places the camera.
	/// </summary>
	protected override void LateUpdate()
	{
		base.LateUpdate();

		// Vehicle speed comes from the rigidbody in units per second. Robot speed is the position
		// change this frame, not divided by time, which HandlePlayerStuck's small robot threshold
		// matches. Grounded speeds ignore the vertical part.
		if (m_ModuleController != null)
		{
			Vector3 velocityThisFrame = Vector3.zero;
			if (IsPhysicsVehicle())
			{
				velocityThisFrame = gameObject.rigidbody.velocity;
				if (!m_GroundVehicle.m_IsAirborne)
				{
					velocityThisFrame.y = 0.0f;
				}
			}
			else
			{
				velocityThisFrame = transform.position - m_LastPosition;
				if (m_CharacterController.isGrounded) // We only care about about the horizontal plane
				{
					velocityThisFrame.y = 0.0f;
				}
			}
			m_ModuleController.CurrentSpeed = velocityThisFrame.magnitude;
			m_ModuleController.InRobotForm = IsRobot();
		}
		m_LastPosition = transform.position;

		// Every m_StoreGoodPositionTime seconds, a snapshot is stored if there is none yet, or if
		// the player moved more than 1 unit or changed form since the last one.
		m_StoreGoodPositionCountdownTimer -= Time.deltaTime;
		if (m_StoreGoodPositionCountdownTimer <= 0.0f) // Store a good position every so often
		{
			m_StoreGoodPositionCountdownTimer = m_StoreGoodPositionTime;
			if (m_PreviousGoodPositions.Count == 0)
			{
				PreviousGoodPositions p;
				p.m_Position = transform.position;
				p.m_Rotation = transform.rotation;
				p.m_RobotForm = IsRobot();
				m_PreviousGoodPositions.Add(p);
			}
			else if ((transform.position - m_PreviousGoodPositions[m_PreviousGoodPositions.Count - 1].m_Position).magnitude > 1.0f ||
					IsRobot() != m_PreviousGoodPositions[m_PreviousGoodPositions.Count - 1].m_RobotForm)
			{
				PreviousGoodPositions p;
				p.m_Position = transform.position;
				p.m_Rotation = transform.rotation;
				p.m_RobotForm = IsRobot();
				m_PreviousGoodPositions.Add(p);
				// Only one entry is removed per append, so the list can stay above the cap after
				// other methods append.
				if (m_PreviousGoodPositions.Count > m_MaxGoodPositionsToStore)
				{
					m_PreviousGoodPositions.RemoveAt(0); // Limit number of items in the list
				}
			}
		}

		CollateMiniMapDataFromAllies();

		// Dead robots still move, for falling, and keep the camera updated.
		if (IsPhysicsVehicle())
		{
			m_Locomotion.HandleMotion();
		}
		else
		{
			if (IsDead())
			{
				m_Locomotion.HandleMotion();
				m_PlayerRotationControl.SetCameraPositionAndRotation();
                m_ThirdPersonCamera.CalcCameraPosAndRot();
			}
			else
			{
				// The rotations come first, then the queued collision push, then the move, so the
				// camera follows the final position.
				HandleUpperBodyLocomotionRotations();
				((WeaponControlClient)m_WeaponControl).ResetShoulderMountedWeaponRotations();
				ControllerColliderHitMoveRequired();
				m_Locomotion.HandleMotion();
				m_PlayerRotationControl.SetCameraPositionAndRotation();
				CalculateCamera();
			}
		}
	}

	/// <summary>
	/// Pushes the locally requested weapon and module to the weapon control, sending DrawWeapon to
	/// the server only when the weapon index changes. Animation handlers call this, so requests
	/// take effect while one of them runs.
	/// </summary>
	void SetWeaponRequest()
	{
		if (m_NetClient && m_WeaponControl.m_RequestedWeaponIndex != m_RequestedWeaponIndex)
		{
			m_NetClient.DrawWeapon(m_RequestedWeaponIndex, m_RequestedModuleIndex);
		}
		m_WeaponControl.m_RequestedModuleIndex = m_RequestedModuleIndex;
		m_WeaponControl.m_RequestedWeaponIndex = m_RequestedWeaponIndex;
	}

	/// <summary>
	/// Unlike RequestRemoveWeapon, this removes the weapon at once and stops the upper-body layer.
	/// </summary>
	void ForceRemoveWeapon()
	{
		m_RequestedWeaponIndex = -1;
		m_RequestedModuleIndex = -1;

		if (m_NetClient && m_WeaponControl.m_RequestedWeaponIndex != m_RequestedWeaponIndex)
		{
			m_NetClient.DrawWeapon(m_RequestedWeaponIndex, m_RequestedModuleIndex);
		}
		m_WeaponControl.ForceRemoveWeapon();
		m_AnimationController[RigIndex()].StopAnimOnLayer((int)AnimationData.AnimLayers.UpperBody);
	}

	/// <summary>
	/// Only sets the request; the next SetWeaponRequest applies it.
	/// </summary>
	public void RequestRemoveWeapon()
	{
		m_RequestedWeaponIndex = -1;
		m_RequestedModuleIndex = -1;
	}

	/// <summary>
	/// Clears every slot whose cooldown has passed and plays its ready sound. Slots 0 and 3 share a
	/// sound, and slot 4 has none.
	/// </summary>
	void UpdateEquipmentCooldown()
	{
		EquipmentData[] equipmentData = m_PlayerInterface.GetBotData().m_EquipmentData;
		for (int index = 0; index < m_EquipmentCooldownStartTime.Length; ++index)
		{
			if (m_EquipmentCooldownStartTime[index] != 0.0f && index < equipmentData.Length && Time.time > (m_EquipmentCooldownStartTime[index] + equipmentData[index].cooldownDuration))
			{
				m_EquipmentCooldownStartTime[index] = 0.0f;
				switch (index)
				{
				case 0:
				case 3:
					AudioManager.PostEvent("GUI/CombatHud/Equipment4_Ready", ActionType.PlaySound, gameObject);
					break;
				case 1:
					AudioManager.PostEvent("GUI/CombatHud/Equipment5_Ready", ActionType.PlaySound, gameObject);
					break;
				case 2:
					AudioManager.PostEvent("GUI/CombatHud/Equipment6_Ready", ActionType.PlaySound, gameObject);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Moving the start time earlier shortens what is left. Example: started at 10 with an 8 s
	/// cooldown, removing 3 makes it ready at 15.
	/// </summary>
	[RPC]
	void ModifyEquipmentCooldown(int equipmentIndex, float timeToRemove)
	{
		if (equipmentIndex < m_EquipmentCooldownStartTime.Length)
		{
			m_EquipmentCooldownStartTime[equipmentIndex] -= timeToRemove;
		}
	}

	/// <summary>
	/// Server-driven reset that makes the slot ready at once.
	/// </summary>
	[RPC]
	void ResetEquipmentCooldown(int equipmentIndex)
	{
		m_EquipmentCooldownStartTime[equipmentIndex] = 0.0f;
		AudioManager.PostEvent("GUI/CombatHud/EquipmentReady", ActionType.PlaySound, gameObject);
	}

	/// <summary>
	/// Checks blocks and the slot's local condition, sends ActivateEquipment to the server, starts
	/// the local cooldown, and plays the equipment clip when the condition held. The server request
	/// is sent even when the local condition failed, and a refusal comes back through
	/// EquipmentActivateFailed.
	/// </summary>
	void ActivateEquipment(int equipmentIndex)
	{
        if (m_CombatEffect == null || m_PlayerInterface == null || m_PlayerInterface.GetBotData() == null)
        {
            return;
        }

		bool validToUse = !m_CombatEffect.EquipmentUseBlocked();
		EquipmentData[] equipmentData = m_PlayerInterface.GetBotData().m_EquipmentData;
		bool isEffectValidToUse = true;

		if (equipmentIndex < equipmentData.Length)
		{
			if (equipmentData[equipmentIndex] == null)
			{
				// no equipment data
				return;
			}

			// Immune equipment ignores disable effects.
			if (equipmentData[equipmentIndex].immuneToDisableEffects == true)
			{
				validToUse = true;
			}

			if (validToUse)
			{
				switch (equipmentData[equipmentIndex].m_ConditionalData.m_Condition)
				{
				case EquipmentData.ConditionalData.Condition.None:
					break;
				case EquipmentData.ConditionalData.Condition.ShieldsRemainingGreaterThanPercentage:
					// Percentage of shields left. Example: 50 of 200 is 25, so a threshold of 30
					// fails.
					float per = (100.0f / m_HealthComponent.MaxShields) * m_HealthComponent.Shields;
					if (per < equipmentData[equipmentIndex].m_ConditionalData.m_Value)
					{
						isEffectValidToUse = false;
					}
					break;
				case EquipmentData.ConditionalData.Condition.IfHasModuleEffectWithTags:
					if (m_ModuleController.AreTagsPresentInEffects(equipmentData[equipmentIndex].m_ConditionalData.m_Tags) == false)
					{
						isEffectValidToUse = false;
					}
					break;
				case EquipmentData.ConditionalData.Condition.IfDoesNotHaveModuleEffectWithTags:
					if (m_ModuleController.AreTagsPresentInEffects(equipmentData[equipmentIndex].m_ConditionalData.m_Tags) == true)
					{
						isEffectValidToUse = false;
					}
					break;
				case EquipmentData.ConditionalData.Condition.WithinRangeOfSpawnedEntityWithTag:
					if (m_ModuleController.WithinRangeOfSpawnedEntityWithTag(equipmentData[equipmentIndex].m_ConditionalData.m_Tags, equipmentData[equipmentIndex].m_ConditionalData.m_Value) == false)
					{
						isEffectValidToUse = false;
					}
					break;
				case EquipmentData.ConditionalData.Condition.EntitiesWithinArea:
					if (m_ModuleController.CountEntitiesInAreaForEquipment(equipmentData[equipmentIndex]) < equipmentData[equipmentIndex].m_ConditionalData.m_Value)
					{
						isEffectValidToUse = false;
					}
					break;
                default:
					Logger.Error(GameLog.PLAYER, "ActivateEquipment condition not handled: " + equipmentData[equipmentIndex].m_ConditionalData.m_Condition.ToString());
                    break;
				}

				// Single player ignores the cooldown.
				if (m_PlayerInterface.IsSinglePlayer() || m_EquipmentCooldownStartTime[equipmentIndex] == 0.0f)
				{
					if (m_NetClient)
                    {
						networkView.RPC("ActivateEquipment", uLink.RPCMode.Server, equipmentIndex);
					}

					// The transformation action never plays an equipment clip.
					if (isEffectValidToUse && equipmentIndex != (int)EquipmentData.EquipmentIndex.TransformationAction)
                    {
						AnimationController robotAnim = GetRobotAnimationController();
						if (robotAnim != null && robotAnim.CanPlayEquipmentAnim() && m_WeaponControl != null && equipmentData[equipmentIndex].CanPlayEquipmentAnim(m_WeaponControl.m_CurrentWeaponIndex))
						{
							// Clip names are one-based. Slot 0 plays "Equipment1".
							robotAnim.PlayAnim("Equipment" + (equipmentIndex + 1));
							if (equipmentData[equipmentIndex].RemoveWeaponWhenPlayingAnim(m_WeaponControl.m_CurrentWeaponIndex))
							{
								m_WeaponControl.SetWeaponRenderState(false);
							}
							else if (equipmentData[equipmentIndex].CanPlayAnimOnWeapon(m_WeaponControl.m_CurrentWeaponIndex))
							{
								((WeaponControlClient)m_WeaponControl).PlayWeaponAnims("Equipment");
							}
						}
					}

					// The local cooldown starts immediately, whatever the server later decides.
					m_EquipmentCooldownStartTime[equipmentIndex] = Time.time;
					IGameUI.EquipmentActivated(equipmentIndex);
				}
			}
		}
	}

	/// <summary>
	/// Server refusal. It cancels the local cooldown, plays the ready sound, and explains which
	/// condition failed.
	/// </summary>
	[RPC]
	void EquipmentActivateFailed(int equipmentIndex)
	{
		EquipmentData[] equipmentData = m_PlayerInterface.GetBotData().m_EquipmentData;
		if (equipmentIndex < equipmentData.Length)
		{
			m_EquipmentCooldownStartTime[equipmentIndex] = 0.0f;
			AudioManager.PostEvent("GUI/CombatHud/EquipmentReady", ActionType.PlaySound, gameObject);
			switch (equipmentData[equipmentIndex].m_ConditionalData.m_Condition)
			{
			case EquipmentData.ConditionalData.Condition.None:
				Logger.Error(GameLog.PLAYER, "EquipmentActivateFailed but condition is None");
				break;
			case EquipmentData.ConditionalData.Condition.IfHasModuleEffectWithTags:
				IGameUI.SecondaryNotification(TextManager.Text(TextID.UIGameCannotUseEquipmentNoEffect), true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
				break;
			case EquipmentData.ConditionalData.Condition.IfDoesNotHaveModuleEffectWithTags:
				IGameUI.SecondaryNotification(TextManager.Text(TextID.UIGameCannotUseEquipmentEffect), true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
				break;
			case EquipmentData.ConditionalData.Condition.ShieldsRemainingGreaterThanPercentage:
				IGameUI.SecondaryNotification(TextManager.Text(TextID.UIGameCannotUseEquipmentNoShield), true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
				break;
			case EquipmentData.ConditionalData.Condition.WithinRangeOfSpawnedEntityWithTag:
				IGameUI.SecondaryNotification(TextManager.Text(TextID.UIGameCannotUseEquipmentOutRange), true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
				break;
			case EquipmentData.ConditionalData.Condition.EntitiesWithinArea:
				IGameUI.SecondaryNotification(TextManager.Text(TextID.UIGameCannotUseEquipmentNoEnemies), true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
				break;
			}
		}
	}

	/// <summary>
	/// Networked only. It goes through every consumable-type item in the current loadout and sends
	/// the first one with stock once the shared cooldown has passed.
	/// </summary>
	void ActivateConsumable()
	{
		if (m_NetClient)
		{
            WelreLia.Bot bot = IGameUI.CalcCurrentBotUID();
            LoadOut loadout = LoadoutHelper.GetLoadOut(bot);

            if (loadout != null && loadout.consumables != null && loadout.consumables.Length > 0)
            {
                for (int loop = 0; loop < loadout.consumables.Length; ++loop)
                {
                    ConsumableData data = GameItemDatabase.GetItem((int)loadout.consumables[loop]) as ConsumableData;

                    if (data.type == ConsumableData.ConsumableType.Consumable)
                    {
                        int ItemUid = data.GetItemUID();
                        WelreLia.Consumable Consumable = (WelreLia.Consumable)ItemUid;

                        int consumableCount = PlayerInventory.ConsumableCount(Consumable);

                        if (consumableCount > 0 && Time.time > m_ConsumableCooldownTimer)
                        {
                            networkView.RPC("ActivateConsumable", uLink.RPCMode.Server, Consumable);
                            // Once one is sent the timer moves ahead, so later items in the same
                            // loop are skipped unless their cooldown is negative.
                            m_ConsumableCooldownTimer = Time.time + data.cooldownDuration;
                            IGameUI.ConsumableActivated(1);
                        }
                    }
                }
            }
		}
	}

	[RPC] 
	void ConsumableActivated(int activatedCooldown)
	{
	}

	/// <summary>
	/// Turns combat-effect stun and knockdown into the local flags and start clips. Stun is checked
	/// first, and the knockdown start clip is not played while stunned.
	/// </summary>
	void CheckStunAndKnockdown()
	{
		if (m_CombatEffect.Stunned())
		{
			if (!IsStunned())
			{
				ForceRemoveShields();
				SetIsStunned(true);
				if (!IsKnockedDown())
				{
					GetRobotAnimationController().SetAnimWeightOnLayer((int)AnimationData.AnimLayers.UpperBody, 0.0f);
					GetRobotAnimationController().ForcePlayAnim("Stunned01A");
				}
			}
		}
		else if (m_CombatEffect.KnockedDown())
		{
			if (!IsKnockedDown())
			{
				ForceRemoveShields();
				// The loop lasts 3 s minus the start and end clip lengths so the whole knockdown
				// takes 3 s. Example: 0.8 and 1.0 s clips leave a 1.2 s loop.
				float timeToSubtract = GetRobotAnimationController().GetAnimationLength("KnockDown01A") + GetRobotAnimationController().GetAnimationLength("KnockDown01C");
				m_KnockdownTimer = 3.0f - timeToSubtract;
			}
			if (!IsStunned() && !IsKnockedDown())
			{
				GetRobotAnimationController().SetAnimWeightOnLayer((int)AnimationData.AnimLayers.UpperBody, 0.0f);
				GetRobotAnimationController().ForcePlayAnim("KnockDown01A");
				SetIsKnockedDown(true);
			}
		}
		else
		{
			SetIsStunned(false);
			SetIsKnockedDown(false);
		}
	}

	/// <summary>
	/// Starts a jump when one was pressed and jumping is not blocked or replaced by sniping. It
	/// sets the upward velocity and tells the server.
	/// </summary>
	bool CheckJump()
	{
		if (m_CombatEffect) 
		{
			if (m_CombatEffect.JumpBlocked() || m_CombatEffect.IsSniping())
			{
				return false;
			}
		}

        if (HasPressedJump() != 0)
        {
            GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("JumpLaunch"), 0.1f);
            m_Locomotion.SetIsJumping(true);
            m_Locomotion.SetCurrentYVelocity(m_PlayerInterface.GetBotData().m_JumpVelocity);

			if (m_NetClient)
			{
				m_NetClient.Jump(m_PlayerInterface.GetBotData().m_JumpVelocity);
			}
            // Launch height is kept for HandleJump's fall-blend timing.
            m_JumpYPos = transform.position.y;
			return true;
        }
		return false;
	}
    /// <summary>
    /// Knockback or pull plays the fast-fall clip (except while transforming) and stops the
    /// caller's other choices.
    /// </summary>
    bool CheckMovementEffects()
    {
        if(m_Locomotion)
        {
            if ( m_Locomotion.KnockbackActive() || m_Locomotion.PullEffectActive() )
            {
                if(!IsTransforming())
                {
                    GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("FastFall"));
                }
                return true;
            }
        }
        return false;
    }
	void PlayTurnAnim(string animName)
	{
		GetRobotAnimationController().PlayAnim(animName, 0.2f);
	}

	/// <summary>
	/// Plays the fall clip after 0.1 s airborne with no ground within 2 units below.
	/// </summary>
	bool CheckFall()
	{
		if (m_NotGroundedTimer > 0.1f)
		{
			RaycastHit hit;
			Vector3 position = transform.position;
			bool foundGround = Physics.Linecast(position, transform.position + Vector3.down * 2, out hit);
			if (!foundGround)
			{
				GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("Fall"), 0.25f);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Shared priority chain for turn clips: death, weapon request, transform, jump, movement
	/// effects, fall, run, and idle when not turning. It returns true once a clip was chosen; false
	/// means a turn is still flagged.
	/// </summary>
	bool _HandleTurn()
	{
		if (CheckDeath(true))
		{
			return true;
		}

		SetWeaponRequest();

		if (CheckTransform())
		{
			return true;
		}

		if (CheckJump()) 
		{
			return true;
		}

        if(CheckMovementEffects()) // MUST be done after CheckJump is done
        {
            return true;
        }

		if (CheckFall())
		{
			return true;
		}

		if (IsRunningForward())
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("RunForwards"));
			return true;
		}

		if (IsRunningBack())
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("RunBackwards"));
			return true;
		}

		if (m_Turning == 0)
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("Idle"));
			return true;  
		}
		return false;
	}
	/// <summary>
	/// A flag in the other direction switches to the right-turn clip. Otherwise the left-turn clip
	/// restarts from the beginning whenever it finishes.
	/// </summary>
	void HandleTurnLeft()
	{
		if (_HandleTurn()) return;

		if (m_Turning == 1)
		{
			PlayTurnAnim(GetWeaponSpecificAnimName("StationaryTurnRight"));
		}
		else if (GetRobotAnimationController().IsAnimFinishedOnLayer(0))
		{
			GetRobotAnimationController().SetAnimTime(GetWeaponSpecificAnimName("StationaryTurnLeft"), 0.0f, true);
		}
	}
	/// <summary>
	/// Mirror of HandleTurnLeft.
	/// </summary>
	void HandleTurnRight()
	{
		if (_HandleTurn()) return;

		if (m_Turning == -1)
		{
			PlayTurnAnim(GetWeaponSpecificAnimName("StationaryTurnLeft"));
        }
        else if (GetRobotAnimationController().IsAnimFinishedOnLayer(0))
        {
            GetRobotAnimationController().SetAnimTime(GetWeaponSpecificAnimName("StationaryTurnRight"), 0.0f, true);
        }
	}

	/// <summary>
	/// Same priority chain as _HandleTurn, but it starts a turn clip when m_Turning is set. Nothing
	/// changes while idle and not turning.
	/// </summary>
	bool _HandleIdle()
	{
		if (CheckDeath(true))
		{
			return true;
		}

		SetWeaponRequest();

		if (CheckTransform())
		{
			return true;
		}

		if (CheckJump()) 
		{
			return true;
		}

        if (CheckMovementEffects()) // MUST be done after CheckJump is done
        {
            return true;
        }

		if (CheckFall())
		{
			return true;
		}

		if (IsRunningForward())
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("RunForwards"));
			return true;
		}

		if (IsRunningBack())
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("RunBackwards"));
			return true;
		}

		if (m_Turning == 1)
		{
			PlayTurnAnim(GetWeaponSpecificAnimName("StationaryTurnRight"));
			return true;
		}
		else if (m_Turning == -1)
		{
			PlayTurnAnim(GetWeaponSpecificAnimName("StationaryTurnLeft"));
			return true;
        }
		return false;
	}
	void HandleIdle()
	{
		_HandleIdle();
	}

	/// <summary>
	/// Run clip handler. Beyond the common checks it switches to idle when sniping or stopped and
	/// to the back-run clip when direction flips; otherwise the current clip keeps playing.
	/// </summary>
	void HandleRunForwards()
	{
		SetBlendOutUpperBodyRotation(true);

		if (CheckDeath(true))
		{
			return;
		}

		SetWeaponRequest();

		if (CheckTransform())
		{
			return;
		}

		if (CheckJump()) 
		{
			return;
		}

        if (CheckMovementEffects()) // MUST be done after CheckJump is done
        {
            return;
        }

		if (CheckFall())
		{
			return;
		}

		if (m_CombatEffect != null && m_CombatEffect.IsSniping())
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("Idle"));
		}
		else if (!IsRunningForward() && !IsRunningBack())
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("Idle"));
		}
		else if (IsRunningBack())
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("RunBackwards"));
		}
	}
	/// <summary>
	/// Mirror of HandleRunForwards for running backwards.
	/// </summary>
	void HandleRunBackwards()
	{
		SetBlendOutUpperBodyRotation(true);

		if (CheckDeath(true))
		{
			return;
		}

		SetWeaponRequest();

		if (CheckTransform())
		{
			return;
		}

		if (CheckJump()) 
		{
			return;
		}

        if (CheckMovementEffects()) // MUST be done after CheckJump is done
        {
            return;
        }

		if (CheckFall())
		{
			return;
		}

		if (m_CombatEffect != null && m_CombatEffect.IsSniping())
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("Idle"));
		}
		else if (!IsRunningForward() && !IsRunningBack())
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("Idle"));
		}
		else if (IsRunningForward())
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("RunForwards"));
		}
	}

	void HorribleHackToHandleFootstepSounds()
	{
		var timeNormalized = m_AnimationController[RigIndex()].GetAnimTimeOnLayer((int)AnimationData.AnimLayers.FullBody, true);
		timeNormalized %= 1.0f;
		bool onRightFoot = timeNormalized >= 0.3f && timeNormalized < 0.8f;
		bool onLowerFoley = ((timeNormalized >= 0.1f) && (timeNormalized < 0.2f)) || ((timeNormalized >= 0.6f) && (timeNormalized < 0.7f));
		if (m_LastFrameWeProcessedFootSounds + 1 == Time.frameCount)
		{
			if (onRightFoot && !m_WasOnRightFoot)
			{
				AudioManager.PostEvent("Bots/" + m_PlayerInterface.GetBotData().NumericName + "/Run_Right", this.gameObject);
			}
			if (!onRightFoot && m_WasOnRightFoot)
			{
				AudioManager.PostEvent("Bots/" + m_PlayerInterface.GetBotData().NumericName + "/Run_Left", this.gameObject);
			}
			if (onLowerFoley && !m_WasOnLowerFoley)
			{
				AudioManager.PostEvent("Bots/" + m_PlayerInterface.GetBotData().NumericName + "/Foley_Lower", this.gameObject);
			}
			if (!onLowerFoley && m_WasOnLowerFoley)
			{
				AudioManager.PostEvent("Bots/" + m_PlayerInterface.GetBotData().NumericName + "/Foley_Upper", this.gameObject);
			}
		}
		m_WasOnLowerFoley = onLowerFoley;
		m_WasOnRightFoot = onRightFoot;
		m_LastFrameWeProcessedFootSounds = Time.frameCount;
	}

	/// <summary>
	/// Plays the landing clip on the first grounded check.
	/// </summary>
	bool CheckLand()
	{
		if (m_CharacterController.isGrounded)
		{
			GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("Land"));
			return true;
		}
		return false;
	}
	/// <summary>
	/// Leaving the slope ends the slide through the landing clip.
	/// </summary>
	void HandleSlide()
	{
		if (!IsOnSlope())
		{
			GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("Land"));
		}
	}

	/// <summary>
	/// Sliding keeps the fall clip. Otherwise, once the fall clip is more than 90% blended in, it
	/// moves on to the fast-fall clip.
	/// </summary>
	void HandleFall()
	{
		if (IsOnSlope())
		{
			return;
		}

		SetWeaponRequest();

		if (CheckTransform())
		{
			return;
		}

		if (CheckLand())
		{
			return;
		}

		if (GetRobotAnimationController().GetAnimWeightOnLayer((int)AnimationData.AnimLayers.FullBody) > 0.9f)
		{
			GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("FastFall"));
		}
	}

	void HandleFastFall()
	{
		SetWeaponRequest();

		if (CheckTransform())
		{
			return;
		}

		if (CheckLand())
		{
			return;
		}
	}

	/// <summary>
	/// Jump clips. After the checks, a descending jump blends into the fall clip, and a rising jump
	/// holds the up-pose once the launch clip ends.
	/// </summary>
	void HandleJump()
	{
		SetBlendOutUpperBodyRotation(true);

		SetWeaponRequest();

		if (CheckTransform())
		{
			return;
		}

		if (CheckLand())
		{
			return;
		}

		if (m_Locomotion.m_YVelocity < 0.0f)
		{
			float yDist = transform.position.y - m_JumpYPos;
			float yVel = m_Locomotion.GetCurrentVelocity().y;
			// Example, taking Gravity as -20 (the sign this formula needs for a positive time):
			// falling at -4 while 1 unit above launch gives sqrt(|16 - 40|) = 4.9, a time of 0.245
			// s, and a blend of 0.345 s.
			float jumpPeakTime = Mathf.Sqrt(Mathf.Abs(yVel * yVel + m_PlayerInterface.GetBotData().Gravity * 2.0f * yDist));
			m_JumpBlendTime = -jumpPeakTime / m_PlayerInterface.GetBotData().Gravity;
			GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("Fall"), m_JumpBlendTime + 0.1f);
		}
		else if (m_AnimationController[RigIndex()].IsAnimFinishedOnLayer((int)AnimationData.AnimLayers.FullBody))
		{
			// The blend lasts until the apex. Example: 10 up with Gravity -20 gives 0.5 s plus
			// 0.1.
			m_JumpBlendTime = -m_Locomotion.GetCurrentVelocity().y / m_PlayerInterface.GetBotData().Gravity;
			GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("JumpUpPose"), m_JumpBlendTime + 0.1f);
		}
	}

	void HandleLand()
	{
		if (CheckDeath(true))
		{
			return;
		}

		if (CheckTransform())
		{
			return;
		}

		// Waits until 40% through the landing clip before running or idling.
		if (GetRobotAnimationController().GetAnimTimeOnLayer((int)AnimationData.AnimLayers.FullBody, true) > 0.4f)
		{
			SetWeaponRequest();

			if (IsRunningForward())
			{
				GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("RunForwards"), 0.3f);
			}
			else if (IsRunningBack())
			{
				GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("RunBackwards"), 0.3f);
			}
			else if (m_AnimationController[RigIndex()].IsAnimFinishedOnLayer((int)AnimationData.AnimLayers.FullBody))
			{
				GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("Idle"));
			}
		}
	}

	void HandleKnockdownStart()
	{
		SetBlendOutUpperBodyRotation(true);

		if (GetRobotAnimationController().IsAnimFinishedOnLayer((int)AnimationData.AnimLayers.FullBody))
		{
			GetRobotAnimationController().ForcePlayAnim("KnockDown01B");
		}
	}

	/// <summary>
	/// Counts down the loop. When the count ends, or the knockdown clears, it plays the end clip
	/// and fades the upper body back in over what remains of it. A dying player goes to the death
	/// loop instead.
	/// </summary>
	void HandleKnockdownLoop()
	{
		SetBlendOutUpperBodyRotation(true);

		if (IsDead() && IsDying())
		{
			HandleDeathLoop();
		}
		else
		{
			if (CheckDeath(false))
			{
				return;
			}

			m_KnockdownTimer -= Time.deltaTime;
			if (m_KnockdownTimer <= 0.0f || !IsKnockedDown())
			{
				GetRobotAnimationController().ForcePlayAnim("KnockDown01C");
				// The overshoot past zero is skipped in the end clip so the total time stays
				// fixed. Example: a timer at -0.05 starts the end clip at 0.05 s.
				float time = Mathf.Max(-m_KnockdownTimer, 0.0f);
				GetRobotAnimationController().SetAnimTime("KnockDown01C", time, false);
				GetRobotAnimationController().BlendAnimOnLayer((int)AnimationData.AnimLayers.UpperBody, 1.0f, GetRobotAnimationController().GetAnimationLength("KnockDown01C") - time, false);
			}
		}
	}

	/// <summary>
	/// At 75% of the end clip, crossfades to idle over a quarter of its length.
	/// </summary>
	void HandleKnockdownEnd()
	{
		if (GetRobotAnimationController().GetAnimTimeOnLayer((int)AnimationData.AnimLayers.FullBody, true) > 0.75f)
		{
			float blendTime = GetRobotAnimationController().GetAnimationLength("KnockDown01C") * 0.25f;
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("Idle"), blendTime);
		}
	}

	/// <summary>
	/// Moves on to the stun loop when the start clip finishes.
	/// </summary>
	void HandleStunnedStart()
	{
		SetBlendOutUpperBodyRotation(true);

		if (CheckDeath(false))
		{
			return;
		}

		if (GetRobotAnimationController().IsAnimFinishedOnLayer((int)AnimationData.AnimLayers.FullBody))
		{
			GetRobotAnimationController().ForcePlayAnim("Stunned01B");
		}
	}

	/// <summary>
	/// When the stun clears, plays the end clip and fades the upper body back in over its length.
	/// </summary>
	void HandleStunnedLoop()
	{
		SetBlendOutUpperBodyRotation(true);

		if (CheckDeath(false))
		{
			return;
		}

		if (!IsStunned())
		{
			GetRobotAnimationController().ForcePlayAnim("Stunned01C");
			GetRobotAnimationController().BlendAnimOnLayer((int)AnimationData.AnimLayers.UpperBody, 1.0f, GetRobotAnimationController().GetAnimationLength("Stunned01C"), false);
		}
	}

	/// <summary>
	/// At half way through the end clip, blends to idle over 0.2 s.
	/// </summary>
	void HandleStunnedEnd()
	{
		if (CheckDeath(false))
		{
			return;
		}

		if (GetRobotAnimationController().GetAnimTimeOnLayer((int)AnimationData.AnimLayers.FullBody, true) > 0.5f)
		{
			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("Idle"), 0.2f);
		}
	}

	/// <summary>
	/// After the rig swap, the camera leaves transition mode and a robot redraws its last weapon
	/// outside the inner base. Animations play only when the swap came from the transformation
	/// action.
	/// </summary>
	protected override void SwapRigs()
	{
		base.SwapRigs();

		m_ThirdPersonCamera.SetTransformInProgress(false);
		bool isInInnerBase = IsInInnerBase();

		if (IsRobot() && m_LastBotWeaponUsed != -1 && !isInInnerBase)
		{
			SetLastBotWeaponUsed(m_LastBotWeaponUsed, PerformTransformationAction());
		}

		if (IsRobot())
		{
			StorePositionOnPhysicsChange();
		}
	}

	/// <summary>
	/// Switches form immediately, with no clear-position search and no transformation animation.
	/// DoSpawn uses it for players who spawn as vehicles.
	/// </summary>
	public void TransformInstant()
	{
		m_PlayerTargeting.ClearCurrentTarget();
		if (m_RigIndex == RigIndices.Robot)
		{
			ForceRemoveWeapon();
			ForceRemoveShields();
			GetVehicleObject().SetActive(true);
			GetVehicleObject().SetRenderState(true);
			GetVehicleAnimationController().PlayAnim("VehicleIdle");
			if (m_NetClient)
			{
				m_NetClient.Transform(false, false);
			}
			// TogglePhysicsCar builds the physics car only when the rig index is Vehicle, so it
			// has to follow SwapRigs here.
			SwapRigs();
			TogglePhysicsCar();
			CompleteTransformationToVehicle();
			GetPhysicsVehicleAnimationController().PlayAnim("VehicleIdle", 0.0f);
		}
		else
		{
			// Going back to the robot, the physics car is removed first, so the player lands at
			// the position from the latest FindClearTransformPosition call.
			TogglePhysicsCar();
			GetRobotObject().SetActive(true);
			GetRobotObject().SetRenderState(true);

			GetRobotAnimationController().ForcePlayAnim(GetWeaponSpecificAnimName("Idle"));
			if (m_NetClient)
			{
				m_NetClient.Transform(true, false);
			}
			m_ThirdPersonCamera.SetCarMode(false);
			SwapRigs();
		}
	}

	/// <summary>
	/// With true, disables every trigger collider within 15 units on the mask and remembers it, and
	/// turns off shield colliders, so none of them count as obstacles in the capsule checks. With
	/// false, re-enables the remembered ones. Calls must be paired, which
	/// FindClearTransformPosition does on both exits.
	/// </summary>
	void HandleTriggerAndSpawnBarrierColliders(bool disableOrEnable, int combinedMask)
	{
		if (disableOrEnable)
		{
			m_TransformationCheckColliderList.Clear();
			foreach (Collider c in Physics.OverlapSphere(transform.position, 15.0f, combinedMask))
			{
				if (c.isTrigger)
				{
					m_TransformationCheckColliderList.Add(c);
					c.enabled = false;
				}
			}
			GameModeObjectsManager.SetShieldColliderState(gameObject, false);
		}
		else
		{
			foreach (Collider c in m_TransformationCheckColliderList)
			{
				c.enabled = true;
			}
			GameModeObjectsManager.SetShieldColliderState(gameObject, true);
		}
	}

	/// <summary>
	/// Searches for a spot where the target form fits and stores it in
	/// m_SafeTransformationPosition. It tries the current x/z first, then rings around it, at
	/// heights up to 5 units. A spot only counts when a thin capsule from the current centre to the
	/// candidate centre is also clear.
	/// </summary>
	public bool FindClearTransformPosition(Quaternion rot, bool vehicle = false, bool setMovementReqOnFly = false)
	{
		// The current form's shape gives the start centre, and the other form's shape is tested.
		// With vehicle false the robot shape is the start and the vehicle capsules are tested;
		// setMovementReqOnFly uses the robot shape for both.
		List<CapsuleData> itemList = setMovementReqOnFly ? m_RobotTransformationCapsules : vehicle ? m_VehicleTransformationCapsules : m_RobotTransformationCapsules;
		List<CapsuleData> itemListCollisionTest = setMovementReqOnFly ? m_RobotTransformationCapsules : vehicle ? m_RobotTransformationCapsules : m_VehicleTransformationCapsules;

		Vector3 startPosInItemDirection = Vector3.zero;
		for (int i = 0; i < itemList.Count; i++)
		{
			startPosInItemDirection += itemList[i].CentrePoint(transform.rotation);
		}
		startPosInItemDirection /= itemList.Count;

		Vector3 startPosInItemCollisionIdDirection = Vector3.zero;
		for (int i = 0; i < itemListCollisionTest.Count; i++)
		{
			startPosInItemCollisionIdDirection += itemListCollisionTest[i].CentrePoint(rot);
			// This rotates the tested capsules in the shared list to the requested rotation.
			itemListCollisionTest[i].SetCylinderEndPoints(rot);
		}
		startPosInItemCollisionIdDirection /= itemListCollisionTest.Count;

		// Ignores the ignore-raycast layer, target boxes, and the player's own faction's players
		// and passable layers. setMovementReqOnFly also ignores players of both factions.
		int combinedMask = ~Physics.IgnoreRaycastLayer & ~LayerUtils.TargetBoxesBit;
		if (setMovementReqOnFly)
		{
			combinedMask &= ~(LayerUtils.AutobotPlayersBit | LayerUtils.DecepticonPlayersBit);
		}

		if (gameObject.layer == LayerUtils.AutobotPlayersIndex)
		{
			combinedMask &= ~(LayerUtils.AutobotPlayersBit | LayerUtils.AutobotPassableBit);
		}
		else
		{
			combinedMask &= ~(LayerUtils.DecepticonPlayersBit | LayerUtils.DecepticonPassableBit);
		}

		HandleTriggerAndSpawnBarrierColliders(true, combinedMask);

		float vertStepSize = 0.0f; // X in Y
		float horzStepSize = 0.0f; // X in XZ
		Vector3 checkingPos;

		Vector3 clearPosition = transform.position;
		bool firstTime = true;
		// The first pass tests one point at heights 0 to 5 in 0.25 steps. Later passes test 36
		// points, every 10 degrees, on rings growing by 0.5 from 0.5 out to 8.5, at heights 0 to 5
		// in 1 unit steps.
		while (true)
		{
			int steps = firstTime ? 1 : 36;
			float angle = 0.0f;
			float increment = (360.0f / (float)steps) * Mathf.Deg2Rad;

			vertStepSize = 0.0f;
			while (vertStepSize < 5.01f)
			{
				checkingPos.y = clearPosition.y + vertStepSize;
				for (int i = 0; i < steps; ++i)
				{
					checkingPos.x = clearPosition.x + Mathf.Sin(angle) * horzStepSize;
					checkingPos.z = clearPosition.z + Mathf.Cos(angle) * horzStepSize;

					bool collisionFound = false;
					// A candidate fails as soon as any capsule of the tested shape overlaps
					// something.
					for (int a = 0; a < itemListCollisionTest.Count; a++)
					{
						Vector3 cylinderStart = itemListCollisionTest[a].m_CylinderStartPoint;
						Vector3 cylinderEnd = itemListCollisionTest[a].m_CylinderEndPoint;
						collisionFound = Physics.CheckCapsule(cylinderStart + checkingPos, cylinderEnd + checkingPos, itemListCollisionTest[a].m_Radius, combinedMask);
						if (collisionFound)
						{
							break;
						}
					}

					if (!collisionFound)
					{
						// Collission test from middle of bot, in both positions
						Vector3 startPos = startPosInItemDirection + clearPosition;
						Vector3 endPos = startPosInItemCollisionIdDirection + checkingPos;
						// A 0.05 radius line test from the current centre to the candidate centre
						// stops a spot on the far side of a wall being chosen.
						collisionFound = Physics.CheckCapsule(startPos, endPos, 0.05f, combinedMask);
						if (!collisionFound)
						{
							HandleTriggerAndSpawnBarrierColliders(false, combinedMask);
							// Example: the first pass clear at 0.75 up gives the current position
							// raised by 0.75.
							m_SafeTransformationPosition = checkingPos;
							return true;
						}
					}
					angle += increment;
				}

				if (firstTime)
				{
					vertStepSize += 0.25f;
				}
				else
				{
					vertStepSize += 1.0f;
				}
			}
			// Try next clearPosition
			if (horzStepSize > 8.0f)
			{
				// Nothing found, try default position and fail the transform
				break;
			}

			if (firstTime)
			{
				firstTime = false;
				horzStepSize = 0.5f;
			}
			else
			{
				horzStepSize += 0.5f;
			}
		}
		// On failure the safe position is the current one and the caller decides what to do.
		HandleTriggerAndSpawnBarrierColliders(false, combinedMask);
		m_SafeTransformationPosition = clearPosition;
		return false;
	}

	/// <summary>
	/// Starts a transformation when transform was pressed and nothing prevents it. It returns true
	/// when one started and false when there was no press, it was blocked, or no clear spot was
	/// found.
	/// </summary>
	protected override bool CheckTransform(bool startingTransformToRobot = false)
	{
		// Never starts a second transformation while one runs.
		bool bForceTransform = !IsTransforming();
		// A combat-effect block applies unless the server has requested a form change.
		if (m_CombatEffect.TransformBlocked() && m_InvalidatedTransform == InvalidatedTransform.NotActive)
		{
			bForceTransform = false;
		}

		if (m_WeaponControl && ((WeaponControlClient)m_WeaponControl).PlayingSpecialAttack() && ((WeaponControlClient)m_WeaponControl).DoesSpecialAttackModuleBlockTransformation())
		{
			bForceTransform = false;
		}

		// Any shown stuck instruction is hidden on every call.
		if (m_PlayerStuckMessage && UITutorialInstruction.Instance)
		{
			UITutorialInstruction.Instance.HideInstruction(TutorialInstructionData.Priority.Override, false);
			m_PlayerStuckMessage = false;
		}

		if (HasPressedTransform() && bForceTransform)
		{
			if (m_RigIndex == RigIndices.Robot)
			{
				// Robot to vehicle: the vehicle shape must fit at the current rotation.
				if (!FindClearTransformPosition(transform.rotation, false, false))
				{
					IGameUI.SecondaryNotification(TextID.UIGameCannotTransformHere, true, 2, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
					return false;
				}

				// The position before transforming is kept as a good position.
				PreviousGoodPositions p;
				p.m_Position = transform.position;
				p.m_Rotation = transform.rotation;
				p.m_RobotForm = IsRobot();
				m_PreviousGoodPositions.Add(p);

				m_PlayerTargeting.ClearCurrentTarget();
				HandleCommonInitialTransformation();
				ForceRemoveWeapon();
				ForceRemoveShields();
				// A grounded robot hops upwards into the transformation.
				if (IsGroundedForTransformation())
				{
					m_Locomotion.SetCurrentYVelocity(m_PlayerInterface.GetBotData().m_IntoVehicleTransformationYVelocity);
				}
				if (m_NetClient)
				{
					m_NetClient.Transform(false, false);
				}
				m_ThirdPersonCamera.SetCarMode(true);
				m_ThirdPersonCamera.SetTransformInProgress(true);
			}
			else
			{
				// Vehicle to robot: the robot shape is tested with yaw only, so a tilted car still
				// checks for an upright robot.
				if (!FindClearTransformPosition(Quaternion.Euler(0.0f, transform.rotation.eulerAngles.y, 0.0f), true, false))
				{
					IGameUI.SecondaryNotification(TextID.UIGameCannotTransformHere, true, 2, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
					return false;
				}

				PreviousGoodPositions p;
				p.m_Position = transform.position;
				p.m_Rotation = transform.rotation;
				p.m_RobotForm = IsRobot();
				m_PreviousGoodPositions.Add(p);

				m_PlayerTargeting.ClearCurrentTarget();
				// When starting straight into the robot form, the vehicle transformation is
				// completed first so the state is consistent.
				if (startingTransformToRobot)
				{
					CompleteTransformationToVehicle();
				}
				// Leaves the physics car here and moves to the safe position found just above.
				TogglePhysicsCar();

				HandleCommonInitialTransformation();

				if (m_NetClient)
				{
					m_NetClient.Transform(true, PerformTransformationAction());
				}
				m_ThirdPersonCamera.SetCarMode(false);
				m_ThirdPersonCamera.SetTransformInProgress(true);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Records a good position whenever physics control changes form.
	/// </summary>
	void StorePositionOnPhysicsChange()
	{
		PreviousGoodPositions p;
		p.m_Position = transform.position;
		p.m_Rotation = transform.rotation;
		p.m_RobotForm = IsRobot();
		m_PreviousGoodPositions.Add(p);
	}

	/// <summary>
	/// From the Vehicle rig it builds the physics car: the controller is turned off, a Rigidbody is
	/// added and the speed is carried over. Otherwise it tears the car down and restores
	/// CharacterController movement. Both directions teleport to m_SafeTransformationPosition.
	/// </summary>
	protected override void TogglePhysicsCar()
	{
		if (RigIndex() == (int)RigIndices.Vehicle)
		{
			// The result of this search decides where the physics car appears.
			FindClearTransformPosition(transform.rotation, false, false);
			m_RigIndex = RigIndices.PhysicsVehicle;
			m_CharacterController.enabled = false;

			// No drag, so only collisions and the vehicle's own code slow the car.
			Rigidbody rb = gameObject.AddComponent<Rigidbody>();
			rb.mass = m_RigidBodyMass;
			rb.isKinematic = false;
			rb.useGravity = true;
			rb.drag = 0.0f;
			rb.angularDrag = 0.0f;

			m_Locomotion.SetControllerType(rigidbody);

			transform.position = m_SafeTransformationPosition;

			// Velocity carries over from locomotion so the car keeps the speed it had when it
			// appeared.
			rigidbody.velocity = m_Locomotion.m_DestinationVelocity.WithY(m_Locomotion.m_YVelocity);
			rigidbody.angularVelocity = Vector3.zero;
			m_Locomotion.SetCurrentVelocity(rigidbody.velocity, m_Locomotion.m_YVelocity);

			// The collision handler is added only in multiplayer and removed again when leaving
			// the car.
			if (m_PlayerInterface.IsSinglePlayer() == false) // only multiplayer
			{
				VehicleCollisionHandler collisionHandler = gameObject.AddComponent<VehicleCollisionHandler>();
				collisionHandler.impactAudio = GetPhysicsVehicleObject().GetComponentInChildren<VehicleAudioImpact>(true);
			}
			// The physics object is active but not rendered; the vehicle visuals are shown through
			// the transformation wheels swap.
			GetPhysicsVehicleObject().SetActive(true);
			GetPhysicsVehicleObject().SetRenderState(false);
			HideTransformationWheelsAndShowPhysicsWheels();
		}
		else
		{
			// Leaving the car always retracts the vehicle weapon and clears any shot queued for
			// after nitro or deployment.
			m_GroundVehicle.WeaponDeployed = false;
			m_WeaponControl.m_RequestedWeaponIndex = -1;
			m_WeaponControl.m_RequestedModuleIndex = -1;
			if (m_NetClient)
			{
				m_NetClient.VehicleWeaponDeployed(false);
			}

            m_GroundVehicle.m_ActivateWeaponAfterNitro = false;
            m_GroundVehicle.m_FireAfterWeaponIsDeployed = false;

			GetPhysicsVehicleObject().SetActive(false);
			m_RigIndex = RigIndices.Vehicle;
			GetVehicleObject().SetActive(true);
			GetVehicleObject().SetRenderState(true);

			m_BotRootYRotation = transform.rotation.eulerAngles.y;
			m_BotMotionYRotation = m_BotVisualYRotation = 0.0f;

			// Velocity is read before Destroy. Unity defers the destruction to the end of the
			// frame.
			Vector3 velocity = rigidbody.velocity;
			Destroy(rigidbody);
			VehicleCollisionHandler collisionHandler = GetComponent<VehicleCollisionHandler>();
			if (collisionHandler)
			{
				Destroy(collisionHandler);
			}

			// Yaw only, so the robot stands upright wherever the car was tilted.
			transform.position = m_SafeTransformationPosition;
			transform.rotation = Quaternion.Euler(0.0f, transform.rotation.eulerAngles.y, 0.0f);
			m_CharacterController.enabled = true;

			m_Locomotion.SetControllerType(m_CharacterController);
			m_Locomotion.SetCurrentVelocity(velocity, velocity.y);
			// Exit speed plus boost. Example: a velocity of (12, 0, 5) is 13, and a boost of 4
			// gives 17, which UpdateRunSpeed then eases down to the run cap.
			m_CurrentRunspeed = velocity.magnitude;
            m_CurrentRunspeed += m_PlayerInterface.GetBotData().m_FromVehicleTransformationForwardBoost; 
			if (m_WeaponControl)
			{
				((WeaponControlClient)m_WeaponControl).RequestWeaponState(-1);
			}
		}
	}

	void OnDestroy()
	{
		localPlayer = null;
	}

	/// <summary>
	/// Clears any secondary notification, marks the player dead with no respawn allowed yet, drops
	/// the shield, and logs a "Death_" event per bot that DoSpawn uses to choose its radio line.
	/// </summary>
	public void OnDeath(HealthAdjustInfo source)
	{
		IGameUI.SecondaryNotification(String.Empty, false, 0, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);

		SetIsDead(true);
		SetCanRespawn(false);
		m_ThirdPersonCamera.SetDestinationOffsetsToDefault();
		ForceRemoveShields();

        if (m_NetworkUserEventTracker)
        {
            string deathMarkerKey = "Death_" + m_NetworkUserClientState.Character.currentBotId;
            m_NetworkUserEventTracker.LogEvent(deathMarkerKey);
        }
	}

	/// <summary>
	/// After the base completion, a vehicle weapon that was deployed is requested again and the
	/// camera switches to car mode.
	/// </summary>
	protected override void CompleteTransformationToVehicle()
	{
		base.CompleteTransformationToVehicle();

		if (m_GroundVehicle.WeaponDeployed)
		{
			m_WeaponControl.m_RequestedWeaponIndex = 3;
			m_WeaponControl.m_RequestedModuleIndex = 0;
			((WeaponControlClient)m_WeaponControl).RequestWeaponState(m_WeaponControl.m_RequestedWeaponIndex);
		}

		m_ThirdPersonCamera.SetCarMode(true);

		StorePositionOnPhysicsChange();
	}

	public GroundVehicle GroundVehicle
	{
		get { return m_GroundVehicle; }
	}

	public Locomotion Locomotion
	{
		get { return m_Locomotion; }
	}

    /// <summary>
    /// Dead players ignore knockback. A robot gets it through locomotion with gravity and drag, and
    /// the physics car gets double the amount as a physics knockback.
    /// </summary>
    public void Knockback(Vector3 direction, float amount)
    {
        if (IsDead())
        {
            return;
        }
        if (m_CharacterController.enabled)
        {
            m_Locomotion.Knockback(direction, amount, -m_PlayerInterface.GetBotData().Gravity, m_PlayerInterface.GetBotData().m_Drag);
            if (!IsTransforming())
            {
                GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("FastFall"));
            }
        }
        else
        {
            m_GroundVehicle.ApplyKnockback(direction * (amount * 2));
		}
	}

	/// <summary>
	/// Server spawn RPC. It places the player, shows the faction's entry message for 5 s, and
	/// records the spawn time.
	/// </summary>
	[RPC]
	void SpawnPlayer(SpawnTransform spawnTransform)
    {
		Logger.Info(GameLog.PLAYER, "SpawnPlayer");
        OnRespawn(spawnTransform);

        Faction faction = FactionProvider.GetFaction(gameObject, true);
        TextID spawnMessage = IGameUI.GetGameModeEnterMessageForFaction(faction);
        IGameUI.PrimaryNotification(spawnMessage, true, 5, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Low);

		m_SpawnTime = Time.time;
    }

	/// <summary>
	/// Places and resets the player at the spawn point, tells the server, and starts DoSpawn. The
	/// respawn line plays only if the player has died before in this match.
	/// </summary>
	public void OnRespawn(SpawnTransform newRespawnPoint)
    {
		Logger.Info(GameLog.PLAYER, "Spawning here: " + newRespawnPoint.position + ":" + newRespawnPoint.rotation.eulerAngles.y);
		transform.rotation = newRespawnPoint.rotation;
		transform.position = newRespawnPoint.position;
		m_PlayerRotationControl.InitialiseRotation(transform.rotation);
		// All yaw bookkeeping restarts from the spawn yaw with no upper-body offset.
		m_BotRootYRotation = m_BotVisualYRotation = m_BotMotionYRotation = newRespawnPoint.rotation.eulerAngles.y;
		m_BotUpperBodyRotationOffset = 0.0f;

		Camera.main.SendMessage("OnRespawn", newRespawnPoint.rotation.eulerAngles);

		SetIsDead(false);
		SetIsDying(false);
		m_CharacterController.collider.enabled = true;

		m_AnimationController[RigIndex()].ForcePlayAnim(GetWeaponSpecificAnimName("Idle"));
		m_ThirdPersonCamera.SetCarMode(false);
		m_ThirdPersonCamera.SetTransformInProgress(false);
		// A drawn weapon is holstered without animation and the request is applied at once.
		if (m_WeaponControl.m_CurrentWeaponIndex != -1)
		{
			SetLastBotWeaponUsed(-1, false);
			SetWeaponRequest();
		}

		networkView.RPC("ClientSpawning", uLink.RPCMode.Server); // Do actual spawn first before telling the server

		IGameUI.RefreshPlayerCombatPanel(true, false);
		StartCoroutine(DoSpawn(newRespawnPoint));

		// Stays false when the match has no stats manager.
		bool hasDied = false;
        GameModePlayerStatsManager gamePlayerCountManager = GameModeManager.Get().PlayerStatsManager;
        if (gamePlayerCountManager)
        {
            hasDied = gamePlayerCountManager.HasPlayerDied(gameObject);
        }

        if (m_PlayerInterface && m_PlayerInterface.GetBotData() != null && hasDied)
		{
			AudioManager.PostEvent(m_PlayerInterface.GetBotData().m_RespawnVO, ActionType.PlaySound, gameObject);
		}
	}

	[RPC]
	void PlayAnimRPC(string animName)
	{
		m_AnimationController[RigIndex()].ForcePlayAnim(animName);
	}

	void HidePlayer()
	{
		gameObject.SetRenderState(false);
		SetIsVisible(false);
	}

	void ShowPlayer()
	{
		gameObject.SetRenderState(true);
		SetIsVisible(true);
	}

	/// <summary>
	/// Coroutine that runs the spawn sequence: instant vehicle form if allowed, portal effects, a
	/// scripted run or drive out, then control is handed to the player and the server is told.
	/// </summary>
	IEnumerator DoSpawn(SpawnTransform spawnTransform)
	{
		bool isInInnerBase = IsInInnerBase();
		GameObject mainCamera = null;

		// A broken bot does not spawn. Control and the camera are restored, the server is told
		// spawning finished, and the hangar opens.
		if (HangarManagerClient.IsBotBroken((int)m_NetworkUserClientState.Character.currentBotId))
		{
			InputManager.PlayerSpawned();

            if ((bool)Camera.main)
            {
                mainCamera = Camera.main.gameObject;
            }
            else
            {
                mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
            }
			WaitForPlayersCameraComponent waitForPlayersCamera = mainCamera.GetComponent<WaitForPlayersCameraComponent>();
			waitForPlayersCamera.enabled = false;
			m_ThirdPersonCamera.Initialise();
            m_ThirdPersonCamera.SetPlayerInterface(m_PlayerInterface);
			networkView.RPC("PlayerFinishedSpawning", uLink.RPCMode.Server);
			m_isSpawning = false;
			IGameUI.ShowLoadingWheel(false, 0);
			IGameUI.FadeToBlack(false, false, 0.0f);
			PlayerControlClient.OnPlayerSpawnedHandler.Invoke(true);
            if (TUUIRoot.instance.IsSceneOpened("UIPlayerWaiting"))
            {
                TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPlayerWaiting", false));
            }
            IGameUI.OpenHangar();
			yield break;
		}

		// Re-fetched because DoSpawn can run long after Start.
		SpawnPointInformation spawnInfo = spawnTransform.spawnInfo;
		m_NetworkUserClientState = gameObject.GetComponentInParents<NetworkUserClientState>(true);

		InputManager.PlayerSpawned(); // player controls reset somewhere, so we do this

		// This needs doing now because the camera follows the robot while the player controls are disabled.
        bool wasVehicle = m_NetworkUserClientState.Character.WasVehicle && spawnInfo.canSpawnAsVehicle;
        // Spawning as a vehicle requires both the last form and the spawn point to allow it.
        if (wasVehicle)
		{
			TransformInstant();
		}

		// HandleInput returns early while this is true, so the scripted input below is not
		// overwritten.
		m_isSpawning = true;
		m_spawnPortal = null;
		// The portal is destroyed after 5 s even if its timeline misses it, and the spawn waits 1
		// s for it.
		if (spawnInfo.usePortalVFX)
		{
            GameObject spawnVFX = (FactionProvider.GetFaction(gameObject, true) == Faction.AUTOBOT) ? m_autobotSpawnVFX : m_decepticonSpawnVFX;
            GameObject spawnTimeline = (FactionProvider.GetFaction(gameObject, true) == Faction.AUTOBOT) ? m_autobotSpawnTimeline : m_decepticonSpawnTimeline;
            if (spawnVFX)
			{
				m_spawnPortal = Instantiate(spawnVFX, spawnTransform.position, Quaternion.Euler(0.0f, spawnTransform.rotation.eulerAngles.y, 0.0f)) as GameObject;
				Destroy(m_spawnPortal, 5.0f); // Some failsafe, in case anything gets missed in normal flow of VFX/Sound timeline stuff
				if (spawnTimeline)
				{
					VisualEffect.Play(spawnTimeline, spawnTransform.position, Quaternion.Euler(0.0f, spawnTransform.rotation.eulerAngles.y, 0.0f), 0, m_spawnPortal, m_spawnPortal);
				}
				yield return new WaitForSeconds(1.0f);
			}
		}

		// Lets at least one frame pass before the camera is switched over.
		yield return new WaitForSeconds(0.0f);

        if ((bool)Camera.main)
        {
            mainCamera = Camera.main.gameObject;
        }
        else
        {
            mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        }
		WaitForPlayersCameraComponent playersCamera = mainCamera.GetComponent<WaitForPlayersCameraComponent>();
		playersCamera.enabled = false;
		m_ThirdPersonCamera.Initialise();
        m_ThirdPersonCamera.SetPlayerInterface(m_PlayerInterface);
		if (wasVehicle)
		{
            m_ThirdPersonCamera.SetCarMode(true);
		}

		ShowPlayer();
		IGameUI.ShowLoadingWheel(false, 0);
		IGameUI.FadeToBlack(false, false, 0.0f);

		// Run-out spawns force forward input, or full throttle for a vehicle. After 0.5 s a
		// vehicle may also use nitro.
		if (spawnInfo.runOut && !spawnInfo.tagPlateSpawn)
		{
			m_CurrentInput.y = 1.0f;
			m_DestinationInput.y = 1.0f;
			if (wasVehicle)
			{
				m_GroundVehicle.Throttle = 1.0f;
				yield return new WaitForSeconds(0.5f);
				if (spawnInfo.useNitro)
				{
					Nitro();
				}
			}
			else
			{
				SetRunningForward(true);
				yield return new WaitForSeconds(0.5f);
			}
		}

		yield return new WaitForSeconds(0.0f);

		// An optional jump at the end, robot only, and not for tag-plate spawns.
		if (!wasVehicle && spawnInfo.jumpAtEnd && !spawnInfo.tagPlateSpawn) 
		{
			SetPressedJump(true);
			yield return new WaitForSeconds(0.5f);
		}

		// Hides the portal's platform so it does not block the run.
		if (m_spawnPortal != null)
		{
			GameObject go = m_spawnPortal.FindChildGameObjectByTag("SpawningPlatform", true);
			if (go != null)
			{
				go.SetActive(false);
			}
		}

        // Scripted movement lasts the spawn point's drive or run time, then stops before control
        // is handed back.
        float delayBeforeTurnOff = wasVehicle ? spawnInfo.driveTime : spawnInfo.runTime;
		yield return new WaitForSeconds(delayBeforeTurnOff);

		// Turn off the forward running:
		m_CurrentInput.y = 0.0f;
		m_DestinationInput.y = 0.0f;
		SetRunningForward(false);
		// Input resumes from here, because m_isSpawning is cleared.
		networkView.RPC("PlayerFinishedSpawning", uLink.RPCMode.Server);
		m_isSpawning = false;
		IGameUI.ShowLoadingWheel(false, 0);
		IGameUI.FadeToBlack(false, false, 0.0f);

        // The tier progression screen opens at most once per connector and only if not already
        // viewed.
        TUUIConnectorClient tuuiConnectorClient = m_NetworkUserClientState.GetComponent<TUUIConnectorClient>();
        if (tuuiConnectorClient && !tuuiConnectorClient.tierProgressionShown && !m_NetworkUserClientState.Character.m_ViewedTierCompleteScreen)
        {
            IGameUI.OpenTierProgression(true);
            tuuiConnectorClient.tierProgressionShown = true;
        }

        if (m_NetworkUserEventTracker)
        {
            string deathMarkerKey = "Death_" + m_NetworkUserClientState.Character.currentBotId;
            string spawnMarkerKey = "Spawn_" + m_NetworkUserClientState.Character.currentBotId;

            float timeSinceDeath = m_NetworkUserEventTracker.TimeSinceEvent(deathMarkerKey);
            float timeSinceSpawn = m_NetworkUserEventTracker.TimeSinceEvent(spawnMarkerKey);

            // A respawn line plays when a death was logged within the last 600 s and more recently
            // than the last spawn; otherwise the spawn line plays.
            if (m_NetworkUserEventTracker.HasEventOccurred(deathMarkerKey)  && timeSinceDeath <= 600.0f && timeSinceDeath < timeSinceSpawn)
            {
                SendRadioMessage(BotSpeech.Message.Respawn);
            }
            else
            {
                SendRadioMessage(BotSpeech.Message.Spawn);
            }

            m_NetworkUserEventTracker.LogEvent(spawnMarkerKey);
        }

        PlayerControlClient.OnPlayerSpawnedHandler.Invoke(true);

		GameModeObjectsManager.AddPlayerToSpawnArea(gameObject);

        RegistrySingleton<ClientEventRecorder>.instance.PushFlag(ClientEventFlag.Player_Deployed);

		// Draws the last weapon again for robots outside the inner base.
		if (IsRobot() && !isInInnerBase)
		{
			SetLastBotWeaponUsed(m_LastBotWeaponUsed, true);
		}
	}

	/// <summary>
	/// Accepts at most one nitro per 0.25 s and only when the vehicle can use it. Networked play
	/// asks the server; offline play triggers it on the vehicle directly.
	/// </summary>
	void Nitro()
	{
		if (Time.time - m_fTimeSinceLastNitro >= 0.25f && m_GroundVehicle.AbleToNitro())
		{
			m_fTimeSinceLastNitro = Time.time;
			if (m_NetClient)
			{
				m_NetClient.Nitro();
			}
			else if (m_GroundVehicle)
			{
				m_GroundVehicle.Nitro();
			}
		}
	}

	/// <summary>
	/// Networked play reports the button release to the server; offline play stops nitro on the
	/// vehicle directly.
	/// </summary>
	void DeactivateNitro()
	{
		if (m_NetClient)
		{
			m_NetClient.NitroButtonUp();
		}
		else if (m_GroundVehicle)
		{
			m_GroundVehicle.DeactivateNitro();
		}
	}

    /// <summary>
    /// Created in Awake and followed by the third-person camera.
    /// </summary>
    public GameObject m_CameraTarget;

	/// <summary>
	/// Players, NPCs and turrets cannot be stood on.
	/// </summary>
	bool CanStandOn(GameObject hitObject)
	{
		return hitObject.tag != "Player" && hitObject.tag != "NPC" && hitObject.GetComponent<Turret>() == null;
	}

	/// <summary>
	/// Controller collision callback. It pushes the player off anything that cannot be stood on,
	/// stops a transformation that hits something, and records steep slope contacts for
	/// SetupMotion.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
        // Only hits from below count for standing.
        if (((m_CharacterController.collisionFlags & CollisionFlags.Below) != 0) && hit.collider != null)
        {
            GameObject hitObject = hit.collider.gameObject;

			bool canStandOn = CanStandOn(hitObject);
			// A standable collider whose parent is a player, NPC or turret is still refused.
			if (canStandOn && hitObject.transform.parent != null)
			{
				hitObject = hitObject.transform.parent.gameObject;
				canStandOn = CanStandOn(hitObject);
			}

			if (!canStandOn)
			{
				// Only when clearly on top, more than 0.2 above the object's pivot. The push is 5
				// units away from the object's pivot.
				if (transform.position.y > hitObject.transform.position.y + 0.2f) 
				{
					Vector3 collisionMove = transform.position - hitObject.transform.position;
					m_ControllerColliderHitMoveRequired = collisionMove.normalized * 5.0f;
				}
			}
		}

		// A side or top hit during a transformation stops horizontal speed and queues a 1 unit
		// push back against the previous travel direction.
		if (IsTransforming() && ((m_CharacterController.collisionFlags & ~CollisionFlags.Below) != 0))
		{
			Vector3 transVelocity = m_Locomotion.GetCurrentVelocity();
			transVelocity.y = 0;
			transVelocity *= -1;
			m_Locomotion.SetCurrentVelocity(Vector3.zero, m_Locomotion.m_YVelocity);
			m_ControllerColliderHitMoveRequired = transVelocity.normalized;
		}

		// Slope detection, for the first slope hit we do an extended raycast
		if (m_Locomotion.m_YVelocity < 0.0f && m_RigIndex == RigIndices.Robot && IsTransforming() == false && m_NumSlopeImpacts == 0)
		{
            // Casts horizontally from the player's x/z, just below the contact height, to just
            // past the contact point to read the surface normal. This is done only for the first
            // contact of the frame while a robot is falling and not transforming.
            Vector3 StartPos = transform.position.WithY(hit.point.y - 0.01f);
            Vector3 toPos = hit.point - StartPos;
			Vector3 dir = toPos.normalized;
			RaycastHit slopeHit = new RaycastHit();
			if (PhysicsUtils.RaycastForSlope(new Ray(StartPos, dir), toPos.MagnitudeXZ() + 0.02f, out slopeHit))
			{
				float slopeAngle = Mathf.Acos(Vector3.Dot(slopeHit.normal, Vector3.up)) * Mathf.Rad2Deg;
				bool test = true;
				// Only surfaces at or above the slope limit become slope contacts; gentler ones
				// never start a slide. Steep terrain always counts.
				if (slopeAngle >= m_SlopeLimit)
				{
					// Test if ground is a terrain
					if (Terrain.activeTerrain == null || slopeHit.collider != Terrain.activeTerrain.collider)
					{
						// Move along the ray extending down the direction the character has collided with
						// to determine if it is a small hill or steep drop
						if (slopeAngle > 89.9f)
						{
							// Too steep, similar to a wall, discard this collision
							test = false;
						}
						else
						{
							// Project ray downwards to see if its a short drop
							StartPos = transform.position;
							StartPos.y += m_CharacterController.stepOffset;
							// Steep non-terrain is kept only if a ray from step height along the
							// same direction still hits, which marks it as a short drop rather
							// than a step. Example: a limit of 50 and a step of 0.3 give tan 40 ×
							// 0.3 ≈ 0.25, plus the horizontal distance plus 0.1.
							float vert = Mathf.Tan(((90.0f - m_SlopeLimit) * Mathf.Deg2Rad));
							float scanSize = vert * m_CharacterController.stepOffset;

							// Add in distance between our transform position and the hit point as this counts
							// against the length of the ray scan that we need to do.
							scanSize += (transform.position - hit.point).MagnitudeXZ() + 0.1f;
							if (!PhysicsUtils.RaycastForSlope(new Ray(StartPos, dir), scanSize, out slopeHit))
							{
								// Too high, discard this collision
								test = false;
							}
						}
					}

					if (test)
					{
						// Two cross products turn the contact normal into a direction in the
						// slope's plane, which SetupMotion uses for sliding.
						var opposite = (-hit.normal).WithY(hit.normal.y);
						m_SlopeDirection = Vector3.Cross(hit.normal, opposite).normalized;
                        m_SlopeDirection = Vector3.Cross(hit.normal, m_SlopeDirection).normalized;

						m_SlopeOrigin = hit.point;
			            m_NumSlopeImpacts++;
					}
				}
			}
		}
    }

    /// <summary>
    /// Applies the queued push as one controller move and clears it so it is used once.
    /// </summary>
    void ControllerColliderHitMoveRequired()
    {
        if (m_ControllerColliderHitMoveRequired != Vector3.zero)
        {
            m_CharacterController.Move(m_ControllerColliderHitMoveRequired);
            m_ControllerColliderHitMoveRequired = Vector3.zero;
        }
    }

	/// <summary>
	/// Fills the outgoing state: clip index per layer, stun flag, speed, spine aim, arm IK
	/// rotations, and module aim yaw.
	/// </summary>
	public void UpdatePlayerControlState(PlayerControlState controlState, PlayerStateForServer stateForServer)
	{
        for (int loop = 0; loop < AnimationData.NUM_ANIMATION_LAYERS; ++loop)
		{
			stateForServer.m_AnimationControlState.m_AnimIndex[loop] = GetRobotAnimationController().GetAnimIndexPlayingOnLayer(loop);
		}

		if (IsStunned() || IsKnockedDown())
		{
			controlState.m_StateFlags |= (int)PlayerControlState.StateFlags.IsStunnedOrKnockedDown;
		}

		controlState.m_CurrentSpeed = m_CurrentRunspeed;

		stateForServer.m_AimSpineXAdjust = m_AimSpineXAdjust;
        // The aim yaw sent is the upper-body offset minus the locomotion counter-rotation.
        stateForServer.m_AimSpineYAdjust = m_BotUpperBodyRotationOffset - m_LocomotionSpineYAdjust;

        float moduleAimY = 0.0f;
		if (m_ModuleController)
		{
			moduleAimY = m_ModuleController.AimY;
            // While the shield is active, arm rotations are not packed and the module keeps its
            // previous aim yaw.
            if (CurrentShieldState() != ShieldState.Active)
			{
				if (m_WeaponControl.IsIKActive())
				{
					if (m_WeaponControl.IsWeaponShoulderMounted())
					{
						m_WeaponControl.PackShoulderMountedRotations(0, stateForServer.m_LeftArmIKBoneRotations);
						m_WeaponControl.PackShoulderMountedRotations(1, stateForServer.m_RightArmIKBoneRotations);
					}
					else
					{
						LeftArmIK().IKLimb().PackIKBoneEulerAngles(stateForServer.m_LeftArmIKBoneRotations);
						RightArmIK().IKLimb().PackIKBoneEulerAngles(stateForServer.m_RightArmIKBoneRotations);
					}
				}

				// A ready ranged weapon aims the modules itself; otherwise they follow the
				// camera's desired yaw.
				if (((WeaponControlClient)m_WeaponControl).IsWeaponReady() && !m_WeaponControl.IsMeleeWeapon())
				{
					moduleAimY = ((WeaponControlClient)m_WeaponControl).GetModuleAimDirection();
				}
				else
				{
					moduleAimY = m_PlayerRotationControl.m_DesiredRotation.y;
				}
				m_ModuleController.AimY = moduleAimY;
			}
		}
		stateForServer.m_ModuleAimY = moduleAimY;
	}

	/// <summary>
	/// The camera is only computed while the player is visible or spawning.
	/// </summary>
	public void CalculateCamera()
	{
        if (IsVisible() || IsSpawning())
        {
			m_ThirdPersonCamera.CalcCameraPosAndRot();
		}
	}

	/// <summary>
	/// Server request to change form. HandleInput presses transform until it is done.
	/// </summary>
	[RPC]
	void TransformInvalidate(bool goToRobot)
	{
		if (goToRobot)
		{
			m_InvalidatedTransform = InvalidatedTransform.GotoRobot;
		}
		else
		{
			m_InvalidatedTransform = InvalidatedTransform.GotoVehicle;
		}
	}

    /// <summary>
    /// Dropped during the tutorial and within 0.1 s of the last message. Otherwise it is sent to
    /// the server and played locally.
    /// </summary>
    public void SendRadioMessage(BotSpeech.Message message)
    {
        if (!BotSpeech.IsTutorialComplete())
        {
            Logger.Info(GameLog.AUDIO, "Dropping bot speech " + message + " as tutorial is in progress");
            return;
        }

        if (m_RadioRepeatTime != 0.0f && m_RadioRepeatTime > Time.time)
        {
            return;
        }

		if (networkView)
		{
            networkView.RPC("SendRadioMessage", uLink.RPCMode.Server, (int)message);
		}

        m_RadioRepeatTime = Time.time + 0.1f;
        PlayRadioMessage(message);
    }

	[RPC]
	void PlayBuffetAnimRPC()
	{
		PlayBuffetAnim();
	}

	/// <summary>
	/// Starts the shield from the current fill, removes the weapon, and plays the shield clip,
	/// whose handler restores the weapon afterwards.
	/// </summary>
	void ActivateShield()
	{
		ChangeShieldState(ShieldState.Active);
		m_ShieldStartTime = Time.time;
		m_CanActivateShield = false;
		m_StartShieldFactor = m_CurrentShieldFactor;
        IGameUI.ConsumableActivated(2);
		ForceRemoveWeapon();

		GetRobotAnimationController().ForcePlayAnim("EnergonShield");
	}

	public float GetShieldFactor()
	{
		return m_CurrentShieldFactor;
	}

	public bool GetShieldActive()
	{
		if (CurrentShieldState() == ShieldState.Active)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Drops an active shield straight into Reloading; other states are left alone.
	/// </summary>
	void ForceRemoveShields()
	{
		if (CurrentShieldState() == ShieldState.Active)
		{
			ChangeShieldState(ShieldState.Reloading);
			m_ShieldStartTime = Time.time;
			m_CanActivateShield = false;
		}
	}

	/// <summary>
	/// Server correction of the shield state. In Reloading it back-dates the start so the reload
	/// ends timeDif seconds from now. Example: a 5 s cooldown with timeDif 2 sets the start 3 s
	/// ago.
	/// </summary>
	[RPC]
	void InvalidateShieldState(ShieldState state, ShieldState passedState, float timeDif, uLink.NetworkMessageInfo info)
	{
		Logger.Error(GameLog.PLAYER, "InvalidateShieldState serverState: " + state.ToString() + " passedState: " + passedState.ToString() + " our currentState: " + CurrentShieldState().ToString() + " timeDiff: " + timeDif.ToString());
		m_ShieldState = state;
		if (m_ShieldState == ShieldState.Reloading) // Update shield properly, if we are currently in Reloading state
		{
			m_ShieldStartTime = Time.time + timeDif - m_ShieldData.m_CooldownDuration;
		}
	}

	/// <summary>
	/// The server ended the shield for lack of energon, and it goes straight to Reloading.
	/// </summary>
	[RPC]
	void OutOfEnergonStopShield(uLink.NetworkMessageInfo info)
	{
		ChangeShieldState(ShieldState.Reloading);
		m_ShieldStartTime = Time.time;
		m_CanActivateShield = false;
	}

	/// <summary>
	/// Server correction of the weapon. Robots accept -1 to 2 and vehicles accept 3 or -1; anything
	/// else is logged and ignored.
	/// </summary>
	[RPC]
	void InvalidateWeaponChange(int requestedWeaponIndex, int requestedModuleIndex)
	{
		if (IsRobot())
		{
			if (requestedWeaponIndex >=3)
			{
				Logger.Error(GameLog.PLAYER, "InvalidateWeaponChange requestedWeaponIndex is: " + requestedWeaponIndex.ToString() + " and player is robot");
				return;
			}
		}
		else if (requestedWeaponIndex != 3 && requestedWeaponIndex != -1)
		{
			Logger.Error(GameLog.PLAYER, "InvalidateWeaponChange requestedWeaponIndex is: " + requestedWeaponIndex.ToString() + " and player is vehicle");
			return;
		}

		SetLastBotWeaponUsed(requestedWeaponIndex, true);
	}

	/// <summary>
	/// Switches the mixer to its kill preset and plays the killer's kill sting, looking for a
	/// player, then an NPC, then a turret on the dealer.
	/// </summary>
	protected override void AudioForDeath()
	{
		SwitchPresetData spd = new SwitchPresetData();
		spd._targetPreset = "Mixer_KillSting";     
		AudioManager.PostEvent("DynamicMixer", ActionType.SwitchPreset, spd);

        if (m_HealthComponent)
        {
            HealthAdjustInfo deathData = m_HealthComponent.lastDeath;
            if (deathData != null && deathData.m_Dealer != null)
            {
                PlayerControl PCcomp = deathData.m_Dealer.GetComponentInChildren<PlayerControl>();
                if (PCcomp)
                {
                    BotData BDcomp = PCcomp.GetBotData();
                    if (BDcomp)
                    {
                        AudioManager.PostEvent(BDcomp.m_KillStingFX, ActionType.PlaySound, gameObject);
                    }
                }
                else
                {
                    NPCClient NPCcomp = deathData.m_Dealer.GetComponentInChildren<NPCClient>();
                    if (NPCcomp)
                    {
                        AudioManager.PostEvent(NPCcomp.AudioParams.m_KillStingFX, ActionType.PlaySound, gameObject);
                    }
                    else
                    {
                        Turret TURRETcomp = deathData.m_Dealer.GetComponentInChildren<Turret>();
                        if (TURRETcomp)
                        {
                            AudioManager.PostEvent(TURRETcomp.m_KillStingFX, ActionType.PlaySound, gameObject);
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Builds map entries from every targetable object, using its parent object as the map entity.
	/// New ones are classed by faction and tag, and known ones only get their alive state updated.
	/// It is skipped while the match is not running.
	/// </summary>
	protected override void RefreshMiniMapDataList()
    {
        if(m_GameModeManagerClient && !m_GameModeManagerClient.IsRunning)
        {
            return;
        }

		List<Target> targetableObjectList = m_PlayerTargeting.GetTargetableObjectList();

		for (int loop = 0; loop < targetableObjectList.Count; ++loop)
		{
			GameObject go = targetableObjectList[loop].m_Object;
			if (!go)
			{
				continue;
			}

            // Objects without a parent are not shown on the map.
            if (go.transform.parent)
            {
				GameObject parentGo = targetableObjectList[loop].m_Object.transform.parent.gameObject;
				if (parentGo != null)
                {
                    int index = IsInMiniMapData(parentGo);
					bool alive = true;
					if (targetableObjectList[loop].m_HealthComponent != null)
					{
						alive = targetableObjectList[loop].m_HealthComponent.IsAlive;
					}

                    if (index == -1)
					{
						MiniMapData.Type type = MiniMapData.Type.AllyPlayer;

						bool player = parentGo.tag == "Player";
						bool npc = parentGo.tag == "NPC";
						bool isAlly = false;
						if (m_OurFaction == FactionProvider.GetFaction(parentGo, false))
                        {
							isAlly = true;
							if (player)
							{
								type = MiniMapData.Type.AllyPlayer;
							}
							else if (npc)
							{
								type = MiniMapData.Type.AllyNPC;
							}
							else
							{
								type = MiniMapData.Type.AllyOther;
							}
						}
						else if (player)
						{
							type = MiniMapData.Type.EnemyPlayer;
						}
						else if (npc)
						{
							type = MiniMapData.Type.EnemyNPC;
						}
						else
						{
							type = MiniMapData.Type.EnemyOther;
						}

						MiniMapData miniMapData = new MiniMapData(parentGo, type, alive, isAlly);
						m_MiniMapData.Add(miniMapData);
					}
					else
                    {
						m_MiniMapData[index].m_Alive = alive;
                    }
                }
            }
		}
	}

	/// <summary>
	/// Marks an existing entry for the same object as in line of sight, or adds a new entry built
	/// from the ally's data.
	/// </summary>
	void SetInLineOfSight(MiniMapData miniMapData)
	{
		for (int miniMadIndex = 0; miniMadIndex < m_MiniMapData.Count; ++miniMadIndex)
		{
			if (m_MiniMapData[miniMadIndex].m_GameObject == miniMapData.m_GameObject)
			{
				// Update data
				m_MiniMapData[miniMadIndex].m_InLineOfSight = true;
				return;
			}
		}
		MiniMapData newMiniMap = new MiniMapData(miniMapData.m_GameObject, miniMapData.m_Type, miniMapData.m_Alive, true);
		m_MiniMapData.Add(newMiniMap);
	}

	/// <summary>
	/// Copies enemies that same-faction proxies can see into this player's map data.
	/// </summary>
	protected void CollateMiniMapDataFromAllies()
	{
		List<CharacterControlProxy> proxys = CharacterControlProxy.GetActiveProxyList();
		for (int proxyIndex = 0; proxyIndex < proxys.Count; ++proxyIndex)
		{
			if (m_OurFaction == FactionProvider.GetFaction(proxys[proxyIndex].gameObject, true))
			{
				List<MiniMapData> miniMapData = proxys[proxyIndex].GetMiniMapData();
				for (int miniMadIndex = 0; miniMadIndex < miniMapData.Count; ++miniMadIndex)
				{
					if (miniMapData[miniMadIndex].m_InLineOfSight)
					{
						switch(miniMapData[miniMadIndex].m_Type)
						{
						case MiniMapData.Type.EnemyPlayer:
						case MiniMapData.Type.EnemyNPC:
						case MiniMapData.Type.EnemyOther:
							SetInLineOfSight(miniMapData[miniMadIndex]);
							break;
						default:
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Plays the effect for the given ability category, when one is assigned.
	/// </summary>
	[RPC]
	public void ActivateAbilityCategoryVFX(AbilityCategory abilityCategory)
	{
		switch(abilityCategory)
		{
		case AbilityCategory.Defensive:
			if (m_DefensiveVFX)
			{
				VisualEffect.Play(m_DefensiveVFX, gameObject, null, 0, 1);
			}
			break;
		case AbilityCategory.Offensive:
			if (m_OffensiveVFX)
			{
				VisualEffect.Play(m_OffensiveVFX, gameObject, null, 0, 1);
			}
			break;
		case AbilityCategory.Utility:
			if (m_UtilityVFX)
			{
				VisualEffect.Play(m_UtilityVFX, gameObject, null, 0, 1);
			}
			break;
		}
	}

	/// <summary>
	/// Runs every transformation-action frame. A falling player gets extra downward speed, and on
	/// the ground the action ends with a panel shake and the landing clip, unless the clip disables
	/// grounding.
	/// </summary>
	void HandleTransformationActionUpdates()
	{
		TransformationActionInfo actionData = GetBotData().m_TransformationActionInfo;
		if (m_Locomotion && (m_Locomotion.m_YVelocity < 0.0f))
		{
			m_Locomotion.m_YVelocity -= actionData.m_ExtraDownwardVelocity * Time.deltaTime;
		}
		if (m_CharacterController.isGrounded)
		{
			AnimationController.LayerInfo currentAnim = GetAnimationController().GetAnimationLayerInfo(0);
			if (currentAnim != null && !currentAnim.m_AnimationData.IsGroundingDisabledTransformationAction())
			{
				TriggerPanelShake(3.0f, 5000.0f, 1, 0.6f, -1);
				GetAnimationController().ForcePlayAnim("TransformationActionD");
				SetIsTransforming(false);
			}
		}
	}

	/// <summary>
	/// When the first clip ends, the transformation-action equipment is activated (cooldown and
	/// server request) and the second clip is timed to the flight.
	/// </summary>
	void HandleTransformationActionA()
	{
		if (GetRobotAnimationController().IsAnimFinishedOnLayer(0))
		{
			ActivateEquipment((int)EquipmentData.EquipmentIndex.TransformationAction);
            GetRobotAnimationController().PlayAnim("TransformationActionB", 0.0f);
            // Without upward speed the clip lasts only 0.02 s. With it, the clip lasts the time to
            // rise and fall back to the same height. Example: 10 up with a gravity size of 20
            // gives 1 s, so a 0.5 s clip plays at speed 0.5.
            float increase = 0.02f;
            if (m_Locomotion.GetCurrentVelocity().y > 0.0f)
            {
                increase = m_Locomotion.GetCurrentVelocity().y * 2 / Mathf.Abs(m_PlayerInterface.GetBotData().Gravity);
            }
            float length = GetRobotAnimationController().GetAnimationLength("TransformationActionB");
            GetRobotAnimationController().SetAnimSpeed("TransformationActionB", length / increase); // Always play it at 2x gravity mulitipled rate
		}

		HandleTransformationActionUpdates();
	}

	/// <summary>
	/// Moves to the falling clip with a 1 s blend; both clips keep the landing check running.
	/// </summary>
	void HandleTransformationActionB()
	{
		if (GetRobotAnimationController().IsAnimFinishedOnLayer(0))
		{
			GetRobotAnimationController().PlayAnim("TransformationActionC", 1.0f);
		}
		HandleTransformationActionUpdates();
	}

	void HandleTransformationActionC()
	{
		HandleTransformationActionUpdates();
	}

	/// <summary>
	/// Returns to the weapon's idle once the landing clip finishes.
	/// </summary>
	void HandleTransformationActionD()
	{
		if (GetRobotAnimationController().IsAnimFinishedOnLayer(0))
		{
			GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("Idle"), 0.1f);
		}
	}

	/// <summary>
	/// Never restricted offline. Online, both the match tier and the player's tier must be at least
	/// Pursuit.
	/// </summary>
	public bool EquipmentRestrictedByTier()
	{
		if(m_NetClient == null)
		{
			return false;
		}

		if((int)GameModeManager.Get().GameMode.Tier >= (int)TierIndex.Pursuit && (int)m_NetworkUserClientState.Character.m_Tier >= (int)TierIndex.Pursuit)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Never restricted offline. Online, it is restricted when either the match or the player is at
	/// the Deployment tier.
	/// </summary>
	public bool SpecialRestrictedByTier()
	{
		if(m_NetClient == null)
		{
			return false;
		}

		if((int)GameModeManager.Get().GameMode.Tier == (int)TierIndex.Deployment || (int)m_NetworkUserClientState.Character.m_Tier == (int)TierIndex.Deployment)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Detects trying to move without moving. Vehicles compare rigidbody speed with 0.1, and robots
	/// compare the per-frame position change with 0.0001. After m_PlayerStuckTimeOut seconds the
	/// chosen stuck action runs, and then the timer restarts.
	/// </summary>
	void HandlePlayerStuck()
	{
		// Optionally only during the tutorial.
		if (m_PlayerStuckTutorialOnly)
		{
			if (TutorialSequence.GetTutorialState(m_NetworkUserClient) == TutorialSequence.TutorialState.Complete)
			{
				return;
			}
		}

		float curTime = Time.time;
		float curSpeed = m_ModuleController.CurrentSpeed;

		if (IsPhysicsVehicle())
		{
			if (curSpeed > 0.1f)
            {
				m_LastMovedTime = curTime;
				return;
			}
			else if (m_GroundVehicle.Throttle != 0.0f)
			{
				if (curTime - m_LastMovedTime < m_PlayerStuckTimeOut)
				{
					return;
				}
			}
			else
			{
				m_LastMovedTime = curTime;
				return;
			}
		}
		else
		{
			// Robots count as trying when they have input and their speed modifier is not zero.
			if (curSpeed > 0.0001f)
	        {
				m_LastMovedTime = curTime;
				return;
			}
            else if (m_DestinationInput != Vector2.zero && m_SimpleBotStatInterface.GetRobotSpeedModifier() != 0.0f)
			{
				if (curTime - m_LastMovedTime < m_PlayerStuckTimeOut)
				{
					return;
				}
			}
			else
			{
				m_LastMovedTime = curTime;
				return;
			}
		}

		switch (m_PlayerStuckAction)
		{
		case PlayerStuckAction.ForceTransform:
			SetPerformTransformationAction(false);
			SetPressedTransform(true);
			m_PlayerInterface.SetPlayerProgressState(ProgressStateFlags.AttemptTransform);
			break;
		default:
			IGameUI.SecondaryNotification(TextManager.Text(TextID.UIGameStuckTransform), true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
			break;
		}
		// Restarting the timer repeats the action every timeout while stuck. Example: pushing into
		// a wall from 10 s with a 3 s timeout fires at 13 s, then at 16 s.
		m_LastMovedTime = curTime;
	}

	/// <summary>
	/// Stops all movement: the jump ends, the controller velocity is replaced by the gravity value
	/// vertically, the run speeds are zeroed, and any rigidbody stops. Optionally an airborne robot
	/// plays the fast-fall clip.
	/// </summary>
	public void KillMomentum(bool playAnimToo = false)
	{
		m_Locomotion.SetIsJumping(false);
		m_Locomotion.SetCurrentVelocity(new Vector3(0, m_PlayerInterface.GetBotData().Gravity, 0), m_PlayerInterface.GetBotData().Gravity);
		m_DestinationRunspeed = 0.0f;
		m_CurrentRunspeed = 0.0f;
		if (gameObject.rigidbody)
		{
			gameObject.rigidbody.velocity = Vector3.zero;
		}

		if (playAnimToo && IsRobot() && !m_CharacterController.isGrounded && !IsTransforming())
		{
			GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("FastFall"));
		}
	}

    /// <summary>
    /// True only during match start or waiting for players while the countdown is still above zero.
    /// </summary>
    public bool WaitingToStartGame()
    {
        if( m_GameModeManagerClient )
        {
            if(m_GameModeManagerClient.IsStartingMatch() || m_GameModeManagerClient.IsWaitingForPlayers())
            {
                if(m_GameModeManagerClient.TimeRemainingUntilStart > 0.0f)
                {
                    return true;
                }
            }
        }

        return false;
    }

	/// <summary>
	/// Treated as blocked when there is no running game mode.
	/// </summary>
	public bool GetBlockedFromPlay()
	{
		if (m_GameModeManagerClient != null && m_GameModeManagerClient.IsRunning)
		{
			return m_GameModeManagerClient.IsPlayerBlocked(gameObject);
		}
		return true;
	}

	/// <summary>
	/// Once the shield is no longer active, returns to idle and restores the target and the weapon
	/// used before the shield.
	/// </summary>
	void HandleEnergonShield()
	{
		if (CurrentShieldState() != ShieldState.Active)
		{
			GetRobotAnimationController().ForcePlayAnim("Generic_Idle");
			m_PlayerTargeting.SetReinstatePreEnergonShieldTarget();
			m_RequestedWeaponIndex = m_WeaponControl.m_PreviousWeaponIndex;
			m_RequestedModuleIndex = m_WeaponControl.m_PreviousModuleIndex;
			SetWeaponRequest();
		}
	}

	public bool RotationBlocked()
	{
		if (CurrentShieldState() == ShieldState.Active || (m_CombatEffect != null && m_CombatEffect.TurnBlocked()))
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// After 60 s of continuous combat, plays the long-combat line, repeating at most every 90 s.
    /// </summary>
    private void UpdateContextualRadioChatter()
    {
        InCombatComponent icc = GetComponent<InCombatComponent>();
        if (icc && icc.InCombat && !IsDead() && icc.InCombatTime >= Speech_LongCombat_InCombatSeconds)
        {
            if (m_LastLongCombatVOTime <= 0.0f || (Time.time - m_LastLongCombatVOTime) >= Speech_LongCombat_MinInterval)
            {
                SendRadioMessage(BotSpeech.Message.LongCombat);
                m_LastLongCombatVOTime = Time.time;
            }
        }
    }

    public float Speech_LongCombat_InCombatSeconds = 60.0f;
    public float Speech_LongCombat_MinInterval = 90.0f;

	/// <summary>
	/// Being attacked counts as an encounter with the attacker.
	/// </summary>
	public void OnAttacked(GameObject enemyObject)
	{
        HandleEnemyEncounterAudio(enemyObject);
    }

    /// <summary>
    /// Targeting counts as an encounter only with living, enabled objects.
    /// </summary>
    public void OnTargetObject(Target targetObject)
    {
        if (targetObject.m_HealthComponent != null && targetObject.m_HealthComponent.Health > 0 && !targetObject.m_HealthComponent.IsDisabled())
        {
            HandleEnemyEncounterAudio(targetObject.m_HealthComponent.gameObject);
        }
    }

    /// <summary>
    /// Chances are compared with a random value from 0 to 1, so 1.0 always passes.
    /// </summary>
    public float Speech_EnemyEncounter_RandomChance_EnemyEquipment = 1.0f;
    public float Speech_EnemyEncounter_RandomChance_TerrorconGroup = 0.65f;
    public float Speech_EnemyEncounter_RandomChance_EnemyFaction = 0.25f;
    public float Speech_EnemyEncounter_RandomChance_EnemyFactionGroup = 0.5f;

    public int Speech_EnemyEncounter_LargeGroupSize_Terrorcon = 3;
    public int Speech_EnemyEncounter_LargeGroupSize_EnemyFaction = 3;
    public float Speech_EnemyEncounter_GroupRadius = 50.0f;

    /// <summary>
    /// Plays an encounter line the first time an enemy is met. The enemy's nearby group of the same
    /// type is marked as met too, so later members do not trigger again. Only one random roll is
    /// made per encounter.
    /// </summary>
    private void HandleEnemyEncounterAudio(GameObject encounteredEntity)
    {
        if (this.IsDead())
        {
            return;
        }

        EntityEncounterType encounterType = GetEntityEncounterType(encounteredEntity);

        if (encounterType == EntityEncounterType.Ally)
        {
            return;
        }

        TargetEncountered markEncounteredComp = encounteredEntity.GetOrAddComponent<TargetEncountered>();
        if (markEncounteredComp.m_EncounteredTime == 0.0f)
        {            
            List<GameObject> encounteredGroupOfEntities = GetEnemyEncounterGroup(encounteredEntity, encounterType);
            MarkGroupAsEncountered(encounteredGroupOfEntities, this.gameObject);

            InCombatComponent icc = this.GetComponent<InCombatComponent>();
            bool inCombat = icc != null && icc.InCombat;
            float randChance = UnityEngine.Random.value;

            Logger.DebugConcat(GameLog.AUDIO, "Enemy Encountered: ", encounterType, " group size = ", encounteredGroupOfEntities.Count, " inCombat = ", inCombat, " randChance = ", randChance);

            // Example: an enemy faction group of 3 with a roll of 0.4 gives the group line. A
            // group of 2 out of combat with a roll of 0.2 gives the single-bot line.
            if (encounterType == EntityEncounterType.EnemyEquipment)
            {
                if (randChance <= Speech_EnemyEncounter_RandomChance_EnemyEquipment)
                {
                    SendRadioMessage(BotSpeech.Message.EncounterEnemyEquipment);
                }
            }
            else if (encounterType == EntityEncounterType.Terrorcon)
            {
                if (encounteredGroupOfEntities.Count >= Speech_EnemyEncounter_LargeGroupSize_Terrorcon && !inCombat && randChance <= Speech_EnemyEncounter_RandomChance_TerrorconGroup)
                {
                    SendRadioMessage(BotSpeech.Message.EncounterTerrorcon);
                }
            }
            else if (encounterType == EntityEncounterType.EnemyFaction)
            {
                if (encounteredGroupOfEntities.Count >= Speech_EnemyEncounter_LargeGroupSize_EnemyFaction && randChance <= Speech_EnemyEncounter_RandomChance_EnemyFactionGroup)
                {
                    SendRadioMessage(BotSpeech.Message.EncounterEnemyGroup);
                }
                else if (!inCombat && randChance <= Speech_EnemyEncounter_RandomChance_EnemyFaction)
                {
                    SendRadioMessage(BotSpeech.Message.EncounterEnemyBot);
                }
            }
        }
    }

    /// <summary>
    /// Encounter classes used to pick the radio line.
    /// </summary>
    private enum EntityEncounterType
    {
        Ally = 0,
        EnemyEquipment = 1,
        EnemyFaction = 2,
        Terrorcon = 3
    }

    /// <summary>
    /// Same faction is an ally, an object without a CharacterController is equipment, the AUTOBOT
    /// and DECEPTICON factions are enemy bots, and anything else is a Terrorcon.
    /// </summary>
    private EntityEncounterType GetEntityEncounterType(GameObject entity)
    {
        Faction entityFaction = FactionProvider.GetFaction(entity, true);
		if (entityFaction == m_OurFaction)
		{
			return EntityEncounterType.Ally;
		}
		if (IsEncounteredEquipmentOrStructure(entity))
		{
			return EntityEncounterType.EnemyEquipment;
		}
		if (entityFaction == Faction.AUTOBOT || entityFaction == Faction.DECEPTICON)
		{
			return EntityEncounterType.EnemyFaction;
        }
		return EntityEncounterType.Terrorcon;
    }

    /// <summary>
    /// Starts with the first entity and adds living targetables of the same encounter type within
    /// the group radius. Example: a 50 radius compares squared distances with 2500.
    /// </summary>
    private List<GameObject> GetEnemyEncounterGroup(GameObject firstEncounteredEntity, EntityEncounterType encounterType)
    {
        List<GameObject> potentialGroupMembers = new List<GameObject>();
        potentialGroupMembers.Add(firstEncounteredEntity);

        float radiusSqr = Speech_EnemyEncounter_GroupRadius * Speech_EnemyEncounter_GroupRadius;

        foreach (var target in m_PlayerTargeting.GetTargetableObjectList())
        {
            if (target.m_HealthComponent == null || target.m_HealthComponent.Health <= 0.0f)
            {
                continue;
            }

            GameObject curEntity = target.m_HealthComponent.gameObject;
            if (curEntity == firstEncounteredEntity)
            {
                continue;
            }

            if (encounterType != GetEntityEncounterType(curEntity))
            {
                continue;
            }

            if (VectorExtensions.SqrDistance(firstEncounteredEntity.transform.position, curEntity.transform.position) >= radiusSqr)
            {
                continue;
            }

            potentialGroupMembers.Add(curEntity);
        }

        return potentialGroupMembers;
    }

    /// <summary>
    /// Stamps time and finder only on entities not already marked, so the first encounter is kept.
    /// </summary>
    private void MarkGroupAsEncountered(List<GameObject> groupEntities, GameObject enounteredBy)
    {
        foreach (GameObject subEntity in groupEntities)
        {
            TargetEncountered testEncoutered = subEntity.GetOrAddComponent<TargetEncountered>();
            if (testEncoutered.m_EncounteredTime == 0.0f)
            {
                testEncoutered.m_EncounteredTime = Time.time;
                testEncoutered.m_EncounteredBy = enounteredBy;
            }
        }
    }

	/// <summary>
	/// Anything without a CharacterController counts as equipment or a structure.
	/// </summary>
	private bool IsEncounteredEquipmentOrStructure(GameObject encounteredEntity)
	{
		CharacterController c = encounteredEntity.GetComponent<CharacterController>();
		return c == null;
	}

	/// <summary>
	/// Server revive. The server position and rotation are applied, input and camera are reset,
	/// listeners are told, and the server gets a confirmation.
	/// </summary>
	[RPC]
	public void ReviveRPC(Vector3 serverPosition, Quaternion serverRotation, uLink.NetworkMessageInfo info)
	{
		m_NetClient.InvalidatePositionAndRotation(serverPosition, serverRotation, true, info);
		Revive(serverPosition, serverRotation);
		m_PlayerRotationControl.InitialiseRotation(transform.rotation);
        m_ThirdPersonCamera.SetCarMode(false);
		m_ThirdPersonCamera.SetTransformInProgress(false);
		IGameUI.RefreshPlayerCombatPanel(false, false); // So panel doesn't flicker
		m_CurrentInput.y = m_DestinationInput.y = 0.0f;
		SetRunningForward(false);

		OnPlayerSpawnedHandler.Invoke(true);

		InputManager.SetContext(InputToAction.Context.InGame);
        networkView.RPC("ConfirmReviveRPC", uLink.RPCMode.Server);
	}

	/// <summary>
	/// When the start clip ends, the loop is sized so start, loop and end together take
	/// REVIVE_TIME, never below 0.
	/// </summary>
	private void HandleReviveStart()
	{
		if (GetRobotAnimationController().IsAnimFinishedOnLayer((int)(AnimationData.AnimLayers.FullBody)))
		{
			m_ReviveTimer = Mathf.Max(REVIVE_TIME - (GetRobotAnimationController().GetAnimationLength("ReviveStart") + GetRobotAnimationController().GetAnimationLength("ReviveEnd")), 0);
			GetRobotAnimationController().ForcePlayAnim("ReviveLoop");
		}
	}

	/// <summary>
	/// Plays the end clip once the loop time runs out.
	/// </summary>
	private void HandleReviveLoop()
	{
		m_ReviveTimer -= Time.deltaTime;
		if (m_ReviveTimer <= 0.0f)
		{
			GetRobotAnimationController().ForcePlayAnim("ReviveEnd");
		}
	}

	/// <summary>
	/// Goes to the generic idle when the end clip finishes.
	/// </summary>
	private void HandleReviveEnd()
	{
		if (GetRobotAnimationController().IsAnimFinishedOnLayer((int)(AnimationData.AnimLayers.FullBody)))
        {
            GetRobotAnimationController().ForcePlayAnim("Generic_Idle");
        }
	}

	/// <summary>
	/// Asks the server to stop a pull effect, networked play only.
	/// </summary>
	public void SendStopPullEffect()
	{
		if(m_NetClient)
		{
			networkView.RPC("StopPullEffect", uLink.RPCMode.Server);
		}
    }
}
