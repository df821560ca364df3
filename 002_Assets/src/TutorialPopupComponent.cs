using UnityEngine;

/// <summary>
/// Shows one instruction; script closed popups complete at once, others when this popup is
/// dismissed.
/// </summary>
public class TutorialPopupComponent : TutorialActionComponent
{
	public TutorialInstructionData popup;
	public bool hidePrevious = true;
	
	// Start the instructions 
	public override void DoActions(GameObject a, params object[] data)
	{
        if (hidePrevious)
        {
			// Clears any instruction at the same priority so two do not overlap.
			UITutorialInstruction.Instance.HideInstruction(popup.priority, true);
		}

		UITutorialInstruction.Instance.ShowInstruction(popup);
		
		if (popup.popupType == TutorialInstructionData.PopupType.ClosedByScript)
		{
			// If the popup isn't dismissed by the player, it's time to mark the component complete
			SetComplete(a);
		}
		else
		{
			// Wait for the instruction end notice to complete the component
			UITutorialInstruction.Instance.OnInstructionDismissed += InstructionDismissed;
		}
	}

	public void InstructionDismissed(TutorialInstructionData endedInstruction)
	{
		// The event fires for every dismissed instruction, so only the matching popup unsubscribes
		// and completes.
		if (popup == endedInstruction)
		{
			UITutorialInstruction.Instance.OnInstructionDismissed -= InstructionDismissed;
			SetComplete(PlayerControlClient.localPlayer);
		}
	}
}
