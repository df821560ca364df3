/*
 * Queues HUD notification messages and plays one at a time on a label, fading it in and out with
 * two alpha tweens. Subclasses queue entries through AddNotificationToQueue or HideNotification.
 * When nothing is playing, Update picks the highest-priority entry and starts the ShowNotification
 * coroutine, which keeps ShowingNotification set until it ends. While one plays, only Overide and
 * Overwrite entries can interrupt it. Opening the hangar cancels the current notification and
 * fades the label out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logging;

public class TUUINotification : MonoBehaviour
{
	/// <summary>
	/// One queued entry; priority holds the integer value of a PriorityLevel, and the killer and
	/// target fields are used only by primary_death entries.
	/// </summary>
	protected class NotificationStruct
	{
		public string text;

		public bool state;

		public int duration;

		public Faction faction;

		public int priority;

		public notificationType type;

		public string killerName;

		public string killerBot;

		public string killerPortrait;

		public string targetName;

		public string targetBot;

		public string targetPortrait;
	}

	public enum notificationType
	{
		primary,
		primary_death,
		secondary,
		tertiary,
		local
	}

	public enum PriorityLevel
	{
		Low = 0,
		Medium,
		/// <summary>
		/// Medium is implicitly 1; Update treats values above Resend (9) as able to interrupt a
		/// playing notification.
		/// </summary>
		High = 3,
		Resend = 9,
		Overide = 10,
		Overwrite = 11
	}

	public GameObject label;

	public TweenAlpha alphaOn;

	public TweenAlpha alphaOff;

	public Color allyColor;

	public Color enemyColor;

	public Color neutralColor;

	protected UILabel labelComponent;

	public GameObject normalNotificationContainer;

	public GameObject deathNotificationContainer;

	public UILabel deathNotificationLabel;

	public UILabel killerNameLabel;

	public UILabel killerBotLabel;

	public UILabel targetNameLabel;

	public UILabel targetBotLabel;

	public UISprite killerPortrait;

	public UISprite targetPortrait;

	public float PrimaryNotificationMaxWidth;

	/// <summary>
	/// Whether the label is currently faded in; ShowNotification tweens only when an entry's state
	/// differs from it.
	/// </summary>
	private bool m_state;

	private List<NotificationStruct> notificationList = new List<NotificationStruct>();

	private bool ShowingNotification = false;

	private NotificationStruct CurrentPlayingNotification = null;

	private Faction playerFaction;

	/// <summary>
	/// Queues an empty, zero-duration entry with state false, which fades the label out if it is
	/// shown when the entry plays. It is added directly, without the duplicate-text check.
	/// </summary>
	protected void HideNotification(int priority)
	{
		NotificationStruct notificationStruct = new NotificationStruct();
		notificationStruct.text = string.Empty;
		notificationStruct.state = false;
		notificationStruct.duration = 0;
		notificationStruct.faction = Faction.UNKNOWN;
		notificationStruct.priority = priority;
		notificationList.Add(notificationStruct);
	}

	private void SetColor(Faction colorCode)
	{
		// Uses the ally colour when the faction matches the local player's, the enemy colour for
		// the opposing faction, and neutral for anything else or when the player's faction is
		// neither.
		if (playerFaction == Faction.AUTOBOT)
		{
			if (colorCode == Faction.AUTOBOT)
			{
				labelComponent.color = allyColor;
			}
			else if (colorCode == Faction.DECEPTICON)
			{
				labelComponent.color = enemyColor;
			}
			else
			{
				labelComponent.color = neutralColor;
			}
		}
		else if (playerFaction == Faction.DECEPTICON)
		{
			if (colorCode == Faction.AUTOBOT)
			{
				labelComponent.color = enemyColor;
			}
			else if (colorCode == Faction.DECEPTICON)
			{
				labelComponent.color = allyColor;
			}
			else
			{
				labelComponent.color = neutralColor;
			}
		}
		else
		{
			labelComponent.color = neutralColor;
		}
	}

	protected void AddNotificationToQueue(string text, bool state, int duration, Faction faction, PriorityLevel priority, notificationType type, string KillerName = "", string KillerBot = "", string KillerPortrait = "", string targetPlayerName = "", string targetBotMode = "", string targetPlayerPortrait = "")
	{
		int num = (int)priority;
		NotificationStruct notificationStruct = new NotificationStruct();
		notificationStruct.text = text;
		notificationStruct.state = state;
		notificationStruct.duration = duration;
		notificationStruct.faction = faction;
		notificationStruct.priority = num;
		notificationStruct.type = type;
		notificationStruct.killerName = KillerName;
		notificationStruct.killerBot = KillerBot;
		notificationStruct.killerPortrait = KillerPortrait;
		notificationStruct.targetName = targetPlayerName;
		notificationStruct.targetBot = targetBotMode;
		notificationStruct.targetPortrait = targetPlayerPortrait;
		// Counts queued entries with the same text, and any match drops the new entry. The playing
		// entry has already been removed from the list, so it does not count.
		int num2 = 0;
		for (int i = 0; i < notificationList.Count; i++)
		{
			if (notificationStruct.text == notificationList[i].text)
			{
				num2++;
			}
		}
		if (num2 < 1)
		{
			notificationList.Add(notificationStruct);
		}
	}

	protected IEnumerator ShowNotification(NotificationStruct notification)
	{
		CurrentPlayingNotification = notification;
		ShowingNotification = true;
		// With state false the label keeps its current text, so hide entries only fade.
		if (notification.state)
		{
			labelComponent.text = notification.text;
		}
		switch (notification.type)
		{
		case notificationType.primary:
			normalNotificationContainer.SetActive(true);
			deathNotificationContainer.SetActive(false);
			// Over-wide primary text is shrunk to the maximum width; timed primary entries reset
			// overflow to ResizeFreely after fading out.
			if ((float)labelComponent.width > PrimaryNotificationMaxWidth)
			{
				labelComponent.overflowMethod = UILabel.Overflow.ShrinkContent;
				labelComponent.width = (int)PrimaryNotificationMaxWidth;
			}
			break;
		case notificationType.primary_death:
			normalNotificationContainer.SetActive(false);
			deathNotificationContainer.SetActive(true);
			deathNotificationLabel.text = notification.text;
			killerNameLabel.text = notification.killerName;
			killerBotLabel.text = notification.killerBot;
			killerPortrait.spriteName = notification.killerPortrait;
			killerNameLabel.UpdateAnchors();
			killerPortrait.UpdateAnchors();
			targetNameLabel.text = notification.targetName;
			targetBotLabel.text = notification.targetBot;
			targetPortrait.spriteName = notification.targetPortrait;
			targetNameLabel.UpdateAnchors();
			targetPortrait.UpdateAnchors();
			break;
		}
		// When the state changes there are three outcomes: a positive duration fades in, holds for
		// duration seconds, fades out and clears m_state; zero duration with state true stays
		// shown; state false fades out at once. An entry whose state matches m_state changes only
		// the text, with no fade.
		if (notification.state != m_state)
		{
			m_state = notification.state;
			if (notification.duration > 0)
			{
				SetColor(notification.faction);
				alphaOn.ResetToBeginning();
				alphaOn.Play(true);
				alphaOff.ResetToBeginning();
				yield return new WaitForSeconds((float)notification.duration);
				alphaOff.Play(true);
				yield return new WaitForSeconds(alphaOff.duration);
				if (notification.type == notificationType.primary)
				{
					labelComponent.overflowMethod = UILabel.Overflow.ResizeFreely;
				}
				m_state = false;
			}
			else if (notification.state)
			{
				SetColor(notification.faction);
				alphaOn.ResetToBeginning();
				alphaOn.Play(true);
			}
			else
			{
				alphaOff.delay = 0f;
				alphaOff.ResetToBeginning();
				alphaOff.Play(true);
			}
		}
		ShowingNotification = false;
		CurrentPlayingNotification = null;
	}

	public virtual void Start()
	{
		labelComponent = label.GetComponent<UILabel>();
		playerFaction = IGameUI.GetFactionClient(null);
		if (!labelComponent)
		{
			Logging.Logger.Error(UILog.HUD, "Couldn't find UILabel");
		}
	}

	private void Update()
	{
		if (!ShowingNotification && notificationList.Count > 0)
		{
			int num = -1;
			int num2 = 0;
			// Picks the first entry with the highest priority, starting from -1 so priority 0
			// entries qualify, and clamps negative priorities to 0. E.g. priorities [3, 0, 3]
			// select index 0.
			for (int i = 0; i < notificationList.Count; i++)
			{
				if (notificationList[i].priority < 0)
				{
					notificationList[i].priority = 0;
				}
				if (notificationList[i].priority > num && num <= 9)
				{
					num = notificationList[i].priority;
					num2 = i;
				}
			}
			StartCoroutine(ShowNotification(notificationList[num2]));
			notificationList.RemoveAt(num2);
		}
		if (ShowingNotification && notificationList.Count > 0)
		{
			// Starting at 9 means only Overide (10) and Overwrite (11) entries are considered
			// while something is playing.
			int num = 9;
			int num3 = 0;
			for (int j = 0; j < notificationList.Count; j++)
			{
				if (notificationList[j].priority > num)
				{
					num = notificationList[j].priority;
					num3 = j;
				}
			}
			// Overwrite replaces the playing entry outright, without requeueing it.
			if (num == 11)
			{
				StartCoroutine(ShowNotification(notificationList[num3]));
				notificationList.RemoveAt(num3);
				ShowingNotification = true;
			}
			// Overide first requeues the playing entry at Resend priority as a local entry so it
			// plays again later, unless an entry with the same text is already queued.
			if (num == 10)
			{
				if (CurrentPlayingNotification != null)
				{
					AddNotificationToQueue(CurrentPlayingNotification.text, CurrentPlayingNotification.state, CurrentPlayingNotification.duration, CurrentPlayingNotification.faction, PriorityLevel.Resend, notificationType.local);
				}
				StartCoroutine(ShowNotification(notificationList[num3]));
				notificationList.RemoveAt(num3);
				ShowingNotification = true;
			}
		}
		// Opening the hangar clears the playing state and fades the label out; the queue itself is
		// kept.
		if (IGameUI.IsHangarOpen() && ShowingNotification)
		{
			ShowingNotification = false;
			CurrentPlayingNotification = null;
			m_state = false;
			alphaOff.ResetToBeginning();
			alphaOff.Play(true);
		}
	}
}
