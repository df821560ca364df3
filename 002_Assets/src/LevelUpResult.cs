/*
 * Plain data holder for a level-up: level, stat points, power core expansion and relics.
 */
using UnityEngine;
using Game.Progression.Session;

public class LevelUpResult
{
    public int currentLevel;
    public int statPointsUnlocked;
    public int powerCoreExpandedCount;
    public WelreLia.PowerCoreType powerCoreType;
    public int relicsAwarded;
}
