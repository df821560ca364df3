/*
 * Hides the current Normal-priority tutorial instruction and marks the component complete straight
 * away.
 */
using UnityEngine;

public class TutorialHidePopupComponent : TutorialActionComponent
{
	public override void DoActions(GameObject a, params object[] data)
	{
		UITutorialInstruction.Instance.HideInstruction(TutorialInstructionData.Priority.Normal, true);
		SetComplete(a);
	}
}
