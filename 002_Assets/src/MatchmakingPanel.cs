/*
 * Drives the client's matchmaking queue panel from property changes on the character's matchmaking
 * info. The constructor's change handlers, Show, Hide and TransferAcceptanceProcessStarted only
 * append Event values to matchChanges. UpdatePanel, which UserMatchmakingComponentClient calls
 * every 0.25 seconds, works through that list in order, pushes headers and progress text to
 * IGameUI, then clears it. msgState limits which header may be shown: a match-starting or
 * join-countdown header overrides queue announcements and is not replaced by later announcements
 * or by Hide.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Logging;
using UnityEngine;

public class MatchmakingPanel
{
	/// <summary>
	/// Time.time when the Show event was processed; the queue time on the panel is measured from
	/// this value.
	/// </summary>
	private float startedWaiting;
	/// <summary>
	/// Time.time of the last expanded-search or reduced-limits header. UpdatePanel sets it back to
	/// 0 when it restores the permanent header, and 0 skips the five-second revert check.
	/// </summary>
	private float lastAnnouncement;
	private const float ANNOUNCEMENT_DELAY = 5f;
	private CharacterData characterData;
	/// <summary>
	/// Set through the static availability event; while it is false, UpdatePanel returns at once
	/// and queued events wait for a later call.
	/// </summary>
	private bool m_UIMatchmakingAvailble;
	private bool m_QueueingUIOpen;
	/// <summary>
	/// Kinds of queued change, which UpdatePanel handles in the order they were added.
	/// </summary>
	private enum Event
	{
		Show,
		Hide,
		ChangeProgress,
		ChangeGameMode,
		ChangeAvgWait,
		ChangeSearchExpanded,
		ChangeReducedLimits,
		MatchStarting,
		JoiningMatch
	}
	/// <summary>
	/// The less-than and greater-or-equal comparisons in this class depend on this declared order:
	/// only states below DisplayingMatchStarting accept queue announcements.
	/// </summary>
	private enum MsgState
	{
		Hidden,
		DisplayingPermanentMessage,
		DisplayingAnnouncement,
		DisplayingMatchStarting,
		DisplayingJoinCountdown
	}
	private MatchmakingPanel.MsgState msgState;
	private MatchmakingType mmType;
	private IGameMode targetGameMode;
	/// <summary>
	/// Pending events; duplicates are allowed, and each copy is handled.
	/// </summary>
	private readonly List<MatchmakingPanel.Event> matchChanges = new List<MatchmakingPanel.Event>();
	public MatchmakingPanel(CharacterData character)
	{
		this.characterData = character;
		character.AddChangeHandler("matchmakingInfo.progressInQueue", new PropertySystem.PropertyChangedHandler(this.ProgressChangeHandler));
		character.AddChangeHandler("matchmakingInfo.targetGameMode", new PropertySystem.PropertyChangedHandler(this.GameModeChangeHandler));
		character.AddChangeHandler("matchmakingInfo.avgWaitTimeForReqGame", new PropertySystem.PropertyChangedHandler(this.AvgWaitTimeChangeHandler));
		character.AddChangeHandler("matchmakingInfo.stateFlags", new PropertySystem.PropertyChangedHandler(this.StateChangeHandler));
		character.AddChangeHandler("matchmakingInfo.skillScoreBoundary", new PropertySystem.PropertyChangedHandler(this.SkillscoreBoundaryChangeHandler));
		this.m_UIMatchmakingAvailble = false;
		this.SetMsgState(MatchmakingPanel.MsgState.Hidden);
		// The subscription is to a static event, so this panel keeps receiving availability
		// updates for as long as the event holds the delegate.
		TUUISocialRightQueueItem.UpdateUIMatchmakingAvailbility += new TUUISocialRightQueueItem.UIMatchmakingAvailbilityUpdate(this.UpdateMatchmakingUIAvailbility);
	}
	private void UpdateMatchmakingUIAvailbility(bool available)
	{
		this.m_UIMatchmakingAvailble = available;
	}
	private void SetMsgState(MatchmakingPanel.MsgState state)
	{
		this.msgState = state;
	}
	private TextID GetTitleTextID()
	{
		if (this.mmType == MatchmakingType.COMPETITIVE_PvE)
		{
			return TextID.UIGameQueuingPVETooltipTitle;
		}
		if (this.mmType == MatchmakingType.CHALLENGE_PvP)
		{
			return TextID.UIGameChallengeQueuingTooltipTitle;
		}
		return TextID.UIGameQueuingTooltipTitle;
	}
	private TextID GetHeaderStartingMatchTextID()
	{
		if (this.mmType == MatchmakingType.CHALLENGE_PvP)
		{
			return TextID.MatchmakingHeaderStartingChallengeMatch;
		}
		return TextID.MatchmakingHeaderStartingMatch;
	}
	private TextID GetHeaderJoiningMatchTextID()
	{
		if (this.mmType == MatchmakingType.CHALLENGE_PvP)
		{
			return TextID.MatchmakingHeaderStartingChallengeMatch;
		}
		return TextID.MatchmakingHeaderJoiningMatch;
	}
	/// <summary>
	/// Each text is built only when its event is in the list; any value not built stays empty, or
	/// Invalid for the tier.
	/// </summary>
	public void UpdatePanel()
	{
		if (!this.m_UIMatchmakingAvailble)
		{
			return;
		}
		MatchmakingInfo matchmakingInfo = this.characterData.matchmakingInfo;
		string avtext = string.Empty;
		string dectext = string.Empty;
		string gamemodetext = string.Empty;
		string gametypetext = string.Empty;
		GameModeTier tier = GameModeTier.Invalid;
		string avgWaitText = string.Empty;
		string queueTimeText = string.Empty;
		string gametypetextId = string.Empty;
		string text = string.Empty;
		// An announcement stays up for five seconds: one set at Time.time 100 is replaced by the
		// looking-for-players header on the first call after 105, and lastAnnouncement goes back
		// to 0.
		if (this.msgState < MatchmakingPanel.MsgState.DisplayingMatchStarting && (double)this.lastAnnouncement > 0.0 && (double)(Time.time - this.lastAnnouncement) > 5.0)
		{
			this.SetMsgState(MatchmakingPanel.MsgState.DisplayingPermanentMessage);
			IGameUI.SetMatchmakingHeader(this.GetTitleTextID(), TextID.MatchmakingHeaderLookingForPlayers, false);
			this.lastAnnouncement = 0f;
		}
		// Count is read again on each pass, so events appended by Show are handled in this same
		// call.
		for (int i = 0; i < this.matchChanges.Count; i++)
		{
			MatchmakingPanel.Event @event = this.matchChanges[i];
			switch (@event)
			{
			case MatchmakingPanel.Event.Show:
			{
				this.startedWaiting = Time.time;
				// A zero TimeSpan formats as "0:00:00".
				string stringFormat = MatchmakingPanel.GetStringFormat(default(TimeSpan));
				IGameUI.OpenMatchmaking("-/-", "-/-", string.Empty, "-:--:--", stringFormat, string.Empty, this.GetTitleTextID(), null, 0f, this.mmType == MatchmakingType.CHALLENGE_PvP);
				// These are queued so the newly opened panel gets its game mode, average wait and
				// progress before this call ends.
				this.matchChanges.Add(MatchmakingPanel.Event.ChangeGameMode);
				this.matchChanges.Add(MatchmakingPanel.Event.ChangeAvgWait);
				this.matchChanges.Add(MatchmakingPanel.Event.ChangeProgress);
				this.m_QueueingUIOpen = true;
				this.SetMsgState(MatchmakingPanel.MsgState.DisplayingPermanentMessage);
				break;
			}
			case MatchmakingPanel.Event.Hide:
				IGameUI.StopMatchmakingProgress();
				this.m_QueueingUIOpen = false;
				break;
			case MatchmakingPanel.Event.ChangeProgress:
				avtext = this.CalculatePlayerRatio(matchmakingInfo, Faction.AUTOBOT);
				dectext = this.CalculatePlayerRatio(matchmakingInfo, Faction.DECEPTICON);
				text = this.CalculateButtonLabelRatio(matchmakingInfo);
				// A progress update restores the looking-for-players header unless a
				// match-starting or join state is showing.
				if (this.msgState < MatchmakingPanel.MsgState.DisplayingMatchStarting)
				{
					IGameUI.SetMatchmakingHeader(this.GetTitleTextID(), TextID.MatchmakingHeaderLookingForPlayers, false);
				}
				break;
			case MatchmakingPanel.Event.ChangeGameMode:
			{
				IGameMode gameModeByHash = RegistrySingleton<GameModeProvider>.instance.GetGameModeByHash(matchmakingInfo.targetGameMode);
				if (gameModeByHash != null)
				{
					gamemodetext = TextManager.Text(gameModeByHash.map.mapNameTextId);
					gametypetext = TextManager.Text(gameModeByHash.gameModeTemplateRuleset.RulesetNameTextId);
					gametypetextId = gameModeByHash.gameModeTemplateRuleset.RulesetNameTextId.ToString();
					tier = gameModeByHash.Tier;
				}
				break;
			}
			case MatchmakingPanel.Event.ChangeAvgWait:
				// A value of zero or less leaves the text empty; 95 seconds gives "0:01:35".
				if (matchmakingInfo.avgWaitTimeForReqGame > 0)
				{
					avgWaitText = MatchmakingPanel.GetStringFormat(new TimeSpan(0, 0, matchmakingInfo.avgWaitTimeForReqGame));
				}
				break;
			case MatchmakingPanel.Event.ChangeSearchExpanded:
			case MatchmakingPanel.Event.ChangeReducedLimits:
				// Announcements are throttled to one per 1.5 seconds. With lastAnnouncement at 0,
				// the first announcement passes once Time.time exceeds 1.5.
				if (this.msgState < MatchmakingPanel.MsgState.DisplayingMatchStarting && (double)(Time.time - this.lastAnnouncement) > 1.5)
				{
					this.SetMsgState(MatchmakingPanel.MsgState.DisplayingAnnouncement);
					this.lastAnnouncement = Time.time;
					IGameUI.SetMatchmakingHeader(this.GetTitleTextID(), (@event == MatchmakingPanel.Event.ChangeSearchExpanded) ? TextID.MatchmakingHeaderExpandedSearchTimeout : TextID.MatchmakingHeaderReducingGameRequirement, false);
				}
				break;
			case MatchmakingPanel.Event.MatchStarting:
				// After the join countdown has started, a starting-match event no longer changes
				// the header.
				if (this.msgState < MatchmakingPanel.MsgState.DisplayingJoinCountdown)
				{
					this.SetMsgState(MatchmakingPanel.MsgState.DisplayingMatchStarting);
					IGameUI.SetMatchmakingHeader(this.GetTitleTextID(), this.GetHeaderStartingMatchTextID(), false);
				}
				break;
			case MatchmakingPanel.Event.JoiningMatch:
				if (this.targetGameMode != null)
				{
					gamemodetext = TextManager.Text(this.targetGameMode.map.mapNameTextId);
					gametypetext = TextManager.Text(this.targetGameMode.gameModeTemplateRuleset.RulesetNameTextId);
					gametypetextId = this.targetGameMode.gameModeTemplateRuleset.RulesetNameTextId.ToString();
				}
				else
				{
					Logging.Logger.Warning(UILog.COMPONENTS, "Matchmaking Panel: JoiningMatch, GameMode is 'null'");
				}
				// The countdown is 15 seconds. The fourth argument is true when the game mode
				// currently loaded is not competitive.
				IGameUI.OpenMatchmakingStartingMatch(this.GetTitleTextID(), this.GetHeaderJoiningMatchTextID(), 15f, !GameModeManagerClient.Get().GameMode.gameModeTemplateRuleset.matchmakingType.IsCompetitive(), gamemodetext, gametypetext, gametypetextId, this.mmType == MatchmakingType.CHALLENGE_PvP);
				break;
			default:
				Logging.Logger.Error(UILog.COMPONENTS, "MatchmakingPanel event not handled! " + @event);
				break;
			}
		}
		// The list is cleared only after every event, including the ones appended during the loop,
		// has been handled.
		this.matchChanges.Clear();
		// Progress is pushed only between a handled Show and a handled Hide. For example, 125
		// seconds of waiting shows a queue time of "0:02:05".
		if (this.m_QueueingUIOpen)
		{
			queueTimeText = MatchmakingPanel.GetStringFormat(new TimeSpan(0, 0, (int)(Time.time - this.startedWaiting)));
			// Values not touched this call are passed as empty strings or GameModeTier.Invalid.
			IGameUI.SetMatchmakingProgress(avtext, dectext, text, gamemodetext, gametypetext, tier, avgWaitText, queueTimeText, gametypetextId, null, Time.time - this.startedWaiting);
		}
	}
	/// <summary>
	/// Discards any pending events, so the next UpdatePanel opens the panel fresh. mmType selects
	/// the title and header texts.
	/// </summary>
	public void Show(MatchmakingType matchmakingType)
	{
		this.mmType = matchmakingType;
		this.matchChanges.Clear();
		this.matchChanges.Add(MatchmakingPanel.Event.Show);
	}
	public void Hide()
	{
		// Once a match is starting or being joined, Hide does nothing, so the queue type changing
		// to NONE does not close that display.
		if (this.msgState >= MatchmakingPanel.MsgState.DisplayingMatchStarting)
		{
			return;
		}
		this.SetMsgState(MatchmakingPanel.MsgState.Hidden);
		this.matchChanges.Clear();
		this.matchChanges.Add(MatchmakingPanel.Event.Hide);
	}
	public void TransferAcceptanceProcessStarted(int transferId, int gameModeHash)
	{
		// Sets the highest state, so starting-match headers and Hide no longer apply; any pending
		// events are replaced by JoiningMatch.
		this.SetMsgState(MatchmakingPanel.MsgState.DisplayingJoinCountdown);
		this.targetGameMode = RegistrySingleton<GameModeProvider>.instance.GetGameModeByHash(gameModeHash);
		// A game mode with the challenge modification switches the texts to their challenge
		// versions, whatever type was queued.
		if (this.targetGameMode.HasActiveModification<ChallengeModeModification>())
		{
			this.mmType = MatchmakingType.CHALLENGE_PvP;
		}
		this.matchChanges.Clear();
		this.matchChanges.Add(MatchmakingPanel.Event.JoiningMatch);
		if (this.targetGameMode == null)
		{
			Logging.Logger.Error(UILog.COMPONENTS, "TransferAcceptanceProcessStarted can't find game mode! " + gameModeHash);
			return;
		}
		Logging.Logger.Info(UILog.COMPONENTS, "TransferAcceptanceProcessStarted game mode: " + gameModeHash);
	}
	private void GameModeChangeHandler(object sender, StringBuilder path, object oldValue, object newValue)
	{
		this.matchChanges.Add(MatchmakingPanel.Event.ChangeGameMode);
	}
	private void ProgressChangeHandler(object sender, StringBuilder path, object oldValue, object newValue)
	{
		this.matchChanges.Add(MatchmakingPanel.Event.ChangeProgress);
		// Detects a lowered required count. For example, Autobot required going from 10 to 8
		// queues ChangeReducedLimits, while a change from 0 or to 0 does not.
		int progress = Matchmaking.GetProgress((int)oldValue, MatchmakingProgressField.AUTOBOT_REQUIRED);
		int progress2 = Matchmaking.GetProgress((int)newValue, MatchmakingProgressField.AUTOBOT_REQUIRED);
		int progress3 = Matchmaking.GetProgress((int)oldValue, MatchmakingProgressField.DECEPTICON_REQUIRED);
		int progress4 = Matchmaking.GetProgress((int)newValue, MatchmakingProgressField.DECEPTICON_REQUIRED);
		if ((progress > 0 && progress2 > 0 && progress2 < progress) || (progress3 > 0 && progress4 > 0 && progress4 < progress3))
		{
			this.matchChanges.Add(MatchmakingPanel.Event.ChangeReducedLimits);
		}
	}
	private void AvgWaitTimeChangeHandler(object sender, StringBuilder path, object oldValue, object newValue)
	{
		this.matchChanges.Add(MatchmakingPanel.Event.ChangeAvgWait);
	}
	private void SkillscoreBoundaryChangeHandler(object sender, StringBuilder path, object oldValue, object newValue)
	{
		int num = (int)oldValue;
		int num2 = (int)newValue;
		// Compares the values with their low three bits dropped. Old 20 (giving 2) to new 24
		// (giving 3) signals an expanded search; old 20 to new 23 (both 2) does not, and an old
		// value of 0 never does.
		if (num > 0 && num2 >> 3 > num >> 3)
		{
			this.matchChanges.Add(MatchmakingPanel.Event.ChangeSearchExpanded);
		}
	}
	private void StateChangeHandler(object sender, StringBuilder path, object oldValue, object newValue)
	{
		int num = (int)oldValue;
		int num2 = (int)newValue;
		// Only a change of the 4 or 8 bit from clear to set counts. If both turn on together,
		// MatchStarting is queued twice and handled twice with the same result.
		if ((4 & num) == 0 && (4 & num2) > 0)
		{
			this.matchChanges.Add(MatchmakingPanel.Event.MatchStarting);
		}
		if ((8 & num) == 0 && (8 & num2) > 0)
		{
			this.matchChanges.Add(MatchmakingPanel.Event.MatchStarting);
		}
	}
	private string CalculatePlayerRatio(MatchmakingInfo info, Faction faction)
	{
		string result = string.Empty;
		// Returns empty when the faction's required count is 0, so no ratio is shown for that
		// faction; current 3 and required 5 gives "3/5".
		if (faction == Faction.AUTOBOT)
		{
			if (info.GetProgress(MatchmakingProgressField.AUTOBOT_REQUIRED) > 0)
			{
				result = info.GetProgress(MatchmakingProgressField.AUTOBOT_CURRENT) + "/" + info.GetProgress(MatchmakingProgressField.AUTOBOT_REQUIRED);
			}
		}
		else if (faction == Faction.DECEPTICON && info.GetProgress(MatchmakingProgressField.DECEPTICON_REQUIRED) > 0)
		{
			result = info.GetProgress(MatchmakingProgressField.DECEPTICON_CURRENT) + "/" + info.GetProgress(MatchmakingProgressField.DECEPTICON_REQUIRED);
		}
		return result;
	}
	private string CalculateButtonLabelRatio(MatchmakingInfo info)
	{
		string result = string.Empty;
		// Sums both factions: Autobot 3/5 and Decepticon 2/4 gives "5/9".
		if (info.GetProgress(MatchmakingProgressField.AUTOBOT_REQUIRED) > 0 || info.GetProgress(MatchmakingProgressField.DECEPTICON_REQUIRED) > 0)
		{
			int num = info.GetProgress(MatchmakingProgressField.DECEPTICON_REQUIRED) + info.GetProgress(MatchmakingProgressField.AUTOBOT_REQUIRED);
			result = info.GetProgress(MatchmakingProgressField.AUTOBOT_CURRENT) + info.GetProgress(MatchmakingProgressField.DECEPTICON_CURRENT) + "/" + num;
		}
		return result;
	}
	public static string GetStringFormat(TimeSpan time)
	{
		// Hours is only the hour part of the TimeSpan, so whole days are not shown; 3725 seconds
		// gives "1:02:05".
		return string.Format("{0}:{1}:{2}", time.Hours, time.Minutes.ToString("D2"), time.Seconds.ToString("D2"));
	}
}
