/*
 * Abstract uLink behaviour for game mode rules, with Init, CleanUp and per-faction scoring left to
 * subclasses.
 */
using UnityEngine;

public abstract class GameModeRule : uLink.MonoBehaviour
{
    public abstract void Init(GameModeManager manager, IGameMode context);

    public abstract void CleanUp();

    public abstract int GetScore(Faction faction);

    public virtual string Dump(string text) => text;
}
