using System.Collections.Generic;
using UnityEngine;
using WelreLia;

/*
 * This is for scripts that are controlled by the host, particularly
 * while the player is in the hangar and the client isn't know about.
 * (CampaignObjectiveProvider isn't set up for objective listeners)
 */
public class LogicSendObjectiveToClient : uLink.MonoBehaviour
{
	[System.Serializable]
	public class Objective
	{
		[global::Objective]
		public int objective;
	}

	public List<Objective> objectivesToSend;
	
	/// <summary>
	/// Lets the host push objective values to clients that have no listeners set up.
	/// </summary>
	[RPC]
	void OnObjective(int objective, int objectiveValue)
	{
		Objectives.SetObjective(objective, objectiveValue);
	}
}
