/*
 * Asks the tutorial sequence to remove its locators, then completes at once.
 */
using UnityEngine;
using Logging;

public class TutorialHideLocatorComponent : TutorialActionComponent
{
	public override void DoActions(GameObject a, params object[] data)
	{
		tutorialSequence.RemoveAllLocators();
		SetComplete(a);
	}
}
