/*
 * Two uLink behaviours drive a networked player object. NetPlayerClient runs on the owning client.
 * Each SendUpdateToServer call records a timestamped move and packs input and state flags into the
 * shared control state. It sends that state to the server over an unreliable RPC no more often
 * than once per 0.05 s, and it replays unconfirmed moves when the server corrects the position.
 * NetPlayerProxy runs for remote players. Its RPCs push timestamped snapshots into a ring buffer,
 * and its Update picks the snapshots around a point 0.2 s behind network time and publishes them
 * in LatestStates for other components. Both classes also forward server RPCs to the vehicle,
 * weapon, control and UI components.
 */
using System;
using UnityEngine;
using uLink;
using System.Collections.Generic;
using Assets.Scripts.Game.Events.Systems;

/// <summary>
/// The required uLinkNetworkView is what backs every networkView.RPC and UnreliableRPC call below.
/// </summary>
[RequireComponent(typeof(uLinkNetworkView))]
public class NetPlayerClient : uLink.MonoBehaviour
{
    //Members
    private GroundVehicle                          m_GroundVehicle;        //Driveable object that is steered and updated locally then sent to the server

    [HideInInspector]
    public Color                      playerColor;

    public string playerName;
    
    /// <summary>
    /// This one object is reused on every send. PlayerControlClient fills its control fields, and
    /// SendUpdateToServer then overwrites position, velocity and yaw before the character-branch
    /// RPC.
    /// </summary>
    private PlayerStateForServer m_PlayerStateForServer = new PlayerStateForServer();          //Forward movement control, as well as jump and left and right render camera rotation
    /// <summary>
    /// Written by SetInput and copied into the move record and the server state, then reset to zero
    /// at the end of each SendUpdateToServer call. Input therefore has to be supplied again before
    /// every call, or zero velocity goes out.
    /// </summary>
    private UnityEngine.Vector3 m_Velocity = UnityEngine.Vector3.zero;
    
    /// <summary>
    /// Layout of m_VehicleControlFlags: bit 0 handbrake, bit 1 firing, bit 2 throttle sign, bit 3
    /// steer sign. The throttle magnitude starts at bit 4 and the steer magnitude at bit 8, so
    /// throttle magnitudes up to 15 stay clear of the steer field.
    /// </summary>
    private const uint VehicleControlFlags_Handbrake         = 0x0001;
    private const uint VehicleControlFlags_Firing            = 0x0002;
    
    private const uint VehicleControlFlags_ThottleNegative   = 0x0004;
    private const uint VehicleControlFlags_SteerNegative     = 0x0008;
    
    private const int VehicleControlFlags_ThottleBitShift = 4;
    private const int VehicleControlFlags_SteerBitShift   = 8;
    
    /// <summary>
    /// Rebuilt on every vehicle-mode SendUpdateToServer call, and forced to zero while the player
    /// is dead so that no input goes out.
    /// </summary>
    private uint m_VehicleControlFlags;
    
    /// <summary>
    /// Fetched in Awake. Its enabled flag decides which grounded and collision logic runs in
    /// SendUpdateToServer and which stored moves InvalidatePosition replays.
    /// </summary>
    private CharacterController m_CharacterController;
    
    private UnityEngine.Vector3 m_vAimDirection = UnityEngine.Vector3.zero;
    /// <summary>
    /// Moves not yet confirmed by the server. SendUpdateToServer appends one per call in
    /// network-time order, ValidatePosition trims the confirmed front, and InvalidatePosition
    /// replays whatever remains after a correction.
    /// </summary>
    private List<PlayerMove> ownerMoves = new List<PlayerMove>();
    
    /// <summary>
    /// Bit state built up by the input setters below. Get() packs it into the shared control state
    /// on each SendUpdateToServer call, so a change takes effect on the next send.
    /// </summary>
    private PlayerState        m_PlayerState;
    
    private WeaponControlClient       m_WeaponControl;        //The client interface for the weapon control object
    
    private PlayerControlClient       m_PlayerControl;
    
    private ModuleController          m_ModuleController;     //The Client interface for the player wearing modules
    
    private NetworkUserClientState    m_NetworkUserClientState;
    
    /// <summary>
    /// Read once in Start and reused in OnDestroy, so both events report the same bot id.
    /// </summary>
    private WelreLia.Bot                m_botID;
	//Interface
	public static event NetPlayerClientInstantiated	OnNetPlayerClientInstantiated;
	/// <summary>
	/// Static events, so a subscriber hears about every client instance. They are raised at the end
	/// of setup in Start and in OnDestroy.
	/// </summary>
	public static event NetPlayerClientDestroyed	OnNetPlayerClientDestroyed;

    /// <summary>
    /// Backs LocalPlayer. It is null until Start runs and is cleared again in OnDestroy.
    /// </summary>
    static NetPlayerClient s_netPlayerClient = null;

    //Public Interface
    public static NetPlayerClient LocalPlayer
    {
        get { return s_netPlayerClient; }
    }

    /// <summary>
    /// Creating the state here, before Start or any RPC can reach the object, means the setters
    /// never see null. The player starts in robot form, which matches the fallback in IsRobot.
    /// </summary>
    private void Awake()
    {
        m_CharacterController = GetComponent<UnityEngine.CharacterController>();
        m_PlayerState = new PlayerState(0);
        m_PlayerState.SetForm(true);
    }

