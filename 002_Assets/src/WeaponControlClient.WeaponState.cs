/*
 * Client-side weapon controller that packs the local weapon's effect and tracer state into a
 * PlayerControlState for sending, and accepts server corrections of overheat, charge and ammo
 * state by RPC. Each server correction re-times the attack clocks so local timing lines up with
 * the server. It also maps weapon data onto module-effect weapon categories. It drives the two
 * weapon slots' fire animations, the dual-wield melee chain and the upper-body aim blend. Most
 * methods read the shared m_CurrentWeaponData, the two-entry m_Weapons array and the upper-body
 * animation layer.
 */
using UnityEngine;
using uLink;

public partial class WeaponControlClient : WeaponControl
{
	public WeaponControlClient()
		: base()
	{		
	}
	
	/// <summary>
	/// Debug switches for the IK extremes.
	/// </summary>
	public class DebugIKSettings
	{
		public bool DEBUG_SET_MIN_YAW	= false;
		public bool DEBUG_SET_MAX_YAW	= false;
		public bool DEBUG_SET_MIN_PITCH	= false;
		public bool DEBUG_SET_MAX_PITCH	= false;
		
		public DebugIKSettings()
		{}
		
		/// <summary>
		/// Returns true when any of the four flags is set; with all four false it returns false.
		/// </summary>
		public bool IsAnyExtremeSet()
		{
			bool returnState = true;
			return (DEBUG_SET_MIN_YAW || DEBUG_SET_MAX_YAW || DEBUG_SET_MIN_PITCH || DEBUG_SET_MAX_PITCH == returnState);		
		}
	}
	
	/// <summary>
	/// Plain data holder describing a projectile to be launched, with an optional delay.
	/// </summary>
	public class PendingProjectile
	{
		public Vector3	m_TargetPos;
		public int		m_WeaponIndex;
		public int		m_Flags;
		public bool		m_DelayFire;
		public float	m_DelayTime;
		
		public PendingProjectile()
		{}
	}

	/// <summary>
	/// Result of the IK pass; m_TargetPos is what GetModuleAimDirection measures against.
	/// </summary>
	public class IKFinalisationInfo
	{
		public bool		m_IsValid;
		public Vector3	m_TargetPos;
		public float	m_ArmRotY;
		public float	m_ArmRotX;
		public float	m_DesiredSpineY;
		
		public IKFinalisationInfo()
		{}
	}

	/// <summary>
	/// Progress of one attack request, from requested through pending to fired.
	/// </summary>
	private enum AttackStage
	{
		Attack_None = 0,
        Attack_Requested,
        Attack_PendingFire,
        Attack_Fired,
	};

	/// <summary>
	/// This enum, ChargeState and AmmoState are the per-fire-type state machines that the server
	/// can overwrite through the Invalidate RPCs below.
	/// </summary>
	public enum OverheatState
	{
        Idle = 0,
        Firing,
        Reloading,
		Cooling,
	};

	public enum ChargeState
	{
        Idle = 0,
        Charging,
        Reloading,
	};

	public enum AmmoState
	{
        Idle = 0,
        Firing,
        Reloading,
	};

