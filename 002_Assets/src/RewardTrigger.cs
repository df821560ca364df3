/*
 * Data-only reward trigger that holds faction, relic count, XP objective, energon amounts and an
 * icon choice.
 */
using talneria;

public class RewardTrigger : BaseTrigger
{
    public enum iconList
    {
        TerrorconWaves = 1,
        Boss = 2,
        Mining = 3,
        Generator = 4
    }

    public GameplayFactionId gameplayFaction;

    public int relics;

    [ObjectiveId]
    public int xpUid;

    public int energonToBot;

    public int energonToHangar;

    public RewardTrigger.iconList icon;
}
