/*
 * Tracks the state of lane defence structures and of each faction's HQ for a game mode. Each
 * GameModeObjectStatus wraps the BlueprintTrigger on one blueprint object and reads the state of
 * whatever that blueprint has built: shield, combat, health and whether it is empty.
 * GameModeDefenceStatus holds three lane lists that these statuses add themselves to. Its HQ
 * queries are passed on to the GameModeRuleInventory rule, and each has a fixed fallback when that
 * rule is missing.
 */
using System.Collections.Generic;
using UnityEngine;
using Logger = Logging.Logger;

[System.Serializable]
public class GameModeObjectStatus
{
	/// <summary>
	/// The constructor links both ways: the blueprint gets a back-reference to this status, and
	/// this status is appended to the lane list it was given. Constructing a status twice for the
	/// same blueprint therefore adds two entries to the row, and the blueprint keeps only the later
	/// status.
	/// </summary>
	public GameModeObjectStatus(GameObject a_BlueprintObject, List<GameModeObjectStatus> a_Row)
	{
		m_blueprint = a_BlueprintObject.GetComponent<BlueprintTrigger>();
		m_blueprint.m_status = this;
		m_row = a_Row;
		m_row.Add(this);
	}

	public List<GameModeObjectStatus> GetRow()
	{
		return m_row;
	}

	public bool CanUse(Faction playerfaction)
	{
        if (m_blueprint == null)
        {
			Logger.Error(GameLog.GAME_MODE, "No Blueprint: " + this);
            return false;
        }
        return m_blueprint.CanUse(playerfaction);
	}

	public BlueprintTrigger GetBlueprint()
	{
		return m_blueprint;
	}

	/// <summary>
	/// Returns false when there is no blueprint or nothing has been built from it yet.
	/// </summary>
	public bool IsShieldUp()
	{
		GameObject go = m_blueprint != null ? m_blueprint.GetBuiltObject() : null;
		return go ? go.GetComponent<DefenseShieldComponent>().IsShieldUp() : false;
	} 

	public Faction GetFaction()
	{
		return m_blueprint != null ? m_blueprint.GetBuildFaction() : Faction.UNKNOWN;
	}

	public bool IsBuilding()
	{
		return m_blueprint != null ? m_blueprint.IsBuilding() : false;
	}

	/// <summary>
	/// m_underAttack caches the last value read from InCombatComponent. If the built object is
	/// later gone, or has no combat component, the previous answer is returned instead of false.
	/// </summary>
	public bool IsUnderAttack()
	{
		GameObject go = m_blueprint != null ? m_blueprint.GetBuiltObject() : null;
        if(go)
        {
            InCombatComponent combat = go.GetComponent<InCombatComponent>();
            if(combat)
            {
                m_underAttack = combat.InCombat;
            }
        }
		return m_underAttack;
	}

	/// <summary>
	/// Converts normalised health to a percentage, so 0.42 becomes 42. It returns 0 when the
	/// blueprint, the built object or its HealthComponent is missing.
	/// </summary>
	public float GetHealthPercent()
	{
		if (!m_blueprint)
		{
			Logger.Error(GameLog.GAME_MODE, "Missing Blueprint on: " + this);
			return 0.0f;
		}

		GameObject go = m_blueprint.GetBuiltObject();
		if (go)
		{
			HealthComponent health = go.GetComponent<HealthComponent>();
			if (health)
			{
				return health.GetNormalisedHealthValue()*100.0f;
			}
		}

		return 0.0f;
	}

	/// <summary>
	/// A slot counts as empty only when nothing is built and no build is in progress, so a
	/// structure that is under construction is not empty.
	/// </summary>
	public bool IsEmpty()
	{
		GameObject go = m_blueprint != null ? m_blueprint.GetBuiltObject() : null;
		return (go == null && !IsBuilding());
	}

	private bool					m_underAttack;
	private BlueprintTrigger		m_blueprint;
	private List<GameModeObjectStatus>	m_row;
}

[System.Serializable]
public class GameModeDefenceStatus
{
	/// <summary>
	/// Each HQ query below logs an error and returns a default when the inventory rule is not
	/// registered.
	/// </summary>
	public bool IsHQUnderAttack(Faction a_Faction)
	{
		GameModeRuleInventory rule_inventory = GameModeManager.GetRule<GameModeRuleInventory>();
		if(rule_inventory)
		{
			return rule_inventory.IsHQUnderAttack(a_Faction);
		}
		Logger.Error(GameLog.GAME_MODE, "Failed to get if the " + a_Faction + " is under attack");
		return false;
	}

	public float GetFactionBaseHealth(Faction a_Faction)
	{
		GameModeRuleInventory rule_inventory = GameModeManager.GetRule<GameModeRuleInventory>();
		if(rule_inventory)
		{
			return rule_inventory.GetHQHealth(a_Faction);
		}
		Logger.Error(GameLog.GAME_MODE, "Failed to get the health of " + a_Faction + " base");
		// When the inventory rule is missing, the HQ is reported at full health, 100, rather than
		// 0.
		return 100.0f;
	}

	public bool DoesHQHaveShield(Faction a_Faction)
	{
		GameModeRuleInventory rule_inventory = GameModeManager.GetRule<GameModeRuleInventory>();
		if(rule_inventory)
		{
			return rule_inventory.DoesHQHaveShield(a_Faction);
		}
		Logger.Error(GameLog.GAME_MODE, "Failed to get if the " + a_Faction + " HQ Has a shield");
		return false;
	}

	/// <summary>
	/// These are filled by the GameModeObjectStatus constructor, which adds each status to the row
	/// it is given.
	/// </summary>
	public List<GameModeObjectStatus>	m_topLaneStatuses = new List<GameModeObjectStatus>();
	public List<GameModeObjectStatus>	m_centreLaneStatuses = new List<GameModeObjectStatus>();
	public List<GameModeObjectStatus>	m_bottomLaneStatuses = new List<GameModeObjectStatus>();
}
