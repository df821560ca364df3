/*
 * Action that pops the NoInputWithPause input context; it does not call SetComplete.
 */
using UnityEngine;

public class TutorialUnlockControlsComponent : TutorialActionComponent
{
	public override void DoActions(GameObject a, params object[] data) {
		InputManager.PopContext(InputToAction.Context.NoInputWithPause);		
	}
}
