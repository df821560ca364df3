/*
 * Adds another proficiency set into this one field by field, except the kill streak, which keeps
 * the larger value: streaks of 3 and 5 give 5, not 8.
 */
using System;
using UnityEngine;

public static class WeaponProficiencyStatsExtensions
{
	public static void Aggregate(this WeaponProficiencyStats stats, WeaponProficiencyStats other)
	{
		stats.m_Kills += other.m_Kills;
		stats.m_Heals += other.m_Heals;
		stats.m_Deaths += other.m_Deaths;
		stats.m_Assists += other.m_Assists;
		stats.m_KillStreak = Math.Max(stats.m_KillStreak, other.m_KillStreak);
		stats.m_DamageScore += other.m_DamageScore;
		stats.m_HealingScore += other.m_HealingScore;
	}
}
