/*
 * Supplies a player count from an inspector field and lists Player-tagged scene objects,
 * optionally only those of one faction.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestEnergonQuestManager : MonoBehaviour {

	public EnergonQuestDifficulty difficulty;
	public int simulatedPlayers = 1;

	void Start () {
	}
	
	void Update () {
	}

	public int GetNumPlayers()
	{
		// Returns the configured value, not a count of tagged objects.
		return simulatedPlayers;
	}
	
	public List<GameObject> GetPlayers()
	{
		return GetPlayers(GameplayFactionId.NO_FACTION);
	}

	public List<GameObject> GetPlayers(GameplayFactionId faction = GameplayFactionId.NO_FACTION)
	{
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		List<GameObject> playerList = new List<GameObject>(players);

		// With a faction given, objects lacking a FactionComponent are dropped; NO_FACTION returns
		// every tagged object.
		if(faction != GameplayFactionId.NO_FACTION) {
			return playerList.FindAll(delegate(GameObject player) { 
				FactionComponent comp = player.GetComponent<FactionComponent>();
				return comp ? comp.faction == faction : false;
			});
		}
		return playerList;
	}
}
