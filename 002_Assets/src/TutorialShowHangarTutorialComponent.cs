/*
 * Action that selects m_tutorialType as the current hangar tutorial popup and shows it. It then
 * completes the item for the local player rather than for the object passed in.
 */
using UnityEngine;

public class TutorialShowHangarTutorialComponent : TutorialActionComponent
{
	public HangarTutorialType m_tutorialType;
	
	public override void DoActions(GameObject a, params object[] data)
	{
		base.DoActions(a, data);
		UITutorialInfoPopup.SetCurrentHangarTutorial(m_tutorialType);
		UITutorialInfoPopup.ShowHangarTutorial();
		SetComplete(PlayerControlClient.localPlayer);
	}
}
