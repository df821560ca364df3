/*
 * Searches a stage's counters for the first exact type match. On a miss it returns false with a
 * null counter.
 */
using System;

public class FactionWarStageUtility
{
	public static bool TryGetCounter (FactionWarStage stage, string type, out FactionWarCounter counter)
	{
		for (int i = 0; i < stage.counterValues.Length; i++)
		{
			if (type.Equals (stage.counterValues [i].type))
			{
				counter = stage.counterValues [i];
				return true;
			}
		}

		counter = null;
		return false;
	}
}
