/*
 * Drives one tutorial mentor panel: an animated portrait frame and a speech box that types its
 * text out letter by letter. ShowMentorText stores the next line in m_nextData. Depending on
 * whether the actor is shown or hiding, it then opens the frame, speaks at once, or hides the
 * speech panel first. OnActorTweenInComplete and OnActorTweenOutComplete continue the sequence
 * when called. SetSpeech starts the PrintSpeech coroutine, voice audio and pointers, then clears
 * m_nextData, so a later tween-out closes the panel unless a new line has arrived.
 */
using UnityEngine;
using System;
using System.Collections;

public class UITutorialMentor : MonoBehaviour 
{
	[Serializable]
	public class ActorData
	{
		public string sprite;
		public Actor actor;
		public TextID name;
		public WelreLia.Bot botUid;
	}

	/// <summary>
	/// Values count up from -1, so Trooper_Vehicon is 0 and Ratchet_Knockout is 5; Wheeljack is set
	/// to 7, which makes Optimus 8 and Barricade 9.
	/// </summary>
	public enum Actor
	{
		Unassigned = -1,
		Trooper_Vehicon,
		Sentry,
		BaseGreeter,
		Prowl_Switchblade,
		Ironhide_Brawl,
		Ratchet_Knockout,
		Wheeljack = 7,
		Optimus,
		Barricade
	}

	public enum Side
	{
		Left	= 0,
		Right	= 1,
	}

	/// <summary>
	/// Hex colour placed in the [RRGGBB]...[-] markup around the speaker's name in PrintSpeech.
	/// </summary>
	private const string ACTOR_NAME_COLOR = "00BFD6";
	/// <summary>
	/// Seconds per revealed character, so a 50-character line takes about one second to type out.
	/// </summary>
	private const float SPEECH_CHARACTER_DELAY = 0.02f;

	public TalkAnimator talkAnimatorComponent;

	public UIAtlas autotrooperAtlas;
	public UIAtlas brawlAtlas;
	public UIAtlas ironhideAtlas;
	public UIAtlas prowlAtlas;
	public UIAtlas switchbladeAtlas;
	public UIAtlas vehiconAtlas;
	public UISprite actorSprite;
	public UISprite actorOverlaySprite;
	public UISprite mouthSprite;
	public GameObject m_SpeechPanel;
	
	public TweenAlpha m_FrameBottomAlphaIn;
	public TweenAlpha m_FrameTopAlphaIn;
	public TweenPosition m_FrameBottomPositionIn;
	public TUUITweenFloatParam m_FrameActorWParamIn;
	public TUUITweenFloatParam m_FrameActorZParamIn;

	public TweenAlpha m_FrameBottomAlphaOut;
	public TweenAlpha m_FrameTopAlphaOut;
	public TweenPosition m_FrameBottomPositionOut;
	public TUUITweenFloatParam m_FrameActorWParamOut;
	public TUUITweenFloatParam m_FrameActorZParamOut;
	
	public TweenAlpha m_SpeechPanelTweenIn;
	public TweenAlpha m_SpeechPanelTweenOut;

	public UIWidget spriteBackgroundWidget;

	public GameObject mainPanel;

	/// <summary>
	/// m_actorVisible is set when the tween-in finishes and cleared on tween-out. m_actorHiding
	/// covers the span from starting to hide until tween-out completes; during that span
	/// ShowMentorText only stores the new line.
	/// </summary>
	private bool m_actorVisible;
	private bool m_actorHiding;

	private MentorDialogueData.DialogueLetterboxAction m_nextData;

	/// <summary>
	/// True while PrintSpeech is still revealing text. A HideSpeechPanel call in that window sets
	/// retryHidePanel, and PrintSpeech calls it again 0.5 s after the text finishes.
	/// </summary>
	private bool waitingForSpeechScroll;
	private bool retryHidePanel;

	private ActorData m_currentActorData;
	private Faction faction;

