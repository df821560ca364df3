/*
 * A trigger that keeps a list of NPC objects for each player object and filters module ids. Start
 * gathers an NPCSpawner from each spawn object. Starting an item adds an empty list for the
 * player, Reset clears that list, and finishing removes the player's entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Logging;

public class TutorialNpcTriggerComponent : TutorialTriggerComponent
{
	internal Dictionary<GameObject, List<GameObject>> playerList = new Dictionary<GameObject, List<GameObject>>();
	internal List<NPCSpawner> npcSpawners = new List<NPCSpawner>();

	public WelreLia.Ability_Effects[] moduleUids;
	public GameObject[] spawnObjects;
	public int numNpcs;
		
	public override void Start()
	{
		base.Start();

		if(spawnObjects.Length == 0)
		{
			Logger.Error(GameLog.TUTORIAL, "No spawn objects supposed to TutorialNpcTriggerComponent", this);
			return;
		}

		foreach (GameObject spawnObject in spawnObjects)
		{
			NPCSpawner spawner = (NPCSpawner)spawnObject.GetComponent(typeof(NPCSpawner));
			npcSpawners.Add(spawner);
		}
	}

	public override void Reset(GameObject a, params object[] data)
	{
		base.Reset(a);

		List<GameObject> killedNpcs;
		if (playerList.TryGetValue(a, out killedNpcs))
		{
			killedNpcs.Clear();
		}
	}
	
	internal bool IsModuleUidValid(WelreLia.Ability_Effects moduleUid)
	{
		// An empty moduleUids array accepts every module; otherwise the id must equal one entry,
		// e.g. {A, B} accepts B but rejects C.
		if(moduleUids.Length == 0)
		{
			return true;
		}

		return Array.Exists(moduleUids, uid => uid == moduleUid);
	}

	public override void PlayerStartedItem(GameObject playerId, params object[] data)
	{
		// Only the first start adds a list, so a repeated start keeps the entries already
		// recorded.
		if (!playerList.ContainsKey(playerId))
		{
			playerList.Add(playerId, new List<GameObject>());
		}
		base.PlayerStartedItem(playerId);
	}

	public override void PlayerFinishedItem(GameObject playerId, params object[] data)
	{
		if (playerList.ContainsKey(playerId))
		{
			playerList.Remove(playerId);
		}
		base.PlayerFinishedItem(playerId);
	}
}
