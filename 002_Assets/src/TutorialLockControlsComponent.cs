/*
 * Pushes the NoInputWithPause input context and never marks the component complete here.
 */
using UnityEngine;
using Logging;

public class TutorialLockControlsComponent : TutorialActionComponent
{
	public override void DoActions(GameObject a, params object[] data)
	{
		InputManager.PushContext(InputToAction.InputContext.NoInputWithPause);
	}
}