	/// <summary>
	/// Only three actors have their own atlas per faction; any other actor gets prowlAtlas in both
	/// factions.
	/// </summary>
	private UIAtlas GetActorAtlas(Actor a)
	{
		if (faction == Faction.AUTOBOT)
		{
			switch (a)
			{
				case Actor.Trooper_Vehicon:
				return autotrooperAtlas;
				case Actor.Ironhide_Brawl:
				return ironhideAtlas;
				case Actor.Prowl_Switchblade:
				return prowlAtlas;
				default:
				return prowlAtlas;
			}
		}
		else
		{
			switch (a)
			{
				case Actor.Trooper_Vehicon:
				return vehiconAtlas;
				case Actor.Ironhide_Brawl:
				return brawlAtlas;
				case Actor.Prowl_Switchblade:
				return switchbladeAtlas;
				default:
				return prowlAtlas;
			}
		}
	}

	/// <summary>
	/// Mouth sprite position for each actor, for example (-23, 28) for Ironhide_Brawl outside
	/// AUTOBOT; actors without a case get (0, 0).
	/// </summary>
	Vector2 GetActorOffset(Actor a)
	{
		if (faction == Faction.AUTOBOT)
		{
			switch (a)
			{
				case Actor.Trooper_Vehicon:
				return new Vector2(4f, -15);
				case Actor.Ironhide_Brawl:
				return new Vector2(3f, -40);
				case Actor.Prowl_Switchblade:
				return new Vector2(6.1f, -39);
				default:
				return new Vector2(0f, 0f);
			}
		}
		else
		{
			switch (a)
			{
				case Actor.Trooper_Vehicon:
				return new Vector2(1f, -16);
				case Actor.Ironhide_Brawl:
				return new Vector2(-23f, 28);
				case Actor.Prowl_Switchblade:
				return new Vector2(4.6f, -39f);
				default:
				return new Vector2(0f, 0f);
			}
		}
	}

	void Awake()
	{
		// Read once here, so atlas and offset choices keep this faction, while SetSpeech and
		// PrintSpeech read the faction again on each line.
		faction = IGameUI.GetFactionClient();
	}

	IEnumerator Start ()
	{
		// The panel stays active for its first second, then stays hidden until ShowMentorText
		// reactivates it.
		yield return new WaitForSeconds(1.0f);
		mainPanel.SetActive(false);
	}

	void OnDestroy()
	{
		if (UIDataStore.instance!= null)
		{
			UIDataStore.instance.SetValue<string>("tutorialMentorSprite", null);
		}
	}
	
	private void ShowFrame()
	{
		// The actor comes from m_nextData, so this must run before SetSpeech clears it.
		SetActor(GetActorData(m_nextData.actor, faction));
		m_FrameBottomAlphaIn.Play(true);
		m_FrameTopAlphaIn.Play(true);
	
		AudioManager.PostEvent("GUI/Tutorial/Panel_Open", Fabric.ActionType.PlaySound, gameObject);
	}
	
	public void ExpandFrame()
	{
		m_FrameBottomPositionIn.ResetToBeginning();
		m_FrameBottomPositionIn.Play(true);
		m_FrameActorWParamIn.ResetToBeginning();
		m_FrameActorWParamIn.Play(true);
		m_FrameActorZParamIn.ResetToBeginning();
		m_FrameActorZParamIn.Play(true);
	}
	
	private void SetActor(ActorData a)
	{
		m_currentActorData = a;

		UIAtlas atlas = GetActorAtlas(m_currentActorData.actor);
		Vector2 offset = GetActorOffset(m_currentActorData.actor);

		mouthSprite.atlas = atlas;
		actorSprite.atlas = atlas;
		mouthSprite.transform.localPosition = offset;
		mouthSprite.MakePixelPerfect();
		actorOverlaySprite.atlas = atlas;
		UIDataStore.instance.SetValue<string>("tutorialMentorSprite", "0");
	}
	
	public void OnActorTweenInComplete()
	{
		m_actorVisible = true;
		ShowSpeechPanel();
	}
	
	private void ShowSpeechPanel()
	{
		m_SpeechPanelTweenIn.ResetToBeginning();
		m_SpeechPanelTweenIn.Play(true);
		
		SetSpeech();
	}
	
