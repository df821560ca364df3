/*
 * Gives chat behaviours the CHAT log category for their Log calls.
 */
using Logging;
using UnityEngine;

public class ChatLoggableBehaviour : LoggableBehaviour<GameEngineLog>
{
	protected override GameEngineLog category
	{
		get
		{
			return GameEngineLog.CHAT;
		}
	}
}