	/// <summary>
	/// Bits are ORed into ControlState.m_StateFlags, so flags already set by other code stay set.
	/// Each VFX slot pair (0 and 1) gets its own bit.
	/// </summary>
	public void UpdatePlayerControlState(PlayerControlState ControlState)
	{
		int controlStateFlags = 0;
		
		controlStateFlags	|= (m_SpecialAttackTimer > 0.0f)								? 0x00000800 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxBeam, 0)								? 0x00000001 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxBeam, 1)								? 0x00000002 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxOverheatCharge, 0)						? 0x00000004 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxOverheatCharge, 1)						? 0x00000008 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxCooling, 0)								? 0x00000010 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxCooling, 1)								? 0x00000020 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxMuzzleFlash, 0)							? 0x00000040 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxMuzzleFlash, 1)							? 0x00000080 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxBody, 0)								? 0x00001000 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxBody, 1)								? 0x00002000 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxMelee, 0)								? 0x00000100 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxMelee, 1)								? 0x00000200 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxFullyCharged, 0)						? 0x00004000 : 0;
		controlStateFlags	|= IsVFXActive(ref m_VfxFullyCharged, 1)						? 0x00008000 : 0;
		// Set only while an overheat-type weapon is in the Firing state.
		controlStateFlags   |= ((m_CurrentWeaponData) && (m_CurrentWeaponData.m_FireType == WeaponData.FireType.Overheat && CurrentOverheatState == OverheatState.Firing))							? 0x00000400 : 0;
		
		ControlState.m_StateFlags |= controlStateFlags;

		// Each weapon's frame counter is truncated to 8 bits and the two are packed into one
		// ushort, weapon 1 in the high byte. For example, counts 300 and 5 give 44 | 1280 = 1324.
		int tracerFrame0 = (m_TracerFrameCount[0] & 0xFF);
		int tracerFrame1 = (m_TracerFrameCount[1] & 0xFF) << 8;
		ControlState.m_TracerFrame = (ushort)( tracerFrame0 | tracerFrame1 );
		ControlState.m_TracerDirections[0] = m_TracerDirections[0];
		ControlState.m_TracerDirections[1] = m_TracerDirections[1];

		int muzzleFrame0 = (m_MuzzleFrameCount[0] & 0xFF);
		int muzzleFrame1 = (m_MuzzleFrameCount[1] & 0xFF) << 8;
		ControlState.m_MuzzleFrame = (ushort)( muzzleFrame0 | muzzleFrame1 );
		
	}
	
	public uLink.NetworkViewID TargetViewID()
	{
		return m_LastTargetViewID;
	}
	
	/// <summary>
	/// Server correction of the overheat state; timeDiff shifts the local timers. The server and
	/// passed states are logged, but only serverState is applied.
	/// </summary>
	[RPC]
	void InvalidateChangeOverheatState(OverheatState serverState, OverheatState passedState, float timeDiff, uLink.NetworkMessageInfo info)
	{
		Logging.Logger.Info(GameLog.PLAYER, ("InvalidateChangeOverheatState serverState: " + serverState.ToString() + 
											" passedState: " + passedState.ToString() + 
											" our currentState: " + CurrentOverheatState.ToString() +
											" timeDiff: " + timeDiff.ToString()));
		m_OverheatState = serverState;

		if( m_OverheatState == OverheatState.Reloading )
		{
			// The reload time is scaled by the combat effect's rate modifier. For example, 2 s at
			// a modifier of 1.5 gives 3 s, and with a timeDiff of 0.5 the last attack time becomes
			// now minus 2.5 s.
			float reloadTime = m_CurrentWeaponData.m_ReloadTime;
			if (m_CombatEffect)
			{
				reloadTime *= m_CombatEffect.CurrentRateModifier;
			}
			m_LastAttackTime = Time.time + timeDiff - reloadTime;
		}
		else if( m_OverheatState == OverheatState.Cooling )
		{
			// For Cooling, the start time is back-dated by the scaled fire rate less timeDiff. For
			// example, a fire rate of 1 s and a timeDiff of 0.25 gives now minus 0.75 s.
			float attackTime = m_CurrentWeaponData.m_FireRate;
			if (m_CombatEffect)
			{
				attackTime *= m_CombatEffect.CurrentRateModifier;
			}
			m_StartAttackTime = Time.time - (attackTime - timeDiff);
		}
	}
	
	/// <summary>
	/// Same correction as the overheat RPC, but the charge state only re-times the clock for
	/// Reloading.
	/// </summary>
	[RPC]
	void InvalidateChangeChargeState(ChargeState serverState, ChargeState passedState, float timeDiff, uLink.NetworkMessageInfo info)
	{
		Logging.Logger.Info(GameLog.PLAYER, ("InvalidateChangeChargeState serverState: " + serverState.ToString() + 
											" passedState: " + passedState.ToString() + 
											" our currentState: " + CurrentChargeState.ToString() +
											" timeDiff: " + timeDiff.ToString()));
		m_ChargeState = serverState;
		
		if( m_ChargeState == ChargeState.Reloading )
		{
			float reloadTime = m_CurrentWeaponData.m_ReloadTime;
			if (m_CombatEffect)
			{
				reloadTime *= m_CombatEffect.CurrentRateModifier;
			}
			m_LastAttackTime = Time.time + timeDiff - reloadTime;
		}
	}
	
	/// <summary>
	/// Replaces the local clip count with the server's value, without any other state change.
	/// </summary>
	[RPC]
	void InvalidateAmmoClip(int nAmmoInClip, uLink.NetworkMessageInfo info)
	{
		Logging.Logger.Info(GameLog.PLAYER, ("InvalidateAmmoClip nAmmoInClip: " + nAmmoInClip.ToString()));
		AmmoInClip = nAmmoInClip;
	}
	
	/// <summary>
	/// Ammo-state counterpart of the charge correction; only Reloading re-times m_LastAttackTime.
	/// </summary>
	[RPC]
	void InvalidateChangeAmmoState(AmmoState serverState, AmmoState passedState, float timeDiff, uLink.NetworkMessageInfo info)
	{
		Logging.Logger.Info(GameLog.PLAYER, ("InvalidateChangeAmmoState serverState: " + serverState.ToString() + 
											" passedState: " + passedState.ToString() + 
											" our currentState: " + CurrentChargeState.ToString() +
											" timeDiff: " + timeDiff.ToString()));
		m_AmmoState = serverState;
		
		if( m_AmmoState == AmmoState.Reloading )
		{
			float reloadTime = m_CurrentWeaponData.m_ReloadTime;
			if (m_CombatEffect)
			{
				reloadTime *= m_CombatEffect.CurrentRateModifier;
			}
			m_LastAttackTime = Time.time + timeDiff - reloadTime;
		}
	}
	
	/// <summary>
	/// Null data gives All. Any weapon type not listed in the switch falls back to Ranged.
	/// </summary>
	public ModuleEffect.WeaponType GetWeaponTypeFromWeaponData(WeaponData wepData)
	{
		if (wepData)
		{
			switch (wepData.m_WeaponType)
			{
				case WeaponType.Projectile:
				{
					// The parabolic check reads ProjectilePrefab(false), the same source
					// CurrentWeaponType uses, rather than anything on wepData.
					if (ProjectilePrefab(false) != null)
					{
						Projectile Proj = ProjectilePrefab(false).GetComponent<Projectile>();
						if (Proj != null &&
						    Proj.m_Type == Projectile.Type.Parabolic)
						{
							return ModuleEffect.WeaponType.Indirect;
						}
					}
	                return ModuleEffect.WeaponType.Ranged;
				}

				case WeaponType.Beam:
				{
					return ModuleEffect.WeaponType.Ranged;
				}

				case WeaponType.Melee:
				case WeaponType.Saw:
				{
					return ModuleEffect.WeaponType.Melee;
				}
			}
			return ModuleEffect.WeaponType.Ranged;
		}
		
		return ModuleEffect.WeaponType.All;
	}

	/// <summary>
	/// Same mapping as GetWeaponTypeFromWeaponData, applied to m_CurrentWeaponData.
	/// </summary>
	public ModuleEffect.WeaponType CurrentWeaponType
	{
        get
        {
        	if (m_CurrentWeaponData)
        	{
	            switch (m_CurrentWeaponData.m_WeaponType)
	            {
					case WeaponType.Projectile:
					{
						if (ProjectilePrefab(false) != null)
						{
							Projectile Proj = ProjectilePrefab(false).GetComponent<Projectile>();
							if (Proj != null &&
							    Proj.m_Type == Projectile.Type.Parabolic)
							{
								return ModuleEffect.WeaponType.Indirect;
							}
						}
		                return ModuleEffect.WeaponType.Ranged;
					}

					case WeaponType.Beam:
					{
						return ModuleEffect.WeaponType.Ranged;
					}

					case WeaponType.Melee:
					case WeaponType.Saw:
					{
						return ModuleEffect.WeaponType.Melee;
					}
	            }
	            return ModuleEffect.WeaponType.Ranged;
			}
			
			return ModuleEffect.WeaponType.All;
        }
    }

	/// <summary>
	/// Null when no weapon data is loaded.
	/// </summary>
	public string CurrentWeaponTag
	{
		get
		{
        	if (m_CurrentWeaponData)
			{
				return m_CurrentWeaponData.m_Tag;
			}
			return null;
		}
	}
	
	/// <summary>
	/// An index of -1 means the current weapon. A networked client asks the server by RPC;
	/// otherwise the attack gate and overheat charge factors are reset at once.
	/// </summary>
	public void RequestWeaponState(int nWeaponIndex=-1)
	{
		if (nWeaponIndex == -1)
		{
			nWeaponIndex = m_CurrentWeaponIndex;
		}
		if (m_NetClient)
		{
			uLink.NetworkView.Get(this).RPC("RequestWeaponState", uLink.RPCMode.Server, nWeaponIndex);
		}
		else
		{
			CanAttack = true;
			m_CurrentOverheatChargeFactor = 0.0f;
			m_StartingOverheatChargeFactor = 0.0f;
		}
	}

	/// <summary>
	/// Fades the upper-body layer weight to zero over 0.3 s.
	/// </summary>
	private void BlendOutUpperBodyAnim()
	{
		m_PlayerControl.GetAnimationController().BlendAnimOnLayer(UPPER_BODY_LAYER, 0.0f, 0.3f, true);
	}

	/// <summary>
	/// For the other anim structures the result is 0. Anims 0 and 2 are taken as the start and end
	/// clips. For example, a 5 s timer with a 1 s start and a 0.5 s end leaves 3.5 s of loop.
	/// </summary>
	private float CalculateSpecialAttackLoopTime()
	{
		//we will use the 1st special attack anim because it is safer to assume that only one weapon has a special attack
		//when we are calculating our special attack timer
		if( m_CurrentWeaponData.m_SpecialAnimStructure != WeaponData.SpecialAnimStructure.Start_LoopAndHold_End )
		{
			return 0.0f;
		}
		float startAnimLength = m_CurrentWeaponData.m_RobotSpecialAttackAnims[0].m_AnimClip.length;
		float endAnimLength = m_CurrentWeaponData.m_RobotSpecialAttackAnims[2].m_AnimClip.length; 
		return m_SpecialAttackTimer - (startAnimLength + endAnimLength);	
	}

	/// <summary>
	/// For each of the two weapon slots that has an anim handler, it prefers FireLoop when one
	/// exists.
	/// </summary>
	private void PlayWeaponFireAnims()
	{
		for (int Index = 0; Index < 2; ++Index)
		{
			if (m_Weapons[Index].m_AnimHandler)
			{
				if (m_Weapons[Index].m_AnimHandler.HasLoopingFireAnim())
				{
					m_Weapons[Index].m_AnimHandler.PlayAnim("FireLoop", -1.0f);
				}
				else
				{
					m_Weapons[Index].m_AnimHandler.PlayAnim("Fire", -1.0f);
				}
			}
		}
	}
	
	/// <summary>
	/// A blend time of -1 is passed straight to each handler.
	/// </summary>
	public void PlayWeaponAnims(string animName, float blendTime = -1.0f)
	{
		//weapon anims are currently blended independently of the body anims - use per weapon animation control if needed
		for (int Index = 0; Index < 2; ++Index)
		{
			if (m_Weapons[Index].m_AnimHandler)
			{
				m_Weapons[Index].m_AnimHandler.PlayAnim(animName, blendTime);
			}
		}
	}

	private delegate void HandleAnim();
	
	/// <summary>
	/// Chains melee swings by cycling through the start anims. When the upper body is not already
	/// in a melee attack, the chain restarts at anim 0.
	/// </summary>
	private void PlayDualWieldMeleeAttackAnim()
	{
		float blendTime = 0.0f;
		float syncTime = -1.0f;
		
		AnimationController.LayerInfo layerInfo = m_PlayerControl.GetAnimationController().GetAnimationLayerInfo(UPPER_BODY_LAYER);	
		bool shouldTriggerNewAttack = false;

		if (layerInfo == null)
		{
			shouldTriggerNewAttack = true;
		}
		else if (!layerInfo.m_AnimationData.IsMeleeAttackAnim())
		{
			shouldTriggerNewAttack = true;
		}
		else
		{
			//we should capture the current animation time if we are going to switch anims so we can restore it
			float currentTime = m_PlayerControl.GetAnimationController().GetAnimClipTime(layerInfo.m_ClipName, true);
			//try to catch the attack again if there is a lot of time left in the anim
			if( currentTime > 0.5f )
			{
				// Late in a swing the new anim resumes at half the time past 0.5 s. For example, a
				// clip time of 1.3 gives a sync time of 0.4.
				float recoveryStartTime = (currentTime - 0.5f);
				float playTime = (recoveryStartTime * 0.5f); //slow down the recovery
				syncTime = playTime;
			}
		}
		
		if (shouldTriggerNewAttack)
		{
			blendTime = -1.0f;
			m_LastDualWeaponFired = 0;
		}
		
		blendTime = -1.0f;
		// This must run before the layer info is read again, because ForcePlayAnim replaces the
		// clip on the layer.
		ForcePlayAnim(m_CurrentWeaponData.m_RobotAttackStartAnims[m_LastDualWeaponFired].m_AnimName, blendTime);
		
		if( syncTime > 0.0f )
		{
			//get the new layer info
			layerInfo = m_PlayerControl.GetAnimationController().GetAnimationLayerInfo(UPPER_BODY_LAYER);

			//sync the animation time
			m_PlayerControl.GetAnimationController().SetAnimClipTime( layerInfo.m_ClipName, syncTime, true);
		}

		// Advances to the next start anim, wrapping with modulo; with two anims the index
		// alternates 0, 1, 0.
		int attackAnims = (m_CurrentWeaponData != null) ? m_CurrentWeaponData.m_RobotAttackStartAnims.Length : 1;
		m_LastDualWeaponFired = (m_LastDualWeaponFired + 1) % attackAnims;
	}

	/// <summary>
	/// The wait flag is cleared before attacking, so ForceAttack does not see the weapon as still
	/// waiting.
	/// </summary>
	public void ForceFireAfterAnimation()
	{
		m_WaitingForRestoreWeaponState = false;
		ForceAttack();
	}	

	/// <summary>
	/// A target counts only when it has a non-null handler.
	/// </summary>
	public bool HasTarget()
	{
		if (m_PlayerTargeting.m_CurrentTarget.TargetHandler() != null)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Sets m_AimBlendMultiplier to 1 or 0, snapshotting the upper body only when the value
	/// actually moves toward the new target. Aiming needs weapon data with a non-zero IK type, a
	/// ready weapon and a live upper-body layer.
	/// </summary>
	public void HandleIKBlending()
	{			
		//get the aiming blend
		if( (m_CurrentWeaponData != null) &&
			((int)m_CurrentWeaponData.m_IKType != 0) &&
			(m_IsWeaponReady) )
		{
			AnimationController.LayerInfo currentLayerInfo = m_PlayerControl.GetAnimationController().GetAnimationLayerInfo(UPPER_BODY_LAYER);
			if (currentLayerInfo != null)
			{			
				if (currentLayerInfo.m_AnimationData.DisableAiming())
				{
					float animTime = m_PlayerControl.GetAnimationController().GetAnimClipTime(currentLayerInfo.m_AnimationData.m_AnimClip.name, true);
	
					// An aiming-disabled anim regains aim once its clip passes m_AimReblendTime.
					if (animTime > currentLayerInfo.m_AnimationData.m_AimReblendTime)
					{
						if (m_AimBlendMultiplier < 1.0f)
						{
							SnapshotUpperBody();
						}
						m_AimBlendMultiplier = 1.0f;
						
						return;
					}
					else if (currentLayerInfo.m_AnimationData.IsRecoilAnim() && currentLayerInfo.m_PreviousAnimIndex != currentLayerInfo.m_AnimIndex)
					{
						currentLayerInfo.SyncPreviousAnimIndex();
						
						return;						
					}	
				}
				else
				{
					if (m_AimBlendMultiplier < 1.0f)
					{
						SnapshotUpperBody();
					}
					m_AimBlendMultiplier = 1.0f;

					return;
				}
			}
		}

		// Reached when there is no weapon, no IK, no layer, or an aim-disabled anim that is early
		// and not a changed recoil; aim is blended out.
		if (m_AimBlendMultiplier > 0.0f)
		{
			SnapshotUpperBody();
		}
		m_AimBlendMultiplier = 0.0f;
	}
	
	public void ResetShoulderMountedWeaponRotations()
	{
		// Applies only to a shoulder-mounted, non-vehicle, selected weapon.
		if( m_CurrentWeaponData != null &&
			m_CurrentWeaponIndex < WEAPONINDEX_VEHICLEWEAPON &&
			m_CurrentWeaponIndex != WEAPONINDEX_NONE &&
			m_CurrentWeaponData.m_IKType == WeaponData.IKType.ShoulderMounted )
		{
			//reset all the rotations because they are filtered out by the additive animations
			m_Weapons[0].m_Origin.localRotation = Quaternion.identity;			
			m_Weapons[1].m_Origin.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// The yaw from this object toward the last IK target position.
	/// </summary>
	public float GetModuleAimDirection()
	{
		Vector3 LaunchDir = m_IKFinalisationInfo.m_TargetPos - this.transform.position;
		return GetXYAngles(LaunchDir).y;
	}
	
	/// <summary>
	/// Called from HandleIKBlending whenever the aim multiplier flips.
	/// </summary>
	public void SnapshotUpperBody()
	{
		m_RobotAnimationController.Snapshot(2);
	}

	/// <summary>
	/// Prefers a Loc_TargetJoint child found under the target's parent, and falls back to the
	/// target's own transform. Returns null without targeting or a target object.
	/// </summary>
	public override Transform GetCurrentTarget()
	{
		if (m_PlayerTargeting)
		{
			GameObject targetObject = m_PlayerTargeting.m_CurrentTarget.Object();
			if (targetObject)
			{
				Transform retTransform = targetObject.transform;
				if (targetObject.transform.parent)
				{
					Transform aimTransform = GameObjectExtensions.FindChildTransformByName(targetObject.transform.parent.gameObject, "Loc_TargetJoint", false);
					if (aimTransform)
					{
						retTransform = aimTransform.transform;
					}
				}
				return retTransform;
			}
		}
		return null;
	}
}