	private void SetSpeech()
	{
		if (m_nextData == null)
		{
			Logging.Logger.Error(GameLog.TUTORIAL, "No data to work with");
			return;
		}

		// Stops any earlier PrintSpeech so that two lines do not type into the same label at once.
		StopAllCoroutines();
		StartCoroutine(PrintSpeech(m_nextData));

		string voiceAudioEvent = TextManager.Voice(m_nextData.GetTextID(IGameUI.GetFactionClient()));
		if (!StringUtils.IsNullOrWhiteSpace(voiceAudioEvent))
		{
			AudioManager.PostEvent(voiceAudioEvent, gameObject);
			// Kept so that StopSpeech can stop this voice when the speech panel hides.
			currentSpeechEvent = voiceAudioEvent;
		}

		if (m_nextData != null && m_nextData.pointers != null && m_nextData.pointers.Length > 0 && UITutorialPointerManager.Instance)
		{
			UITutorialPointerManager.Instance.AddPointers(this, m_nextData.pointers);
		}

		// A null value tells OnActorTweenOutComplete to close the panel instead of showing another
		// frame.
		m_nextData = null;
	}
	
	public void CollapseFrame()
	{
		if (UITutorialPointerManager.Instance)
		{
			UITutorialPointerManager.Instance.RemovePointers(this);
		}

		// From here ShowMentorText only stores incoming lines until OnActorTweenOutComplete runs.
		m_actorHiding= true;
		m_FrameBottomPositionOut.ResetToBeginning();
		m_FrameBottomPositionOut.Play(true);
		m_FrameActorWParamOut.ResetToBeginning();
		m_FrameActorWParamOut.Play(true);
		m_FrameActorZParamOut.ResetToBeginning();
		m_FrameActorZParamOut.Play(true);
	}
	
	public void HideFrame()
	{
		m_FrameBottomAlphaOut.ResetToBeginning();
		m_FrameTopAlphaOut.ResetToBeginning();
		m_FrameBottomAlphaOut.Play(true);
		m_FrameTopAlphaOut.Play(true);
	}
	
	public void HideSpeechPanel()
	{
		// Hiding before the tween-in has finished is refused, and the speech panel is left as it
		// is.
		if (!m_actorVisible)
		{
			UnityEngine.Debug.Log("Hide failed as actor not visible yet");
			return;
		}
		
		m_actorHiding = true;

		// Deferred while text is still typing; PrintSpeech retries it once the text finishes.
		if (waitingForSpeechScroll)
		{
			retryHidePanel = true;
			return;
		}
		
		m_SpeechPanelTweenOut.ResetToBeginning();
		m_SpeechPanelTweenOut.Play(true);
		
		retryHidePanel = false;

		AudioManager.PostEvent("GUI/Tutorial/Panel_Close", Fabric.ActionType.PlaySound, gameObject);
		StopSpeech();
	}
	
	private string currentSpeechEvent;
	
	public void ShowMentorText(MentorDialogueData.DialogueLetterboxAction a)
	{
		mainPanel.SetActive(true);
		m_nextData = a;
		
		if (m_actorHiding)
			return;
		
		if (!m_actorVisible)
		{
			ShowFrame();
		}
		else
		{
			// The same speaker continues in place. A different speaker first hides the speech
			// panel, and the stored line is shown by OnActorTweenOutComplete.
			if (m_currentActorData.actor == m_nextData.actor)
				SetSpeech();
			else
				HideSpeechPanel();
		}
	}

	private ActorData GetActorData(WelreLia.Bot botUid, Faction faction)
	{
		WelreLia.Bot uidToMatch = botUid;
		ActorData[] sourceArray = GetActorDataSet(faction);
		ActorData foundData = Array.Find(sourceArray, actorData => actorData.botUid == uidToMatch);

		// The is test is false for null, so a missing match falls through to the error and the
		// placeholder.
		if (foundData is ActorData)
			return foundData;
		
		Logging.Logger.Error(GameLog.GAME_COMPONENTS,
							 "No mentor actor found matching uid " + uidToMatch);

		return new ActorData { actor = Actor.Unassigned, sprite = string.Empty };
	}

