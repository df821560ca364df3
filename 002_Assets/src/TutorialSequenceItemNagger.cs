/*
 * Repeats a random mentor line while an item is active. Start builds a one-action dialogue for
 * each TextID, with the same text for both factions. Starting the item waits initialDelay and then
 * shows a line every repeatDelay seconds, and finishing or leaving the item stops the timers. The
 * component completes as soon as the item starts, so nagging never holds up the sequence.
 */
using System.Collections;
using UnityEngine;

using Logging;

public class TutorialSequenceItemNagger : TutorialActionComponent
{
	private MentorDialogueData[] dialogueLetterboxItems;

	public TextID[] speechOptions;
	public float initialDelay = 60;
	public float repeatDelay = 30;
	public UITutorialMentor.Actor actor;
    
	public override void Start()
	{
		base.Start();

		if (speechOptions.Length > 0)
		{
			dialogueLetterboxItems = new MentorDialogueData[speechOptions.Length];
			for (int i = 0; i < speechOptions.Length; i++)
			{
				dialogueLetterboxItems[i] = new MentorDialogueData();
                dialogueLetterboxItems[i].dialogueLetterboxActions = new MentorDialogueData.DialogueLetterboxAction[1];
				dialogueLetterboxItems[i].dialogueLetterboxActions[0] = new MentorDialogueData.DialogueLetterboxAction();
				MentorDialogueData.DialogueLetterboxAction action = dialogueLetterboxItems[i].dialogueLetterboxActions[0];
				action.SetTextID(Faction.AUTOBOT, speechOptions[i]);
				action.SetTextID(Faction.DECEPTICON, speechOptions[i]);
                action.actor = actor;
			}
		}
        else
        {
            Logger.ErrorFormat(GameLog.TUTORIAL, "TutorialSequenceItemNagger on {0} has no speech options. Either set some up or remove this component.", gameObject);
            this.enabled = false;
            return;
        }
    }

    public override void PlayerStartedItem(GameObject playerId, params object[] data)
    {
        base.PlayerFinishedItem(playerId);

        StartCoroutine(FirstMessage());

        SetComplete(playerId);
    }

    IEnumerator FirstMessage()
    {
        yield return new WaitForSeconds(initialDelay);

        DisplayMessage();

        // Each wait chains a new coroutine instead of looping, so with the defaults lines appear
        // at 60, 90 and 120 seconds and so on.
        StartCoroutine(RepeatMessage());
    }

    IEnumerator RepeatMessage()
    {
        yield return new WaitForSeconds(repeatDelay);

        DisplayMessage();

        StartCoroutine(RepeatMessage());
    }

    private void DisplayMessage()
    {
        // Covers dialogues that Start never built, e.g. when there were no speech options.
        if (dialogueLetterboxItems == null)
		{
			Logger.ErrorFormat(GameLog.TUTORIAL, "TutorialSequenceItemNagger component {0} is incorrectly configured. Please fix or remove", this);
            return;
		}

        // The int overload of Random.Range excludes the maximum, so any index from 0 to Length-1
        // can be chosen.
        MentorDialogueData dialogueLetterboxItem = dialogueLetterboxItems[Random.Range(0, dialogueLetterboxItems.Length)];
        
		UITutorialMentorPanels.Instance.AddDialogue(dialogueLetterboxItem);
    }

    public override void PlayerFinishedItem(GameObject playerId, params object[] data)
    {
        base.PlayerFinishedItem(playerId);

		// Ends whichever chained timer is currently waiting.
		StopAllCoroutines();
    }

	public override void PlayerLeft(GameObject playerId, params object[] data)
	{
		base.PlayerLeft(playerId, data);

		StopAllCoroutines();
	}
}