    private void Start()
    {
        Logging.Logger.Info(GameLog.PLAYER, "NetPlayerClient - Start");

        // Published before the component lookups below, so LocalPlayer is already non-null when
        // the event handlers and the game mode manager run.
        s_netPlayerClient = this;
        
        // The parent network user state provides the bot id and the shared m_PlayerControlState
        // that SendUpdateToServer writes into on every call.
        m_NetworkUserClientState = GameObjectExtensions.GetComponentInParents<NetworkUserClientState>(gameObject, true);
        
        m_botID = m_NetworkUserClientState.Character.currentBotId;
        if (OnNetPlayerClientInstantiated != null)
        {
            OnNetPlayerClientInstantiated(gameObject, m_botID);
        }

        // Each missing component in this method is only logged, and setup carries on. Later code
        // that uses such a component without a null check will then fail.
        GameObject vehicleObject = GameObjectExtensions.FindChildGameObjectByTag(gameObject, "PhysicsVehicleInstancer", true);
        if (vehicleObject != null)
        {
            PlayerInstancer instancer = vehicleObject.GetComponentInChildren<PlayerInstancer>(); 
            GameObject inst = instancer.GetInstance();
            m_GroundVehicle = inst.GetComponent<GroundVehicle>();
            
            if (m_GroundVehicle == null)
            {
                Logging.Logger.Error(GameLog.PLAYER, "NetPlayerClient failed to get GroundVehicle script");
            }
        }
        else
        {
            Logging.Logger.Error(GameLog.PLAYER, "NetPlayerClient failed to get PhysicsVehicleInstancer");
        }
        
        m_WeaponControl = GetComponent<WeaponControlClient>();
        
        if (m_WeaponControl == null)
        {
            Logging.Logger.Error(GameLog.PLAYER, "NetPlayerClient failed to get WeaponControl script");
        }
        
        m_PlayerControl = GetComponent<PlayerControlClient>();
        
        if (m_PlayerControl == null)
        {
            Logging.Logger.Error(GameLog.PLAYER, "NetPlayerClient failed to get PlayerControlClient script");
        }
                        
        m_ModuleController = GetComponent<ModuleController>();
        
        if(m_ModuleController == null)
        {
            Logging.Logger.Error(GameLog.PLAYER, "NetPlayerClient failed to get ModuleController script");
        }

        //Tell the server that we are ready
        Logging.Logger.Info(GameLog.PLAYER, "Spawning - Calling  'PlayerFinishedLoading: " + networkView.viewID);

        // This goes out as a reliable RPC, unlike the per-frame state updates, so the server is
        // told exactly once per spawn.
        networkView.RPC("PlayerFinishedLoading", uLink.RPCMode.Server);
        
        GameModeManagerClient mgr = GameModeManagerClient.Get();
        
        mgr.PlayerJoined(gameObject, FactionProvider.GetFaction(gameObject));
        
        // Close the Hangar when we respawn if it's open
        if (TUUIRoot.instance != null && TUUIRoot.instance.IsSceneOpened("UIHangar"))
        {
            UIPopupHelper.CloseHangar();
        }

		// Make sure my player gets saved when it needs to
		RegistrySingleton<PlayerBundlePreserver>.instance.SetAudioRequiresToPreserve(gameObject.GetComponents<AudioRequire>());
    }

    /// <summary>
    /// Reverses Start: the object leaves the game mode, LocalPlayer is cleared, and the destroyed
    /// event fires with the bot id cached in Start.
    /// </summary>
    private void OnDestroy()
    {
        GameModeManagerClient mgr = GameModeManagerClient.Get();
        
        mgr.PlayerLeft(gameObject, FactionProvider.GetFaction(gameObject));
        
        s_netPlayerClient = null;

        if (OnNetPlayerClientDestroyed != null)
        {
            OnNetPlayerClientDestroyed(gameObject, m_botID);
        }
    }

