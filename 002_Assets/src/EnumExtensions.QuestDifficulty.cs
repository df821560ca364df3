/*
 * Maps quest difficulty to a reward multiplier and scales base rewards by it.
 */
using UnityEngine;

public static partial class EnumExtensions
{
	private const float easyMultiplier = 1f;
	private const float mediumMultiplier = 1.5f;
	private const float hardMultiplier = 2f;

	public static float GetRewardMutliplier(QuestDifficulty difficulty)
	{
		switch (difficulty)
		{
		case QuestDifficulty.Easy:
			return EnumExtensions.easyMultiplier;
		case QuestDifficulty.Medium:
			return EnumExtensions.mediumMultiplier;
		case QuestDifficulty.Hard:
			return EnumExtensions.hardMultiplier;
		// Unknown values log an error and fall back to the easy multiplier of 1.
		default:
			Logging.Logger.Error(GameLog.ENERGON__QUESTS, new object[]
			{
				"Unrecognized difficulty value"
			});
			return 1f;
		}
	}

	public static int GetScaledReward(float baseReward, QuestDifficulty difficulty)
	{
		// Floors the product: 15 at Medium gives 22.5, returned as 22.
		return Mathf.FloorToInt(baseReward * EnumExtensions.GetRewardMutliplier(difficulty));
	}
}
