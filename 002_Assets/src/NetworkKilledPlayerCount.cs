/*
 * Holds two public counters, times killed and deaths from a player, which are raised one at a time
 * by the Increment methods and read back through the getters.
 */
using UnityEngine;

public class NetworkKilledPlayerCount : MonoBehaviour
{
	public int timesKilled;
	public int deathsFromPlayer;

	public int GetTimesKilled()
	{
		return timesKilled;
	}

	public int GetDeathsFromPlayer()
	{
		return deathsFromPlayer;
	}

	public void IncrementTimesKilled()
	{
		timesKilled++;
	}

	public void IncrementDeathsFromPlayer()
	{
		deathsFromPlayer++;
	}

	// Use this for initialization
	void Start () {
	
	}
}
