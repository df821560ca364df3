/*
 * Tracks limited lives per faction. Init sets each faction's maximum from the game mode, then the
 * SetAutobotLives and SetDecepticonLives RPCs record the current count and update objective
 * counters. The values named kills hold the counts those lives RPCs deliver.
 */
using UnityEngine;
using uLink;

public class GameModeRuleTickets : GameModeRule
{
    /// <summary>
    /// -1 until Init succeeds; Init leaves them at -1 when the mode has no limited lives.
    /// </summary>
    public int m_autobotKillsMax = -1;
    public int m_decepticonKillsMax = -1;
    public int m_autobotKills = -1;
    public int m_decepticonKills = -1;
    
    GameModeManager m_gameModeManager;
	IGameMode m_gameMode;

	public void Update ()
	{
		if(!m_gameModeManager.IsRunning)
		{
			return;
		}
	}

	public override void Init(GameModeManager gameModeManager, IGameMode gameMode)
	{
		m_gameModeManager = gameModeManager;
		m_gameMode = gameMode;

        // Returning here also skips resetting the counts, so they stay at -1.
        if (!m_gameMode.hasLimitedLives)
        {
            Logging.Logger.Error<GameLog>(GameLog.GAME_MODE, "Has limited lives if false but in GameModeRuleTickets!");
            return;
        }

        // The attacking faction gets the attacker lives and the other faction gets the defender
        // lives; otherwise both get the shared lives value.
        if (m_gameMode.isSpecificFactionAttacking)
        {
            if (m_gameMode.attackingFaction == Faction.AUTOBOT)
            {
                m_autobotKillsMax = m_gameMode.attackerLives;
				m_decepticonKillsMax = m_gameMode.defenderLives;
            }
            else
            {
				m_autobotKillsMax = m_gameMode.defenderLives;
				m_decepticonKillsMax = m_gameMode.attackerLives;
            }
        }
        else
        {
            m_autobotKillsMax = m_gameMode.lives;
            m_decepticonKillsMax = m_gameMode.lives;
        }

        m_autobotKills = 0;
        m_decepticonKills = 0;
        return;
	}

	public override void CleanUp()
	{
        // On the server only, removes RPCs under the names of this class's four setters so none
        // are left after the rule is cleaned up.
        if (uLink.Network.isServer)
		{
			uLink.Network.RemoveRPCsByName("SetAutobotLives");
			uLink.Network.RemoveRPCsByName("SetDecepticonLives");
			uLink.Network.RemoveRPCsByName("SetAutobotLivesMax");
			uLink.Network.RemoveRPCsByName("SetDecepticonLivesMax");
		}
	}

	public override int GetScore(Faction faction)
	{
		// Every faction other than AUTOBOT falls to the second branch.
		if (faction == Faction.AUTOBOT)
		{
			return m_autobotKills;
		}
		else
		{
			return m_decepticonKills;
		}
	} 

	[RPC]
	public void SetAutobotLives(int kills)
	{
		m_autobotKills = kills;
		// Passes the maximum as it stands at call time, so SetAutobotLivesMax should arrive first
		// if the maximum changes.
		UpdateObjectives(Faction.AUTOBOT, kills, m_autobotKillsMax);
	}
	
	[RPC]
	public void SetDecepticonLives(int kills)
	{
		m_decepticonKills = kills;
		UpdateObjectives(Faction.DECEPTICON, kills, m_decepticonKillsMax);
	}
	
	[RPC]
	public void SetAutobotLivesMax(int Max)
	{
		m_autobotKillsMax = Max;
	}
	
	[RPC]
	public void SetDecepticonLivesMax(int Max)
	{
		m_decepticonKillsMax = Max;
	}

	static void UpdateObjectives(Faction faction, int livesLeft, int maxLives)
	{
		var livesObjective = 822083594;
		var halfLivesObjective = 822083596;
        // Picks one pair of objective ids when the faction matches the local user's faction, and
        // the other pair when it does not.
        if(RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true) == faction)
        {
            livesObjective = 822083593;
		    halfLivesObjective = 822083595;
        }

		var oldLives = Objectives.GetObjective(livesObjective);
		Objectives.SetObjective(livesObjective, livesLeft);
		// Uses integer division and sets the half-lives objective only when the count crosses the
		// halfway mark. With a maximum of 20, a change from 11 to 10 sets it, while a change from
		// 10 to 9 does not, because the old value was already at half.
		if (oldLives > maxLives / 2 && livesLeft <= maxLives / 2)
		{
			Objectives.SetObjective(halfLivesObjective, 1);
		}
	}
}
