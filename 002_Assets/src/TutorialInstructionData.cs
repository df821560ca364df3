using System;
using UnityEngine;

using Logging;

/// <summary>
/// Serialized popup settings for one instruction: text, key hints, graphic, pointers, priority and
/// voice over timing.
/// </summary>
[Serializable]
public class TutorialInstructionData : IComparable<TutorialInstructionData>
{
	const int DEFAULT_FONT_SIZE = 30;
	const int MAX_FONT_SIZE = 40;
	const int MIN_FONT_SIZE = 10;
	const float VO_TIMEOUT = 2f;

	/// <summary>
	/// Seconds between reminder beeps.
	/// </summary>
	public const float REMINDER_BEEP_FREQUENCY = 10f;

	/// <summary>
	/// Lazy match, so "[a] x [b]" gives two matches rather than one spanning both.
	/// </summary>
	const string REGEX_PATTERN = @"\[.*?]";
	
	public enum Priority
	{
		// Normal priority these are probably always instructions and should not be colliding.
		Normal,
		// To be safe we have lots of priorities for state management these can be used by the controller
		StateManageInstruction_Weapon,
		StateManageInstruction_Form,
		StateManageInstruction_Area,

		[HideInInspector]
		Override = 99
	};

	public enum GraphicType
	{
		None,
		Movement,
        [HideInInspector][Obsolete]
    	PlayerControl,
        [HideInInspector][Obsolete]
        Other,
        Driving,
        [HideInInspector][Obsolete]
        KeyboardSteer,
        Nitrous,
        CameraZoom,
        Jump,
        ChargeWeapon,
        SustainedWeapon,
        LockOnAndFire,
        Weapon1,
        Weapon2,
        Weapon3,
		SparkDamage,
		ShieldDamage,
		ShieldAndSparkDamage,
		Transform,
		FireWeapon,
        MouseSteer
	}

	public bool isExpiring { get; set; }
	public bool hideAutomatically { get; set; }
	public bool HasBeenShown { get; set; }

	/// <summary>
	/// False before the voice over starts and after it ends; with speech off or no event it is
	/// always false, since VOEnded is then true.
	/// </summary>
	public bool IsPlayingVO { get { return VOStarted && !VOEnded; } }
	public bool VOStarted { get; set; }
	public bool VOTimedOut
	{
		get
		{
			// Times out only when a request was made more than 2s ago (VO_TIMEOUT) and playback
			// never began; it logs a warning on every read that is true.
			if (!VOStarted && voRequestTime > 0f && Time.time - voRequestTime > VO_TIMEOUT)
			{
				Logger.Warning(GameLog.TUTORIAL, "Tutorial instruction VO timed out - check for fabric warnings / errors");
				return true;
			}
			return false;
		}
	}

	public TextID GetTextID(Faction faction)
	{
		// An unknown faction gets Unassigned, even if a shared textId is set.
		if (faction == Faction.UNKNOWN)
		{
			Logger.Error(GameLog.TUTORIAL, "Unknown faction supplied");
			return TextID.Unassigned;
		}

		// A shared textId wins over the faction specific ids.
		if (textId != TextID.Unassigned)
		{
			return textId;
		}
		
		return (faction == Faction.AUTOBOT) ? autobotTextId : decepticonTextId;
	}

	public enum PopupType
	{
		ClosedByScript,
		ClosedByPlayer,
		ClosedAutomatically
	};

	public bool logToChat = true;
	
	public TextID textId;
	public TextID autobotTextId;
	public TextID decepticonTextId;
	public InputToAction.BindingKeySlot[] keyIndexes;
	public InputToAction.ActionIndex[] actionIndexes;
	public string debugText;
	public PopupType popupType;
	public float readTimeOverride;
	public GraphicType graphicType;
	public UITutorialPointer.Config[] pointers;
	public Priority priority;
	
	// This is a bit if more than is needed, but we want to be able to test it easily
	// within the editor and make most of the values appropriate to change
	[Range(MIN_FONT_SIZE, MAX_FONT_SIZE)]
	public int fontSize = DEFAULT_FONT_SIZE;
	public bool reminderBeeps;
	public float waitBeforeBeeps;
	public float delayAfterMessage;
	
	public bool playSpeech = true;
	float voRequestTime;
	bool m_voEnded;
	
	public bool VOEnded
	{
		get
		{
			// No speech, or a blank speech event, counts as already ended, so nothing waits on
			// audio that never plays.
			return !playSpeech || StringUtils.IsNullOrWhiteSpace(SpeechEvent) || m_voEnded;
		}
		set
		{
			m_voEnded = value;
		}
	}

	public string SpeechEvent
	{
		get
		{
			return TextManager.Voice(GetTextID(IGameUI.GetFactionClient()));
		}
	}
	
	public string GetText()
	{
		// If the text contains special format parameters, check the number and fill them in
		int numFormatParams = StringUtils.CountFormatParameters(TextManager.Text(GetTextID(IGameUI.GetFactionClient())));
		if ((numFormatParams > 0) && (actionIndexes != null) && (keyIndexes != null))
		{
			if (actionIndexes.Length != keyIndexes.Length)
			{
				Debug.LogWarning("Key Index(" + keyIndexes.Length + ") and Action Index(" + actionIndexes.Length + ") are not the same length");
			}

			// Sized by format parameters and filled only up to the shortest of parameters,
			// actions and keys.
			var keyNames = new string[numFormatParams];
			int count = Math.Min(numFormatParams, Math.Min(actionIndexes.Length, keyIndexes.Length));
			for (int i = 0; i < count; i++)
			{
				keyNames[i] = InputManager.GetKeyName(InputToAction.InputContext.InGame, keyIndexes[i],
													  actionIndexes[i], InputToAction.ActionNameFormat.ShortName);
			}
			
			return LocalizedText.New(GetTextID(IGameUI.GetFactionClient()), keyNames).GetLocalizedText();
		}
		return LocalizedText.New(GetTextID(IGameUI.GetFactionClient())).GetLocalizedText();
	}

	public void VORequested()
	{
		voRequestTime = Time.time;		
	}

	public int CompareTo(TutorialInstructionData other)
	{
		// Reversed order, so higher priorities sort first; Override (99) leads.
		return other.priority - priority;
	}

	public int CompareTo(object obj)
	{
		var rhs = (TutorialInstructionData)obj;
		return rhs.priority.CompareTo(priority);
	}
}
