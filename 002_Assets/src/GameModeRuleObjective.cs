using System;
using UnityEngine;
using uLink;
using talneria;

/// <summary>
/// Objective id with a target value and the winning faction; the id field is marked ObjectiveId.
/// </summary>
[Serializable]
public class GameModeObjective
{
    [ObjectiveId]
    public int objective = 0;
    public int objectiveTarget = 0;
    public GameplayFactionId factionWhoWillWin;
}

/// <summary>
/// Rule that only stores the manager and has no scoring of its own.
/// </summary>
public class GameModeRuleObjective : GameModeRule
{
    public GameModeObjective[] m_objectives;
    
    GameModeManager m_gameModeManager;

	/// <summary>
	/// Touches the manager every frame, so this throws if Update runs before Init.
	/// </summary>
	public void Update ()
	{
        if (!m_gameModeManager.IsRunning)
		{
			return;
		}
	}

	public override void Init(GameModeManager gameModeManager, IGameMode gameMode)
	{
		m_gameModeManager = gameModeManager;

		return;
	}

	public override void CleanUp()
	{
	}

	/// <summary>
	/// Always returns -1 and logs a warning on every call.
	/// </summary>
	public override int GetScore(Faction faction)
	{
        Logging.Logger.Warning<GameLog>(GameLog.GAME_MODE, "GetScore Not Implemented yet for GameModeRuleObjective");
		return -1;
	}
}
