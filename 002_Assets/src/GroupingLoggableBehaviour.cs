/*
 * Gives behaviours the GROUPING log category for their Log calls.
 */
using Logging;
using UnityEngine;

public class GroupingLoggableBehaviour : LoggableBehaviour<GameEngineLog>
{
	protected override GameEngineLog category
	{
		get
		{
			return GameEngineLog.GROUPING;
		}
	}
}
