/// <summary>Where users without a bot of their own are put.</summary>
public static class UserHelpers
{
	/// <summary>
	/// A spectator starts at a spawn location of the level (one belonging to no faction when there
	/// is one); null when the level has no spawn point.
	/// </summary>
	public static SpawnTransform GetSpawnLocationSpectator()
	{
		return PlayerSpawnManagerClient.GetSpawnLocationSinglePlayer(Faction.UNKNOWN);
	}
}
