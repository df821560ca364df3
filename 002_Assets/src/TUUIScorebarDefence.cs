using Logging;
using UnityEngine;

/////////////////////////
//
//  Desc:   Script to manage a instance of defence in defence v1
//
//////////////////////////
public class TUUIScorebarDefence : MonoBehaviour 
{	
	public GameObject targetA;																//the UI prefab used for the "topLane", the first most autobot side target
	public GameObject targetB;																//the UI prefab used for the "centreLane", the middle target
	public GameObject targetC;																//the UI prefab used for the "bottomLane", the most decepticon side target
	/// <summary>
	/// Lanes 1 and 3 swap for Decepticons so the player's side stays first; lane 2 is shared.
	/// </summary>
	public int lane;																//index on parent defence UI conmponent used to sort lanes

	public Color autobotColor;
	public Color decepticonColor;
	public Color neutralColor;

	private TUUIScorebarDefenceTarget[] targetComponents;

	/// <summary>
	/// Always three slots, matching targets A, B and C.
	/// </summary>
	public TUUIScorebarDefence()
	{
		//create the array for the targets
		targetComponents = new TUUIScorebarDefenceTarget[3];
	}

	// Use this for initialization
	void Start()
	{
		Faction factionForLevel = IGameUI.GetFactionClient(null);

		// Decepticons get the targets in reverse, so slot 0 is always the one nearest their side.
		if (factionForLevel == Faction.AUTOBOT)
		{
			targetComponents[0] = targetA.GetComponent<TUUIScorebarDefenceTarget>();
			targetComponents[1] = targetB.GetComponent<TUUIScorebarDefenceTarget>();
			targetComponents[2] = targetC.GetComponent<TUUIScorebarDefenceTarget>();
		}
		else if (factionForLevel == Faction.DECEPTICON)
		{
			targetComponents[0] = targetC.GetComponent<TUUIScorebarDefenceTarget>();
			targetComponents[1] = targetB.GetComponent<TUUIScorebarDefenceTarget>();
			targetComponents[2] = targetA.GetComponent<TUUIScorebarDefenceTarget>();
		}
		else
		{
			// With no faction the slots stay null and updates will fail on them.
			Logger.Error(UILog.HUD, "No valid faction for this player, so cannot setup correct TUUIScorebarDefenceTarget list");
		}
	}

	void UpdateLane1(GameModeDefenceStatus states)
	{
		int targetID = 0;
		// A lane with more than three statuses would overrun the three slots.
		foreach (GameModeObjectStatus objectStatus in states.m_topLaneStatuses)
		{
			targetComponents[targetID].objectStatus = objectStatus;

			targetID++;
		}
	}

	void UpdateLane2(GameModeDefenceStatus states)
	{
		int targetID = 0;
		foreach (GameModeObjectStatus objectStatus in states.m_centreLaneStatuses)
		{
			targetComponents[targetID].objectStatus = objectStatus;
			targetID++;
		}
	}

	void UpdateLane3(GameModeDefenceStatus states)
	{
		int targetID = 0;
		foreach (GameModeObjectStatus objectStatus in states.m_bottomLaneStatuses)
		{
			targetComponents[targetID].objectStatus = objectStatus;
			targetID++;
		}
	}

	void Update()
	{
		Faction factionForLevel = IGameUI.GetFactionClient(null);
		GameModeDefenceStatus states = IGameUI.GetDefenceMapStatus();
		if(lane==1)
		{
			if (factionForLevel == Faction.AUTOBOT)
			{
				UpdateLane1(states);
			}
			else if (factionForLevel == Faction.DECEPTICON)
			{
				UpdateLane3(states);
			}
		}
		else if(lane==2)
		{
			UpdateLane2(states);
		}
		else if(lane==3)
		{
			if (factionForLevel == Faction.AUTOBOT)
			{
				UpdateLane3(states);
			}
			else if (factionForLevel == Faction.DECEPTICON)
			{
				UpdateLane1(states);
			}
		}
	}
}
