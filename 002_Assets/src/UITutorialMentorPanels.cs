/*
 * Queues mentor dialogue and plays it one line at a time on the left or right UITutorialMentor
 * panel. Each MentorDialogueData holds an array of actions, which PopulateQueue copies into
 * queuedActions. AddDialogue enqueues whole dialogues and starts ShowNextDialogueLetterBox when
 * nothing is playing. That coroutine takes the speech block, suspends tutorial instructions, shows
 * the next action and waits for its duration or voice. RunTextWaitComplete then releases the
 * block, finishes any dialogue whose actions are used up, and either chains to the next action or
 * hides both panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MentorDialogueData
{
	[Serializable]
	public class DialogueLetterboxAction
	{
		public UITutorialMentor.Actor actor;
		[HideInInspector]
		public WelreLia.Bot bot;

		[HideInInspector]
		public string prefix;
		[HideInInspector]
		public string[] inserts;

		public TextID autobotTextId;
		public TextID decepticonTextId;
		
		public TextID GetTextID(Faction faction)
		{
			// Any faction other than AUTOBOT gets the Decepticon text.
			return faction == Faction.AUTOBOT ? autobotTextId : decepticonTextId;
		}
		
		public void SetTextID(Faction faction, TextID textID)
		{
			if (faction == Faction.AUTOBOT)
				autobotTextId = textID;
			else
				decepticonTextId = textID;
		}

		public bool SeenInChat { get; set; }

		public float durationOverride;
		public float extraDuration;
		public UITutorialMentor.Side side;
		public bool onlyVoice;
		public UITutorialPointer.Config[] pointers;
	}

	public DialogueLetterboxAction[] dialogueLetterboxActions;
	public bool hasPlayed { get; set; }

	/// <summary>
	/// Refilled by PopulateQueue from dialogueLetterboxActions, which discards any progress through
	/// the queue.
	/// </summary>
	public Queue<DialogueLetterboxAction> queuedActions;
	public Action onComplete;

	public void PopulateQueue()
	{
		queuedActions = new Queue<DialogueLetterboxAction>();
		foreach (DialogueLetterboxAction a in dialogueLetterboxActions)
			queuedActions.Enqueue(a);
	}
}

public class UITutorialMentorPanels : MonoBehaviour
{
	private const float AUDIO_TIME_OUT = 5f;
	private const float FAILSAFE_TIME_OUT = 10f;

	public UITutorialMentor m_left;
	public UITutorialMentor m_right;

	public UITutorialMentor.ActorData[] m_autobotActors;
	public UITutorialMentor.ActorData[] m_decepticonActors;

	private Queue<MentorDialogueData> dialogueData = new Queue<MentorDialogueData>();
	private bool playing;

	private static UITutorialMentorPanels instance;
	/// <summary>
	/// Unity's overloaded comparison makes this return null for a destroyed instance. The instance
	/// is set only in Start, so it is null before then.
	/// </summary>
	public static UITutorialMentorPanels Instance
	{
		get { return instance != null ? instance : null; }
	}
	private void Start()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public bool IsPlaying ()
	{
		return playing;
	}

	public void AddDialogue(WelreLia.Bot bot, TextID textId, string prefix = null)
	{
		MentorDialogueData data = new MentorDialogueData ();
		// Single-action dialogue that uses the same text for both factions.
		data.dialogueLetterboxActions = new [] { new MentorDialogueData.DialogueLetterboxAction () { bot = bot, autobotTextId = textId, decepticonTextId = textId, prefix = prefix } };
		AddDialogue (data);
	}

	public void AddDialogue(MentorDialogueData dialogueLetterboxData,
						    float startDelay = 0.0f,
						    Action onComplete = null)
	{
		dialogueData.Enqueue(dialogueLetterboxData);
		dialogueLetterboxData.PopulateQueue();
		dialogueLetterboxData.onComplete = onComplete;

		// While a dialogue is playing, the new one waits in the queue until RunTextWaitComplete
		// reaches it.
		if (!playing)
		{
			StopAllCoroutines();
			StartCoroutine(ShowNextDialogueLetterBox(startDelay));
		}
	}

	private void RunTextWaitComplete()
	{
		// Unblock speech.
		if (TutorialSequence.instance)
			TutorialSequence.instance.ClearSpeechBlock(this);

		// A dialogue is dequeued, and its onComplete called, only after its last action has been
		// shown and waited for.
		if (dialogueData.Peek().queuedActions.Count == 0)
		{
			MentorDialogueData data = dialogueData.Dequeue();
			if (data.onComplete != null)
			{
				data.onComplete();
			}
		}

		if (dialogueData.Count == 0)
		{
			LetterboxComplete();
		}
		else
		{
			StartCoroutine(ShowNextDialogueLetterBox(0.0f));
		}
	}

	IEnumerator ShowNextDialogueLetterBox(float startDelay)
	{
		// Wait for another process to block speech, which may occur due to main thread timing.
		if (TutorialSequence.instance)
		{
			// Polls every frame until the speech block is free, then takes it; RunTextWaitComplete
			// or HideMentorText releases it.
			while (!TutorialSequence.instance.CanUseSpeech(this))
				yield return null;

			TutorialSequence.instance.SetSpeechBlock(this);
		}

		UITutorialInstruction.Instance.Suspend();
		playing = true;

		yield return new WaitForSeconds(startDelay);

		MentorDialogueData data = dialogueData.Peek();
		if (data.queuedActions.Count > 0)
		{
			MentorDialogueData.DialogueLetterboxAction action = data.queuedActions.Dequeue();

			ShowMentorText(action);

			// A nonzero durationOverride skips voice tracking; for an override of 3 and
			// extraDuration of 1 the wait is 4.5 s.
			float voiceDuration = action.durationOverride;
			if (voiceDuration != 0)
				yield return new WaitForSeconds(0.5f + voiceDuration + action.extraDuration);
			else
			{
				Faction f = IGameUI.GetFactionClient();
				TextID textId = action.GetTextID(f);
				LocalizedText language = LocalizedText.New(textId);
				string voiceAudioEvent = language.GetVoiceAudioEvent();

				// The voice must start within 5 s, and tracking ends at the latest 10 s after
				// that, which is 15 s from here.
				float endTimeForActivate = Time.time + AUDIO_TIME_OUT;
				float endTimeForComplete = endTimeForActivate + FAILSAFE_TIME_OUT;
				if (!StringUtils.IsNullOrWhiteSpace(voiceAudioEvent))
				{
					bool hasStarted = false;
					bool hasFailed = false;

					// Exits only when both flags are set: either the voice did not start in time,
					// or it started and then stopped or ran past endTimeForComplete.
					while (!hasStarted || !hasFailed)
					{
						if (!hasStarted && Time.time > endTimeForActivate)
						{
							hasStarted = true;
							hasFailed = true;
						}

						if (AudioManager.IsEventActive(voiceAudioEvent) && !hasStarted)
							hasStarted = true;

						if (hasStarted)
						{
							if (!AudioManager.IsEventActive(voiceAudioEvent) || Time.time > endTimeForComplete)
								hasFailed = true;
						}

						yield return null;
					}

					yield return new WaitForSeconds(0.5f + action.extraDuration);
				}
				else
				{
					// No specific voice event, so use a timeout
					string voiceText = TextManager.Text(textId);
					int voiceTextLength = voiceText.Length;
					// Reading-time estimate: 40 characters give 0.5 + 4 = 4.5, so with no
					// extraDuration the total wait is 5 s.
					float voiceTime = 0.5f + voiceTextLength * 0.1f;
					yield return new WaitForSeconds(0.5f + voiceTime + action.extraDuration);
				}
			}
			RunTextWaitComplete();
		}
		else
		{
			// Unblock speech.
			RunTextWaitComplete();
			yield break;
		}
	}

	void ShowMentorText(MentorDialogueData.DialogueLetterboxAction action)
	{
		if (action.side == UITutorialMentor.Side.Left)
			m_left.ShowMentorText(action);
		else
			m_right.ShowMentorText(action);
	}

	void LetterboxComplete()
	{
		HideMentorText();
	}

	/// <summary>
	/// Drops all queued dialogue without calling their onComplete. Both panels are hidden.
	/// </summary>
	public void HideMentorText()
	{
		// Clearing playing lets the next AddDialogue start a fresh coroutine.
		playing = false;
		dialogueData.Clear();
		StopAllCoroutines();
		// Unblock speech.
		if (TutorialSequence.instance)
			TutorialSequence.instance.ClearSpeechBlock(this);
		m_left.HideSpeechPanel();
		m_right.HideSpeechPanel();
	}
}
