/*
 * Builds a new list holding every BotStatId enum value, None included.
 */
using System;
using System.Collections.Generic;
using WelreLia;
using Game.Progression.Assets;

namespace xlb
{
	public static class BotStatConfigs
	{
		public static void GetBotStatIdList(out List<BotStatId> botStatList)
		{
			// Values come back sorted by their underlying numbers; the cast is needed because
			// GetValues returns a plain Array.
			BotStatId[] values = (BotStatId[])Enum.GetValues(typeof(BotStatId));
			botStatList = new List<BotStatId>(values);
		}
	}
}