    public void SendUpdateToServer()
    {
        // Without PlayerControlClient the method neither records moves nor sends anything.
        if (m_PlayerControl == null) { return; }

        //Update the owner's move list
        PlayerMove playerMove;
        // Stamped with uLink network time, the same clock as info.timestamp in ValidatePosition,
        // so server confirmations can be matched against this list.
        playerMove.timeStamp = uLink.Network.time;
        playerMove.deltaTime = UnityEngine.Time.deltaTime;
        playerMove.velocity = m_Velocity;
        playerMove.robotForm = m_PlayerControl.IsRobot();
        
        
        // A move is recorded on every call, even when the send below is skipped by the rate limit.
        ownerMoves.Add(playerMove);
        
        // The flags are cleared before the control components fill them in, so no flag carries
        // over from a previous frame.
        m_NetworkUserClientState.Character.m_PlayerControlState.m_StateFlags = 0;

		// Character branch: the position, velocity and yaw travel in PlayerStateForServer.
		if (m_PlayerControl.IsPhysicsVehicle() == false)
		{
			// With the controller enabled, grounding comes from the controller and collision is
			// not flagged off. A disabled controller while dead, not dying and able to respawn
			// reports whether its collider is disabled. Any other case clears the flag.
			if (m_CharacterController.enabled)
			{
				m_PlayerState.SetDeadDisableCollision(false);
				m_PlayerState.SetGrounded(m_CharacterController.isGrounded);
			}
			else if (m_PlayerControl.IsDead() && !m_PlayerControl.IsDying() && m_PlayerControl.CanRespawn())
			{
				m_PlayerState.SetDeadDisableCollision(!m_CharacterController.collider.enabled);
			}
			else
			{
				m_PlayerState.SetDeadDisableCollision(false);
			}

			m_PlayerControl.UpdatePlayerControlState(m_NetworkUserClientState.Character.m_PlayerControlState, m_PlayerStateForServer);
			m_WeaponControl.UpdatePlayerControlState(m_NetworkUserClientState.Character.m_PlayerControlState);
			
			// Packed only after the grounded and collision bits above are set, so this frame's
			// values are the ones sent.
			m_NetworkUserClientState.Character.m_PlayerControlState.m_PlayerState = m_PlayerState.Get();
			
			m_PlayerStateForServer.m_Position = this.transform.position;
            m_PlayerStateForServer.m_XVel = m_Velocity.x;
            m_PlayerStateForServer.m_YVel = m_Velocity.y;
            m_PlayerStateForServer.m_ZVel = m_Velocity.z;
			m_PlayerStateForServer.m_YRot = this.transform.rotation.eulerAngles.y;
			
			//Send off our updated player control state
			if (UnityEngine.Time.time - m_lastStateUpdate > 1.0f / stateUpdateFrequency)
			{
				networkView.UnreliableRPC("ServerUpdatePlayerState", uLink.NetworkPlayer.server, m_NetworkUserClientState.Character.m_PlayerControlState, 
											m_PlayerStateForServer, m_WeaponControl.TargetViewID());
				
				m_lastStateUpdate = UnityEngine.Time.time;
			}
		}
		else
		{
			if (m_PlayerControl.IsDead())
			{
				// A dead player sends all-zero flags: no throttle, steer, handbrake or firing.
				m_VehicleControlFlags = 0;
			}
			else
			{
				// The cast truncates toward zero. A throttle of 0.75 gives 7, -0.75 gives -7, and
				// 0.09 gives 0, which sends no magnitude and no sign bit.
				int scaledThrottle = (int)(m_GroundVehicle.Throttle*10.0f);
				int scaledSteer = (int)(m_GroundVehicle.Steer*10.0f);
				
				// Example: throttle -0.75 and steer 0.5 give |-7|<<4 = 0x70 and 5<<8 = 0x500, so
				// 0x570. The negative-throttle bit below then makes 0x574.
				uint flags = (uint)(Mathf.Abs(scaledThrottle)<<VehicleControlFlags_ThottleBitShift |
									Mathf.Abs(scaledSteer)<<VehicleControlFlags_SteerBitShift);
				
				m_VehicleControlFlags = flags;
				
				if (scaledThrottle < 0)
				{
					m_VehicleControlFlags |= VehicleControlFlags_ThottleNegative;
				}
				
				if (scaledSteer < 0)
				{
					m_VehicleControlFlags |= VehicleControlFlags_SteerNegative;
				}
				
				if (m_GroundVehicle.Handbrake)
				{
					m_VehicleControlFlags |= VehicleControlFlags_Handbrake;
				}

				if (m_GroundVehicle.WeaponFiring)
				{
					m_VehicleControlFlags |= VehicleControlFlags_Firing;
				}
			}
						
			// In vehicle form, grounding comes from the vehicle's airborne flag instead of the
			// CharacterController.
			m_PlayerState.SetGrounded(!m_GroundVehicle.m_IsAirborne);
	
			m_WeaponControl.UpdatePlayerControlState(m_NetworkUserClientState.Character.m_PlayerControlState);

			m_NetworkUserClientState.Character.m_PlayerControlState.m_PlayerState = m_PlayerState.Get();

			if (UnityEngine.Time.time - m_lastStateUpdate > 1.0f / stateUpdateFrequency)
			{
				// The velocity is zero when the object has no rigidbody.
				UnityEngine.Vector3 vel = gameObject.rigidbody != null ? gameObject.rigidbody.velocity : UnityEngine.Vector3.zero;

				// This uses the same m_lastStateUpdate as the character branch, so changing form
				// does not restart the 0.05 s interval.
				networkView.UnreliableRPC("ServerVehicleMove", uLink.NetworkPlayer.server, 
										  												 m_NetworkUserClientState.Character.m_PlayerControlState, 
				                                                                         m_WeaponControl.TargetViewID(),
				                                                                         transform.position,
				                                                                         vel,
				                                                                         transform.rotation.eulerAngles, 
				                                                                         m_VehicleControlFlags);

				m_lastStateUpdate = UnityEngine.Time.time;
			}
		}

		// This uses Unity's bool conversion, which is false for a missing or destroyed component.
		if (m_ModuleController)
		{
			m_ModuleController.IsGrounded = m_PlayerState.GetGrounded();
		}
        
        //Clear our input variables
        m_Velocity = UnityEngine.Vector3.zero;
    }

    //Function to add input for the player
    public void SetInput(UnityEngine.Vector3 velocity)
    {
        // This value is held only until the next SendUpdateToServer, which sends it and then
        // resets it to zero.
        m_Velocity = velocity;
    }

    public void Jump(float JumpForce)
    {
        // The jump goes out unreliably and at once, outside the state update rate limit.
        networkView.UnreliableRPC("Jump", uLink.NetworkPlayer.server, JumpForce);
    }

    public void Transform(bool robotForm, bool transform)
    {
        // Both flags reach the server only through Get() on the next SendUpdateToServer call.
        m_PlayerState.SetForm(robotForm);
        m_PlayerState.SetPerformTransformationAction(transform);
    }
    
    public void Nitro()
    {    
        // The nitro requests and TestEffect below use reliable RPCs, while Horn uses an unreliable
        // one.
        networkView.RPC("Nitro", uLink.NetworkPlayer.server);
    }
    
    public void DeactivateNitro()
    {
        networkView.RPC("DeactivateNitro", uLink.NetworkPlayer.server);
    }

    public void NitroButtonUp()
    {
        networkView.RPC("NitroButtonUp", uLink.NetworkPlayer.server);
    }

