using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UITutorialInstruction : MonoBehaviour 
{
	public TweenAlpha m_InstructionTweenIn;
	public TweenAlpha m_InstructionTweenOut;
	public GameObject m_forwardBackPanel;
	public GameObject m_wasdSpacePanel;
	public GameObject m_keyPanel;
	public GameObject m_mousePanel;
	public GameObject m_nitroPanel;
	public GameObject m_camZoomPanel;
	public GameObject m_jumpPanel;
	public GameObject m_chargeWeaponPanel;
	public GameObject m_sustainedWeaponPanel;
	public GameObject m_lockOnPanel;
	public UILabel m_instructionText;
	public GameObject m_damageTypesPanel;
	public GameObject m_drivingPanel;
	public UIKeyBindingImage m_keySprite;
	public UIKeyBindingImage m_mouseSprite;
	public UISprite m_damageTypesSprite;

	private enum ControlType
	{
		None,
		Key,
		Mouse
	}
	
	private List<TutorialInstructionData> m_instructions = new List<TutorialInstructionData>();
	private bool m_showing = false;
	private bool m_hiding = false;
	private bool m_isModal = false;
	private bool m_suspended = false;
	private float m_lastReminderBeepTime = 0;
	private float m_showTime = 0;
	private float m_delayAfterMessage = 0;

	public TutorialInstructionData m_topMessage { get { return m_instructions.Count > 0 ? m_instructions[0] : null; } }

	private int m_maxLabelWidth = 700;

	// Singleton
	private static UITutorialInstruction instance;
	public static UITutorialInstruction Instance { get { return instance; } }
	
	public delegate void InstructionClosedEventHandler(TutorialInstructionData popup);
	public event InstructionClosedEventHandler OnInstructionDismissed;
	
	
	void Awake ()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		HideAllIcons();
		GetComponent<UIWidget>().alpha = 0f;
	}
	
	private string GetMessageTextRaw(TutorialInstructionData message)
	{
		string result = message.debugText;
		if (StringExtensions.IsNullOrWhiteSpace(result))
		{
			result = message.GetText();
		}
		else
		{
			Logging.Logger.Warning(GameLog.TUTORIAL, "Instruction box is using placeholder text. Ask Alex R for an appropriate TextID");
		}
		
		if (StringExtensions.IsNullOrWhiteSpace(result))
		{
			Logging.Logger.Error(GameLog.TUTORIAL, "Instruction box has no message");
			result = "MISSING TEXT";
		}
		return result;
	}
	
	private string GetMessageText(TutorialInstructionData message)
	{
		string result = GetMessageTextRaw(message);
		
		if (message.popupType == TutorialInstructionData.PopupType.ClosedByPlayer)
		{			
			// Append Press to continue message
			result += "\n\n" + LocalizedString.New(TextID.UIGamePressToContinue);
		}
		
		return result;
	}
	
	public void ShowInstruction(TutorialInstructionData message)
	{
		Logging.Logger.Debug(GameLog.TUTORIAL, "Showing instruction " + message);
		
		// if message is already showing, no reason to replay, and no reason to alter existing instructions
		if (message == m_topMessage)
		{
			return;
		}
		
		// Worked out before the list is reordered. If the previous top message is still speaking,
		// the new message must not tween the panel out over it.
		bool restart = (m_topMessage != null && m_topMessage.IsPlayingVO);
		
		message.isExpiring = false;
		message.HasBeenShown = false;
		
		bool showingNow = false;
		
		// Re-showing a queued message first removes it, so it is queued again by priority and
		// never appears twice.
		if (m_instructions.Contains(message))
		{
			m_instructions.Remove(message);
		}
		
		// insert new message into instruction pile, using priority
		for (int i = 0; !showingNow && (i < m_instructions.Count); i++)
		{
			if (m_instructions[i].CompareTo(message) > 0 && !m_instructions[i].IsPlayingVO)
			{ 
				// we can override this text if it isn't already playing vo
				m_instructions.Insert(i, message);
				showingNow = true;
			}
		}
		
		if (!showingNow) 
		{
			// None of the existing messages have a lower priority than this one, so we should show it after everything else
			m_instructions.Add(message);
		}
		
		// pop up a message box, or change its contents
		if (!m_hiding) 
		{
			if (m_showing)
			{
				// The panel is showing, so we're either updating the message or showing it after closing
				if (m_topMessage == message && !restart)
				{
					// we want top message to come on screen
					InstructionTween(false);
				}
			} 
			else 
			{
				SetMessage(message);
			}
		}
	}
	
	public void HideInstruction(TutorialInstructionData message)
	{
		Logging.Logger.Debug(GameLog.TUTORIAL, "Hiding instruction " + message);
				
		if (m_topMessage == message && m_showing)
		{
			if (m_hiding)
			{
				Logging.Logger.Info(GameLog.TUTORIAL, "Instruction is already hiding");
			}
			else
			{
				HideInstruction(message.priority);
			}
		} 
		else 
		{   
			// This one isn't being shown, remove it from the pile
			m_instructions.Remove(message);
		}
	}
	
	public void HideInstruction(TutorialInstructionData.Priority priority = TutorialInstructionData.Priority.Normal, bool hideAll = false)
	{
		Logging.Logger.DebugFormat(GameLog.TUTORIAL, "Hiding instructions, priority {0}, hideall {1}", priority, hideAll);
				
		if(m_topMessage == null)
		{
			return;
		}
		
		if (hideAll && m_instructions.Count > 0) // Should remove anything of equal or lesser priority (HIDALGO message comes frequently, and Ship Selected should override it)
		{
			m_instructions.RemoveAll(delegate(TutorialInstructionData instruction) 
			{
				// The top message is skipped here because the priority check below decides its
				// fate. Messages the player must close are never dropped in bulk.
				return instruction != m_topMessage && instruction.priority <= priority
					&& instruction.popupType == TutorialInstructionData.PopupType.ClosedByScript;
			});
		}
		
		// Priority is compared with <=, so a hide request of equal priority closes the top
		// message. A message with VO playing is only marked as expiring, and Update hides it once
		// VOEnded is set.
		if (m_topMessage.priority <= priority)
		{
			if (!m_topMessage.IsPlayingVO)
			{
				if (OnInstructionDismissed != null)
				{
					OnInstructionDismissed(m_topMessage);
				}
				DoHideInstruction();
			} 
			else 
			{
				// delay hiding until VO has finished
				m_topMessage.isExpiring = true;
			}
		}
		else
		{
			Logging.Logger.Info(GameLog.TUTORIAL, "Ignoring call to hide tutorial instruction as current instruction has a higher priority");
			
			if (m_instructions.Count > 0)
			{
				//remove the first lower priority message in the list, incase we're not closing the top message
				m_instructions.Remove(m_instructions.Find(delegate(TutorialInstructionData instruction) 
				{
					return instruction.priority <= priority;
				} ));	
			}
		}
		
		// This is as much a failsafe as anything
		if (m_instructions.Count == 0)
		{
			TutorialSequence.instance.ClearSpeechBlock(this);
		}
	}
	
	/// <summary>
	/// force skips the tween. The out tween is sampled at its end and the completion handler runs
	/// at once. Resume uses this path, when the panel may have stayed inactive.
	/// </summary>
	private void DoHideInstruction(bool force = false)
	{
		if (!m_suspended)
		{
			// Read before RemoveAt(0), because afterwards m_topMessage is the next message or
			// null.
			m_delayAfterMessage = m_topMessage.delayAfterMessage;
			
			if (UITutorialPointerManager.Instance)
			{
				UITutorialPointerManager.Instance.RemoveAllPointers();
			}
			
			// Callers must make sure the list is not empty. Here m_topMessage was checked to be
			// non-null before this call.
			m_instructions.RemoveAt(0);
			StopCoroutine("ShowAfterPause");
			if (force)
			{
				m_showing = false;
				m_hiding = true;
				m_InstructionTweenOut.Sample(1, false);
				OnInstructionTweenOutComplete();
			}
			else
			{
				InstructionTween(false);
			}
		} 
		else 
		{
			// While suspended nothing is removed. Resume finds the expiring flag and force-hides
			// the message.
			m_topMessage.isExpiring = true;
		}
	}
	
	public void OnInstructionTweenOutComplete()
	{
		if (m_delayAfterMessage > 0)
		{
			StartCoroutine(PauseAfterMessage_Coroutine());
		}
		else
		{
			FinishedHiding();
		}
	}
	
	private IEnumerator PauseAfterMessage_Coroutine()
	{
		// The next message stays hidden for the delay the closed message asked for.
		yield return new WaitForSeconds(m_delayAfterMessage);
		m_delayAfterMessage = 0;
		FinishedHiding();
		yield break;
	}
	
	private void FinishedHiding()
	{
		m_hiding = false;
		
		if (m_topMessage != null)
		{
			// Message is still ready to be shown - update the panel
			SetMessage(m_topMessage);
		}
	}
	
	private void SetMessage(TutorialInstructionData message)
	{
		string messageText = GetMessageText(message);
		m_instructionText.text = messageText;
		m_instructionText.AssumeNaturalSize();
		m_instructionText.width = Mathf.Min(m_instructionText.width, m_maxLabelWidth);

		ShowIcons(message);
		
		StopCoroutine("ShowAfterPause");
		// This uses m_topMessage, not the argument. When they differ, ShowAfterPause logs a
		// warning.
		StartCoroutine("ShowAfterPause", m_topMessage);
		m_lastReminderBeepTime = Time.time;
	}
	
	IEnumerator ShowAfterPause(TutorialInstructionData message) 
	{
		Logging.Logger.Debug(GameLog.TUTORIAL, "Starting 'ShowAfterPause'");
		if (message == null)
		{
			TutorialSequence.instance.ClearSpeechBlock(this);
			yield break;
		}
		
		if (message != m_topMessage)
		{
			Logging.Logger.Warning(GameLog.TUTORIAL, "Showing a message that is not the current top message");
		}
		
		m_showing = true;
		
		// Waits while the loading screen has the panel suspended, or while another user holds the
		// shared speech channel.
		while (m_suspended || !TutorialSequence.instance.CanUseSpeech(this))
		{
			yield return null;
		}
		
		if(!message.VOEnded && message.playSpeech && !StringExtensions.IsNullOrWhiteSpace(message.SpeechEvent))
		{
			TutorialSequence.instance.SetSpeechBlock(this);
		}
		
		// The text is on screen half a second before VO and the beep start. m_showTime is taken
		// after this wait, so waitBeforeBeeps counts from that point.
		yield return new WaitForSeconds(0.5f);
		
		m_showTime = Time.time;
		
		// feed vo
		if (!message.VOEnded && message.playSpeech && !StringExtensions.IsNullOrWhiteSpace(message.SpeechEvent))
		{
			AudioManager.PostEvent(message.SpeechEvent, this.gameObject);
			message.VORequested();
		}
		if (!m_suspended)
		{
			PlayBeep();
		}
		
		// Popup message should be modal so we can close with a key press
		if (message.popupType ==  TutorialInstructionData.PopupType.ClosedByPlayer)
		{
			m_isModal = true;
		} 
		else 
		{
			m_isModal = false;
		}
		
		// Animate
		InstructionTween(true);
		
		if (message.pointers != null && message.pointers.Length > 0)
        {
            if (UITutorialPointerManager.Instance)
            {
                UITutorialPointerManager.Instance.AddPointers(this, message.pointers);
            }
        }   
		
		message.HasBeenShown = true;
		
		yield break;
	}

	void Update () 
	{	
		if (m_suspended)
		{
			return;
		}
		
		if (m_topMessage != null)
		{
			if (!StringExtensions.IsNullOrWhiteSpace(m_topMessage.SpeechEvent) 
			    && !m_topMessage.VOStarted && AudioManager.IsEventActive(m_topMessage.SpeechEvent))
			{
			    m_topMessage.VOStarted = true;
			}
			
			// Because && binds tighter than ||, this is true on every frame for a message without
			// a speech event. That message counts as finished at once. A message with speech ends
			// when it times out, or when it has started and its event is no longer active.
			if (StringExtensions.IsNullOrWhiteSpace(m_topMessage.SpeechEvent) 
			    || (!m_topMessage.VOEnded)
			    && (m_topMessage.VOTimedOut || (m_topMessage.VOStarted && !AudioManager.IsEventActive(m_topMessage.SpeechEvent))))
			{
				// Speech is finished - hide the popup panel
				m_topMessage.VOEnded = true;
				TutorialSequence.instance.ClearSpeechBlock(this);

				// Check if the new top message has a higher priority, in which case we should show it instead of this message
				TutorialInstructionData priorityMessage = m_topMessage;
				// Finds the last queued message whose priority is above the current top message.
				// If one exists, the current message gives way.
				foreach (TutorialInstructionData instruction in m_instructions)
				{
					if (instruction.priority > m_topMessage.priority)
					{
						priorityMessage = instruction;
					}		
				}
				
				// Do we want to show a higher message?
				if (priorityMessage != m_topMessage)
				{
					// Should we remove the current message - is it hidden by player?
					if (m_topMessage.isExpiring)
					{
						m_instructions.Remove(m_topMessage);
					}
					// if not re-sort the list as this message has been removed for now, and if a mission panel has been closed since, 
					// but VO is still playing, this will have been blocked from being shown too
					m_instructions.Sort();
					
					InstructionTween(false);
				}
			}							  
		}
		
		// F closes only ClosedByPlayer messages (m_isModal). It is ignored while the panel is
		// tweening out or has not yet finished showing.
		if (Input.GetKeyDown(KeyCode.F) && m_isModal)
		{
			if (!m_hiding && m_showing)
			{
				if(OnInstructionDismissed != null) 
				{
					OnInstructionDismissed(m_topMessage);
				}
				
				DoHideInstruction();
			}
		}
		
		// Expiring messages, and those closed automatically, wait both for HasBeenShown and for
		// VOEnded. The panel never cuts speech off.
		if( m_topMessage != null && m_topMessage.HasBeenShown
		    && (m_topMessage.isExpiring
		    || (m_topMessage.popupType == TutorialInstructionData.PopupType.ClosedAutomatically)))
		{
			// If message has been banished by the player, finish playing any audio before closing
			if (m_topMessage.VOEnded)
			{
				if (!m_hiding)
				{
					HideInstruction(m_topMessage);
				}
			}
		}
		else if (m_topMessage != null && m_topMessage.reminderBeeps 
			&& ((Time.time - m_showTime) > m_topMessage.waitBeforeBeeps)
			&& ((Time.time - m_lastReminderBeepTime) >= 10f))
		{
			// Some messages should keep prodding the player to read them, once the have been visible long enough
			PlayBeep();
		}
	}
	
	private void ShowIcons(TutorialInstructionData message) 
	{
		HideAllIcons();
		ShowIconType(message.graphicType);
	}
	
	private void HideAllIcons() 
	{
		m_forwardBackPanel.gameObject.SetActive(false);
		m_wasdSpacePanel.gameObject.SetActive(false);
		m_keyPanel.gameObject.SetActive(false);
		m_mousePanel.gameObject.SetActive(false);
		m_nitroPanel.gameObject.SetActive(false);
		m_camZoomPanel.gameObject.SetActive(false);
		m_jumpPanel.gameObject.SetActive(false);
		m_chargeWeaponPanel.SetActive(false);
		m_sustainedWeaponPanel.SetActive(false);
		m_lockOnPanel.SetActive(false);
		m_damageTypesPanel.SetActive(false);
		m_drivingPanel.SetActive(false);
	}
	
	private void ShowIconType(TutorialInstructionData.GraphicType iconType) 
	{
		// The Driving graphic carries its own content, so the text label is hidden for it.
		bool printText = true;
		GameObject graphic = null;
		
		switch(iconType)
		{
		case TutorialInstructionData.GraphicType.Driving:
			graphic = m_drivingPanel;
			printText = false;
			break;
		case TutorialInstructionData.GraphicType.Movement:
			graphic = m_wasdSpacePanel;
			m_wasdSpacePanel.GetComponent<UITutorialMovementControls>().ShowAll();
			break;
		case TutorialInstructionData.GraphicType.Nitrous:
			graphic = m_nitroPanel;
			break;
		case TutorialInstructionData.GraphicType.CameraZoom:
			graphic = m_camZoomPanel;
			break;
		case TutorialInstructionData.GraphicType.Jump:
			graphic = m_jumpPanel;
			break;
		case TutorialInstructionData.GraphicType.ChargeWeapon:
			graphic = m_chargeWeaponPanel;
			break;
		case TutorialInstructionData.GraphicType.SustainedWeapon:
			graphic = m_sustainedWeaponPanel;
			break;
		case TutorialInstructionData.GraphicType.LockOnAndFire:
			graphic = m_lockOnPanel;
			break;
		case TutorialInstructionData.GraphicType.Weapon1:
			graphic = m_keyPanel;
			m_keySprite.ChangeInput(InputToAction.ActionIndex.Weapon1);
			break;
		case TutorialInstructionData.GraphicType.Weapon2:
			graphic = m_keyPanel;
			m_keySprite.ChangeInput(InputToAction.ActionIndex.Weapon2);
			break;
		case TutorialInstructionData.GraphicType.Weapon3:
			graphic = m_keyPanel;
			m_keySprite.ChangeInput(InputToAction.ActionIndex.Weapon3);
			break;
		case TutorialInstructionData.GraphicType.Transform:
			graphic = m_keyPanel;
			m_keySprite.ChangeInput(InputToAction.ActionIndex.Transform);
			break;
		case TutorialInstructionData.GraphicType.FireWeapon:
			graphic = m_mousePanel;
			m_mouseSprite.ChangeInput(InputToAction.ActionIndex.FireWeapon);
			break;
		case TutorialInstructionData.GraphicType.SparkDamage:
			graphic = m_damageTypesPanel;
			m_damageTypesSprite.spriteName = "Physical";
			break;
		case TutorialInstructionData.GraphicType.ShieldDamage:
			graphic = m_damageTypesPanel;
			m_damageTypesSprite.spriteName = "Plasma";
			break;
		case TutorialInstructionData.GraphicType.ShieldAndSparkDamage:
			graphic = m_damageTypesPanel;
			m_damageTypesSprite.spriteName = "Electrical";
			break;
		}
		
		if (graphic != null)
		{
			graphic.SetActive(true);
			UIWidget widget = graphic.GetComponent<UIWidget>();
			if (widget)
			{
				widget.UpdateAnchors();
			}
		}
		
		m_instructionText.gameObject.SetActive(printText);
	}
	
	private void InstructionTween(bool play) 
	{
		// A second tween out while one is running is refused. m_hiding is cleared only in
		// FinishedHiding.
		if (m_hiding)
		{
			Logging.Logger.Error(GameLog.TUTORIAL, "Already hiding");
			return;
		}
		
		Logging.Logger.Debug(GameLog.TUTORIAL, "Starting instruction tween " + play);
		
		if (play)
		{
			m_InstructionTweenIn.ResetToBeginning();
			m_InstructionTweenIn.Play(true);
		} 
		else 
		{
			m_showing = false;
			m_hiding = true;
			
			m_InstructionTweenOut.ResetToBeginning();
			m_InstructionTweenOut.Play(true);
		}
	}
	
	void WriteToChat(string text)
	{
		IGameUI.GetChat().LocalMentorMessage(null, Faction.UNKNOWN, text);
	}
	
	public void Suspend()
	{
		if (m_suspended)
		{
			return;
		}
		
		m_suspended = true;
			
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
		
		if (UITutorialPointerManager.Instance)
		{
			UITutorialPointerManager.Instance.HideAll();
		}
	}
	
	public void Resume()
	{
		if (!m_suspended)
		{
			return;
		}
		
		// The loading screen has now closed, and the game scene is loaded, these elements need to appear
		m_suspended = false;
			
		foreach (Transform child in this.transform)
		{
			child.gameObject.SetActive(true);
		}
		
		// A message that expired while the panel was suspended is closed without a tween.
		if (m_topMessage != null && m_showing && m_topMessage.isExpiring)
		{
			// An instruction has been left up, and expired while we were on the loading screen
			DoHideInstruction(true);
		}
		else if (UITutorialPointerManager.Instance)
		{
			UITutorialPointerManager.Instance.ShowAllPointers();
		}
	}
	
	private void PlayBeep()
	{
		AudioManager.PostEvent("GUI/Tutorial/Panel_Text", null);
		m_lastReminderBeepTime = Time.time;
	}
	
	public bool HasInstruction(TutorialInstructionData data)
	{
		return m_instructions.Contains(data);
	}

	//Quick Hack to deal with tutorial reset after level restart and loading screen skip. To use properly
	//new loading screen should take this into account, as TutorialSequence is challenging to
	//reset properly.
	public void Reset()
	{
		// Clears the queue without raising OnInstructionDismissed and without clearing the speech
		// block.
		m_instructions.Clear();
		if (m_showing)
		{
			GetComponent<UIWidget>().alpha = 0;
			m_showing = false;
		}
	}
}
