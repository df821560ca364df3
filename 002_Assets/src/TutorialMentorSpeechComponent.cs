using System.Collections;

public class TutorialMentorSpeechComponent : TutorialActionComponent
{
	public MentorDialogueData dialogueData;
	public bool waitForCompletion = false;
	public float startDelay = 0.0f;

	public override void Start()
	{
		base.Start();
	}

	private void LetterboxComplete()
	{
		SetComplete(PlayerControlClient.localPlayer);
	}

	public override void DoActions(UnityEngine.GameObject a, params object[] data)
	{
		StartCoroutine(ShowMentor());
	}

	IEnumerator ShowMentor()
	{
		// The mentor panel can appear after this step starts, so poll each frame until it exists.
		while (!UITutorialMentorPanels.Instance)
		{
			yield return null;
		}
		
		//For this special case, we want to jump out of the loop and not wait until the dialogue is finished. This enables us to show a mentor in the middle of a cinematic. 
		if (!waitForCompletion)
		{
			UITutorialMentorPanels.Instance.AddDialogue(dialogueData, startDelay);
			SetComplete(PlayerControlClient.localPlayer);
		}
		else
		{
			UITutorialMentorPanels.Instance.AddDialogue(dialogueData, startDelay, LetterboxComplete);
		}
	}
}
