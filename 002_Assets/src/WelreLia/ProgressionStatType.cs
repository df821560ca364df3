/*
 * Three stat categories numbered consecutively; explicit values keep stored integers stable.
 */
using UnityEngine;

namespace WelreLia
{
	public enum ProgressionStatType : int
	{
		StatsAccount = 821166081,
		StatsCommander = 821166082,
		StatsBot = 821166083
	}
}
