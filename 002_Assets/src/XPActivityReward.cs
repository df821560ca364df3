/*
 * Serializable reward entry: an objective id, map multiplier, faction and bonus relics.
 */
using System;

[Serializable]
public class XPActivityReward
{
	[talneria.ObjectiveId]
	public int rewardUid;

	public float mapModifier = 1f;

	public GameplayFactionId faction = GameplayFactionId.NO_FACTION;

	public int bonusRelics;
}
