/*
 * Holds Energon pool values for a game mode rule. Init sets the total and remaining pool from the
 * descriptor, and RPCs later overwrite the total, remaining and per-faction pools. Update plays
 * the start music once per instance.
 */
using UnityEngine;

public class GameModeRuleEnergonPool : GameModeRule
{
    private bool m_hasPlayedStartMusic = false;

    public float m_totalPool;
    public float m_poolLeft;
    public float m_autobotPool;
    public float m_decepticonPool;
    public bool m_debugUpdate = false;


    private void _Init(GameModeManager manager, IGameMode descriptor)
    {

    }
    public void Update()
    {
        // The flag stops the start music from being restarted on every frame.
        if (m_hasPlayedStartMusic == false)
        {
            AudioManager.PlayMusic("Music_Defence_Start", null);
            m_hasPlayedStartMusic = true;
        }  
    }

    public override void CleanUp()
    {
    }

    public override int GetScore(Faction f)
    {
        // Any faction other than AUTOBOT gets the Decepticon pool. The cast truncates toward zero,
        // so 12.9 scores 12.
        return (int) (f == Faction.AUTOBOT ? m_autobotPool : m_decepticonPool);
    }

    public float GetEnergonPoolLeft()
    {
        return m_poolLeft;
    }

    public float GetAutobotEnergonPool()
    {
        return m_autobotPool;
    }

    public float GetDecepticonEnergonPool()
    {
        return m_decepticonPool;
    }
    
    [RPC]
    public void SetEnergonPoolTotal(float value)
    {
        m_totalPool = value;
    }

    [RPC]
    public void SetEnergonPoolLeft(float value)
    {
        m_poolLeft = value;
    }

    [RPC]
    public void SetAutobotEnergonPool(float value)
    {
        m_autobotPool = value;
    }

    [RPC]
    public void SetDecepticonEnergonPool(float value)
    {
        m_decepticonPool = value;
    }

    public override void Init(GameModeManager manager, IGameMode descriptor)
    {
        m_totalPool = descriptor.totalEnergonPool;

        // Remaining starts equal to the total. The faction pools are left for the RPCs to set.
        m_poolLeft  = m_totalPool;
    }
}