    public void TestEffect()
    {
        networkView.RPC("TestEffect", uLink.NetworkPlayer.server);
    }

    public void HornSend()
    {
        networkView.UnreliableRPC("Horn", uLink.NetworkPlayer.server);
    }

    public void Attack(UnityEngine.Vector3 origin, UnityEngine.Vector3 direction, float range, bool heavy = false)
    {
        networkView.RPC("Attack", uLink.NetworkPlayer.server, origin, direction, range, heavy);
    }

    public void AttackSpecial(UnityEngine.Vector3 origin, UnityEngine.Vector3 direction)
    {
        networkView.RPC("AttackSpecial", uLink.NetworkPlayer.server, origin, direction);
    }
    
    public void VehicleWeaponDeployed(bool deployed)
    {
        // This only changes a state bit, which goes out with the next state send. SetNitroActive
        // also calls it to retract the weapon.
        m_PlayerState.SetVehicleWeaponDeployed(deployed);
    }
    
    public void DrawWeapon(int deployed, int ability)
    {
        m_PlayerState.SetRobotWeaponDeployed(deployed, ability);
    }

    public ShieldData GetShieldData()
    {
        // The same shield entry is returned whatever this player's state is.
        return ShieldManager.GetShield(WelreLia.Shield.S1_Block);
    }
    
    //RPC Handlers
    private void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
    {
        // Stores this component on the local NetworkPlayer's localData, so code holding the
        // network player can reach it.
        uLink.NetworkPlayer player = uLink.Network.player;
        player.localData = this;
    }
    
    //Function for correcting possible errors with the ownerMoves list
    [UnityEngine.RPC]
    private void ValidatePosition(uLink.NetworkMessageInfo info)
    {
        //Remove all entries from the list that were updated before the given time stamp
        PlayerMove playerMove;
        // A probe move carrying the server's timestamp, built only so BinarySearch can locate it.
        playerMove.timeStamp = info.timestamp; 
        playerMove.deltaTime = 0.0f;
        playerMove.velocity = UnityEngine.Vector3.zero;
        
        if (m_PlayerControl)
        {
            playerMove.robotForm = m_PlayerControl.IsRobot(); 
        }
        else
        {
            playerMove.robotForm = true;
        }
        // BinarySearch relies on the default comparer of PlayerMove, and ownerMoves must
        // stay sorted by timestamp. That holds because SendUpdateToServer only appends moves
        // stamped with the current network time.
        int indexToStop = ownerMoves.BinarySearch(playerMove);
        
        // Example: with stamps [1.00, 1.05, 1.10] and a server stamp of 1.07, BinarySearch returns
        // ~2. The complement, 2, removes the first two moves and keeps 1.10. An exact match at
        // 1.05 returns index 1, which removes only 1.00 and keeps the matched move.
        if (indexToStop < 0)
        {
            //We didn't find an exact match, but BinarySearch returns the bitwise complement for the point where the element should be inserted
            indexToStop = ~indexToStop;
        }
        
        //Remove all moves up until the moment the frame was sent
        ownerMoves.RemoveRange(0, indexToStop);
    }
    
    [UnityEngine.RPC]
    private void OnRemoteRespawn(SpawnTransform transform)
    {
        Logging.Logger.Info(GameLog.PLAYER, "Respawn - OnRemoteRespawn: " + transform.position);
        // Unity's SendMessage calls OnRespawn on every component of this GameObject that has one.
        SendMessage("OnRespawn", transform);
    }

    [UnityEngine.RPC]
    public void InvalidatePositionAndRotation(UnityEngine.Vector3 correctPosition, UnityEngine.Quaternion correctRotation, bool resetMomemntum, uLink.NetworkMessageInfo info)
    {
        // The rotation is applied here because InvalidatePosition only sets the position.
        transform.rotation = correctRotation;
        InvalidatePosition(correctPosition, resetMomemntum, info);
    }

    [UnityEngine.RPC]
    public void ResetSpawnPositionandRotation(UnityEngine.Vector3 correctPosition, UnityEngine.Quaternion correctRotation, uLink.NetworkMessageInfo info)
    {
        // Passing true makes the correction kill momentum instead of replaying moves, and the
        // player is then registered in the spawn area.
        InvalidatePositionAndRotation(correctPosition, correctRotation,true, info);
        GameModeObjectsManager.AddPlayerToSpawnArea(gameObject);
    }

    [UnityEngine.RPC]
    public void TeleportToPositionWithRotation(UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, bool resetMomemntum, uLink.NetworkMessageInfo info)
    {
        transform.rotation = rotation;
        transform.position = position; // Need to set position to make sure the search works with the correct world bound parts

        // Searches for a clear spot for the current rotation, and the spot it finds replaces the
        // requested position as the correction target.
        m_PlayerControl.FindClearTransformPosition(transform.rotation);

        position = m_PlayerControl.SafeTransformationPosition();

        InvalidatePosition(position, resetMomemntum, info);
    }

