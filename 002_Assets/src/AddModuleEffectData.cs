using System.Collections.Generic;
using Fabric;
using UnityEngine;

/// <summary>
/// Damage source data; the impact position is used only when m_UseImpactPosition is set.
/// </summary>
public class AddModuleEffectData     // DamageSource
{
	public int m_WeaponIndex;
	
	// used for impact effects only, not damage source offset calculation
	public Vector3 m_ImpactPosition;
	
	// used to get source position and forward direction IF there's
	// no valid target position
	public uLink.NetworkViewID m_SourceNetworkViewID;

	public WelreLia.Bot m_BotID;
	
	public List<Vector3> m_AreaPositions;
	public float m_CriticalMultiplier;
	
	public float m_ChargeFactor;
	public int m_ModuleUid;
	
	public bool m_SpecialAttack;
	public int m_SpecialIndex;

	/// <summary>
	/// Seed so every machine draws the same random results for this hit.
	/// </summary>
	public int m_RandomSeed;
	public bool m_UseImpactPosition;
};
