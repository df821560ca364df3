/*
 * Defines priority values for Unity AsyncOperation loads, plus helpers to apply and check them.
 * Distance-based priorities for inactive objects fall in 0 to 50000. Garage bot loads sit just
 * above that band, and active objects use 100000 to 150000. Scene, audio and localisation loads
 * sit at or next to int.MaxValue.
 */
using UnityEngine;
public static class LoadPriority
{
	public const int MIN_ALLOWED_PRIORITY = 0;

	private const int MIN_PRIORITY_FOR_DISTANCE_BASED_DISABLED = 0;

	private const int MAX_PRIORITY_FOR_DISTANCE_BASED_DISABLED = 50000;

	public const int GARAGE_OTHER_BOT_LOAD = 60000;

	public const int GARAGE_CURRENT_BOT_LOAD = 60001;

	private const int MIN_PRIORITY_FOR_DISTANCE_BASED_ENABLED = 100000;

	private const int MAX_PRIORITY_FOR_DISTANCE_BASED_ENABLED = 150000;

	public const int PRIORITY_BUMP_FOR_CRITICAL_FOR_BOT_INSTANTIATE = 5000;

	public const int LOCALISED_AUDIO_CLIP_LOAD = 2147483643;

	public const int UI_GENERAL_SCENE_LOAD = 2147483644;

	public const int SELF_PLAYER_CRITICAL_FOR_BOT_INSTANTIATE = 2147483645;

	public const int UI_CRITICAL_SCENE_LOAD = 2147483646;

	public const int LEVEL_SCENE_LOAD = 2147483647;

	public const int CLIENT_SCENE_LOAD = 2147483647;

	public const int LOCALIZATION_LOAD = 2147483647;

	public const int UNLOAD_UNUSED_PRIORITY = 2147483647;

	public const int EDITOR_PRIORITY = 2147483647;

	private const int MAX_ALLOWED_PRIORITY = 2147483647;

	/// <summary>
	/// Returns the same operation so the call can be chained. A null operation is passed through
	/// untouched.
	/// </summary>
	public static T SetPriority<T>(this T operation, int priority) where T : AsyncOperation
	{
		if (operation != null)
		{
			operation.priority = priority;
		}
		return operation;
	}

	public static bool VerifyRange(int priority)
	{
		// Because the upper bound is int.MaxValue, only negative values are rejected and logged.
		if (priority >= MIN_ALLOWED_PRIORITY && priority <= MAX_ALLOWED_PRIORITY)
		{
			return true;
		}
		Debug.LogError("Invalid priority " + priority + ". Priority must be " + MIN_ALLOWED_PRIORITY + " to " + MAX_ALLOWED_PRIORITY + ".");
		return false;
	}

	public static int BasedOnDistanceFromCamera(GameObject gameObject)
	{
		Camera main = Camera.main;
		if (main == null)
		{
			// With no main camera, the lowest allowed priority is returned.
			return MIN_ALLOWED_PRIORITY;
		}
		float distance = Vector3.Distance(main.transform.position, gameObject.transform.position);
		float scaledDistance = distance / 1f;
		// Log base 100000 maps distance 1 to 0 and distance 100000 to 1. Smaller distances give a
		// negative t, or negative infinity at 0, and the clamp below raises that to 0.
		float t = Mathf.Log(scaledDistance, 100000f);
		int minPriority;
		int maxPriority;
		if (gameObject.activeInHierarchy)
		{
			minPriority = MIN_PRIORITY_FOR_DISTANCE_BASED_ENABLED;
			maxPriority = MAX_PRIORITY_FOR_DISTANCE_BASED_ENABLED;
		}
		else
		{
			minPriority = MIN_PRIORITY_FOR_DISTANCE_BASED_DISABLED;
			maxPriority = MAX_PRIORITY_FOR_DISTANCE_BASED_DISABLED;
		}
		// Example: an active object 1000 units away gives t = 0.6, so the result is 100000 + 50000
		// * 0.6 = 130000. Greater distance gives higher priority within the band.
		return minPriority + (int)((float)(maxPriority - minPriority) * Mathf.Clamp(t, 0f, 1f));
	}
}
