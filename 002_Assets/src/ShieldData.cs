using UnityEngine;

[System.Serializable]
public class ShieldData : ScriptableObject
{	
	[ItemUID]
	public int m_uid;
	public ModuleData m_Module;
	public AbilityCategory m_AbilityCategory;
	public float m_ActiveDuration = 1.5f;
	public float m_CooldownDuration = 0.5f;
	public float m_RechargeDuration = 6.0f;
	public float m_ShieldTickRate = 0.25f; // how often does it reduce? (eg every X seconds)
	public float m_ShieldTickAmount = 2.25f; // how much does it reduce each tick?

	public float EnergonCostForOneSecond()
	{		
		// Ticks per second; a tick rate of zero gives infinity rather than an exception, since
		// this is float division.
		float ret = 1.0f / m_ShieldTickRate;
		// With the defaults, 1 / 0.25 = 4 ticks times 2.25 gives 9 per second.
		ret *= m_ShieldTickAmount;
		return ret;
	}
}
