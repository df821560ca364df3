/*
 * Action that sets the hangar tutorial progress to newValue, then marks itself complete.
 */
using UnityEngine;

public class TutorialSetHangarStateComponent : TutorialActionComponent {
	public TutorialSequence.HangarProgress newValue;

	public override void DoActions(GameObject a, params object[] data) {
		HangarManagerClient.SetHangarTutorialProgress(newValue);
		SetComplete(a);
	}
}
