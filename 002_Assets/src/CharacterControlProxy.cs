/*
 * Drives a remote player's character on this client from replicated data. Each frame, Update reads
 * buffered snapshots from NetPlayerProxy and sets position, yaw, arm IK, aim and cloak state. It
 * interpolates between two snapshots, or extrapolates from one, then eases the transform toward
 * the result and runs a sphere cast to test for ground. Form, weapon and cloak flags come from the
 * parent NetworkUserProxyState's CharacterData through UpdateCharacterState, which can start a
 * switch between the robot, vehicle and physics-vehicle rigs. Received animation indices are
 * replayed per layer, except where this proxy plays its own animations: the fall and land handlers
 * registered in RegisterAnimationHandlers run through HandleAnimation. RPCs and public methods
 * forward attacks, tint, respawn and ability VFX to the weapon, module and effect components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jboy;
using Fabric;
using Logging;


public class CharacterControlProxy: PlayerControl
{
	/// <summary>
	/// Looked up in Start on the physics-vehicle rig object; stays null if that rig slot is empty
	/// or the object has no GroundVehicleProxy.
	/// </summary>
	public GroundVehicleProxy m_GroundVehicle = null;
	/// <summary>
	/// Written every Update from network snapshots, either lerped between two states or copied from
	/// one.
	/// </summary>
	public IKBoneRotations m_LeftArmIKBoneRotations = new IKBoneRotations();
	public IKBoneRotations m_RightArmIKBoneRotations = new IKBoneRotations();
	/// <summary>
	/// Holds per-layer animation indices; Update takes them whole from the nearer snapshot rather
	/// than blending, since an index cannot be interpolated.
	/// </summary>
	public AnimationControlState m_AnimationControlState = new AnimationControlState();
	/// <summary>
	/// Distance beyond which Update snaps instead of easing; it is compared squared, so the default
	/// 5 means an offset with sqrMagnitude of 25 or more snaps.
	/// </summary>
	public float m_MaxInterpMoveDelta = 5.0f;
	/// <summary>
	/// Scaled by 60 before being passed to MathExtensions.FrameCompensatedInterpRate along with the
	/// frame time.
	/// </summary>
	public float m_InterpMoveRate = 0.5f;
	/// <summary>
	/// Shared by every instance; OnEnable adds to it and OnDisable removes from it, so it only ever
	/// holds enabled proxies.
	/// </summary>
	private static List<CharacterControlProxy> activeProxyList = new List<CharacterControlProxy>();
	private GameObject m_TargetBox = null;
	private NetworkUserProxyState m_NetworkUserProxyState = null;
	/// <summary>
	/// Recomputed by the sphere cast in every Update that gets past the controller check; CheckLand
	/// reads it.
	/// </summary>
	private bool m_IsGrounded = false;
	/// <summary>
	/// These three flags change only in SetRenderStateForCloaked, which compares the old values
	/// with the new ones to detect transitions.
	/// </summary>
	private bool m_Cloaked = false;
	private bool m_CloakBrokenDueToWeaponsFire = false;
	private bool m_UsingTagPlate = false;
	private NetPlayerProxy m_NetPlayerProxy = null;
	/// <summary>
	/// One-shot guard so SetFirstTimePassives adds passive module effects at most once per proxy.
	/// </summary>
	private bool m_PassivesApplied = false;
	/// <summary>
	/// Created in Awake; from then on it is overwritten with replicated flags in
	/// UpdateCharacterState whenever the character data is present and no transform is running.
	/// </summary>
	private PlayerStateFlags m_PlayerState = null;
	/// <summary>
	/// Only m_State is copied from snapshots; UpdateCharacterState reads the cloak getters from it.
	/// </summary>
	private CloakState m_CloakState = new CloakState();
	private WeaponControlProxy m_WeaponControlProxy = null;

	/// <summary>
	/// Set to zero while a replicated state-flag bit is set, then ramps back at 2 per second. From
	/// 0 with a 0.1 s frame it becomes 0.2, and it is back to 1 after 0.5 s.
	/// </summary>
	private float m_UpperBodyAnimWeight = 1.0f;

	/// <summary>
	/// Per layer, the last proxy-handled animation started from received data, so the same one is
	/// not restarted every frame.
	/// </summary>
	private AnimationData[] m_PreviousProxyControlledAnimations = new AnimationData[AnimationData.NUM_ANIMATION_LAYERS];

	public CharacterControlProxy()
	{

	}

	public bool IsCloaked()
	{
		return m_Cloaked;
	}

	public bool IsCloakBrokenDueToWeaponsFire()
	{
		return m_CloakBrokenDueToWeaponsFire;
	}

	public bool IsUsingTagPlate()
	{
		return m_UsingTagPlate;
	}

	/// <summary>
	/// Adds the base handlers, then for every WeaponAnimsPrefix name maps prefix_Fall and
	/// prefix_FastFall to the local fall handlers. HandleAnimation looks these names up.
	/// </summary>
	protected override void RegisterAnimationHandlers()
	{
		base.RegisterAnimationHandlers();

		// "Replaces fall animation with proxy control for each weapon
		string[] weaponAnimPrefixes = Enum.GetNames(typeof(WeaponData.WeaponAnimsPrefix));
		foreach (string prefix in weaponAnimPrefixes)
		{
			m_AnimationHandlers.Add(prefix + "_Fall", HandleProxyFall);
			m_AnimationHandlers.Add(prefix + "_FastFall", HandleProxyFastFall);
		}
	}

    /// <summary>
    /// Runs before Start, so m_PlayerState exists before the first UpdateCharacterState reads it.
    /// </summary>
    public void Awake()
    {
		base.Awake();
		m_PlayerState = new PlayerStateFlags(0);
		m_PlayerState.SetForm(true);
    }

    // Use this for initialization
    public override void Start()
    {
		// Handlers are registered before base.Start runs.
		RegisterAnimationHandlers();

        base.Start();

		// The cast throws if the base weapon control is not a WeaponControlProxy.
		m_WeaponControlProxy = (WeaponControlProxy) m_WeaponControl;
		m_IsProxy = true;
		// A proxy has no local locomotion or targeting; its movement comes only from network
		// snapshots in Update.
		m_Locomotion = null;
		m_PlayerTargeting = null;
		m_NetPlayerProxy = GetComponent<NetPlayerProxy>();

		// Searched up the parent chain, including inactive objects; if none is found,
		// UpdateCharacterState logs and returns every frame.
		NetworkUserProxy networkUserProxy = gameObject.GetComponentInParents<NetworkUserProxy>( true );
		if ( networkUserProxy != null )
			m_NetworkUserProxyState = networkUserProxy.GetComponent<NetworkUserProxyState>();

		if (m_PlayerObject[(int)RigIndices.PhysicsVehicle] != null)
		{
			m_GroundVehicle = m_PlayerObject[(int)RigIndices.PhysicsVehicle].GetComponent<GroundVehicleProxy>();
			if (m_GroundVehicle == null)
			{
				Logger.Error( GameLog.PLAYER, "ProxyControl failed to get GroundVehicleProxy script" );
			}
		}

		m_TargetBox = gameObject.FindChildGameObjectByTag( "TargetBox", true );
		// Gives the target box capsule the same center, height and radius as the character
		// controller.
		CapsuleCollider targetCollider = m_TargetBox.GetComponentInChildren<CapsuleCollider>();
		targetCollider.center = m_CharacterController.center;
		targetCollider.height = m_CharacterController.height;
		targetCollider.radius = m_CharacterController.radius;

		m_isSpawning = false;
		// Clears the spawning flag and invalidates animations before the first Update replays
		// received animation indices.
		GetAnimationController().InvalidateAnims();

		// Asks the server for this player's tint; SetBaseTintRPC applies a tint when one arrives.
		uLink.NetworkView networkView = uLink.NetworkView.Get( this );
		if (networkView != null)
		{
			networkView.RPC( "RequestTint", uLink.RPCMode.Server );
		}

		// Reset positon of hud using new attach VFX method
		GetPhysicsVehicleObject().SetActive( true );
		// The physics vehicle object is briefly activated so its BoxCollider can be read, then
		// deactivated again. The attach point is the scaled collider center lifted by the full
		// scaled height. With center (0,0.5,0), size.y 1 and scale 2, it is (0,1,0) + (0,2,0) =
		// (0,3,0).
		BoxCollider vehicleCollider = GetPhysicsVehicleObject().GetComponentInChildren<BoxCollider>();
		float vehicleScale = GetPhysicsVehicleObject().transform.localScale.x;
		SetupExtraVFXAttachPoints(
			vehicleCollider.center * vehicleScale + new Vector3( 0.0f, vehicleCollider.size.y * vehicleScale, 0.0f ) );
		GetPhysicsVehicleObject().SetActive( false );
	}
	
	private void OnEnable()
	{
		activeProxyList.Add(this);
	}
	
	private void OnDisable()
	{
		activeProxyList.Remove(this);
	}

	/// <summary>
	/// Returns the live shared list, not a copy, so changes by a caller affect all users.
	/// </summary>
	public static List<CharacterControlProxy> GetActiveProxyList()
	{
		return activeProxyList;
	}

	/// <summary>
	/// Rises toward the destination at 12 per second and falls at 150 per second, clamped so it
	/// never overshoots. From 0 toward 6 with a 0.1 s frame it reaches 1.2, while dropping from 6
	/// to 0 takes 0.04 s.
	/// </summary>
	void UpdateRunSpeed()
	{
		// Interp run speed
		if (m_DestinationRunspeed > m_CurrentRunspeed) {
			m_CurrentRunspeed = Mathf.Min(m_CurrentRunspeed + 12.0f * Time.deltaTime, m_DestinationRunspeed);
		} else if (m_DestinationRunspeed < m_CurrentRunspeed) {
			m_CurrentRunspeed = Mathf.Max(m_CurrentRunspeed - 150.0f * Time.deltaTime, m_DestinationRunspeed);
		}
		
		BlendVisualRunSpeed();
	}

	// Update is called once per frame
	protected override void Update()
    {
        base.Update();

		// OnRespawn only records the spawn transform; the respawn itself is applied here, at the
		// start of the next frame.
		if (m_OnRemoteRespawnReceived == true)
		{
			m_OnRemoteRespawnReceived = false;
			HandleRespawn( m_SpawnTransform );
		}

		// Runs before this frame's snapshots are read, so it sees the cloak state copied during
		// the previous frame.
		UpdateCharacterState();

		Vector3 localRotation = transform.localRotation.eulerAngles;
		Vector3 beforeLocalPosition = transform.localPosition;
		Vector3 lerpedLocalPosition = transform.localPosition;

		bool isPhysicsVehicle = IsPhysicsVehicle();

		var states = m_NetPlayerProxy.LatestStates;
		// Rendering is placed interpolationBackTime behind network time, so there are usually two
		// buffered snapshots to blend between.
		var currentTime = uLink.Network.time - m_NetPlayerProxy.interpolationBackTime;

		float moduleAimY = 0.0f;

		// Blends states[0] into states[1]. With timestamps 10.0 and 10.1 and a render time of
		// 10.05, t is 0.5. Vector3.Lerp and Quaternion.Slerp clamp t to the 0–1 range.
		if( states.Count > 1 )
		{
			ProxyNetworkState from = states[0];
			ProxyNetworkState to = states[1];
            var timeDifference = to.timestamp - from.timestamp;
            if (timeDifference > 0.0001)
            {
                var t = (float)((currentTime - from.timestamp) / timeDifference);

                lerpedLocalPosition = Vector3.Lerp(from.pos, to.pos, t);
                // Only yaw comes from the network; the pitch and roll of the current local
                // rotation are kept.
                Quaternion fromRotation = Quaternion.Euler(localRotation.x, from.rot.y, localRotation.z);
                Quaternion toRotation = Quaternion.Euler(localRotation.x, to.rot.y, localRotation.z);
                transform.localRotation = Quaternion.Slerp(fromRotation, toRotation, t);
                m_LeftArmIKBoneRotations.Lerp(from.m_LeftArmIKBoneRotations, to.m_LeftArmIKBoneRotations, t);
                m_RightArmIKBoneRotations.Lerp(from.m_RightArmIKBoneRotations, to.m_RightArmIKBoneRotations, t);

                // At exactly t = 0.5 the older state is used; above that, the newer one.
                m_AnimationControlState.Set(t > 0.5f ? to.m_AnimationControlState : from.m_AnimationControlState);

                SetAimSpineAdjustValues(Mathf.LerpAngle(from.AimXAdjust, to.AimXAdjust, t), Mathf.LerpAngle(from.AimYAdjust, to.AimYAdjust, t));
                moduleAimY = Mathf.LerpAngle(from.ModuleAimY, to.ModuleAimY, t);

                if (isPhysicsVehicle)
                {
                    // Velocity is blended, but the vehicle flags are taken from the newer state.
                    m_GroundVehicle.UpdateVehicleState(Vector3.Lerp(from.vel, to.vel, t), to.flags);
                }

                // Cloak state and target are taken from the older snapshot even when
                // interpolating.
                m_CloakState.m_State = from.m_CloakState.m_State;

                SetTarget(from.m_TargetViewID);
            }
            else
            {
                // Avoid dividing by zero
                lerpedLocalPosition = from.pos;
                // When the timestamps coincide, on-foot proxies keep local pitch and roll, while
                // the physics vehicle takes the full replicated rotation.
                if (isPhysicsVehicle == false)
                {
                    transform.localRotation = Quaternion.Euler(localRotation.x, from.rot.y, localRotation.z);
                    m_LeftArmIKBoneRotations.Set(from.m_LeftArmIKBoneRotations);
                    m_RightArmIKBoneRotations.Set(from.m_RightArmIKBoneRotations);
                    m_AnimationControlState.Set(from.m_AnimationControlState);
                    SetAimSpineAdjustValues(from.AimXAdjust, from.AimYAdjust);
                }
                else
                {
                    transform.localRotation = Quaternion.Euler(from.rot.x, from.rot.y, from.rot.z);
                    m_GroundVehicle.UpdateVehicleState(from.vel, from.flags);
                }

                m_CloakState.m_State = from.m_CloakState.m_State;

                moduleAimY = from.ModuleAimY;
                SetTarget(from.m_TargetViewID);
            }

		}
		else if( m_NetPlayerProxy.LatestStates.Count == 1 )
		{
			// With one snapshot, position is extrapolated by velocity. With vel (2,0,0) and 0.25 s
			// elapsed, the position moves 0.5 along x.
			ProxyNetworkState data = m_NetPlayerProxy.LatestStates[0];

			float timePassed = (float)(currentTime - data.timestamp);
			lerpedLocalPosition = data.pos + data.vel * timePassed;

			if (isPhysicsVehicle == false)
			{
				m_LeftArmIKBoneRotations.Set( data.m_LeftArmIKBoneRotations );
				m_RightArmIKBoneRotations.Set( data.m_RightArmIKBoneRotations );
				m_AnimationControlState.Set(data.m_AnimationControlState);
				SetAimSpineAdjustValues( data.AimXAdjust, data.AimYAdjust );
				transform.localRotation = Quaternion.Euler( localRotation.x, data.rot.y, localRotation.z );
			}
			else
			{
				transform.localRotation = Quaternion.Euler(data.rot.x, data.rot.y, data.rot.z);
				m_GroundVehicle.UpdateVehicleState( data.vel, data.flags );
			}

			m_CloakState.m_State = data.m_CloakState.m_State;

			moduleAimY = data.ModuleAimY;
			SetTarget(data.m_TargetViewID);
		}

		// Rotation, IK and aim have already been applied above; only the position write, ground
		// test and animation work are skipped.
		if( m_CharacterController == null )
		{
			Logger.Error( GameLog.PLAYER, "Failed to get Character on NetPlayerProxy: " + this );
			return;
		}

		// Apply changes to the transform
		if (m_AwaitingReviveConfirmation == false)
		{
			if (IsReviving())
			{
				// A revive snaps straight to the network position with no easing, then clears the
				// reviving flag.
				transform.localPosition = lerpedLocalPosition;
				SetIsReviving(false);
			}
			else 
			{
				Vector3 offset = lerpedLocalPosition - beforeLocalPosition;
				// Small corrections ease in by a frame-compensated fraction; jumps of
				// m_MaxInterpMoveDelta or more snap at once.
				if(offset.sqrMagnitude < m_MaxInterpMoveDelta*m_MaxInterpMoveDelta)
				{
					transform.localPosition = beforeLocalPosition +  offset * MathExtensions.FrameCompensatedInterpRate(m_InterpMoveRate*60.0f, Time.deltaTime);
				}
				else
				{
					transform.localPosition = lerpedLocalPosition;
				}
			}
		}

		const float kExtraHeightOffset = 0.1f;
		// Players, NPCs, target boxes, passable layers and the player boundary are excluded so the
		// ground test only hits the environment.
		int kIgnoreParticleMask = (Layers.AutobotPlayersBit
			| Layers.DecepticonPlayersBit
			| Layers.NpcsBit
			| Layers.TargetBoxesBit
			| Layers.AutobotPassableBit
			| Layers.DecepticonPassableBit
			| Layers.PlayerBoundaryBit);
		
		// The cast starts radius + 0.1 above the position, so the sphere's lowest point begins 0.1
		// above the feet. Travelling radius + 0.11, it reaches radius + 0.01 below the position.
		Vector3 origin = transform.localPosition + Vector3.up * (m_CharacterController.radius + kExtraHeightOffset);
		
		m_IsGrounded = false;
		RaycastHit hit;
		// Ground is only reported when the proxy did not move upward this frame, so a rising jump
		// never counts as landed.
		if (transform.localPosition.y <= beforeLocalPosition.y
			&& Physics.SphereCast(origin, m_CharacterController.radius, Vector3.down, out hit, m_CharacterController.radius + 0.11f, Physics.DefaultRaycastLayers & ~kIgnoreParticleMask))
		{
			m_IsGrounded = true;
		}

		if( m_ModuleController )
		{
			// Speed uses the raw interpolated step, not the eased transform movement.
			m_ModuleController.CurrentSpeed = (lerpedLocalPosition - beforeLocalPosition).magnitude / Time.deltaTime;
			m_ModuleController.InRobotForm = IsRobot();
			m_ModuleController.AimY = moduleAimY;
		}

		if( m_NetworkUserProxyState )
		{
			CharacterData characterData = m_NetworkUserProxyState.Character;
			if (characterData != null)
			{
				var playerControlState = characterData.m_PlayerControlState;

				m_DestinationRunspeed = playerControlState.m_CurrentSpeed;

				if (IsRobot() && !IsTransforming())
				{
					// Walks the layers from the highest index down; a depth-blend animation ends
					// the walk, so the layers below it are left as they are for this frame.
					for( int layerIndex = AnimationData.NUM_ANIMATION_LAYERS - 1; layerIndex >= 0; --layerIndex )
					{
						// Skip the transformation panels layer (named gun over shoulder before)
						if (layerIndex == (int)AnimationData.AnimLayers.TransformationPanels )
						{
							continue;
						}

						byte newAnim = m_AnimationControlState.m_AnimIndex[layerIndex];
						AnimationData newAnimData = GetRobotAnimationController().GetAnimationDataFromIndex(newAnim);
						// A received animation that the proxy plays itself is started only when it
						// differs from the one last started on that layer; any other animation
						// clears the record.
						if (newAnimData != null && newAnimData.HandledByProxy() == true)
						{
							// Only play the animation if it's different
							if ( m_PreviousProxyControlledAnimations[layerIndex] == newAnimData )
							{
								continue;
							}

							m_PreviousProxyControlledAnimations[layerIndex] = newAnimData;
						}
						else 
						{
							m_PreviousProxyControlledAnimations[layerIndex] = null;
						}

						AnimationData animationData = GetRobotAnimationController().GetAnimationDataOnLayer(layerIndex);
						// The layer is already running a locally driven animation, such as fall or
						// land, which received data must not override.
						if (animationData != null && animationData.HandledByProxy() == true)
						{
							// This animation will be played by the proxy rather than from data received from the other player
							continue;
						}

						// Control weights by animation type
						float weight = -1.0f;
						// Ignore weight on first animation pose, otherwise it will play the fire animation if the player is looking down
						if( layerIndex == (int)AnimationData.AnimLayers.UpperBody && animationData != null )
						{
							// Felt a blend time is required between variance in the animations (as is done when determining locally what to play)
							if( animationData.IsAimAnim() || animationData.IsRecoilAnim() )
							{
								weight = 0.0f;
							}
						}

						GetRobotAnimationController().PlayAnimFromIndex(newAnim, layerIndex, weight);

						// Layers below a depth-blend animation are not processed this frame.
						if (GetRobotAnimationController().IsDepthBlendAnim(newAnim) == true)
						{
							break;
						}
					}
				}

				// The bit is tested on the replicated state flags; while it is set, the upper body
				// weight is held at zero.
				if ((playerControlState.m_StateFlags & 0x40000) != 0)
				{
					m_UpperBodyAnimWeight = 0.0f;
				}
				else 
				{
					m_UpperBodyAnimWeight = Mathf.Min(m_UpperBodyAnimWeight + Time.deltaTime * 2.0f, 1.0f);
				}

				GetRobotAnimationController().SetAnimWeightOnLayer((int)AnimationData.AnimLayers.UpperBody, m_UpperBodyAnimWeight);
			}
		}

		// Runs the local handlers for the full-body, additive and panel layers only; the
		// upper-body layer has none run here.
		HandleAnimation((int)AnimationData.AnimLayers.FullBody);
		HandleAnimation((int)AnimationData.AnimLayers.Additive);
		HandleAnimation((int)AnimationData.AnimLayers.TransformationPanels);

		UpdateRunSpeed();
    }

	// This handles chaining proxy animations that end with one proxy animation playing on the same frame
	private void HandleAnimation(int animLayer)
	{
		// Walks every rig index from Robot up to, but not including, PhysicsVehicle, so it depends
		// on the enum order. Each active rig whose current animation on the layer has a registered
		// handler gets that handler invoked.
		string animName;
		for (RigIndices rigId = RigIndices.Robot; rigId != RigIndices.PhysicsVehicle; ++rigId)
		{
			if (m_PlayerObject[(int)rigId] != null 
				&& m_PlayerObject[(int)rigId].activeSelf
				&& m_AnimationController[(int)rigId].GetAnimPlayingOnLayer(animLayer, out animName)
				&& m_AnimationHandlers.ContainsKey(animName) == true)
			{
				m_AnimationHandlers[animName].Invoke();
			}
		}
	}

	// Physic updates like Character Controller collisions must be done in LateUpdated
	protected override void LateUpdate()
	{
		// Skipped for the physics vehicle, whose rotation comes from the network and the
		// rigidbody.
		base.LateUpdate();

		if (IsPhysicsVehicle() == true)
		{
			return;
		}

		HandleUpperBodyAimRotations();

		// Clears world pitch and roll after the aim bones are rotated, leaving the root upright
		// with only yaw.
		Vector3 euler = transform.rotation.eulerAngles;
		if (euler.x != 0.0f || euler.z != 0.0f)
		{
			euler.x = 0.0f;
			euler.z = 0.0f;
		}

		transform.rotation = Quaternion.Euler(euler);
	}

	public void HandleUpperBodyAimRotations()
	{
		if (IsPhysicsVehicle() || IsDead())
		{
			return;
		}

		if (!IsTransforming())
		{
			// Gun rotation
			Vector3 wepXAxis = SpineBaseBone().right;
			// For ranged weapons the spine base is yawed by the aim amount just long enough to
			// sample the weapon's X axis, then yawed back. The axis thus matches the aimed pose
			// without leaving the base bone changed.
			float rotation = -m_AimSpineYAdjust;
			if (!m_WeaponControlProxy.IsMeleeWeapon())
			{
				SpineBaseBone().Rotate(Vector3.up, rotation, Space.World);
				wepXAxis = m_WeaponControlProxy.GetWeaponXAxis();
				SpineBaseBone().Rotate(Vector3.up, -rotation, Space.World);
			}

			// Pitch is split evenly over spine bones 1 to 3. An AimX adjust of 30 puts 10 degrees
			// on each, while yaw is scaled by each bone's weight.
			float spineXRotation = m_AimSpineXAdjust / 3.0f;
			for (int idx = 1; idx < 4; ++idx)
			{
				m_SpineBones[idx].Rotate(Vector3.up, rotation * m_SpineRotationWeights[idx], Space.World);
				m_SpineBones[idx].Rotate(wepXAxis, spineXRotation, Space.World);
			}
		}
	}

	private void UpdateCharacterState()
	{
		// On the first frame this reads the form set in Awake, since the replicated state has not
		// been copied yet.
		SetFirstTimePassives(m_PlayerState.IsInVehicleForm());

		if( m_NetworkUserProxyState == null )
		{
			Logger.Info( GameLog.PLAYER, "No NetworkUserProxyState!" );
			return;
		}

		CharacterData characterData = m_NetworkUserProxyState.Character;
		if (characterData == null)
		{
			// Not ready, this is a local character
			return;
		}

		// Ignore bitfield updates while transforming to avoid animation popping
		if( IsTransforming() )
		{
			return;
		}

		bool bWasVehicleForm = m_PlayerState.IsInVehicleForm();
		m_PlayerState.Set( characterData.m_PlayerControlState.m_PlayerState );

		// Comparing the form before and after the copy starts a transform exactly once per
		// replicated form change.
		if (m_PlayerState.IsInVehicleForm() != bWasVehicleForm)
		{
			InitiateTransform();
		}

		// While we're transforming, ignore updates from the others player state because they can overwrite our assumptions of the current state
		{
			// Only update weapon while not transforming, because our begin and end animations already set the state (and continual updates stop animations)
			if( m_PlayerState.IsInRobotForm() )
			{
				UpdateWeaponRequest(m_PlayerState.GetRobotWeaponState(), m_PlayerState.GetRobotModuleState());
			}
			else
			{
				SetVehicleWeaponDeployed(m_PlayerState.GetVehicleWeaponDeployed());
			}

		}
		// worldPos is the current local position; it is what the proxy snaps to when cloak ends or
		// is broken by weapons fire.
		SetRenderStateForCloaked(m_CloakState.GetCloaked(), m_CloakState.GetUsingTagPlate(), m_CloakState.GetCloakBrokenDueToWeaponsFire(), transform.localPosition);

		SetPerformTransformationAction(m_PlayerState.PerformTransformationAction());

		if( m_ModuleController )
		{
			m_ModuleController.IsGrounded = m_PlayerState.GetGrounded();
		}
	}

	/// <summary>
	/// m_PassivesApplied is set even when the bot data or passive module is missing, so passives
	/// are never retried later.
	/// </summary>
	private void SetFirstTimePassives( bool a_bVehicle )
	{
		if( !m_PassivesApplied )
		{
			if( m_ModuleController != null && m_PlayerInterface != null && m_PlayerInterface.GetBotData() != null )
			{
				PassiveData passiveData = a_bVehicle ? m_PlayerInterface.GetBotData().m_VehiclePassiveData : m_PlayerInterface.GetBotData().m_RobotPassiveData;

				if( passiveData && passiveData.module )
				{
					m_ModuleController.AddModuleEffects( passiveData.module.m_uid, uLink.NetworkView.Get(this.gameObject).viewID, this.m_PlayerInterface.GetBotData().BotUID, -1, 0, false, 1.0f, Vector3.zero, false, 1.0f, 0, false, null, null );

					Logger.Info( GameLog.PLAYER, "SetFirstTimePassives : Vehicle = " + a_bVehicle );
				}
			}

			m_PassivesApplied = true;
			
		}
	}

	private void SetVehicleWeaponDeployed(bool a_bDeployed )
	{
		// Has no effect unless the proxy is currently on the physics vehicle rig.
		if( m_GroundVehicle != null && IsPhysicsVehicle() )
		{
			m_GroundVehicle.WeaponDeployed = a_bDeployed;

			SetVehicleWeaponActive( a_bDeployed );
		}
	}

	/// <summary>
	/// Refreshes the local player's target highlight after this proxy changes rig or weapon, if the
	/// local player has a PlayerTargeting child.
	/// </summary>
	private void UpdateOthersTargeting()
	{
		var localPlayer = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if( localPlayer )
		{
			var pt = localPlayer.GetComponentInChildren<PlayerTargeting>();
			if( pt )
            {
				pt.ReinitTargetHighlight();
			}
		}
	}

	[RPC]
	protected void Jump()
	{
		// Plays only the jump vocal at event path Bots/<NumericName>/Jump; movement comes from
		// snapshots.
		if( m_PlayerInterface != null && m_PlayerInterface.GetBotData() != null && StringUtils.IsNullOrWhiteSpace( m_PlayerInterface.GetBotData().NumericName ) == false )
		{
			// Jump vocal
			AudioManager.PostEvent( "Bots/" + m_PlayerInterface.GetBotData().NumericName + "/Jump", this.gameObject );
		}
	}

	public void UpdateWeaponRequest( int newWeaponIndex, int newModuleIndex )
	{
		if( m_WeaponControlProxy == null )
		{
			return;
		}

		// The local player's target highlight is refreshed only when the weapon index changes; the
		// module index is written every call.
		if( m_WeaponControlProxy.m_RequestedWeaponIndex != newWeaponIndex )
		{
			UpdateOthersTargeting();
		}

		m_WeaponControlProxy.m_RequestedWeaponIndex = newWeaponIndex;
		m_WeaponControlProxy.m_RequestedModuleIndex = newModuleIndex;
	}

	public void SetAimDirection( Vector3 aimDirection )
	{
		if( m_WeaponControlProxy )
		{
			m_WeaponControlProxy.DefaultTargetDirection = aimDirection;
		}
	}

	public void SetVehicleWeaponActive( bool setActive )
	{
		if( m_WeaponControlProxy )
		{
			if( setActive == true )
			{
				// When deployed, the weapon and module indices are set to 3 and 0; otherwise both
				// are set to -1.
				m_WeaponControlProxy.m_RequestedWeaponIndex = 3;
				m_WeaponControlProxy.m_RequestedModuleIndex = 0;
			}
			else
			{
				m_WeaponControlProxy.m_RequestedWeaponIndex = -1;
				m_WeaponControlProxy.m_RequestedModuleIndex = -1;
			}
		}
	}

	private void ForceRemoveWeapon()
	{
		if( m_WeaponControlProxy != null )
		{
			m_WeaponControlProxy.ForceRemoveWeapon();
		}

		// Also stops the upper-body layer on the current rig, so no weapon pose lingers after the
		// weapon is removed.
		m_AnimationController[RigIndex()].StopAnimOnLayer( (int)AnimationData.AnimLayers.UpperBody );
	}

	private void InitiateTransform()
	{
		// Do not allow double transforms
		if( IsTransforming() == true )
		{
			return;
		}

		// An active physics vehicle is finished first, so the new transform starts from a settled
		// rig.
		if( m_PlayerObject[(int)RigIndices.PhysicsVehicle].activeInHierarchy )
		{
			CompleteTransformationToVehicle();	// Complete prior transformation since this method automatically destroys the physics vehicle
		}

		// A robot loses its weapon before transforming; any other rig goes through
		// TogglePhysicsCar, which switches between the vehicle and physics-vehicle rigs.
		if( RigIndex() == (int)RigIndices.Robot )
		{
			// Ensure weapon is removed
			ForceRemoveWeapon();
		}
		else
		{
			TogglePhysicsCar();
		}

		HandleCommonInitialTransformation();	// Handles instantiating transformation wheels and transformation VFX

		// check for cloaked
		if( IsCloaked() == true )
		{
			DisableAllRendering();
		}

	}

	override protected void SwapRigs()
	{
		// After the base rig swap, a cloaked proxy has all rendering disabled again.
		base.SwapRigs();

		// check for cloaked
		if( IsCloaked() == true )
		{
			DisableAllRendering();
		}
	}

	override protected void CompleteTransformationToVehicle()
	{
		base.CompleteTransformationToVehicle();

		// check for cloaked
		if( IsCloaked() == true )
		{
			DisableAllRendering();
		}
	}

	override protected void TogglePhysicsCar()
	{
		// From the vehicle rig this switches to a physics body: the character controller is
		// disabled and a Rigidbody is added, taking the controller's velocity. Any other rig goes
		// back to the vehicle rig and removes the Rigidbody and collision handler.
		if (RigIndex() == (int)RigIndices.Vehicle)
		{
			m_RigIndex = RigIndices.PhysicsVehicle;

			// Disable the actual body, enable the ball
			m_CharacterController.enabled = false;
			Rigidbody rgdVehicle = gameObject.AddComponent<Rigidbody>() as Rigidbody;
			rgdVehicle.mass = m_RigidBodyMass;
			rgdVehicle.isKinematic = false;
			rgdVehicle.useGravity = true;
			rgdVehicle.drag = 0.0f;
			rgdVehicle.angularDrag = 0.0f;

			// make sure the bots are facing the right direction while morphing
			rigidbody.velocity = this.m_CharacterController.velocity;
			rigidbody.angularVelocity = Vector3.zero;

			if( IsCloaked() == false )
			{
				GetPhysicsVehicleObject().SetActive( true );
			}

			GetPhysicsVehicleObject().SetRenderState( false );

			if( IsCloaked() == false )
			{
				HideTransformationWheelsAndShowPhysicsWheels();
			}

			// Transform weapon if needed
			if( m_GroundVehicle.WeaponDeployed == true )
			{
				m_WeaponControlProxy.m_RequestedWeaponIndex = 3;
				m_WeaponControlProxy.m_RequestedModuleIndex = 0;
			}

			VehicleCollisionHandler vehicleCollisionHandler = gameObject.AddComponent<VehicleCollisionHandler>();
			vehicleCollisionHandler.impactAudio = GetPhysicsVehicleObject().GetComponentInChildren<VehicleAudioImpact>( true );

		}
		else
		{
			m_RigIndex = RigIndices.Vehicle;

			// Get rid of the ball, and re-enable the real body
			m_PlayerObject[(int)RigIndices.PhysicsVehicle].SetActive(false);
			GetVehicleObject().SetActive(true);

			GetVehicleObject().SetRenderState(!IsCloaked());

			m_CharacterController.enabled = true;

			// Unity's Destroy takes effect at the end of the frame, not immediately.
			Destroy( rigidbody );
			VehicleCollisionHandler vehicleCollisionHandler = gameObject.GetComponent<VehicleCollisionHandler>();
			if (vehicleCollisionHandler)
			{
				Destroy( vehicleCollisionHandler );
			}
		}

		UpdateOthersTargeting();
	}

	public void OnDeath( HealthAdjustInfo replicatedDeathMessage )
	{
		SetIsDead( true );
	}

	public void OnRespawn( SpawnTransform a_SpawnTransform )
	{
		// Applied in the next Update, which calls HandleRespawn and clears the flag.
		m_OnRemoteRespawnReceived = true;
		m_SpawnTransform = a_SpawnTransform;
	}

	/// <summary>
	/// Places the proxy in world space, clears the dead and dying flags, re-enables the collider,
	/// and forces idle. If the current rig has no animation controller, it returns before any VFX
	/// is spawned.
	/// </summary>
	public void HandleRespawn( SpawnTransform a_SpawnTransform )
	{
		Vector3 spawnPosition = a_SpawnTransform.position;

		transform.position = a_SpawnTransform.position;
		transform.rotation = a_SpawnTransform.rotation;

		SetIsDead( false );
		SetIsDying( false );

		m_CharacterController.collider.enabled = true;

		if( IsRobot() && !m_CharacterController.enabled )
		{
			m_CharacterController.enabled = true;
		}

		AnimationController ac = m_AnimationController[RigIndex()];
		if( !ac )
		{
			Logger.Error( GameLog.PLAYER, "No Animation controller", gameObject );
			return;
		}
		ac.ForcePlayAnim("Generic_Idle", -1.0f);

		// respawn faction visuals
		GameObject spawnVVFXObject = (FactionProvider.GetFaction(gameObject, true) == Faction.AUTOBOT) ? m_autobotSpawnVFX : m_decepticonSpawnVFX;
		GameObject spawnVFXObject = (FactionProvider.GetFaction(gameObject, true) == Faction.AUTOBOT) ? m_autobotSpawnTimeline : m_decepticonSpawnTimeline;
		if( spawnVVFXObject )
		{
			// keep this world rotated, but only positioned locally
			// See DeathVisualEffectSpawner.cs - Spawn
			GameObject prefab = Instantiate(spawnVVFXObject, spawnPosition, Quaternion.Euler(90.0f, 0.0f, 0.0f)) as GameObject;
			Destroy(prefab, 3f);
			if( spawnVFXObject )
			{
				VisualEffect.Play(spawnVFXObject, spawnPosition, Quaternion.Euler(90.0f, 0.0f, 0.0f), 0, prefab, prefab);
			}
		}
	}

	public GroundVehicleProxy GroundVehicle
	{
		get { return m_GroundVehicle; }
	}

	/// <summary>
	/// In the physics vehicle the target point, not the attack vector, is handed to the ground
	/// vehicle as its target direction.
	/// </summary>
	public void Attack( Vector3 attackVector, Vector3 targetPoint )
	{
		if( m_WeaponControlProxy )
		{
			m_WeaponControlProxy.Attack( attackVector, targetPoint );
			if( IsPhysicsVehicle() )
			{
				m_GroundVehicle.TargetDirection = targetPoint;
			}
		}
	}

	public void AttackSpecial( Vector3 attackVector, Vector3 targetPoint )
	{
		if( m_WeaponControlProxy )
		{
			m_WeaponControlProxy.AttackSpecial( attackVector, targetPoint );
			if( IsPhysicsVehicle() )
			{
				m_GroundVehicle.TargetDirection = targetPoint;
			}
		}
	}

	public void SetCurrentTarget(GameObject target)
	{
		if ( m_WeaponControlProxy )
		{
			m_WeaponControlProxy.CurrentTarget = target;
        }

	}

	/// <summary>
	/// Cloak and tag plate both count as hidden, so rendering only changes when moving between
	/// hidden and visible. Going from tag plate only to cloak only changes no rendering, but
	/// m_Cloaked flips, so CloakStatusChange is still sent.
	/// </summary>
	public void SetRenderStateForCloaked(bool bCloaked, bool bTagPlate, bool bBrokeCloakDueToWeaponFire, Vector3 worldPos)
	{
		// Has the state changed
		bool bPrevCloaked = IsCloaked() || IsUsingTagPlate();
		bool bNewCloaked = bCloaked || bTagPlate;

		if (bNewCloaked && !bPrevCloaked)
		{
			// Change to cloaked
			DisableAllRendering();

			if( RigIndex() == (int)RigIndices.Robot )
			{
				m_CharacterController.enabled = false;
			}

			if (m_ProxyHUDComponent)
			{
				m_ProxyHUDComponent.isCloaked = true;
			}

		}
		else if (!bNewCloaked && bPrevCloaked)
		{
			// Restore state
			transform.position = worldPos; // snap back to our original position so the proxy doesn't lerp
			// On reveal the proxy snaps to worldPos and reactivates the current rig object;
			// rendering is turned back on only if no transform is running.
			m_PlayerObject[RigIndex()].SetActive(true);

			if( RigIndex() == (int)RigIndices.Robot )
			{
				m_CharacterController.enabled = true;
			}

			if (m_ProxyHUDComponent)
			{
				m_ProxyHUDComponent.isCloaked = false;
			}

			// do not reenable render state while transforming to avoid it popping into view over and over
			if( IsTransforming() == false )
			{
				m_PlayerObject[RigIndex()].SetRenderState( true );
				m_WeaponControlProxy.ValidateWeaponMeshReplaceVisibility();
			}
		}

		// VFX and SFX
		bool bCloakStateChangeFlag = false;
		if (m_Cloaked != bCloaked)
		{
			bCloakStateChangeFlag = true;
		}

		m_Cloaked = bCloaked;
		if (m_Cloaked)
		{
			// Since the server is triggering the FX, ideally we would pass the position out so that the player doesn't see it snap back
			if (m_CloakBrokenDueToWeaponsFire == false && bBrokeCloakDueToWeaponFire == true)
			{
				// Do it here, stop them popping back onscreen
				transform.position = worldPos;
			}
			m_CloakBrokenDueToWeaponsFire = bBrokeCloakDueToWeaponFire;
		}
		else
		{
			m_CloakBrokenDueToWeaponsFire = false;
		}

		m_UsingTagPlate = bTagPlate;

		if (bCloakStateChangeFlag == true)
		{
			// Sent to this GameObject's components only when m_Cloaked changes; tag plate changes
			// alone send nothing.
			SendMessage( "CloakStatusChange", SendMessageOptions.DontRequireReceiver );
		}
	}

	[RPC]
	protected void SetBaseTintRPC( WelreLia.Tint uid )
	{
		// An invalid uid means no tint; otherwise the TintData is looked up by integer id and
		// applied only if both it and the material manager exist.
		if( (WelreLia.Tint)WelreLia.Uid.Invalid == uid )
		{
			//No tint to set
			return;
		}

		TintData tintData = GameItemDatabase.GetItem<TintData>((int)uid);
		if( tintData && m_MaterialManager )
		{
			m_MaterialManager.SetBaseTint( tintData.GetColourA(), tintData.GetColourB() );
		}
	}

	// Provides RPC functionality for when all the local characters aren't turned on (because they become ragdolled on the first frame)
	[RPC]
	protected void PlayBuffetAnimRPC()
	{
		PlayBuffetAnim();
	}

	[RPC]
	public void ActivateAbilityCategoryVFX(AbilityCategory category)
	{
		// A cloaked proxy shows no ability effects; categories other than the three handled ones
		// are ignored.
		if( IsCloaked() == true )
		{
			return;
		}

		switch( category )
		{
			case AbilityCategory.Defensive:
			{
				if( m_DefensiveVFX )
				{
					VisualEffect.Play( m_DefensiveVFX, gameObject, (string)null );
				}
			}
			break;
			
			case AbilityCategory.Offensive:
			{
				if( m_OffensiveVFX )
				{
					VisualEffect.Play( m_OffensiveVFX, gameObject, (string)null );
				}
			}
			break;
			
			case AbilityCategory.Utility:
			{
				if( m_UtilityVFX )
				{
					VisualEffect.Play( m_UtilityVFX, gameObject, (string)null );
				}
			}
			break;
			
			default:
			break;
		}
	}

	public void SetTarget(uLink.NetworkViewID id)
	{
		// An unassigned id, or one with no NetworkView found, clears the weapon target, while the
		// module controller always receives the raw id.
		if (id == uLink.NetworkViewID.unassigned)
		{
			SetCurrentTarget(null);
		}
		else
		{
			uLink.NetworkView foundNetworkView = uLink.NetworkView.Find(id);
			if (foundNetworkView)
			{
				SetCurrentTarget(foundNetworkView.gameObject);
			}
			else
			{
				SetCurrentTarget(null);
			}
		}

		if (m_ModuleController)
		{
			m_ModuleController.SetTarget(id);
		}
	}

	[RPC]
	public void DoAttack( Vector3 attackVector, Vector3 targetPoint )
	{
		// RPC entry points that forward straight to Attack and AttackSpecial.
		Attack( attackVector, targetPoint );
	}

	[RPC]
	public void DoAttackSpecial( Vector3 attackVector, Vector3 targetPoint )
	{
		AttackSpecial( attackVector, targetPoint );
	}

	private bool CheckLand()
	{
		// Plays the weapon-specific Land animation when the last sphere cast found ground and
		// reports whether it did.
		if (m_IsGrounded)
		{
			GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("Land"), -1.0f);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Runs each frame while a fall animation plays on an active rig, checking for landing before
	/// anything else.
	/// </summary>
	void HandleProxyFall()
	{
		if (CheckLand())
			return;

		// If we're mid-air (fall anim is mostly active), switch to fast-fall.
		if (GetRobotAnimationController().GetAnimWeightOnLayer((int)AnimationData.AnimLayers.FullBody) > 0.9f)
		{
			GetRobotAnimationController().PlayAnim(GetWeaponSpecificAnimName("FastFall"), -1.0f);
		}
	}

	void HandleProxyFastFall()
	{
		CheckLand();
	}

	/// <summary>
	/// Applies a cloaked robot's state directly, with no interpolation; only yaw is replaced.
	/// </summary>
	private void OnCloakedRobotUpdate( PlayerStateForProxyBot a_CphUpdate )
	{
		Vector3 localRotation = transform.localRotation.eulerAngles;
		transform.localPosition = a_CphUpdate.m_Position;
		transform.localRotation = Quaternion.Euler( localRotation.x, a_CphUpdate.m_YRotation, localRotation.z );

		SetAimSpineAdjustValues( a_CphUpdate.m_AimSpineXAdjust, a_CphUpdate.m_AimSpineYAdjust );

		if( m_ModuleController )
		{
			m_ModuleController.AimY = a_CphUpdate.m_ModuleAimY;
		}
	}

	/// <summary>
	/// Unlike the robot case, the vehicle takes the full replicated rotation.
	/// </summary>
	private void OnCloakedVehicleUpdate( PlayerStateForProxyVehicle a_VphUpdate  )
	{
		transform.localPosition = a_VphUpdate.m_Position;

		transform.localRotation = Quaternion.Euler(a_VphUpdate.m_Rotation.x, a_VphUpdate.m_Rotation.y, a_VphUpdate.m_Rotation.z);

		if( m_ModuleController )
		{
			m_ModuleController.AimY = a_VphUpdate.m_ModuleAimY;
		}
	}

	/// <summary>
	/// Searches the parent proxy state's loadouts linearly for the matching bot uid and returns the
	/// first match, or null if there is no state or no match.
	/// </summary>
	protected override LoadOut GetLoadOut( WelreLia.Bot botUid )
	{
		NetworkUserProxyState networkUserProxyState = gameObject.GetComponentInParents<NetworkUserProxyState>( true );
		if ( networkUserProxyState )
		{
			LoadOut[] loadout = networkUserProxyState.Character.inventory.loadOut;
			foreach(LoadOut lo in loadout)
			{
				if(lo.uid == botUid)
				{
					return lo;
				}
			}
		}
		return null;
	}
}
