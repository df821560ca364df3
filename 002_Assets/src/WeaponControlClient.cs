/*
 * Client-side weapon state for a player. Lock-on queries read the current weapon data, and weapon
 * disabling combines a timed window after a special attack with the combat effect's own rules. The
 * overheat, charge and ammo state setters store the new value locally, then report it to the
 * server by RPC when a network client reference is set. The projectile constants are single-bit
 * values meant to be packed into one integer.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class WeaponControlClient : WeaponControl
{
	/// <summary>
	/// Each value is a distinct power of two, so flags can be OR-ed together: tracer only plus
	/// muzzle flash is 1 | 4 = 5.
	/// </summary>
	private const int PROJECTILE_TRACER_ONLY = 1;
	private const int PROJECTILE_SPECIAL_ATTACK = 2;
	private const int PROJECTILE_MUZZLE_FLASH = 4;
	private const int PROJECTILE_SEND_ATTACK_RPC = 8;
	private const int PROJECTILE_TARGETPOS_VALID = 16;
	private const int PROJECTILE_TRACER_NO_IMPACT = 32;
	private const int UPPER_BODY_LAYER = 2;
	private const float AIM_ANGLE_INTERP_RATE = 20f;

	[HideInInspector]
	public bool m_ForceAim;

	private bool m_SniperHudActive;

	public bool m_SniperScopeReady;

	private PlayerTargeting m_PlayerTargeting;

	private NetPlayerClient m_NetClient;

	private GameObject m_Camera;

	private MultiPointRaycast m_MultiPointRaycast;

	private float DEFAULT_AIM_TIME = 0.25f;

	private int m_CurrentAttackIndex;

	private AttackStage m_AttackActioned;

	private AttackStage m_AttackSpecial;

	private float m_SpecialAttackTimer;

	private float m_SpecialAttackLoopTimer;

	private int m_CurrentSpecialAttackAnim;

	private bool m_PlayingEquipmentAnim;

	private bool m_IsSpawning;

	private float m_WeaponReadyTimer;

	private bool m_IsWeaponReady;

	private bool m_IsHardLocking;

	public bool m_SniperPlayerVisible = true;

	private bool m_HoldSpecialAnimation;

	private float m_SpecialAttackDisableWeaponTime;

	public bool m_AllowIKTargetAdjustment;

	private bool m_CanAttack;

	private float m_StartingOverheatChargeFactor;

	private float m_StartAttackTime;

	private float m_LastAttackTime;

	private float m_LastTracerTime;

	private Dictionary<string, WeaponControlClient.HandleAnim> m_AnimationHandlers = new Dictionary<string, WeaponControlClient.HandleAnim>();

	private Dictionary<string, string> m_WeaponAnimControlNames = new Dictionary<string, string>();

	private List<WeaponControlClient.PendingProjectile> m_PendingProjectileList = new List<WeaponControlClient.PendingProjectile>(16);

	private WeaponControlClient.IKFinalisationInfo m_IKFinalisationInfo = new WeaponControlClient.IKFinalisationInfo();

	private uLink.NetworkViewID m_LastTargetViewID = uLink.NetworkViewID.unassigned;

	private CombatEffect m_CombatEffect;

	private HealthComponent m_HealthComponent;

	private int m_LastDualWeaponFired;

	private int m_LastDualTracerFired;

	private int m_LastTracerNoImpact;

	private bool m_ReleasedFireDuringReload;

	private WeaponControlClient.OverheatState m_OverheatState;

	private WeaponControlClient.ChargeState m_ChargeState;

	private WeaponControlClient.AmmoState m_AmmoState;

	private int m_AmmoInClip = 1;

	private float m_CurrentOverheatChargeFactor = 1f;

	private float m_ICR = 100f;

	private bool m_WaitingForRestoreWeaponState;

	private int m_LastRestoreWeaponStateState = -1;

	private float m_LastRestoreWeaponStateValue = -1f;

	private int m_LastRestoreWeaponStateWeaponIndex = -1;

	public WeaponControlClient.DebugIKSettings m_DebugIKSettings = new WeaponControlClient.DebugIKSettings();

	public bool IsSniperHudActive()
	{
		return this.m_SniperHudActive;
	}

	public bool IsWeaponReady()
	{
		return this.m_IsWeaponReady;
	}

	public bool IsHardLocking()
	{
		return this.m_IsHardLocking;
	}

	public bool CanLockOn()
	{
		// Hard lock counts only while hard locking and soft lock only while not, so a weapon that
		// allows only soft lock gives false during a hard lock. Gives false with no current weapon
		// data.
		return this.m_CurrentWeaponData && (this.m_CurrentWeaponData.AllowHardLock() && this.IsHardLocking() || this.m_CurrentWeaponData.AllowSoftLock() && !this.IsHardLocking());
	}

	public bool AllowAnyLock()
	{
		// True if the current weapon allows either lock type, whatever the current locking mode.
		return this.AllowSoftLock() || this.AllowHardLock();
	}

	public bool AllowSoftLock()
	{
		return this.m_CurrentWeaponData && this.m_CurrentWeaponData.AllowSoftLock();
	}

	public bool AllowHardLock()
	{
		return this.m_CurrentWeaponData && this.m_CurrentWeaponData.AllowHardLock();
	}

	public void DisableWeaponsForSpecialAttackDuration()
	{
		// Falls back to half a second with no weapon data. A zero or negative duration leaves any
		// existing deadline unchanged.
		float num = (this.m_CurrentWeaponData != null) ? this.m_CurrentWeaponData.m_SpecialAttackTime : 0.5f;
		if (num > 0f)
		{
			this.m_SpecialAttackDisableWeaponTime = Time.time + num;
		}
	}

	public bool IsWeaponDisabled(ModuleEffect.WeaponType slot, string tag)
	{
		// With no combat effect, nothing counts as disabled, not even an active special-attack
		// window.
		if (this.m_CombatEffect == null)
		{
			return false;
		}
		// Zero means no window. Until the deadline passes, every slot and tag reads as disabled.
		if (this.m_SpecialAttackDisableWeaponTime != 0f && Time.time < this.m_SpecialAttackDisableWeaponTime)
		{
			return true;
		}
		// Once the deadline has passed it is cleared, so later calls go straight to the combat
		// effect.
		this.m_SpecialAttackDisableWeaponTime = 0f;
		return this.m_CombatEffect.IsWeaponDisabled(slot, tag);
	}

	public bool IsWeaponDisabled(WeaponData weapon)
	{
		if (this.m_CombatEffect == null)
		{
			return false;
		}
		// Maps the weapon to its slot type and reuses the slot-and-tag overload, so the
		// special-attack window applies here too.
		ModuleEffect.WeaponType weaponType = this.GetWeaponTypeFromWeaponData(weapon);
		string tag = weapon.m_Tag;
		return this.IsWeaponDisabled(weaponType, tag);
	}

	public float GetComabtEffectRateModifier()
	{
		if (this.m_CombatEffect != null)
		{
			// Gives zero when there is no combat effect.
			return this.m_CombatEffect.CurrentRateModifier;
		}
		return 0f;
	}

	public WeaponControlClient.OverheatState CurrentOverheatState
	{
		get
		{
			return this.m_OverheatState;
		}
		set
		{
			// The local value is set before the RPC, so it changes even without a network client.
			// The RPC goes only to the server and is sent on every assignment, even if the value
			// is unchanged.
			this.m_OverheatState = value;
			if (this.m_NetClient)
			{
				uLink.NetworkView viewOf = uLink.NetworkView.Get(this);
				viewOf.RPC<WeaponControlClient.OverheatState>("ChangeOverheatState", uLink.RPCMode.Server, m_OverheatState);
			}
		}
	}

	public WeaponControlClient.ChargeState CurrentChargeState
	{
		get
		{
			return this.m_ChargeState;
		}
		set
		{
			// Same pattern as the overheat setter: store locally first, then send to the server
			// only when a network client is set.
			this.m_ChargeState = value;
			if (this.m_NetClient)
			{
				uLink.NetworkView viewOf = uLink.NetworkView.Get(this);
				viewOf.RPC<WeaponControlClient.ChargeState>("ChangeChargeState", uLink.RPCMode.Server, m_ChargeState);
			}
		}
	}

	public WeaponControlClient.AmmoState CurrentAmmoState
	{
		get
		{
			return this.m_AmmoState;
		}
		set
		{
			// Same store-then-send pattern as the other two state setters, using the
			// "ChangeAmmoState" RPC.
			this.m_AmmoState = value;
			if (this.m_NetClient)
			{
				uLink.NetworkView viewOf = uLink.NetworkView.Get(this);
				viewOf.RPC<WeaponControlClient.AmmoState>("ChangeAmmoState", uLink.RPCMode.Server, m_AmmoState);
			}
		}
	}
}
