using System;
using UnityEngine;

/// <summary>
/// Follows a raid of a raidable game mode through its objectives: the raid is on once the
/// attackers' raid objective reaches its target, which tells the sirens (AttackersInBase), and
/// once the attackers' respawn objective is set the attacking faction can no longer respawn.
/// </summary>
public class RaidManager : MonoBehaviour
{
    /// <summary>True when the attackers are in the base (the raid is on), false when it ends.</summary>
    public static event Action<bool> AttackersInBase;

    private GameModeManager manager;
    private IGameMode gameMode;
    private bool raidActive;

    public void Init(GameModeManager manager, IGameMode gameMode)
    {
        this.manager = manager;
        this.gameMode = gameMode;
        Objectives.RegisterListener((int)gameMode.attackerRaidObjective, OnRaidObjectiveChanged, 0);
        raidActive = IsRaidActive();
    }

    private void OnDestroy()
    {
        if (gameMode != null)
        {
            Objectives.DeRegisterListener((int)gameMode.attackerRaidObjective, OnRaidObjectiveChanged);
        }
    }

    private void OnRaidObjectiveChanged(int objectiveId, int value)
    {
        bool active = IsRaidActive();
        if (active != raidActive)
        {
            raidActive = active;
            if (AttackersInBase != null)
            {
                AttackersInBase(active);
            }
        }
    }

    public bool IsRaidActive()
    {
        if (gameMode == null)
        {
            return false;
        }
        int target = Math.Max(1, gameMode.attackerRaidObjectiveTarget);
        return Objectives.GetObjective((int)gameMode.attackerRaidObjective) >= target;
    }

    public bool CanRespawn(GameObject player)
    {
        if (gameMode == null || FactionProvider.GetFaction(player, false) != gameMode.attackingFaction)
        {
            return true;
        }
        return Objectives.GetObjective((int)gameMode.attackerRespawnsDisabledObjective) <= 0;
    }
}
