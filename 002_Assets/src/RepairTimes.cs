/*
 * Static lookup tables for repair costs, keyed by bot level or power core rarity. Each getter
 * clamps its input into the table's index range before reading, so out-of-range levels or rarities
 * return the nearest end entry and never throw.
 */
using UnityEngine;

[System.Serializable]
public class RepairTimes : MonoBehaviour 
{
	/// <summary>
	/// Fixed rate used with the repair times; being const, it is compiled into every caller.
	/// </summary>
	public const float m_EnergonRepairCostPerSecond = 0.5f;
	
	/// <summary>
	/// Indexed by zero-based bot level 0 to 49; the values rise in steps, for example level 12
	/// reads 600.
	/// </summary>
	public static int[] m_BotRepairTimes = { 90, 90, 90, 90, 300, 300, 300, 300, 300, 300, 600, 600, 600, 600, 600, 600, 600, 600, 600, 600, 900, 900, 900, 900, 900, 900, 900, 900, 900, 900, 1200, 1200,	
		1200, 1200, 1200, 1200, 1200, 1200, 1200, 1200, 1200, 1200, 1200, 1200, 1200, 1200, 1200, 1200, 1200, 1200, };
	public static int[] m_PowerCoreRepairTimes = { 1200, 1575, 2700, 4575, 7200 };

	// repair packs
	public static int[] m_BotRepairPacks = { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4 };
	public static int[] m_PowerCoreRepairPacks = { 4, 5, 6, 7, 8 };

	public static int GetBotRepairTime(int a_Level)
	{
		// Level -3 reads entry 0, level 70 reads entry 49.
		a_Level = Mathf.Clamp(a_Level, 0, 49);
		return m_BotRepairTimes[a_Level];
	}

	public static int GetPowerCoreSlotRepairTime(int a_powerCoreRarity)
	{		
		// Rarity is one-based: rarity 3 becomes index 2 and gives 2700 here and 6 packs in
		// GetPowerCoreSlotRepairPacks. Rarity 0 or less reads the first entry, and rarity above 5
		// reads the last.
		a_powerCoreRarity = Mathf.Clamp(a_powerCoreRarity - 1, 0, 4);
		return m_PowerCoreRepairTimes[a_powerCoreRarity];
	}

	public static int GetBotRepairPacks(int a_Level)
	{
		a_Level = Mathf.Clamp(a_Level, 0, 49);
		return m_BotRepairPacks[a_Level];
	}

	public static int GetPowerCoreSlotRepairPacks(int a_powerCoreRarity)
	{		
		a_powerCoreRarity = Mathf.Clamp(a_powerCoreRarity - 1, 0, 4);
		return m_PowerCoreRepairPacks[a_powerCoreRarity];
	}

	public static int GetRevivePackUID(int a_Level)
	{
		// Moves the zero-based level to 1 to 50 before the band checks: a_Level 12 becomes 13 and
		// falls in the up-to-14 band.
		a_Level = Mathf.Clamp(a_Level+1, 1, 50);
		
		if(a_Level <= 4) return 807272478;
		if(a_Level <= 10) return 807272479;
		if(a_Level <= 14) return 807272480;
		if(a_Level <= 20) return 807272481;
		if(a_Level <= 24) return 807272482;
		if(a_Level <= 30) return 807272483;
		if(a_Level <= 34) return 807272484;
		if(a_Level <= 49) return 807272485;
		
		// Reached only when the shifted level is 50, that is, a_Level 49 or higher.
		return 807272486;
	}
}