	private ActorData GetActorData(Actor actor, Faction faction)
	{
		Actor matchActor = actor;
		ActorData[] sourceArray = GetActorDataSet(faction);
		ActorData foundData = Array.Find(sourceArray, actorData => actorData.actor == matchActor);
		
		if (foundData != null)
			return foundData;
		
		Logging.Logger.Error(GameLog.GAME_COMPONENTS,
							 "No mentor actor found matching " + matchActor);

		return new ActorData { actor = Actor.Unassigned, sprite = string.Empty };
	}

	private ActorData[] GetActorDataSet(Faction faction)
	{
		switch ( faction )
		{
		case Faction.AUTOBOT:
			return UITutorialMentorPanels.Instance.m_autobotActors;
			
		case Faction.DECEPTICON:
			return UITutorialMentorPanels.Instance.m_decepticonActors;
		}

		Logging.Logger.Error(GameLog.TUTORIAL, "Unsupported faction");
		// Only AUTOBOT and DECEPTICON have actor sets; any other faction gets null.
		return null;
	}

	public void OnActorTweenOutComplete()
	{
		m_actorHiding = false;
		m_actorVisible = false;
		
		// A line that arrived while the actor was hiding gets a fresh frame; otherwise the
		// tutorial instruction resumes and the panel closes.
		if (m_nextData != null)
		{
			ShowFrame();
		}
		else
		{
			UITutorialInstruction.Instance.Resume();
			mainPanel.SetActive(false);
		}
	}
	
	IEnumerator PrintSpeech(MentorDialogueData.DialogueLetterboxAction data)
	{
		if (data == null)
		{
			Logging.Logger.Error(GameLog.TUTORIAL, "No data to work with");
			yield break;
		}
		
		Faction faction = IGameUI.GetFactionClient();
		TextID textId = data.GetTextID(faction);
		LocalizedText language = LocalizedText.New(textId);
		string defaultText = language.GetLocalizedText();

		if (StringUtils.IsNullOrWhiteSpace(defaultText))
			defaultText = "MISSING TEXT";

		if (defaultText.Contains("{USERNAME}"))
			defaultText = defaultText.Replace("{USERNAME}", IGameUI.GetDisplayName());

		string text;
		// A prefix takes priority and skips the inserts: prefix "A: " with text "Go" gives "A:
		// Go". Otherwise the inserts fill the {0}, {1} placeholders through string.Format.
		if (!StringUtils.IsNullOrWhiteSpace(data.prefix))
			text = data.prefix + defaultText;
		else if (data.inserts != null)
			text = string.Format(defaultText, data.inserts);
		else
			text = defaultText;

		waitingForSpeechScroll = true;
		
		int visibleTextLength = 1;
		string visibleText = string.Empty;
		string textWithHeader;

		string actorName = LocalizedText.New(GetActorData(data.actor, IGameUI.GetFactionClient()).name).GetLocalizedText();

		// Reveals one more character per step, from 1 up to the full length. Each step rewrites
		// the whole label; the name header keeps its case while the body is upper-cased.
		while (visibleTextLength <= text.Length)
		{
			textWithHeader = string.Format("[{0}]{1}{2}[-]", ACTOR_NAME_COLOR, actorName, ": ");
			visibleText = text.Substring(0, visibleTextLength);
			UIDataStore.instance.SetValue<string>("tutorialMentorText", textWithHeader + visibleText.ToUpper());
			// Re-anchors the background so it follows the growing text.
			spriteBackgroundWidget.UpdateAnchors();
			visibleTextLength += 1;
			yield return new WaitForSeconds(SPEECH_CHARACTER_DELAY);
		}

		// Write the finished text to chat.
		if (!data.SeenInChat)
		{
			WriteToChat(text, actorName);
			data.SeenInChat = true;
		}

		waitingForSpeechScroll = false;
		
		if (retryHidePanel)
		{
			yield return new WaitForSeconds(0.5f);
			HideSpeechPanel();
		}
	}

	private void WriteToChat(string text, string user)
	{
		IGameUI.GetChat().LocalMentorMessage(user, IGameUI.GetFactionClient(), text);
	}

	void StopSpeech()
	{
		// Only the last voice event started by SetSpeech is stopped.
		if (!StringUtils.IsNullOrWhiteSpace(currentSpeechEvent))
			AudioManager.PostEvent(currentSpeechEvent, Fabric.ActionType.StopSound, null);
	}
}