    [UnityEngine.RPC]
    private void InvalidatePosition(UnityEngine.Vector3 correctPosition, bool resetMomemntum, uLink.NetworkMessageInfo info)
    {
        // Reconciliation order: drop the moves the server already counted, snap to its position,
        // then reapply the moves that are still pending.
        ValidatePosition(info);

        transform.position = correctPosition;

        // Only moves whose form matches the current controller are replayed. Robot moves go
        // through CharacterController.Move, which keeps collisions, and non-robot moves translate
        // the transform directly. For example, velocity (0,0,5) with a delta of 0.02 moves the
        // player 0.1 along z, and moves whose form does not match are skipped.
        if (!resetMomemntum)
        {
            foreach (PlayerMove move in ownerMoves)
            {
                if (m_CharacterController.enabled && move.robotForm)
                {
                    m_CharacterController.Move(move.velocity * move.deltaTime);
                }
                else if(!m_CharacterController.enabled && !move.robotForm)
                {
                    transform.position += move.velocity * move.deltaTime;
                }
            }
        }
        else
        {
            m_PlayerControl.KillMomentum();
        }
        
        // Reports the position after replay, not the position received, through a reliable RPC.
        networkView.RPC("ValidateConfirm", uLink.NetworkPlayer.server, transform.position);
    }

    [UnityEngine.RPC]
    public void SetNitroActive(bool active)
    {
        if (m_GroundVehicle != null)
        {
            if (active)
            {
                m_GroundVehicle.ActivateNitro();
                
                // An index of -1 means no weapon is requested. If one is requested, it and its
                // module are cleared and the vehicle weapon is retracted, both locally and in the
                // state bit.
                if (m_WeaponControl.m_RequestedWeaponIndex != -1)
                {
                    // force deploying out the weapon to go into attack mode
                    m_WeaponControl.m_RequestedWeaponIndex = -1;
                    m_WeaponControl.m_RequestedModuleIndex = -1;
                    m_GroundVehicle.WeaponDeployed = false;
                    VehicleWeaponDeployed(false);
                }
                else
                {
                    // already in attack mode
                }

            }
            else
            {
                m_GroundVehicle.DeactivateNitro();
            }
        }
    }

    void OnVehicleBoostModifier()
    {
        // Forwarded only while in physics-vehicle form and only if a vehicle was found in Start.
        if (m_PlayerControl && m_PlayerControl.IsPhysicsVehicle())
        {
            if (m_GroundVehicle != null)
            {
                m_GroundVehicle.OnVehicleBoostModifier();
            }
        }
    }

    [UnityEngine.RPC]
    public void Horn()
    {
        //Local Client
    }
    
    [UnityEngine.RPC]
    public void SetTarget(uLink.NetworkViewID targetViewId)
    {
        //Local Client
    }
    
    [UnityEngine.RPC]
    public void DoAttack(UnityEngine.Vector3 origin, UnityEngine.Vector3 endPosition)
    {
        //LocalClient
    }
    
    [UnityEngine.RPC]
    public void DoAttackSpecial(UnityEngine.Vector3 origin, UnityEngine.Vector3 endPosition)
    {
        //LocalClient
    }
    
    [UnityEngine.RPC]
    public void ForceAttack()
    {
        // Skipped when no WeaponControlClient was found in Start.
        if (m_WeaponControl)
        {
            m_WeaponControl.ForceAttack();
        }
    }

    [UnityEngine.RPC]
    public void SetUnlimitedNitroActive(bool active)
    {
        // Sets the flag directly on the vehicle found in Start.
        m_GroundVehicle.m_UnlimitedNitro = active;
    }

    public UnityEngine.Vector3 AimDirection
    {
        // Plain storage. Nothing in this class reads or sends it.
        get { return m_vAimDirection; }
        set { m_vAimDirection = value; }
    }

    public void SetRobotControlAiming(bool aiming)
    {
        // The aiming, holding-fire and sniper-scope setters only change PlayerState bits, which
        // reach the server on the next SendUpdateToServer.
        m_PlayerState.SetAiming(aiming);
    }

    public void SetHoldingFire(bool holdingFire)
    {
        m_PlayerState.SetHoldingFire(holdingFire);
    }

    public void SetSniperScopeActive(bool active)
    {
        m_PlayerState.SetSniperScopeActive(active);
    }
    
    [UnityEngine.RPC]
    public void UpdateICR(float newICR)
    {
        if (m_WeaponControl)
        {
            float oldICR = m_WeaponControl.ICR;
            m_WeaponControl.ICR = newICR;
            // if the special had been finished then play a confirm sound
            if (oldICR < 100f &&
                newICR >= 100f)
            {
                AudioManager.PostEvent("GUI/CombatHud/SpecialReady_Level1",Fabric.ActionType.PlaySound,gameObject);
            }
            else if (newICR >= 300f)
            {
                AudioManager.PostEvent("GUI/CombatHud/SpecialReady_Level2",Fabric.ActionType.PlaySound,gameObject);
            }
        }
    }

    [UnityEngine.RPC]
    public void DoKnockback(UnityEngine.Vector3 direction, float speed)
    {
        if (m_PlayerControl)
        {
            m_PlayerControl.Knockback(direction,speed);
        }
    }

    [UnityEngine.RPC]
    public void PullToPosition(UnityEngine.Vector3 targetPosition, float speed, float range)
    {
        // These pull RPCs are dropped when there is no control or locomotion component.
        if (m_PlayerControl && m_PlayerControl.Locomotion)
        {
            m_PlayerControl.Locomotion.PullToPosition(targetPosition, speed, range);
        }
    }

    [UnityEngine.RPC]
    public void PullToViewID(uLink.NetworkViewID targetViewID, float speed, float range)
    {
        if (m_PlayerControl && m_PlayerControl.Locomotion)
        {
            m_PlayerControl.Locomotion.PullToViewID(targetViewID, speed, range);
        }
    }

    [UnityEngine.RPC]
    public void StopPullEffect()
    {
        if (m_PlayerControl && m_PlayerControl.Locomotion)
        {
            m_PlayerControl.Locomotion.StopPullEffect();
        }
    }

