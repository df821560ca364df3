/// <summary>
/// Per-NPC behaviour bit flags; PlayInitialAlertAnim is implicitly 2, and DefaultFlags, 3, combines
/// PlaySpawnAnim with PlayInitialAlertAnim.
/// </summary>
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum NPCBehaviourFlags
{
	PlaySpawnAnim = 1,
	PlayInitialAlertAnim,
	IgnoreTargetsInitially = 4,
	TrackTargetAfterDamaged = 8,
	DisableWandering = 0x10,
	MakeNPCTarget = 0x20,
	NoRadarMarker = 0x40,
	CriticalDamaged = 0x80,
	NoLootAndXp = 0x100,
	UseNavMeshReachableToFindThread = 0x200,
	DefaultFlags = 3,
}
