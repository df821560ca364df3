/*
 * Action that enables all in-game input actions, switches to the InGame context, and completes.
 */
using UnityEngine;

public class TutorialUnrestrictControlsComponent : TutorialActionComponent
{
	public override void DoActions(GameObject a, params object[] data) {
        InputManager.SetAllActionsEnabledState(InputToAction.Context.InGame, true, true);
        InputManager.SetContext(InputToAction.Context.InGame);		
		SetComplete(a);
	}	
}
