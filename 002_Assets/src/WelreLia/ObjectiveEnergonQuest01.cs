/*
 * Names the first energon quest's triggers, waves, waypoints, checkpoints and objective steps as
 * numbered constants. The first member is explicit and each later member is one more than the one
 * before, except where four explicit values restart the count and leave gaps. Inserting a member
 * inside a run renumbers every later member up to the next explicit value, while the explicit
 * values keep the later blocks in place.
 */
namespace WelreLia
{
	public enum ObjectiveEnergonQuest01
	{
		EnergonQuest_01_Area01_Trigger_Initial_Spawns = 813170689,
		EnergonQuest_01_Area01_Trigger_Outpost_Spawns,
		EnergonQuest_01_Area01_Trigger_Outpost_Reinforcements_01,
		EnergonQuest_01_Area01_Trigger_Road_Spawns_01,
		/// <summary>
		/// The count restarts at 813170695, which leaves 813170693 and 813170694 unused; the four
		/// members above take 813170689 to 813170692.
		/// </summary>
		EnergonQuest_01_Area01_Trigger_Village_Initial_Spawns01 = 813170695,
		EnergonQuest_01_Area01_Trigger_Mine_Energon,
		EnergonQuest_01_Area01_Trigger_Wave_01,
		EnergonQuest_01_Area01_Trigger_Wave_02,
		EnergonQuest_01_Area01_Trigger_Wave_03,
		EnergonQuest_01_Area01_Despawn,
		EnergonQuest_01_Area02_Road_Ambush,
		/// <summary>
		/// The count restarts at 813170703, after Area01_Despawn at 813170700 and
		/// Area02_Road_Ambush at 813170701, so 813170702 is skipped.
		/// </summary>
		EnergonQuest_01_Area02_Wave_01a = 813170703,
		EnergonQuest_01_Area02_Wave_02a,
		EnergonQuest_01_Area02_Wave_03a,
		EnergonQuest_01_Area03_Road_Ambush_01,
		EnergonQuest_01_Area03_Road_Ambush_02,
		EnergonQuest_01_Area03_Wave_01a,
		EnergonQuest_01_Area03_Wave_01b,
		EnergonQuest_01_Area03_Wave_01c,
		EnergonQuest_01_Area04_Road_Ambush_01,
		EnergonQuest_01_Area04_Boss_Trigger,
		EnergonQuest_01_Area02_Despawn,
		EnergonQuest_01_Area03_Despawn,
		EnergonQuest_01_Area04_Despawn,
		EnergonQuest_01_Area01_MiningDone_ObjectiveComplete,
		EnergonQuest_01_Area02_MiniBossKilled_ObjectiveComplete,
		EnergonQuest_01_Area03_GeneratorsDestroyed_ObjectiveComplete,
		EnergonQuest_01_Area02_Spawn_MiniBoss,
		/// <summary>
		/// This skips 813170720; Area02_Spawn_MiniBoss, the member just above, ends the previous
		/// run at 813170719.
		/// </summary>
		EnergonQuest_01_Area03_GeneratorA_Destroyed = 813170721,
		EnergonQuest_01_Area03_GeneratorB_Destroyed,
		EnergonQuest_01_Area04_BossDead,
		EnergonQuest_01_Waypoint_01A,
		EnergonQuest_01_Waypoint_02A,
		EnergonQuest_01_Waypoint_03A,
		EnergonQuest_01_Waypoint_04A,
		EnergonQuest_01_Waypoint_05A,
		EnergonQuest_01_Waypoint_06A,
		/// <summary>
		/// Checkpoints run from 813170730 to 813170733, directly after the six A waypoints at
		/// 813170724 to 813170729.
		/// </summary>
		EnergonQuest_01_Checkpoint_01,
		EnergonQuest_01_Checkpoint_02,
		EnergonQuest_01_Checkpoint_03,
		EnergonQuest_01_Checkpoint_04,
		/// <summary>
		/// The count restarts at 813170735 and skips 813170734. This last run holds 48 members and
		/// ends with Area_01_Scan_For_Miningsite at 813170782.
		/// </summary>
		EnergonQuest_01_Area04_GiveRewards = 813170735,
		EnergonQuest_01_Area02_Initial_Spawn_01,
		EnergonQuest_01_Area03_Destroy_Generators,
		EnergonQuest_01_Area03_LumberMill_Initial_Spawn_01,
		EnergonQuest_01_Area03_LumberMill_Initial_Spawn_02,
		EnergonQuest_01_Area01_Trigger_Outpost_Reinforcements_02,
		EnergonQuest_01_Area01_Trigger_Outpost_Reinforcements_03,
		EnergonQuest_01_Area01_Trigger_Wave_04,
		EnergonQuest_01_Area01_Trigger_Wave_05,
		EnergonQuest_01_Area01_Trigger_Wave_06,
		EnergonQuest_01_Area03_Wave_02a,
		EnergonQuest_01_Area03_Wave_02b,
		EnergonQuest_01_Area03_Wave_02c,
		EnergonQuest_01_Area03_Wave_03a,
		EnergonQuest_01_Area01_ObjectiveTrigger,
		EnergonQuest_01_Area02_Wave_01b,
		EnergonQuest_01_Area02_Wave_01c,
		EnergonQuest_01_Area02_Wave_02b,
		EnergonQuest_01_Area02_Wave_02c,
		EnergonQuest_01_Area02_Wave_02d,
		EnergonQuest_01_Area02_Wave_03b,
		EnergonQuest_01_Area02_Wave_03c,
		EnergonQuest_01_Area02_Wave_03d,
		EnergonQuest_01_Area02_Wave_03e,
		EnergonQuest_01_Area03_Wave_03b,
		EnergonQuest_01_Area03_Wave_03c,
		/// <summary>
		/// Waypoint_02B takes 813170761, well apart from Waypoint_02A at 813170725, so the values
		/// for one waypoint group are not contiguous.
		/// </summary>
		EnergonQuest_01_Waypoint_02B,
		EnergonQuest_01_Waypoint_02C,
		EnergonQuest_01_Waypoint_03B,
		EnergonQuest_01_Waypoint_03C,
		EnergonQuest_01_Waypoint_04B,
		EnergonQuest_01_Waypoint_04C,
		EnergonQuest_01_Waypoint_05B,
		EnergonQuest_01_Waypoint_05C,
		EnergonQuest_01_Area04_Guard_Hulk_01,
		EnergonQuest_01_Area04_Guard_Hulk_02,
		EnergonQuest_01_Area04_Guard_Hulk_03,
		EnergonQuest_01_Area03_Wave_01_Hulks,
		EnergonQuest_01_Area03_Wave_02_Hulks,
		EnergonQuest_01_Area03_Wave_03_Hulks,
		EnergonQuest_01_Area03_GeneratorA_Damaged,
		EnergonQuest_01_Area03_GeneratorB_Damaged,
		EnergonQuest_01_StartLevel,
		EnergonQuest_01_StartLevel_Decep,
		EnergonQuest_01_StartLevel_Auto,
		EnergonQuest_01_Area03_GeneratorC_Destroyed,
		EnergonQuest_01_Area03_GeneratorC_Damaged,
		EnergonQuest_01_Area_01_Scan_For_Miningsite
	}
}
