/*
 * Volume trigger whose ShowLocator places the sequence's locator on target and, unless
 * objectiveText is Blank, sets it as the localized objective. HideLocator calls RemoveAllLocators.
 */
using Logging;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TutorialWaypointTrigger : TutorialEnterVolumeTriggerComponent
{
	public GameObject target;
	public TextID objectiveText = TextID.TutorialCommandObjectiveMarker;

	public void ShowLocator(GameObject a)
	{
		// Each missing prerequisite logs an error and returns before any locator or objective
		// change.
		if (!tutorialSequence)
		{
			Logger.ErrorFormat(GameLog.TUTORIAL, "Tutorial component {0} on {1} has no reference to the tutorialSequence", this.ToString(), this.gameObject.ToString());
			return;
		}
		
		if (!UITutorialObjective.Instance)
		{
			Logger.Error(GameLog.TUTORIAL, "UITutorialObjective singleton does not exist");
			return;
		}


		if (tutorialSequence.locatorPrefab)
		{
			tutorialSequence.AddLocator(target);
			// Setting objectiveText to Blank leaves the existing objective text as it is.
			if (objectiveText != TextID.Blank)
			{
				UITutorialObjective.Instance.SetObjective(LocalizedString.New(objectiveText).GetLocalizedText());
			}
		}
		else
		{
			Logger.Error(GameLog.TUTORIAL, "Tutorial sequence does not have a locatorPrefab to use");
		}
	}

	public void HideLocator(GameObject a)
	{
		tutorialSequence.RemoveAllLocators();
	}

}
