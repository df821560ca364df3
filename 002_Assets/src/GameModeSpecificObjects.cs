/*
 * Lists the game mode rulesets an object belongs to and answers membership by matching asset
 * names.
 */
using System;
using UnityEngine;

public class GameModeSpecificObjects : MonoBehaviour
{
    public GameModeRulesetImpl[] m_gameModes;

    /// <summary>
    /// A null ruleset throws here, since its name is read before any check.
    /// </summary>
    public bool Contains(IGameModeRuleset ruleset) => this.Contains(ruleset.name);

    public bool Contains(string rulesetName)
    {
        if (this.m_gameModes == null)
        {
            return false;
        }
        foreach (GameModeRulesetImpl gameMode in this.m_gameModes)
        {
            // Null entries are skipped rather than matched.
            if (gameMode != null && gameMode.name == rulesetName)
            {
                return true;
            }
        }
        return false;
    }

    public GameModeRulesetImpl[] GetGameModes() => this.m_gameModes;
}
