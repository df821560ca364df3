using System.Collections.Generic;

/// <summary>The client's spawn points: where a single player game puts the local player.</summary>
public class PlayerSpawnManagerClient : PlayerSpawnManagerBase
{
	/// <summary>
	/// A random location of a random spawn point of the faction (of any spawn point when the
	/// faction has none); null when the level has no spawn point.
	/// </summary>
	public static SpawnTransform GetSpawnLocationSinglePlayer(Faction faction)
	{
		List<PlayerSpawnPoint> candidates = s_SpawnPoints.FindAll(p => p != null && p.faction == faction);
		if (candidates.Count == 0)
		{
			candidates = s_SpawnPoints.FindAll(p => p != null);
		}
		if (candidates.Count == 0)
		{
			return null;
		}
		PlayerSpawnPoint spawnPoint = candidates[UnityEngine.Random.Range(0, candidates.Count)];
		SpawnLocationComponent location = spawnPoint.GetSpawnLocationSinglePlayer();
		return new SpawnTransform
		{
			position = location.transform.position,
			rotation = location.transform.rotation,
			spawnInfo = spawnPoint.m_spawnInfo,
		};
	}
}
