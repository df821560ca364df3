/*
 * Merges module entries into a weapon entry's module array, matching by module id and appending a
 * new entry when none matches.
 */
using System;

public static class ModuleStatsExtensions
{
	/// <summary>
	/// GetModule with create true may replace weaponStats.m_ModuleStats with a larger array. The
	/// entry is therefore found or added first, and the proficiency is summed into it afterwards.
	/// </summary>
	public static void Aggregate(this ModuleStats stats, ref WeaponStats weaponStats)
	{
		ModuleStats module = ModuleStatsExtensions.GetModule(stats.m_Uid, ref weaponStats.m_ModuleStats, true);
		if (module != null)
		{
			module.Aggregate(stats);
		}
	}
	/// <summary>
	/// Only the proficiency totals are combined; the id of the receiving entry is kept.
	/// </summary>
	public static void Aggregate(this ModuleStats stats, ModuleStats other)
	{
		stats.m_WeaponProficiencyStats.Aggregate(other.m_WeaponProficiencyStats);
	}
	public static ModuleStats GetModule(WelreLia.BotModuleId moduleId, ref ModuleStats[] modules, bool create)
	{
		if (modules != null)
		{
			for (int i = 0; i < modules.Length; i++)
			{
				if (modules[i].m_Uid == moduleId)
				{
					return modules[i];
				}
			}
		}
		if (create)
		{
			int num = (modules != null) ? modules.Length : 0;
			Array.Resize<ModuleStats>(ref modules, num + 1);
			modules[num] = new ModuleStats
			{
				m_Uid = moduleId
			};
			return modules[num];
		}
		return null;
	}
}
