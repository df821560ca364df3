/*
 * Folds a weapon's module entries into a dictionary keyed by weapon and module id, and finds or
 * appends weapon entries by id.
 */
using System;
using System.Collections.Generic;

public static class WeaponStatsExtensions
{
	/// <summary>
	/// The same weapon and module pair coming from different bots or modes lands in one entry. That
	/// entry is created empty the first time the pair is seen and summed into afterwards.
	/// </summary>
	public static void Aggregate(this WeaponStats stats, Dictionary<WeaponModuleKey, WeaponProficiencyStats> proficiencies)
	{
		if (stats.m_ModuleStats != null)
		{
			for (int i = 0; i < stats.m_ModuleStats.Length; i++)
			{
				WeaponModuleKey key = new WeaponModuleKey(stats.m_Uid, stats.m_ModuleStats[i].m_Uid);
				WeaponProficiencyStats weaponProficiencyStats;
				if (!proficiencies.TryGetValue(key, out weaponProficiencyStats))
				{
					// The assignment inside Add keeps the new object in the local, so the
					// Aggregate call below fills the stored entry.
					proficiencies.Add(key, weaponProficiencyStats = new WeaponProficiencyStats());
				}
				weaponProficiencyStats.Aggregate(stats.m_ModuleStats[i].m_WeaponProficiencyStats);
			}
		}
	}
	/// <summary>
	/// Searches linearly by weapon id. With create true, a miss appends a new entry through
	/// Array.Resize, which is why the array is passed by ref.
	/// </summary>
	public static WeaponStats GetWeapon(WelreLia.WeaponId weaponId, ref WeaponStats[] weapons, bool create)
	{
		if (weapons != null)
		{
			for (int i = 0; i < weapons.Length; i++)
			{
				if (weapons[i].m_Uid == weaponId)
				{
					return weapons[i];
				}
			}
		}
		if (create)
		{
			int num = (weapons != null) ? weapons.Length : 0;
			Array.Resize<WeaponStats>(ref weapons, num + 1);
			weapons[num] = new WeaponStats
			{
				m_Uid = weaponId
			};
			return weapons[num];
		}
		return null;
	}
}
