/*
 * Abstract trigger base for collider volumes. Start logs an error and skips base initialization
 * when the collider is missing or is not flagged as a trigger.
 */
using Logging;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public abstract class TutorialVolumeTriggerComponent : TutorialTriggerComponent {
	/// <summary>
	/// Mono callback
	/// </summary>
	public override void Start() {

		if (!this.collider)
		{
			Logger.Error(GameLog.TUTORIAL, "TutorialVolumeTriggerComponent has no attached collider",this);
			return;
		}

		if (!this.collider.isTrigger)
		{
			Logger.Error(GameLog.TUTORIAL, "Collider attached to TutorialVolumeTriggerComponent is not flagged as a trigger", this);
			return;
		}


		base.Start();
	}
}