    [UnityEngine.RPC]
    public void PlayPickupSFX()
    {
        // Posted with no action type and no game object, unlike the ICR sounds.
        AudioManager.PostEvent("PickUps/Energon_Loot_Pickup", null, null);
    }

    public bool IsRobot()
    {
        if (m_PlayerState != null)
        {
            return m_PlayerState.IsInRobotForm();
        }
        
        // m_PlayerState is created in Awake and never set to null here, so this fallback only
        // applies before Awake.
        return true; //We're assuming the state is not instantiated as the robot will always be the initial form of the player
    }
    
    [UnityEngine.RPC]
    private void GoToGarage()
    {
        // The coroutine is started by its name, so renaming CheckOpenDeathScreen breaks this call
        // without a compile error.
        StartCoroutine("CheckOpenDeathScreen");
    }

    private System.Collections.IEnumerator CheckOpenDeathScreen()
    {
        // In vehicle form, the death screen opens after a 0.5 s wait. In robot form it opens in
        // the same frame.
        if (!IsRobot())
        {
            yield return new WaitForSeconds(0.5f);
        }

        IGameUI.OpenDeathScreen();
    }

    [UnityEngine.RPC]
    private void ForceLeaveSpawnWarningMessage(float ejectDelay)
    {
        IGameUI.PrimaryNotification(LocalizedString.New(TextID.UIGameSpawnEjectSoon, ejectDelay), true, 3, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Low);
    }
    
    [UnityEngine.RPC]
    private void ForceLeaveSpawnMessage()
    {
        IGameUI.PrimaryNotification(TextID.UIGameSpawnEject, true, 3, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Low);

        // The eject message also removes the player from the spawn area, just as the LeftSpawnArea
        // RPC does.
        LeftSpawnArea();
    }

    [UnityEngine.RPC]
    public void LeftSpawnArea()
    {
        GameModeObjectsManager.RemovePlayerFromSpawnArea(gameObject);

    }

    private string ConvertTextIDToString(TextID id)
    {
        TextEntry uinText = TextManager.TextEntry(id);
        // An empty string is returned when the text id has no entry.
        string txt = uinText != null ? uinText.text : string.Empty;

        return txt;
    }

    [UnityEngine.RPC]
    private void AchievementEarnedTier(int uid, int tier)
    {
        AchievementData achievementData = GameItemDatabase.GetItem<AchievementData>(uid);
        
        // An unknown uid is logged and no toast is shown.
        if (achievementData == null)
        {
            Logging.Logger.Error(GameLog.GAME_COMPONENTS, "NetPlayerClient AchievementEarnedTier could not get data for uid: " + uid);
            return;
        }
        
        TUEventToastAchievement info = new TUEventToastAchievement();
        info.achievementID = uid;
        info.toastType = TUUIToastPopUp.ToastType.Achievement;
        info.tier = tier;
        
        EventDispatcher gmrewards = EventDispatcher.instance;

        gmrewards.DispatchEvent(info);
    }

    [UnityEngine.RPC]
    private void PlayerTierEarned(GameModeTier tier)
    {
        string txt;
        // Only Two, Three and Complete show a message. Every other tier returns silently.
        switch (tier)
        {
            case GameModeTier.Two: txt = "Commander, you are now tier 2"; break;
            case GameModeTier.Three: txt = "Commander, you are now tier 3"; break;
            case GameModeTier.Complete: txt = "Commander, you have finished training."; break;
            default: return;
        }
        

        IGameUI.SecondaryNotification(txt, true, 2, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
    }
    
    //debug
    public object DEBUG_GetPosition(string cmdname, uLink.NetworkPlayer player)
    {
        return String.Format("Position on client is {0}", this.transform.position);
    }

    private void OnEnable()
    {
        // Registration follows the component's enabled state, so the command only exists while
        // this component is enabled.
        RegisterDebugCommands();
    }

    private void OnDisable()
    {
        UnregisterDebugCommands();
    }

    private void RegisterDebugCommands()
    {
        // The handler captures this instance and reports its current position.
        DebugCommands.Register(DbgCmd.loc, true,
            null,
            (name, player) =>
            {
                return "Location: " + this.transform.position;
            }
        );
    }

    private static void UnregisterDebugCommands()
    {
        // Unregistering is static and keyed only by the command id.
        DebugCommands.Unregister(DbgCmd.loc);
    }

    //Member variables
    private const TextID m_forceLeaveSpawnAreaWarningMessage = TextID.UIGameSpawnEjectSoon;
    private const TextID m_forceLeaveSpawnAreaMessage = TextID.UIGameSpawnEject;

    public delegate void NetPlayerClientInstantiated(GameObject player, WelreLia.Bot botID);
    public delegate void NetPlayerClientDestroyed(GameObject player, WelreLia.Bot botID);
    
    /// <summary>
    /// Shared by both branches of SendUpdateToServer. Starting at 0 lets the first call after
    /// startup send at once.
    /// </summary>
    private float m_lastStateUpdate = 0f;
	private const float stateUpdateFrequency = 20.0f;
}

/// <summary>
/// Remote player representation: this side receives and buffers state, and it sends nothing to the
/// server.
/// </summary>
[RequireComponent(typeof(uLinkNetworkView))]
public class NetPlayerProxy : uLink.MonoBehaviour
{
    //static member variables
    static public NetPlayerClient               s_netPlayerClient = null;

    //Member variables
    private NetworkUserProxyState m_NetworkUserProxyState;
    private GroundVehicleProxy m_GroundVehicle;   //Driveable object that is steered and updated locally then sent to the server
    /// <summary>
    /// Becomes true on the first buffered state with y &gt; 0 and non-zero x and z while enabled.
    /// These handlers never reset it.
    /// </summary>
    private bool hasSpawnedIntoMap = false;

