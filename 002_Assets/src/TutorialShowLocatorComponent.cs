/*
 * Action that adds a locator on target through the tutorial sequence, or logs an error if the
 * sequence has no locatorPrefab. When the player leaves, PlayerLeft calls RemoveAllLocators.
 */
using Logging;
using UnityEngine;

public class TutorialShowLocatorComponent : TutorialActionComponent
{
	public GameObject target;

	public override void DoActions(GameObject a, params object[] data)
	{
		if (tutorialSequence.locatorPrefab)
		{
			tutorialSequence.AddLocator(target);
		}
		else
		{
			Logger.Error(GameLog.TUTORIAL, "Tutorial sequence does not have a locatorPrefab to use");
		}
	}

	public override void PlayerLeft(GameObject a, params object[] data)
	{
		base.PlayerLeft(a);
		tutorialSequence.RemoveAllLocators();
	}
}
