/*
 * Score rule for a two-faction match. Init picks each faction's score target from the game mode
 * and registers the instance in a static field, which the static GetScoreComponent and
 * GetCurrentScore helpers read. The current scores change only through the two RPC setters.
 */
using UnityEngine;
using uLink;

public class GameModeRuleScore : GameModeRule
{
    /// <summary>
    /// Set only by a successful Init, so the static helpers depend on Init having run on some
    /// instance.
    /// </summary>
    private static GameModeRuleScore s_scoreComponent = null;
    public int m_autobotScoreTarget = -1;
    public int m_decepticonScoreTarget = -1;
    public int m_autobotScore = 0;
    public int m_decepticonScore = 0;

    IGameMode m_gameMode;

	/// <summary>
	/// Logs an error and returns null when no instance has been registered yet.
	/// </summary>
	public static GameModeRuleScore GetScoreComponent()
	{
        if (s_scoreComponent)
        {
            return s_scoreComponent;
        }

        Logging.Logger.Error<GameLog>(GameLog.GAME_MODE, "No GameModeRuleScore initialised");
        return null;
	}

	public static int GetCurrentScore(GameObject unit_go)
	{
		return s_scoreComponent.GetScore(unit_go);
	}

	public static int GetCurrentScore(Faction faction)
	{
		return s_scoreComponent.GetScore(faction);
	}

	/// <summary>
	/// Looks up the unit's faction through FactionProvider and then reuses the per-faction lookup.
	/// </summary>
	private int GetScore(GameObject unit_go)
	{
		var faction = FactionProvider.GetFaction(unit_go, true);
		return GetScore(faction);
	}

	/// <summary>
	/// Any faction other than the two handled cases is logged as an error and gives -1.
	/// </summary>
	public override int GetScore(Faction faction)
	{
		switch (faction)
        {
            case Faction.AUTOBOT:    return m_autobotScore;
            case Faction.DECEPTICON: return m_decepticonScore;
            default:
                Logging.Logger.Error<GameLog>(GameLog.GAME_MODE, "Unrecognised faction "+faction, this);
                return -1;
        }
	}

	public override void Init(GameModeManager gameModeManager, IGameMode gameMode)
	{
		m_gameMode = gameMode;
        // Returning here leaves both targets at -1 and does not register this instance for the
        // static helpers.
        if (!m_gameMode.hasScoreTarget)
        {
            Logging.Logger.Error<GameLog>(GameLog.GAME_MODE, "hasScoreTarget is false but in GameModeRuleScore!");
            return;
        }

		if (m_gameMode.isSpecificFactionAttacking)
        {
            // The attacking faction gets the attacker target and the other the defender target.
            if (m_gameMode.attackingFaction == Faction.AUTOBOT)
            {
                m_autobotScoreTarget = m_gameMode.attackerScoreTarget;
                m_decepticonScoreTarget = m_gameMode.defenderScoreTarget;
            }
            else
            {
                m_autobotScoreTarget = m_gameMode.defenderScoreTarget;
                m_decepticonScoreTarget = m_gameMode.attackerScoreTarget;
            }
        }
        else
        {
            m_autobotScoreTarget = m_gameMode.scoreTarget;
            m_decepticonScoreTarget = m_gameMode.scoreTarget;
        }
        // Registers this instance for the static helpers; a later Init on another instance
        // replaces it.
        s_scoreComponent = this;

        return;
	}

	public override void CleanUp()
	{
	}
	
	/// <summary>
	/// Stores the value only; it does not compare the score against the target here.
	/// </summary>
	[RPC]
	public void SetAutobotScore(int score)
	{
		m_autobotScore = score;
	}
	
	[RPC]
	public void SetDecepticonScore(int score)
	{
		m_decepticonScore = score;
	}
}
