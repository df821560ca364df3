/*
 * Logs a debug message together with its game object when it starts.
 */
using Logging;
using UnityEngine;

public class TestComponent : uLink.MonoBehaviour
{
	void Start ()
	{
		Logger.Debug(
			GameEngineLog.PROPERTY_SYSTEM,
			"TestComponent start",
			"test",
			this.gameObject);
	}
}
