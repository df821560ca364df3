/*
 * Trigger that listens to a UIDataStore value path from Start until OnDestroy and completes when
 * the subclass's EvalValueSet accepts the value.
 */
using UnityEngine;

public abstract class TutorialUIValueTriggerComponent<T> : TutorialTriggerComponent {
	public string valuePath;

	T lastValue;
	bool valueSetOnce = false;

	/// <summary>
	/// Mono callback
	/// </summary>
	override public void Start()
	{
		base.Start();
		UIDataStore.instance.AddListener<T>(valuePath, OnValueChanged);
	}

    /// <summary>
    ///  Mono callback
    /// </summary>
    public void OnDestroy()
    {
        UIDataStore.instance.RemoveListener<T>(valuePath, OnValueChanged);
    }

	abstract internal bool EvalValueSet(T value);

	public void OnValueChanged(T old, T newValue)
	{
		valueSetOnce = true;
		lastValue = newValue;
		// While the item is running, each change marks it complete or incomplete; the latest value
		// is cached even when the item is not running.
		if (tutorialSequenceItem.InProgress && !Complete)
		{
			if (EvalValueSet(newValue))
			{
				SetComplete(PlayerControlClient.localPlayer);
			}
			else
			{
				SetIncomplete();
			}
		}
	}

	override public void PlayerStartedItem(GameObject a, params object[] data)
	{
		base.PlayerStartedItem(a);

		// A value that arrived before the item started can complete the item immediately.
		if (valueSetOnce && EvalValueSet(lastValue))
		{
			SetComplete(a);
		}
	}

}