    /// <summary>
    /// These shared defaults fill the arm IK and animation fields of vehicle and invisible states,
    /// so every such state refers to the same instances.
    /// </summary>
    private IKBoneRotations m_NullIKBoneRotation = new IKBoneRotations();
    private AnimationControlState m_NullAnimationControlState = new AnimationControlState();

    /// <summary>
    /// Received states are kept in a 20-entry ring. Update reads index 0 as the newest state, so
    /// the RingBuffer keeps the latest addition at index 0.
    /// </summary>
    RingBuffer<ProxyNetworkState> states = new RingBuffer<ProxyNetworkState>(20);

    /// <summary>
    /// Rendering aims at network time minus this many seconds, so newer snapshots are usually
    /// already buffered around that point.
    /// </summary>
    public double interpolationBackTime = 0.2;
    /// <summary>
    /// If the newest snapshot is at least this many seconds behind the interpolation time, it is
    /// published with zero velocity.
    /// </summary>
    public double extrapolationLimit = 0.5;

    /// <summary>
    /// Rebuilt by every Update. It is empty when nothing is buffered, holds [older, newer] when
    /// interpolating, and holds one state when extrapolating.
    /// </summary>
    public List<ProxyNetworkState> LatestStates { get; set; }

    public delegate void NetProxyClientInstantiated(GameObject player);
    public static event NetProxyClientInstantiated OnNetProxyClientInstantiated;

    public delegate void NetProxyClientDestroyed(WelreLia.Bot botID, GameObject player);
    public static event NetProxyClientDestroyed OnNetProxyClientDestroyed;

    //Unity methods
    void Start()
    {
        LatestStates = new List<ProxyNetworkState>();

        if (OnNetProxyClientInstantiated != null)
        {
            OnNetProxyClientInstantiated(gameObject);
        }

        m_NetworkUserProxyState = GameObjectExtensions.GetComponentInParents<NetworkUserProxyState>(gameObject, true);
 
        GameModeManagerClient mgr = GameModeManagerClient.Get();

        mgr.PlayerJoined(gameObject, FactionProvider.GetFaction(gameObject));

        GameObject vehicleObject = GameObjectExtensions.FindChildGameObjectByTag(gameObject, "PhysicsVehicleInstancer", true);

        if (vehicleObject != null)
        {
            PlayerInstancer instancer = vehicleObject.GetComponentInChildren<PlayerInstancer>();
            GameObject inst = instancer.GetInstance();
            m_GroundVehicle = inst.GetComponent<GroundVehicleProxy>();

            if (m_GroundVehicle == null)
            {
                Logging.Logger.Error(GameLog.PLAYER, "NetPlayerProxy failed to get GroundVehicle script");
            }
        }
        else
        {
            Logging.Logger.Error(GameLog.PLAYER, "NetPlayerProxy failed to get PhysicsVehicleInstancer");
        }
    }

    public bool HasPlayerSpawnedIntoMap()
    {
        return hasSpawnedIntoMap;
    }

    public void SetPlayerSpawnedIntoMap(bool isSpawned)
    {
        hasSpawnedIntoMap = isSpawned;
    }

    private void OnDestroy()
    {
        // When no proxy state was found, the destroyed event reports Bot.A001.
        WelreLia.Bot botID = m_NetworkUserProxyState != null ? m_NetworkUserProxyState.Character.currentBotId : WelreLia.Bot.A001;

        if (OnNetProxyClientDestroyed != null)
        {
            OnNetProxyClientDestroyed(botID, gameObject);
        }

        GameModeManagerClient mgr = GameModeManagerClient.Get();
        mgr.PlayerLeft(gameObject, FactionProvider.GetFaction(gameObject));
    }

    void Update()
    {
        // Cleared first, so consumers never see states from a previous frame.
        LatestStates.Clear();

        if (states.Count == 0)
        {
            return;
        }

        //Interpolation
        double interpolationTime = uLink.Network.time - interpolationBackTime;

        // Example: at network time 10.0 the interpolation time is 9.8. With stamps [9.95, 9.90,
        // 9.85, 9.78], the loop stops at i=3, which gives state1 = 9.78 and state0 = 9.85. If no
        // stamp is ≤ 9.8, i ends at Count-1, and both states are then newer than the target. With
        // one state, both entries are the same snapshot.
        if (states[0].timestamp > interpolationTime)
        {
            int i = 0;
            for (; i < states.Count - 1; i++)
            {
                if (states[i].timestamp <= interpolationTime)
                {
                    break;
                }
            }

            ProxyNetworkState state0 = states[Mathf.Max(i - 1, 0)];
            ProxyNetworkState state1 = states[i];

            LatestStates.Add(state1);
            LatestStates.Add(state0);
        }
        //Extrapolation
        else 
        {
            // Here the newest snapshot is at or before the interpolation time. Since
            // ProxyNetworkState is a struct, zeroing vel below changes only this copy and not the
            // buffer.
            ProxyNetworkState latestState = states[0];

            float extrapolationLength = (float)(interpolationTime - latestState.timestamp);

            // With an interpolation time of 9.8, a newest stamp of 9.5 gives 0.3 and keeps the
            // velocity, while 9.2 gives 0.6 and zeroes it.
            if (extrapolationLength < extrapolationLimit)
            {
                LatestStates.Add(latestState);
            }
            else
            {
                latestState.vel = Vector3.zero;
                LatestStates.Add(latestState);
            }
        }
    }

