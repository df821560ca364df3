using System.Collections.Generic;

/// <summary>
/// The spawn points of the loaded level: each PlayerSpawnPoint adds itself once the game mode has
/// given it a faction, and takes itself off when disabled.
/// </summary>
public class PlayerSpawnManagerBase
{
	protected static readonly List<PlayerSpawnPoint> s_SpawnPoints = new List<PlayerSpawnPoint>();

	public static IList<PlayerSpawnPoint> SpawnPoints
	{
		get { return s_SpawnPoints.AsReadOnly(); }
	}

	public static void AddSpawnPoint(PlayerSpawnPoint spawnPoint)
	{
		if (spawnPoint != null && !s_SpawnPoints.Contains(spawnPoint))
		{
			s_SpawnPoints.Add(spawnPoint);
		}
	}

	public static void RemoveSpawnPoint(PlayerSpawnPoint spawnPoint)
	{
		s_SpawnPoints.Remove(spawnPoint);
	}
}
