/*
 * Names objective values for capture points, generators, flags, cannons and spawn waves. They are
 * numbered consecutively from 825491457 to 825491493, and only the first value is explicit.
 */
namespace WelreLia
{
	public enum ObjectiveTAS
	{
		CapturePointA_Captured_Autobot = 825491457,
		CapturePointA_Captured_Decepticon,
		CapturePointB_Captured_Autobot,
		CapturePointB_Captured_Decepticon,
		CapturePointC_Captured_Autobot,
		CapturePointC_Captured_Decepticon,
		/// <summary>
		/// Generator health members are grouped by faction, three per faction, unlike the capture
		/// points above, which alternate factions for each point.
		/// </summary>
		GeneratorA_Health_Autobot,
		GeneratorB_Health_Autobot,
		GeneratorC_Health_Autobot,
		GeneratorA_Health_Decepticon,
		GeneratorB_Health_Decepticon,
		GeneratorC_Health_Decepticon,
		Boss_ShowHealthHUD,
		FlagCaptured_Autobot,
		FlagCaptured_Decepticon,
		FlagTaken_Autobot,
		FlagTaken_Decepticon,
		CannonFire_Autobot,
		CannonStop_Autobot,
		CannonFire_Decepticon,
		CannonStop_Decepticon,
		Terrorcons_BossSpawn,
		Terrorcons_BossKilled,
		Terrorcons_BossSpawnDelay,
		Terrorcons_SpawnTerrorcons,
		Troopers_SpawnAutoTroopers,
		Troopers_SpawnVehicons,
		/// <summary>
		/// Farm areas take 825491484 to 825491489, three per faction.
		/// </summary>
		Terrorcons_Autobot_FarmArea01,
		Terrorcons_Autobot_FarmArea02,
		Terrorcons_Autobot_FarmArea03,
		Terrorcons_Decep_FarmArea01,
		Terrorcons_Decep_FarmArea02,
		Terrorcons_Decep_FarmArea03,
		Troopers_StopAutoTroopers,
		Troopers_StopVehicons,
		Troopers_ExtraAutoTroopers,
		Troopers_ExtraVehicons
	}
}