    void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
    {

    }

    [UnityEngine.RPC]
    void ProxyBotUpdate(PlayerStateForProxyBot state, CloakState cloakState, uLink.NetworkViewID target, uLink.NetworkMessageInfo info)
    {
        ProxyNetworkState netState;

        netState.timestamp = info.timestamp;
        netState.pos = state.m_Position;
        // Robot snapshots carry no velocity and only a yaw rotation. Their IK and animation data
        // is copied into new objects.
        netState.vel = Vector3.zero;
        netState.rot = new Vector3(0, state.m_YRotation, 0);
        netState.flags = state.m_Flags;
        netState.AimXAdjust = state.m_AimSpineXAdjust;
        netState.AimYAdjust = state.m_AimSpineYAdjust;
        netState.ModuleAimY = state.m_ModuleAimY;
        netState.m_LeftArmIKBoneRotations = new IKBoneRotations(state.m_LeftArmIKBoneRotations);
        netState.m_RightArmIKBoneRotations = new IKBoneRotations(state.m_RightArmIKBoneRotations);
        netState.m_AnimationControlState = new AnimationControlState(state.m_AnimationControlState);
        netState.m_CloakState = new CloakState(cloakState.m_State);
        netState.m_TargetViewID = target;

        states.Add(netState);

        if (!hasSpawnedIntoMap)
        {
            // The player counts as spawned on the first snapshot above y = 0 with non-zero x and
            // z.
            if (this.enabled && state.m_Position.y > 0 && state.m_Position.x != 0 && state.m_Position.z != 0)
            {
                SetPlayerSpawnedIntoMap(true);
            }
        }
    }

    [UnityEngine.RPC]
    void ProxyVehicleUpdate(PlayerStateForProxyVehicle state, CloakState cloakState, uLink.NetworkViewID target, uLink.NetworkMessageInfo info)
    {
        ProxyNetworkState netState;
        
        netState.timestamp = info.timestamp;
        netState.pos = state.m_Position;
        // Vehicle snapshots carry velocity and a full Euler rotation but no arm IK or animation
        // data.
        netState.vel = state.m_Velocity;
        netState.rot = state.m_Rotation;
        netState.flags = state.m_Flags;
        netState.AimXAdjust = 0;
        netState.AimYAdjust = 0;
        netState.m_LeftArmIKBoneRotations = m_NullIKBoneRotation;
        netState.m_RightArmIKBoneRotations = m_NullIKBoneRotation;
        netState.m_AnimationControlState = m_NullAnimationControlState;
        netState.ModuleAimY = state.m_ModuleAimY;
        netState.m_CloakState = new CloakState(cloakState.m_State);
        netState.m_TargetViewID = target;
        
        states.Add(netState);

        if (!hasSpawnedIntoMap)
        {
            if (this.enabled && state.m_Position.y > 0 && state.m_Position.x != 0 && state.m_Position.z != 0)
            {
                SetPlayerSpawnedIntoMap(true);
            }
        }
    }

    [UnityEngine.RPC]
    void InvisibleUpdate(CloakState cloakState, uLink.NetworkViewID target, uLink.NetworkMessageInfo info)
    {
        ProxyNetworkState state;
        
        state.timestamp = info.timestamp;
        // An invisible update keeps the current transform, clears the flags, and carries the aim
        // values over from the newest buffered snapshot.
        state.pos = this.transform.position;
        state.vel = Vector3.zero;
        state.rot = this.transform.rotation.eulerAngles;
        state.flags = 0;
        state.m_LeftArmIKBoneRotations = m_NullIKBoneRotation;
        state.m_RightArmIKBoneRotations = m_NullIKBoneRotation;
        state.m_AnimationControlState = m_NullAnimationControlState;
        state.AimXAdjust = states[0].AimXAdjust;
        state.AimYAdjust = states[0].AimYAdjust;
        state.ModuleAimY = states[0].ModuleAimY;
        state.m_CloakState = new CloakState(cloakState.m_State);
        state.m_TargetViewID = target;
        
        states.Add(state);
    }

    public void OnRespawn(SpawnTransform transform) //local client calls only
    {
        // A fresh buffer leaves Update with zero states, so LatestStates stays empty until the
        // next update RPC arrives.
        states = new RingBuffer<ProxyNetworkState>(20);
    }

    [UnityEngine.RPC]
    public void OnRemoteRespawn(SpawnTransform transform)
    {
        // SendMessage also reaches this component's own OnRespawn, which resets the snapshot
        // buffer before the UI is told about the spawn.
        SendMessage("OnRespawn", transform);       
        IGameUI.ProxySpawned(gameObject);
    }

    [UnityEngine.RPC]
    public void SetNitroActive(bool active)
    {
        if (m_GroundVehicle)
        {
		    if (active)
		    {
			    m_GroundVehicle.ActivateNitro();
		    }
		    else
		    {
			    m_GroundVehicle.DeactivateNitro();
		    }
        }
        else
        {
            // Without a ground vehicle the request is only logged as a warning.
            Debug.LogWarning("Ground vehicle was null in SetNitroActive RPC : NetPlayerProxy");
        }
    }

	[UnityEngine.RPC]
	void CloakedRobotUpdate(PlayerStateForProxyBot state)
	{
		// Cloaked updates go to other components through SendMessage and are not added to the
		// snapshot buffer.
		SendMessage("OnCloakedRobotUpdate", state);
	}

	[UnityEngine.RPC]
	void CloakedVehicleUpdate(PlayerStateForProxyVehicle state)
	{
		SendMessage("OnCloakedVehicleUpdate", state);
	}
}
