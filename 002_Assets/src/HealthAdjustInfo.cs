/*
 * Describes one health or shield change, either damage or healing, passed between systems. It
 * carries the amounts and maxima, modifiers, damage type, dealer, receiver, weapon, attack origin
 * and a bit set of behaviour flags. The constructor turns its many optional booleans into those
 * flags, stamps the creation time, and starts empty lists for redirects and for objects that
 * should see hit marks.
 */
using System.Collections.Generic;
using Logging;
using UnityEngine;
using talneria;

public class HealthAdjustInfo
{
	public class HealthAdjustFlags
	{
		/// <summary>
		/// Each value is a distinct power of two, so several can be combined in m_Flags. For
		/// example, NoKill together with CriticalHit is 2 + 64 = 66.
		/// </summary>
		public enum Flags : int
		{
			StatReduction = 1,
			NoKill = 2,
			ByPassRegularChecks = 4,
			ByPassAbsorbAndCapChecks = 8,
			ByPassDamageReductionModifiers = 16,
			ValuesArePercentages = 32,
			CriticalHit = 64,
			IgnoreFaction = 128,
			TargetAbsorbed = 256,
			Special = 512,
			IgnoreDDI = 1024,
			IgnoreCombat = 2048,
			ByPassDamageBoostModifiers = 4096
		}

		/// <summary>
		/// These are the raw combined bits; outside this class they are changed through Get and
		/// Set, because the bit helpers are private.
		/// </summary>
		public uint m_Flags;

		private void ToggleFlagBit(uint Value)
		{
			// XOR flips each bit that is set in Value.
			this.m_Flags ^= Value;
		}

		private void SetFlagBits(uint Value)
		{
			this.m_Flags |= Value;
		}

		private void ClearFlagBits(uint Value)
		{
			// Clears only the bits in Value. For example, m_Flags 66 with Value 2 leaves 64.
			this.m_Flags &= ~Value;
		}

		private uint TestFlagBits(uint Value)
		{
			return this.m_Flags & Value;
		}

		public bool Get(HealthAdjustInfo.HealthAdjustFlags.Flags flag)
		{
			// Each enum value has a single bit, so a nonzero AND means that flag is set.
			return this.TestFlagBits((uint)flag) != 0U;
		}

		public void Set(HealthAdjustInfo.HealthAdjustFlags.Flags flag, bool value)
		{
			if (value)
			{
				this.SetFlagBits((uint)flag);
			}
			else
			{
				this.ClearFlagBits((uint)flag);
			}
		}
	}

	public class RedirectInfo
	{
		public GameObject originalReceiver;

		public GameObject originalDealer;

		/// <summary>
		/// The argument order is receiver first, then dealer.
		/// </summary>
		public RedirectInfo(GameObject receiver, GameObject dealer)
		{
			this.originalDealer = dealer;
			this.originalReceiver = receiver;
		}
	}

	public HealthAdjustInfo.HealthAdjustFlags m_Flags = new HealthAdjustInfo.HealthAdjustFlags();

	public float m_Health;

	public float m_Shields;

	public float m_MaxHealth;

	public float m_MaxShields;

	public ModuleEffect.DamageType m_Type;

	public float m_DamageStat;

	public GameObject m_Dealer;

	public GameObject m_Receiver;

	public WeaponData m_Weapon;

	public float m_time;

	[ObjectiveId]
	public int m_ModuleUid;

	public Vector3 m_AttackOrigin;

	public float m_HealthModifier;

	public float m_ShieldModifier;

	/// <summary>
	/// Starts empty; each entry holds a receiver and dealer pair.
	/// </summary>
	public List<HealthAdjustInfo.RedirectInfo> m_RedirectList;

	public List<GameObject> m_ShowHitmarksToList;

	public HealthAdjustInfo(float Health, float Shields, float maxHealth, float maxShields, float healthModifier, float shieldModifier, ModuleEffect.DamageType type, float damageStat, bool criticalHit, Vector3 attackOrigin, GameObject dealer, GameObject receiver, WeaponData weapon = null, int moduleUid = 0, bool cSpecial = false, bool statReduction = true, bool noKill = false, bool bypassRegularChecks = false, bool bypassAbsorbChecks = false, bool bypassDamageReductionMods = false, bool valuesArePercentages = false, bool ignoreFaction = false, bool ignoreDDI = false, bool ignoreCombat = false, bool bypassDamageBoostMods = false)
	{
		this.m_Health = Health;
		this.m_Shields = Shields;
		this.m_MaxHealth = maxHealth;
		this.m_MaxShields = maxShields;
		// All is rejected for a single adjustment and replaced with Physical after logging, so the
		// constructor never stores All.
		if (type == ModuleEffect.DamageType.All)
		{
			Logger.Error<GameLog>(GameLog.GAME_COMPONENTS, new object[]
			{
				"HealthAdjustInfo type was All, this is invalid."
			});
			type = ModuleEffect.DamageType.Physical;
		}
		this.m_Type = type;
		this.m_DamageStat = damageStat;
		this.m_Dealer = dealer;
		this.m_Receiver = receiver;
		this.m_Weapon = weapon;
		// Replaces the instance from the field initializer, so each constructed object starts from
		// a zero bit set before the flags below are applied.
		this.m_Flags = new HealthAdjustInfo.HealthAdjustFlags();
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.StatReduction, statReduction);
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.NoKill, noKill);
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.ByPassRegularChecks, bypassRegularChecks);
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.ByPassAbsorbAndCapChecks, bypassAbsorbChecks);
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.ByPassDamageReductionModifiers, bypassDamageReductionMods);
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.ByPassDamageBoostModifiers, bypassDamageBoostMods);
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.ValuesArePercentages, valuesArePercentages);
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.CriticalHit, criticalHit);
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.IgnoreFaction, ignoreFaction);
		// TargetAbsorbed has no parameter, so it always starts cleared.
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.TargetAbsorbed, false);
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.Special, cSpecial);
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.IgnoreDDI, ignoreDDI);
		this.m_Flags.Set(HealthAdjustInfo.HealthAdjustFlags.Flags.IgnoreCombat, ignoreCombat);
		// Records the game time in seconds at the frame this info is built.
		this.m_time = Time.time;
		this.m_ModuleUid = moduleUid;
		this.m_AttackOrigin = attackOrigin;
		this.m_HealthModifier = healthModifier;
		this.m_ShieldModifier = shieldModifier;
		this.m_RedirectList = new List<HealthAdjustInfo.RedirectInfo>();
		this.m_ShowHitmarksToList = new List<GameObject>();
	}

	/// <summary>
	/// Zeroes the amounts but keeps the type, flags, dealer and receiver.
	/// </summary>
	public void ResetHealthAndShields()
	{
		this.m_Health = 0f;
		this.m_Shields = 0f;
	}

	/// <summary>
	/// Every type other than Healing counts as damage.
	/// </summary>
	public bool IsDamage()
	{
		return this.m_Type != ModuleEffect.DamageType.Healing;
	}
}
