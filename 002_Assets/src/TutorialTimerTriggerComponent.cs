/*
 * Trigger that completes once duration seconds have passed after the player starts the item,
 * checking Time.time each frame on the client.
 */
using UnityEngine;

public class TutorialTimerTriggerComponent : TutorialTriggerComponent
{
	class TutorialTimer
	{
		public float endTime;
		
		public bool IsComplete()
		{
			return endTime <= Time.time;
		}
	}

	public float duration;
	private float endTime;

	public override void PlayerStartedItem(GameObject a, params object[] data) {
		base.PlayerStartedItem(a);
		if (ClientOnly)
		{
			endTime = Time.time + duration;
		}
	}

	/// <summary>
	/// Mono callback
	/// </summary>
	void Update() {
		// With a duration of 5 started at time 10, the item completes on the first frame at or
		// after time 15.
		if (ClientOnly && tutorialSequenceItem.InProgress)
		{
			if (endTime <= Time.time) SetComplete(PlayerControlClient.localPlayer);
		}
	}
}
