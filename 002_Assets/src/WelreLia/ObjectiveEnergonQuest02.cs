/*
 * Names the second energon quest's spawns, waves, generator states and objective steps as numbered
 * constants. Only four members carry explicit values, and each other member is one more than the
 * one before. A member added inside a run therefore shifts the values of all members up to the
 * next explicit one. The explicit restarts leave gaps between the runs.
 */
namespace WelreLia
{
	public enum ObjectiveEnergonQuest02
	{
		EnergonQuest02_1_Village_SpawnEnemies = 813432833,
		/// <summary>
		/// The values jump from 813432833 to 813432840, so 813432834 to 813432839 have no member.
		/// </summary>
		EnergonQuest02_2_GhostTown_Objective = 813432840,
		EnergonQuest02_3_Canyon_Spawns_01,
		EnergonQuest02_4_MilitaryBase_ObjectiveBegin,
		EnergonQuest02_4_MilitaryBase_Wave01a,
		EnergonQuest02_4_MilitaryBase_Wave01b,
		EnergonQuest02_4_MilitaryBase_Wave01c,
		EnergonQuest02_4_MilitaryBase_Wave01d,
		EnergonQuest02_4_MilitaryBase_Wave01_SubBoss,
		EnergonQuest02_4_MilitaryBase_Objective,
		EnergonQuest02_5_Airfield_ObjectiveBegin,
		EnergonQuest02_5_Airfield_Wave01a,
		EnergonQuest02_5_Airfield_Wave01b,
		EnergonQuest02_5_Airfield_Wave01c,
		EnergonQuest02_5_Airfield_Wave01d,
		EnergonQuest02_5_Airfield_ObjectiveComplete,
		/// <summary>
		/// The count restarts at 813432856, after Airfield_ObjectiveComplete at 813432854, so
		/// 813432855 is skipped.
		/// </summary>
		EnergonQuest02_2_GhostTown_ObjectiveBegin = 813432856,
		EnergonQuest02_2_GhostTown_MiningSite1_Wave1,
		EnergonQuest02_4_Generator01_Health,
		EnergonQuest02_4_Generator02_Health,
		EnergonQuest02_4_Generator03_Health,
		EnergonQuest02_3_Canyon_Spawns_03,
		EnergonQuest02_4_MilitaryBase_BossCounter,
		/// <summary>
		/// Each generator's eight waves form one unbroken run: Generator3 from 813432863 to
		/// 813432870, then Generator2 up to 813432878 and Generator1 up to 813432886. WaveN equals
		/// Wave1 plus n minus one only while these runs stay unbroken.
		/// </summary>
		EnergonQuest02_4_MilitaryBase_Generator3_Wave1,
		EnergonQuest02_4_MilitaryBase_Generator3_Wave2,
		EnergonQuest02_4_MilitaryBase_Generator3_Wave3,
		EnergonQuest02_4_MilitaryBase_Generator3_Wave4,
		EnergonQuest02_4_MilitaryBase_Generator3_Wave5,
		EnergonQuest02_4_MilitaryBase_Generator3_Wave6,
		EnergonQuest02_4_MilitaryBase_Generator3_Wave7,
		EnergonQuest02_4_MilitaryBase_Generator3_Wave8,
		EnergonQuest02_4_MilitaryBase_Generator2_Wave1,
		EnergonQuest02_4_MilitaryBase_Generator2_Wave2,
		EnergonQuest02_4_MilitaryBase_Generator2_Wave3,
		EnergonQuest02_4_MilitaryBase_Generator2_Wave4,
		EnergonQuest02_4_MilitaryBase_Generator2_Wave5,
		EnergonQuest02_4_MilitaryBase_Generator2_Wave6,
		EnergonQuest02_4_MilitaryBase_Generator2_Wave7,
		EnergonQuest02_4_MilitaryBase_Generator2_Wave8,
		EnergonQuest02_4_MilitaryBase_Generator1_Wave1,
		EnergonQuest02_4_MilitaryBase_Generator1_Wave2,
		EnergonQuest02_4_MilitaryBase_Generator1_Wave3,
		EnergonQuest02_4_MilitaryBase_Generator1_Wave4,
		EnergonQuest02_4_MilitaryBase_Generator1_Wave5,
		EnergonQuest02_4_MilitaryBase_Generator1_Wave6,
		EnergonQuest02_4_MilitaryBase_Generator1_Wave7,
		EnergonQuest02_4_MilitaryBase_Generator1_Wave8,
		EnergonQuest02_4_MilitaryBase_ObjectiveComplete,
		/// <summary>
		/// The count restarts at 813432889 and skips 813432888. MiningSite1_Wave1 is not in this
		/// run, because it took 813432857 earlier.
		/// </summary>
		EnergonQuest02_2_GhostTown_MiningSite2_Wave1 = 813432889,
		EnergonQuest02_2_GhostTown_MiningSite3_Wave1,
		EnergonQuest02_2_GhostTown_MiningSite4_Wave1,
		/// <summary>
		/// Waves 2 to 4 are grouped by site, while wave 1 of sites 2 to 4 sits just above, so the
		/// waves of one site are not contiguous.
		/// </summary>
		EnergonQuest02_2_GhostTown_MiningSite1_Wave2,
		EnergonQuest02_2_GhostTown_MiningSite1_Wave3,
		EnergonQuest02_2_GhostTown_MiningSite1_Wave4,
		EnergonQuest02_2_GhostTown_MiningSite2_Wave2,
		EnergonQuest02_2_GhostTown_MiningSite2_Wave3,
		EnergonQuest02_2_GhostTown_MiningSite2_Wave4,
		EnergonQuest02_2_GhostTown_MiningSite3_Wave2,
		EnergonQuest02_2_GhostTown_MiningSite3_Wave3,
		EnergonQuest02_2_GhostTown_MiningSite3_Wave4,
		EnergonQuest02_2_GhostTown_MiningSite4_Wave2,
		EnergonQuest02_2_GhostTown_MiningSite4_Wave3,
		EnergonQuest02_2_GhostTown_MiningSite4_Wave4,
		EnergonQuest02_2_GhostTown_MiningSite1,
		EnergonQuest02_2_GhostTown_MiningSite2,
		EnergonQuest02_2_GhostTown_MiningSite3,
		EnergonQuest02_2_GhostTown_MiningSite4,
		EnergonQuest02_4_Generator01_Dead,
		EnergonQuest02_4_Generator02_Dead,
		EnergonQuest02_4_Generator03_Dead,
		EnergonQuest02_5_Quarry_SpawnBoss,
		EnergonQuest02_0_StartMusic,
		EnergonQuest02_2_GhostTown_ObjectiveBegin_01,
		EnergonQuest02_3_Canyon_WayPoint_01,
		EnergonQuest02_3_Canyon_WayPoint_02,
		EnergonQuest02_3_Canyon_Spawns_02,
		EnergonQuest02_3_Canyon_Disable_Spawns,
		EnergonQuest02_3_Canyon_Spawns_04,
		/// <summary>
		/// The list ends at 813432919, the 31st member after the restart at 813432889.
		/// </summary>
		EnergonQuest02_1_Village_SpawnEnemies_01
	}
}
