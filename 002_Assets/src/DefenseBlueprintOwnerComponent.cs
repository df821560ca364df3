/*
 * Holds inspector-assigned blueprint triggers and logs an error at Awake if none are set; its
 * AllowBuilding and DisallowBuilding message handlers take no action.
 */
using System.Collections.Generic;
using UnityEngine;

public class DefenseBlueprintOwnerComponent : MonoBehaviour
{
	public List<BlueprintTrigger> m_blueprints = new List<BlueprintTrigger>();


	void Awake()
	{
		if (m_blueprints.Count == 0)
		{
			Logging.Logger.Error(GameLog.GAME_COMPONENTS, "No Blueprints", this);
		}
	}


	void AllowBuilding(Faction pFaction)
	{
	}

	void DisallowBuilding(Faction pFaction)
	{
	}
}
