using UnityEngine;

/// <summary>
/// Either replaces all restrictions with the permitted list or only enables that list on top of the
/// current ones.
/// </summary>
public class TutorialRestrictControlsComponent : TutorialActionComponent
{
	public InputToAction.ActionIndex[] m_permittedActions;
	public bool m_allowMovement = false;
	public bool m_resetPreviousRestrictions;

	public override void DoActions(GameObject a, params object[] data)
	{
		// Disables everything with the option of movement
		if (m_resetPreviousRestrictions)
		{
			InputManager.DisableAllAndEnableSpecificActions(InputToAction.InputContext.InGame, m_permittedActions, m_allowMovement);
		}
		// Simply makes sure that these actions are enabled. May be considered a bug, but it is the designers intention
		else
		{
			foreach (InputToAction.ActionIndex actionIndex in m_permittedActions)
			{
				InputManager.SetActionEnabledState(InputToAction.InputContext.InGame, actionIndex, true);
			}
		}

		// Update internal states with new method.
		InputManager.SetContext(InputToAction.InputContext.InGame);
		SetComplete(a);
	}
}
