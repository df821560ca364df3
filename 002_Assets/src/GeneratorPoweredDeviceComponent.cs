/*
 * Lets a device check whether its linked generator object is still alive, and logs missing setup
 * as errors.
 */
using UnityEngine;
using Logging;

public class GeneratorPoweredDeviceComponent : MonoBehaviour
{
	public GameObject generator;

	public bool ReGenerate = true;

	public int WaitBeforeReGen = 20;

	public bool CanUse()
	{
		if (generator)
		{
			HealthComponent component = generator.GetComponent<HealthComponent>();
			if (component)
			{
				return component.IsAlive;
			}
			Logger.Error<GameLog>(GameLog.GAME_COMPONENTS, new object[]
			{
				"Generator has no health component",
				generator
			});
		}
		else
		{
			Logger.Error<GameLog>(GameLog.GAME_COMPONENTS, new object[]
			{
				"No generator attached to this object",
				this
			});
		}
		// A missing generator, or one without a HealthComponent, makes the device unusable.
		return false;
	}
}
