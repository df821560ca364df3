using UnityEngine;

[System.Serializable]
public class ModuleEffectState
{
	/// <summary>
	/// Per-instance state of one module effect on a user, with its source, timers, stacking and
	/// multipliers.
	/// </summary>
	public bool m_Active;

	// the guid of the module that contains this module effect
	public int m_ModuleGuid;
	public int m_InternalIndex;
	public int m_InternalGroupIndex;
	public int m_InternalIndepenentIndex;

	// the current weapon on the module which has this effect, if applicable
	public int m_WeaponIndex;
	public WelreLia.Bot m_BotID;
	public int m_SpecialIndex;
	public bool m_SpecialAttack;
	
	// the effect itself
	public ModuleEffect m_Effect;

	// the group that the effect belongs to
	public ModuleEffectGroup m_Group;
	public string m_GroupName;
	
	// the source(s) of the effect, eg. an inventory item or proximity range emitter
	public GameObject m_Source;
	public ModuleController m_SourceModuleController;

	public float m_SourceDamageStat;

	// the user(s) of the effect, eg. an inventory item or target of a proximity range emitter
	public GameObject m_User;
	public ModuleController m_UserModuleController;

	// the area that the effect was emitted by, if applicable
	public GameObject m_Area;
	public ModuleController m_AreaModuleController;
	
	// the proximity object that the effect was received from
	public GameObject m_ProximityObject;

	// the weapon type that the effect was fired from
	public ModuleEffect.WeaponType m_WeaponType;
	public string m_WeaponTag;
	
	// the amount of time that has ellapsed since handling the tick event was last called
	public float m_CurrentTick;

	// the amount of time remaining before the effect ends
	public float m_RemainingDuration;
	/// <summary>
	/// Kept beside the remaining time so elapsed time can be worked out, e.g. 10 - 4 = 6 seconds.
	/// </summary>
	public float m_OriginalDuration;
	/// <summary>
	/// When set, the duration is meant to stay fixed against modifiers.
	/// </summary>
	public bool m_DurationCannotBeModified;

	// the charge factor of the effect at this point
	public float m_ChargeFactor = 1.0f;

	// the critical multiplier of the effect at this point
	public float m_CriticalMultiplier = 1.0f;

	// the vehicle damage multiplier of the effect at this point
	public float m_VehicleDamageMultiplier = 1.0f;

	// the severity of the effect at this point
	public float m_Severity;
	public Vector3 m_ImpactPosition;

	// the current stack size of the effect
	public int m_CurrentStackSize;
	/// <summary>
	/// Stack size recorded when the effect was removed, separate from the live size.
	/// </summary>
	public int m_StackSizeOnRemoval;

	// whether it's a i2i thing
	public bool m_StackSourceDependent;

	// true if module effect is not to be visualised by attached entities (used for conditional
	// states like BlueLaser, that do not have particle systems to clean up).
	public bool m_DisableSpawnEntity;

	// check timer for expensive conditional checks
	public float m_ConditionalCheckTimer;

	// when checking conditionals, this gets set/unset if the conditions are met at least once.
	// we need this because it's possible to e.g. NOT conditionals and always return true.
	public bool m_ConditionalCheckPassed;

	// check timer for expensive conditional checks on modifiers
	public float m_ModifierCheckTimer;
	
	// damage pertaining data
	public DamageOverrideChain m_OverrideDamage = null;

	// Use this function to check if the effect state has a specified tag as this takes
	// into account the tags found within the effect data as well as the effect state.
	public bool ContainsTag(string tag)
	{
		if (m_Group.m_Tags != null)
		{
			for (int i = 0; i < m_Group.m_Tags.Length; i++)
			{
				if (m_Group.m_Tags[i].Equals(tag))
				{
					return true;
				}
			}
		}

		// The null check guards the single tag; a match is exact and case-sensitive.
		if (m_Effect.m_Tag != null && m_Effect.m_Tag.Equals(tag))
		{
			return true;
		}

		if (m_Effect.m_Tags != null)
		{
			for (int i = 0; i < m_Effect.m_Tags.Length; i++)
			{
				if (m_Effect.m_Tags[i].Equals(tag))
				{
					return true;
				}
			}
		}

		return false;
	}
}
