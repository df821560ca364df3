/*
 * Timer rule for a game mode. Init copies the time limit and optional ready time from the mode,
 * and RPCs then overwrite the remaining time and the start delay. GetStartDelayLeft exposes the
 * delay.
 */
using UnityEngine;
using uLink;

public class GameModeRuleTimer : GameModeRule
{
	public double m_timeLeft;
    public double m_startDelayTime = 5.0;
	/// <summary>
	/// Stays -1 unless Init finds a nonzero ready time or AdjustStartTimeDelay is called.
	/// </summary>
	private double m_startDelayLeft = -1.0;

	public double m_timeLimit;

	GameModeManager m_gameModeManager;
	IGameMode m_gameMode;

	public override void Init(GameModeManager gameModeManager, IGameMode gameMode)
	{
		m_gameModeManager = gameModeManager;
		m_gameMode = gameMode;
        if (!m_gameMode.hasTimeLimit)
        {
            Logging.Logger.Error<GameLog>(GameLog.GAME_MODE, "Has no time limit!");
            // Returning here leaves the time fields at their previous values.
            return;
        }

        m_timeLeft = m_gameMode.timeLimit.TotalSeconds;
        m_timeLimit = m_gameMode.timeLimit.TotalSeconds;
		
		// A zero ready time keeps the default 5-second delay time but leaves the remaining delay
		// at -1.
		if (m_gameMode.ReadyTime.TotalSeconds != 0)
		{
			m_startDelayTime = m_gameMode.ReadyTime.TotalSeconds;
			m_startDelayLeft = m_startDelayTime;
		}

		return;
	}

	void Start()
	{
	}

	[RPC]
	public void AdjustStartTimeDelay(double time)
	{
		m_startDelayTime = time;
		m_startDelayLeft = time;
	}

	
	public override void CleanUp()
	{
	}

	void Update()
	{
        if (!m_gameModeManager.IsRunning)
        {
            return;
		}
		return;
	}
	
	[RPC]
	public void SetTimeleft(double time)
	{
		m_timeLeft = time;
	}

	[RPC]
	public void SetDelayleft(double time)
	{
		m_startDelayLeft = time;
	}

	public override int GetScore(Faction faction)
	{
		return -1;
	}

	public double GetStartDelayLeft()
	{
		return m_startDelayLeft;
	}
}
