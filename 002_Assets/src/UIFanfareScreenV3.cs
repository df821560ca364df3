/*
 * Drives the end-of-match results screen: it gathers the local commander's session rewards into
 * lists (bots played, achievements, medals, distinctions, power cores), then plays them as a timed
 * chain of coroutines that spins a faction logo, shows scores and stat counters, and fills an XP
 * bar segment by segment with a level-up popup at each crossed threshold. InternalStart runs its
 * checks and may hold on an abandon-penalty popup, which InternalUpdate polls;
 * WaitforCharacterDataSync then waits for reward data before StartFanfare fills the lists and
 * starts Coroutine_StartAnimation or its tutorial variant. The bar state (progressCurrentGainedXP,
 * currentLevelXP, nextLevelXP, nextLevel, levelcounter) is shared: each progress run continues
 * where the last one stopped, and CalculateTimesLeveledUp reads the same fields to size its
 * timing. Skipping stops all coroutines and replays the whole gain from the start XP; continuing
 * closes the scene and opens the next results view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fabric;
using Game;
using Game.Progression;
using Game.Progression.Session;
using Logging;
using UnityEngine;
using SessionInfo = CommanderProgressionSessionInfo;
using LevelInfo = Game.Progression.Session.ProgressionSessionLevelInfo;

public class UIFanfareScreenV3 : TUUIBaseScene
{
	/// <summary>
	/// Reward record for one gained level, returned by the connector client; Coroutine_LevelUp
	/// shows one item per non-zero count and per listed power core type for each entry whose
	/// currentLevel matches the level being announced.
	/// </summary>
	public class levelAction
	{
		public int currentLevel;

		public int statPointsUnlocked;

		public int powerCoreExpandedCount;

		public WelreLia.PowerCoreType powerCoreType;

		public int relicsAwarded;

		/// <summary>
		/// Arguments arrive in a different order from the fields: relicsawarded is the last
		/// parameter, so callers pass relics after the power core type.
		/// </summary>
		public levelAction(int level, int statPoints, int powercoreExpandedCount, WelreLia.PowerCoreType powercoreType, int relicsawarded)
		{
			relicsAwarded = relicsawarded;
			currentLevel = level;
			statPointsUnlocked = statPoints;
			powerCoreExpandedCount = powercoreExpandedCount;
			powerCoreType = powercoreType;
		}
	}

	/// <summary>
	/// One badge on the bots page, built per non-null bot stats entry; botIcon holds the bot uid as
	/// text and is what gets bound to the badge's BotName key, while botName is the upper-cased
	/// display name.
	/// </summary>
	private class BotsPlayed
	{
		public string botName;

		public float totalGainedXp;

		public string botIcon;

		public BotsPlayed(string name, float xp, string icon)
		{
			botName = name;
			totalGainedXp = xp;
			botIcon = icon;
		}
	}

	/// <summary>
	/// Shared row type for achievements, medals, distinctions and power cores, so
	/// Couroutine_StartAwards can page through any of the four lists the same way.
	/// </summary>
	private class AwardData
	{
		public string m_title;

		public string m_name;

		public string m_desc;

		public string m_icon;

		/// <summary>
		/// Repeat suffix such as "X3" for distinctions earned more than once, otherwise empty.
		/// </summary>
		public string m_times;

		/// <summary>
		/// XP shown as "+N XP" on the row; the XP badge only fades in when this is above zero, and
		/// the award page adds it to the bar.
		/// </summary>
		public float m_totalGainedXP;

		public AwardData(string title, string name, string desc, string icon, float totalGainedXP, string times)
		{
			m_title = title;
			m_name = name;
			m_desc = desc;
			m_icon = icon;
			m_totalGainedXP = totalGainedXP;
			m_times = times;
		}
	}

	public TweenAlpha spinningLogoAlpha;

	public TweenAlpha FactionScoresAlpha;

	public TUUITweenPosition FactionScoreLeftPosTween;

	public TUUITweenPosition FactionScoreRightPosTween;

	public TweenAlpha WinningFactionTitleAlpha;

	public TweenAlpha ItemTitleAlpha;

	public TweenAlpha progressBarAlpha;

	public TweenAlpha statWidget0Alpha;

	public TweenAlpha statWidget1Alpha;

	public TweenAlpha statWidget2Alpha;

	public TweenAlpha statWidget3Alpha;

	public TweenAlpha statWidget4Alpha;

	public TweenAlpha statWidget5Alpha;

	public TweenAlpha ProgressTotalXP;

	public TweenAlpha levelUpWidget;

	public TweenAlpha lightboxDimmer;

	public TweenAlpha statWidgetBackground;

	public TweenAlpha statWidgetBackgroundTut;

	public GameObject skipButton;

	public GameObject continueButton;

	public GameObject spinningLogo;

	public GameObject winningFactionLabel;

	public GameObject levelUpItemRelics;

	public GameObject levelUpItemTuning;

	public GameObject levelUpItemSlot;

	public GameObject levelUpItemType;

	public GameObject matchBonusPanel;

	public UIWidget matchBonusFirstGame;

	public UIWidget matchBonusFirstWin;

	public GameObject matchBonusFirstWinXP;

	public TUUICutToCameraInterestPoints CutToCameraInterestPointComponent;

	/// <summary>
	/// Multiplies the start delay, spin, first-screen, screen-change, stat-counter, bot and award
	/// durations; the wait after the counter step and the bar section times are not scaled by it.
	/// </summary>
	public float totalPercentDurationModifier;

	public float StartDelaySeconds;

	public float spinningLogoSeconds;

	public int spinningLogoSpinNum;

	public float FacionScoreAlphaDuration;

	public float FactionScoreSlideInDuration;

	public float FirstScreenFanfareSeconds;

	public float ScreenChangeDelaySeconds;

	public float playerDetailsSeconds;

	public float progressBarSeconds;

	/// <summary>
	/// Same split as the section fields below, but for the game-mode XP run, whose sections share
	/// at most progressBarGameModeSecondsCap seconds.
	/// </summary>
	public float perProgressBarGameModeSeconds;

	public float progressBarGameModeSecondsCap;

	/// <summary>
	/// Length of one level-up popup, recomputed as section seconds times
	/// perProgressBarSectionLevelUpPercent before every progress run; Coroutine_LevelUp splits it
	/// 10/80/10 and the progress run waits for it after each crossed level.
	/// </summary>
	private float levelUpDuration;

	public float playerStatSeconds;

	public float perProgressBarSectionCap;

	/// <summary>
	/// Base seconds per bar segment on bot and award pages; when levels are crossed the segments
	/// share at most perProgressBarSectionCap seconds, and perProgressBarSectionLevelUpPercent of
	/// each segment goes to the level-up popup.
	/// </summary>
	public float perProgressBarSection;

	public float perProgressBarSectionLevelUpPercent;

	/// <summary>
	/// Seconds per bot badge; when the bots' combined time exceeds botSecondCap each badge is
	/// shortened so they fit it.
	/// </summary>
	public float perBotSecond;

	public float botSecondCap;

	/// <summary>
	/// Seconds per award row, with each list's total fitted into awardSecondCap the same way.
	/// </summary>
	public float perAwardSecond;

	public float awardSecondCap;

	public float waitBetweenSections;

	public float endSceneWaitBeforeContinue;

	public AudioRequire AudioRequireComponent;

	/// <summary>
	/// Only the first three entries are re-anchored by UpdateStatAnchors while a counter tween
	/// runs.
	/// </summary>
	public UIWidget[] statWidgetComponent = new UIWidget[4];

	/// <summary>
	/// Four slot-indexed tween sets for the bots page; slot n shows the n-th badge of the current
	/// page of four.
	/// </summary>
	public TweenAlpha[] botsPlayedAlpha = new TweenAlpha[4];

	public TweenAlpha[] botsPlayedXPAlpha = new TweenAlpha[4];

	public TweenPosition[] botsPlayedPos = new TweenPosition[4];

	/// <summary>
	/// Four slot-indexed tween sets reused by every award list page.
	/// </summary>
	public TweenAlpha[] AccoladeAlpha = new TweenAlpha[4];

	public TweenAlpha[] AccoladeXPAlpha = new TweenAlpha[4];

	public TweenPosition[] AccoladePos = new TweenPosition[4];

	/// <summary>
	/// Counter tweens driven by PlayStatWidgetCounter, indexed by the same widget number as the
	/// Fanfare.CounterWidget binder keys.
	/// </summary>
	public TUUITweenIntCounter[] statWidgetComponents = new TUUITweenIntCounter[3];

	/// <summary>
	/// Expected length of the bar animation started by a bots or award page, so the page waits for
	/// it before hiding its badges.
	/// </summary>
	private float calculatedPerCurrentProgressRun;

	/// <summary>
	/// Current Y angle of the spinning logo in degrees; starts at 0 and only decreases while the
	/// spin runs.
	/// </summary>
	private float spinningLogoRotation;

	/// <summary>
	/// Set by Coroutine_StartAnimation for the length of the spin window; InternalUpdate only
	/// rotates the logo while it is true.
	/// </summary>
	private bool spinningLogoActive;

	/// <summary>
	/// Badge face flags for the spin; this and autobotSpinLogoActive are toggled together at each
	/// swap so one face is active at a time.
	/// </summary>
	private bool decepticonSpinLogoActive;

	/// <summary>
	/// Read from the client game mode manager in the branch of StartFanfare for modes other than
	/// PvE and tutorial; it picks the spin badge, win sound, music and Victory/Defeat labels.
	/// </summary>
	private Faction winningFaction;

	private Faction surrenderedFaction;

	private TUUIConnectorClient connectorClient;

	/// <summary>
	/// XP value the bar currently shows; starts at the session start XP and each progress run adds
	/// what it animated, so later runs and CalculateTimesLeveledUp continue from it.
	/// </summary>
	private int progressCurrentGainedXP;

	/// <summary>
	/// Running total per counter widget 0–5; each PlayStatWidgetCounter call counts from here and
	/// adds its amount, so several calls on one widget accumulate.
	/// </summary>
	private float[] statWidgetCounters = new float[6];

	private NetworkUserClientState networkUserClientState;

	private GameModePlayerStatsManager playerStatsManager;

	/// <summary>
	/// XP left after bots, achievements, distinctions and medals are taken out of the session
	/// total; Coroutine_StartAnimation animates it first and OnSkipClick adds it back into the
	/// replay total.
	/// </summary>
	private int gameModeXPToAdd;

	private List<BotsPlayed> m_BotsPlayed = new List<BotsPlayed>();

	private List<AwardData> m_Achievements = new List<AwardData>();

	private List<AwardData> m_Medals = new List<AwardData>();

	private List<AwardData> m_ChampagneMoments = new List<AwardData>();

	private List<AwardData> m_Powercores = new List<AwardData>();

	private List<levelAction> levelActions;

	private FanfareMode fanfareMode;

	/// <summary>
	/// Session start XP; the skip replay resets progressCurrentGainedXP to this before animating
	/// the whole gain.
	/// </summary>
	private int startXP;

	private int nextLevel;

	/// <summary>
	/// XP where the level being drawn begins; the bar fraction is measured from here to
	/// nextLevelXP.
	/// </summary>
	private int currentLevelXP;

	private int currentLevel;

	/// <summary>
	/// XP at which the next level is reached; zero is treated as no further threshold, so progress
	/// runs stop crossing levels.
	/// </summary>
	private int nextLevelXP;

	/// <summary>
	/// Index into SessionLevelGainHistory of the next threshold to consume; it only increases, once
	/// per crossed level.
	/// </summary>
	private int levelcounter;

	private int currentRelicsEarnedInMap;

	private int currentEnergonEarnedInMap;

	private string MusicTrack;

	/// <summary>
	/// True while a counter tween runs so InternalUpdate keeps re-anchoring the stat widgets;
	/// cleared by the StopAnchorsUpdating finish callback.
	/// </summary>
	private bool updateStateWidgetAnchors;

	/// <summary>
	/// Angle threshold for the next badge swap during the spin; lowered by 180 each time the logo
	/// passes it.
	/// </summary>
	private int spinRotation = 180;

	private bool autobotSpinLogoActive = true;

	private int levelCap;

	/// <summary>
	/// Refreshed from the session info at the start of every progress run and read by the segment
	/// coroutine to show the capped level on both rank icons.
	/// </summary>
	private bool HasReachedLevelCap;

	/// <summary>
	/// Number of power core ids in the session, shown on counter widget 3.
	/// </summary>
	private int m_PowercoresEarned;

	/// <summary>
	/// True when the ruleset has no rewards; the animation then stops after the faction title and
	/// continues straight away.
	/// </summary>
	private bool m_SkipSecondHalf;

	/// <summary>
	/// Set while the abandon-penalty popup is open; InternalUpdate does nothing else until the
	/// confirm flag is seen.
	/// </summary>
	private bool awaitingConfirmation;

	/// <summary>
	/// Lists achievements whose tier rose during this match and whose reached tier pays Energon.
	/// Pre-match progress is rebuilt per component as lifetime progress minus this session's
	/// progress; for example lifetime [12] and session [5] give previous [7], and if 7 sits in tier
	/// 0 while 12 sits in tier 1, the achievement is added with that tier's reward amount as its
	/// XP.
	/// </summary>
	private void GetAchievements()
	{
		for (int i = 0; i < networkUserClientState.Character.sessionStats.m_Achievements.Length; i++)
		{
			int achievementId = networkUserClientState.Character.sessionStats.m_Achievements[i].m_Uid;
			// Entries without session progress are logged and skipped, so one bad record does not
			// stop the rest.
			if (networkUserClientState.Character.sessionStats.m_Achievements[i].m_Progress == null || networkUserClientState.Character.sessionStats.m_Achievements[i].m_Progress.Length == 0)
			{
				Logger.Error(GameLog.INTERFACES, "m_Progress is null or length 0 for achievement: " + ((WelreLia.Achievement)achievementId).ToString());
				continue;
			}
			float[] sessionProgress = new float[networkUserClientState.Character.sessionStats.m_Achievements[i].m_Progress.Length];
			if (sessionProgress == null || sessionProgress.Length == 0)
			{
				Logger.Error(GameLog.INTERFACES, "sessionProgress is null or length 0 for achievement: " + ((WelreLia.Achievement)achievementId).ToString());
				continue;
			}
			for (int j = 0; j < networkUserClientState.Character.sessionStats.m_Achievements[i].m_Progress.Length; j++)
			{
				sessionProgress[j] = networkUserClientState.Character.sessionStats.m_Achievements[i].m_Progress[j];
			}
			// Lifetime progress from the commander stats, which the subtraction below treats as
			// already including this session.
			float[] achievementProgress = CommanderStatsExtensions.GetAchievementProgress(networkUserClientState.Character.commanderStats, (WelreLia.Achievement)achievementId);
			if (achievementProgress == null || achievementProgress.Length == 0)
			{
				Logger.Error(GameLog.INTERFACES, "commanderProgress is null or length 0 for achievement: " + ((WelreLia.Achievement)achievementId).ToString());
				continue;
			}
			float[] previousProgress = new float[achievementProgress.Length];
			for (int k = 0; k < achievementProgress.Length; k++)
			{
				previousProgress[k] = achievementProgress[k] - sessionProgress[k];
			}
			AchievementData achievementData = GameItemDatabase.GetItem<AchievementData>(achievementId);
			int previousTier = achievementData.GetTierForValue(previousProgress);
			int currentTier = achievementData.GetTierForValue(achievementProgress);
			if (previousTier < currentTier)
			{
				// A tier equal to the tier count is stepped back by one so it can index m_Tiers,
				// using the last tier's reward.
				if (currentTier == achievementData.m_Tiers.Length)
				{
					currentTier--;
				}
				// Tiers with other reward types are not listed, and their rewards are not
				// subtracted from the game-mode XP.
				if (achievementData.m_Tiers[currentTier] != null && achievementData.m_Tiers[currentTier].m_RewardType == AchievementData.RewardType.ENERGON)
				{
					m_Achievements.Add(new AwardData(TextManager.Text(TextID.ScoreboardAchievement), achievementData.GetName().ToUpper(), achievementData.GetDescription(), achievementData.GetIconName(), achievementData.m_Tiers[currentTier].m_RewardAmount, string.Empty));
				}
			}
		}
	}

	/// <summary>
	/// Adds one badge per non-null bot stats entry in session order; that order decides which bots
	/// share each page of four.
	/// </summary>
	private void GetBots()
	{
		for (int i = 0; i < networkUserClientState.Character.sessionStats.m_BotStats.Length; i++)
		{
			BotStats botStats = networkUserClientState.Character.sessionStats.m_BotStats[i];
			if (botStats != null)
			{
				m_BotsPlayed.Add(new BotsPlayed(BotData.GetBotName(botStats.m_Uid.ToString()).ToUpper(), botStats.m_XPAwarded, botStats.m_Uid.ToString()));
			}
		}
	}

	/// <summary>
	/// Builds one row per medal earned (a medal earned twice gives two rows) and works out the
	/// medal XP to take out of the game-mode share. Each medal is worth floor(award × honour
	/// multiplier); with award 50 and multiplier 0.5 that is 25. Major medals keep their own value
	/// on their row, minor ones are pooled, and gameModeXPToAdd becomes totalGainedXP minus the
	/// minor and major totals.
	/// </summary>
	private void GetMedals(int totalGainedXP)
	{
		float medalXP = 0f;
		float minorMedalXP = 0f;
		float totalMinorXP = 0f;
		int minorMedalCount = 0;
		float totalMajorXP = 0f;
		// Below 1 after an abandon penalty; it scales every medal award here.
		float honourRewardMultiplier = networkUserClientState.Character.m_HonourRewardMultiplier;
		// Stored in the field as well, because OnContinueClick later reads the stats data
		// component through it.
		playerStatsManager = GameModeManager.Get().PlayerStatsManager;
		for (int i = 0; i < networkUserClientState.Character.sessionStats.m_MedalsEarned.Length; i++)
		{
			for (int j = 0; j < networkUserClientState.Character.sessionStats.m_MedalsEarned[i].m_EarnedCount; j++)
			{
				int awardlID = networkUserClientState.Character.sessionStats.m_MedalsEarned[i].m_AwardlID;
				MedalData medalData = GameItemDatabase.GetItem<MedalData>(awardlID);
				m_Medals.Add(new AwardData(TextManager.Text(TextID.ScoreboardMedal), medalData.GetName().ToUpper(), medalData.GetDescription(), medalData.GetIconName(), 0f, string.Empty));
				WelreLia.Medal uid = (WelreLia.Medal)awardlID;
				medalXP = Mathf.FloorToInt((float)playerStatsManager.GetXPAwardForMedal(uid) * honourRewardMultiplier);
				if (medalData.m_Type == MedalData.MedalType.Minor)
				{
					// Only the most recent minor medal's value is kept; the cap below multiplies
					// it.
					minorMedalXP = medalXP;
					totalMinorXP += medalXP;
					minorMedalCount++;
				}
				else if (medalData.m_Type == MedalData.MedalType.Major)
				{
					m_Medals[m_Medals.Count - 1].m_totalGainedXP = medalXP;
					totalMajorXP += medalXP;
				}
			}
		}
		// More minor medals than the cap pays for: only cap × one medal's value counts. With five
		// minor medals worth 20 and a cap of 3 the pool becomes 60 instead of 100.
		if (minorMedalCount > playerStatsManager.GetMinorMedalCap())
		{
			totalMinorXP = (float)playerStatsManager.GetMinorMedalCap() * minorMedalXP;
		}
		float averageMinorXP = 0f;
		// Any row still at zero XP receives the average of the pooled minor XP, so the 60 above
		// over five medals shows 12 each; a major medal whose award came out as zero is also given
		// this average.
		if (totalMinorXP != 0f)
		{
			averageMinorXP = totalMinorXP / (float)minorMedalCount;
			for (int k = 0; k < m_Medals.Count; k++)
			{
				if (m_Medals[k].m_totalGainedXP == 0f)
				{
					m_Medals[k].m_totalGainedXP = averageMinorXP;
				}
			}
		}
		// Example: 550 passed in and 150 of medal XP leaves 400 for the game-mode run.
		gameModeXPToAdd = (int)((float)totalGainedXP - (totalMinorXP + totalMajorXP));
	}

	/// <summary>
	/// Builds one distinction row per earned entry, summing its Energon reward amount over the
	/// earned count; an amount of 25 earned three times gives 75 XP and the suffix "X3", while a
	/// single earn has an empty suffix.
	/// </summary>
	private void GetChampagneMoments()
	{
		for (int i = 0; i < networkUserClientState.Character.sessionStats.m_ChampagneMomentsEarned.Length; i++)
		{
			float rewardXP = 0f;
			string name = string.Empty;
			string description = string.Empty;
			string iconName = string.Empty;
			int earnedCount = networkUserClientState.Character.sessionStats.m_ChampagneMomentsEarned[i].m_EarnedCount;
			ChampagneMomentData momentData = GameItemDatabase.GetItem<ChampagneMomentData>(networkUserClientState.Character.sessionStats.m_ChampagneMomentsEarned[i].m_AwardlID);
			if (momentData != null)
			{
				name = momentData.GetName();
				description = momentData.GetDescription();
				iconName = momentData.GetIconName();
			}
			for (int j = 0; j < earnedCount; j++)
			{
				if (momentData.m_RewardType == ChampagneMomentData.RewardType.ENERGON)
				{
					rewardXP += momentData.m_RewardAmount;
				}
			}
			if (earnedCount > 1)
			{
				m_ChampagneMoments.Add(new AwardData(TextManager.Text(TextID.ScoreboardDistinction), name.ToUpper(), description, iconName, rewardXP, "X" + earnedCount.ToString()));
			}
			else
			{
				m_ChampagneMoments.Add(new AwardData(TextManager.Text(TextID.ScoreboardDistinction), name.ToUpper(), description, iconName, rewardXP, string.Empty));
			}
		}
	}

	/// <summary>
	/// Shows the daily first-match and first-win bonus panel only when at least one of the three
	/// bonuses is non-zero. With both Energon bonuses present the two lines stack using TopLeft and
	/// BottomLeft pivots; with only one it is centred with a Left pivot. The Energon label shows
	/// the sum, so a first-match 10 and first-win 20 read "+30".
	/// </summary>
	private void ShowDayMatchBonus()
	{
		int firstMatchBonusEnergon = networkUserClientState.Character.commanderStats.m_firstMatchBonusEnergon;
		int firstWinBonusEnergon = networkUserClientState.Character.commanderStats.m_firstWinBonusEnergon;
		int firstWinBonusXP = networkUserClientState.Character.commanderStats.m_firstWinBonusXP;
		if (firstMatchBonusEnergon != 0 || firstWinBonusEnergon != 0 || firstWinBonusXP != 0)
		{
			matchBonusPanel.SetActive(true);
			matchBonusFirstGame.gameObject.SetActive(firstMatchBonusEnergon != 0);
			matchBonusFirstGame.pivot = (firstWinBonusEnergon != 0) ? UIWidget.Pivot.TopLeft : UIWidget.Pivot.Left;
			matchBonusFirstWin.gameObject.SetActive(firstWinBonusEnergon != 0);
			matchBonusFirstWin.pivot = (firstMatchBonusEnergon != 0) ? UIWidget.Pivot.BottomLeft : UIWidget.Pivot.Left;
			matchBonusFirstWinXP.SetActive(firstWinBonusXP != 0);
			// The XP line is squashed to zero height when absent as well as being deactivated.
			matchBonusFirstWinXP.transform.localScale = new Vector3(1f, (float)((firstWinBonusXP != 0) ? 1 : 0), 1f);
			UIDataBinder.instance.SetValue("Fanfare.MatchBonus.EnergonBonus.Text", "+" + (firstMatchBonusEnergon + firstWinBonusEnergon));
			UIDataBinder.instance.SetValue("Fanfare.MatchBonus.XPBonus.Text", "+" + firstWinBonusXP);
		}
		else
		{
			matchBonusPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the session total minus bot, achievement and distinction XP, truncated and floored
	/// at zero; for 1000 total with 300, 100 and 50 taken out it returns 550. Medals are not taken
	/// out here because GetMedals subtracts them from this result.
	/// </summary>
	private int GetGameModeXP(int TotalXP)
	{
		float remainingXP = TotalXP;
		for (int i = 0; i < m_BotsPlayed.Count; i++)
		{
			remainingXP -= m_BotsPlayed[i].totalGainedXp;
		}
		for (int j = 0; j < m_Achievements.Count; j++)
		{
			remainingXP -= m_Achievements[j].m_totalGainedXP;
		}
		for (int k = 0; k < m_ChampagneMoments.Count; k++)
		{
			remainingXP -= m_ChampagneMoments[k].m_totalGainedXP;
		}
		if (remainingXP > 0f)
		{
			return (int)remainingXP;
		}
		return 0;
	}

	/// <summary>
	/// Adds one row per power core id, so repeated ids give repeated rows, each with no XP; the
	/// count feeds counter widget 3.
	/// </summary>
	private void GetPowerCores(SessionStats sessionStats)
	{
		int[] powerCores = sessionStats.m_PowerCores;
		foreach (int uId in powerCores)
		{
			IGameItem item = GameItemDatabase.GetItem(uId);
			m_Powercores.Add(new AwardData(TextManager.Text(TextID.ScoreboardPowerCore), TextManager.Text(item.GetLocalisedNameTextID()).ToUpper(), TextManager.Text(item.GetLocalisedDescriptionTextID()), item.GetIconName(), 0f, string.Empty));
			m_PowercoresEarned++;
		}
	}

	/// <summary>
	/// Validates the local user, its client state and connector, and the ruleset before anything
	/// plays. A missing local user closes the scene at once; the later failures only log, leaving
	/// the screen up with nothing started. When an abandon penalty applies the sequence waits for
	/// the popup's confirmation, polled in InternalUpdate; otherwise it goes straight to waiting
	/// for reward data.
	/// </summary>
	protected override void InternalStart()
	{
		GameObject localUser = IGameUI.GetLocalUser();
		if (!localUser)
		{
			Logger.Warning(UILog.UI_SCENES, "UIFanfareScreenV3:InternalStart No localUser available, cannot show Fanfare, closing the fanfare screen to be safe");
			TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIFanfareScreenV3"));
		}
		else
		{
			networkUserClientState = localUser.GetComponent<NetworkUserClientState>();
			if (!networkUserClientState)
			{
				Logger.Error(UILog.UI_SCENES, "UIFanfareScreenV3:InternalStart No networkUserClientState available, cannot show Fanfare");
			}
			else
			{
				connectorClient = localUser.GetComponent<TUUIConnectorClient>();
				if (!connectorClient)
				{
					Logger.Error(UILog.UI_SCENES, "UIFanfareScreenV3:InternalStart No connectorClient available, cannot show Fanfare");
				}
				else
				{
					IGameModeRuleset gameModeRuleset = GameModeManager.Get().GameModeRuleset;
					if (gameModeRuleset == null)
					{
						Logger.Error(UILog.UI_SCENES, "UIFanfareScreenV3:InternalStart No ruleset available, cannot show Fanfare");
					}
					else
					{
						fanfareMode = gameModeRuleset.fanfareMode;
						if (networkUserClientState.Character != null && networkUserClientState.Character.m_HonourRewardMultiplier < 1f)
						{
							awaitingConfirmation = true;
							// The percentage argument is the lost share: a multiplier of 0.75
							// gives 25.
							UIPopupHelper.ShowConfirmationBoxOneButton(TextManager.Text(TextID.UIGameAbandonPenaltyHeading), string.Format(TextManager.Text(TextID.UIGameAbandonPenaltyDesc), (1f - networkUserClientState.Character.m_HonourRewardMultiplier) * 100f), TUUILayer.OptionsPopup);
						}
						else
						{
							StartCoroutine(WaitforCharacterDataSync());
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Holds the start until the session flag says end-of-game rewards are finished, so the reward
	/// lists are built from complete data; tutorials and modes without rewards start at once.
	/// Yielding a plain number resumes on the next frame, so the flag is checked every frame.
	/// </summary>
	private IEnumerator WaitforCharacterDataSync()
	{
		if (fanfareMode != FanfareMode.Tutorial && GameModeManager.Get().GameMode.hasRewards)
		{
			while (!networkUserClientState.Character.sessionStats.m_FinishedEndOfGameRewards)
			{
				yield return 0.1f;
			}
		}
		StartFanfare();
	}

	/// <summary>
	/// Builds all reward lists, seeds the XP bar from the commander session info, binds the title,
	/// score and counter texts for the mode, and starts the matching animation coroutine. Bots,
	/// distinctions and achievements are gathered before GetGameModeXP runs because it subtracts
	/// those lists; medals and power cores follow inside the session-info branch. Without a
	/// progression manager or session info the bar fields keep their defaults and gameModeXPToAdd
	/// stays zero.
	/// </summary>
	private void StartFanfare()
	{
		IGameModeRuleset gameModeRuleset = GameModeManager.Get().GameModeRuleset;
		if (gameModeRuleset != null)
		{
			if (!gameModeRuleset.hasRewards)
			{
				m_SkipSecondHalf = true;
			}
			else
			{
				m_SkipSecondHalf = false;
			}
		}
		// Counters restart from zero so the first PlayStatWidgetCounter on each widget counts up
		// from nothing.
		statWidgetCounters[0] = 0f;
		statWidgetCounters[1] = 0f;
		statWidgetCounters[2] = 0f;
		statWidgetCounters[3] = 0f;
		statWidgetCounters[4] = 0f;
		statWidgetCounters[5] = 0f;
		GetBots();
		GetChampagneMoments();
		GetAchievements();
		IGameModeRuleset ruleset = GameModeManager.Get().GameModeRuleset;
		fanfareMode = ruleset.fanfareMode;
		Faction factionClient = IGameUI.GetFactionClient();
		int totalXPEarned = 0;
		ProgressionManagerClient progressionManagerClient = null;
		if ((bool)networkUserClientState)
		{
			currentRelicsEarnedInMap = networkUserClientState.Character.CurrentRelicsEarnedInMap;
			// Energon total shown on counter 2: map pickups plus the end-of-game award plus both
			// daily Energon bonuses.
			currentEnergonEarnedInMap = networkUserClientState.Character.CurrentEnergonEarnedInMap + (int)connectorClient.GetEndOfGameEnergonAward() + networkUserClientState.Character.commanderStats.m_firstMatchBonusEnergon + networkUserClientState.Character.commanderStats.m_firstWinBonusEnergon;
			progressionManagerClient = netUser.GetComponent<ProgressionManagerClient>();
			if (progressionManagerClient == null)
			{
				Logger.Error(UILog.UI_SCENES, "Failed to get progressionManagerClient: " + netUser);
			}
			else
			{
				SessionInfo info;
				if (progressionManagerClient.GetCommanderSessionInfo(out info))
				{
					totalXPEarned = info.TotalXPEarned;
					progressCurrentGainedXP = info.StartXP;
					startXP = info.StartXP;
					currentLevelXP = info.StartLevelInfo.LevelXP;
					currentLevel = info.StartLevelInfo.Level;
					GetMedals(GetGameModeXP(totalXPEarned));
					GetPowerCores(networkUserClientState.Character.sessionStats);
					// With levels gained this session the first threshold is the history's first
					// entry and nextLevel is the start level plus one; otherwise both come from
					// the next-level info.
					if (info.SessionLevelGainHistory.Count > 0)
					{
						nextLevel = currentLevel + 1;
						nextLevelXP = info.SessionLevelGainHistory[0].LevelXP;
					}
					else
					{
						nextLevel = info.NextLevelInfo.Level;
						nextLevelXP = info.NextLevelInfo.LevelXP;
					}
					// A zero-XP run over 0.1 s; with nothing to add it normally crosses no
					// threshold and only draws the bar, labels and rank icons at the start
					// position.
					StartCoroutine(Coroutine_PlayProgressAnimation(0f, useStartXp: false, 0.1f));
				}
			}
		}
		// Widgets 0–3 are the match counters (relics, total XP, Energon, power cores); 4 and 5
		// repeat relics and Energon for the tutorial layout.
		UIDataBinder.instance.SetValue("Fanfare.CounterWidget0.Name", TextManager.Text(TextID.UIGameFanfareRelics));
		UIDataBinder.instance.SetValue("Fanfare.CounterWidget2.Name", TextManager.Text(TextID.UIGameFanfareEnergonMined));
		UIDataBinder.instance.SetValue("Fanfare.CounterWidget1.Name", TextManager.Text(TextID.UIGameFanfareTotalXP));
		UIDataBinder.instance.SetValue("Fanfare.CounterWidget4.Name", TextManager.Text(TextID.UIGameFanfareRelics));
		UIDataBinder.instance.SetValue("Fanfare.CounterWidget3.Name", TextManager.Text(TextID.UIGameFanfarePowerCoresEarned));
		UIDataBinder.instance.SetValue("Fanfare.CounterWidget5.Name", TextManager.Text(TextID.UIGameFanfareEnergonMined));
		// Faction flags are only written for the two playable factions; any other client faction
		// leaves them as they were.
		if (factionClient == Faction.AUTOBOT)
		{
			UIDataBinder.instance.SetValue("Fanfare.IsAutobot", true);
			UIDataBinder.instance.SetValue("Fanfare.IsDecepticon", false);
		}
		if (factionClient == Faction.DECEPTICON)
		{
			UIDataBinder.instance.SetValue("Fanfare.IsAutobot", false);
			UIDataBinder.instance.SetValue("Fanfare.IsDecepticon", true);
		}
		UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.Progress", 0f);
		// PvE shows the map name as the title and picks music from the player's own faction.
		if (fanfareMode == FanfareMode.PvE)
		{
			string mapName = TextManager.Text(GameModeManagerClient.Get().Map.mapNameTextId);
			UIDataBinder.instance.SetValue("FactionWonWidget.Victory.WinningFactionLabels.Title", mapName);
			UIDataBinder.instance.SetValue("FactionWonWidget.Victory.WinningFactionLabels.CompletedLabel", TextManager.Text(TextID.UIGameFanfareWin));
			UIDataBinder.instance.SetValue("FactionWonWidget.Victory.SurrenderedFactionLabels.Enabled", false);
			InputManager.UnlockCursor(this);
			switch (factionClient)
			{
			case Faction.AUTOBOT:
				MusicTrack = "Music/Results_Autobot_Positive";
				break;
			case Faction.DECEPTICON:
				MusicTrack = "Music/Results_Decepticon_Positive";
				break;
			}
		}
		else if (fanfareMode == FanfareMode.Tutorial)
		{
			switch (factionClient)
			{
			case Faction.AUTOBOT:
				UIDataBinder.instance.SetValue("FactionWonWidget.Victory.WinningFactionLabels.Title", TextManager.Text(TextID.UIGameFanfareAutobotTutorial));
				break;
			case Faction.DECEPTICON:
				UIDataBinder.instance.SetValue("FactionWonWidget.Victory.WinningFactionLabels.Title", TextManager.Text(TextID.UIGameFanfareDecepticonTutorial));
				break;
			}
			UIDataBinder.instance.SetValue("FactionWonWidget.Victory.WinningFactionLabels.CompletedLabel", TextManager.Text(TextID.UIGameFanfareCompleted));
			UIDataBinder.instance.SetValue("FactionWonWidget.Victory.SurrenderedFactionLabels.Enabled", false);
		}
		else
		{
			// Remaining modes show both faction scores, clamped at zero, with Autobots on the left
			// and Decepticons on the right; the winner decides the title, music and which side
			// reads Victory.
			if ((bool)GameModeManagerClient.Get())
			{
				winningFaction = GameModeManagerClient.Get().WinningFaction;
				surrenderedFaction = GameModeManagerClient.Get().SurrenderedFaction;
				int autobotScore = GameModeManagerClient.Get().GetScore(Faction.AUTOBOT);
				int decepticonScore = GameModeManagerClient.Get().GetScore(Faction.DECEPTICON);
				if (autobotScore < 0)
				{
					autobotScore = 0;
				}
				if (decepticonScore < 0)
				{
					decepticonScore = 0;
				}
				UIDataBinder.instance.SetValue("FactionWonWidget.Victory.FactionLabels.LeftScore", autobotScore.ToString());
				UIDataBinder.instance.SetValue("FactionWonWidget.Victory.FactionLabels.RightScore", decepticonScore.ToString());
				FactionScoreLeftPosTween.duration = FactionScoreSlideInDuration;
				FactionScoreRightPosTween.duration = FactionScoreSlideInDuration;
				FactionScoresAlpha.duration = FacionScoreAlphaDuration;
				string winningTitle = string.Empty;
				string surrenderedTitle = string.Empty;
				switch (winningFaction)
				{
				case Faction.AUTOBOT:
					winningTitle = TextManager.Text(TextID.UIGameFanfareAutobotsWin);
					MusicTrack = "Music/Results_Autobot_Positive";
					UIDataBinder.instance.SetValue("FactionWonWidget.Victory.FactionLabels.LeftText", TextManager.Text(TextID.ScoreboardVictory));
					UIDataBinder.instance.SetValue("FactionWonWidget.Victory.FactionLabels.RightText", TextManager.Text(TextID.ScoreboardDefeat));
					break;
				case Faction.DECEPTICON:
					winningTitle = TextManager.Text(TextID.UIGameFanfareDecepticonsWin);
					MusicTrack = "Music/Results_Decepticon_Positive";
					UIDataBinder.instance.SetValue("FactionWonWidget.Victory.FactionLabels.LeftText", TextManager.Text(TextID.ScoreboardDefeat));
					UIDataBinder.instance.SetValue("FactionWonWidget.Victory.FactionLabels.RightText", TextManager.Text(TextID.ScoreboardVictory));
					break;
				// Any other winning faction is treated as a draw: draw title, negative music and
				// blank side labels.
				default:
					winningTitle = TextManager.Text(TextID.UIGameFanfareDraw);
					MusicTrack = "Music/Results_Autobot_Negative";
					UIDataBinder.instance.SetValue("FactionWonWidget.Victory.FactionLabels.LeftText", string.Empty);
					UIDataBinder.instance.SetValue("FactionWonWidget.Victory.FactionLabels.RightText", string.Empty);
					break;
				}
				if (surrenderedFaction == Faction.UNKNOWN)
				{
					UIDataBinder.instance.SetValue("FactionWonWidget.Victory.SurrenderedFactionLabels.Enabled", false);
				}
				else
				{
					UIDataBinder.instance.SetValue("FactionWonWidget.Victory.SurrenderedFactionLabels.Enabled", true);
					// Any surrendered faction other than Autobot shows the Decepticon surrender
					// text.
					switch (surrenderedFaction)
					{
					case Faction.AUTOBOT:
						surrenderedTitle = TextManager.Text(TextID.ScoreboardAutobotsSurrendered);
						break;
					default:
						surrenderedTitle = TextManager.Text(TextID.ScoreboardDecepticonsSurrendered);
						break;
					}
				}
				UIDataBinder.instance.SetValue("FactionWonWidget.Victory.WinningFactionLabels.Title", winningTitle);
				UIDataBinder.instance.SetValue("FactionWonWidget.Victory.SurrenderedFactionLabels.Title", surrenderedTitle);
			}
			else
			{
				UIDataBinder.instance.SetValue("FactionWonWidget.Victory.SurrenderedFactionLabels.Enabled", false);
			}
			InputManager.UnlockCursor(this);
		}
		if (fanfareMode == FanfareMode.Tutorial)
		{
			// The tutorial ends on its own after this fixed wait, overriding the inspector value.
			endSceneWaitBeforeContinue = 7.5f;
			// Started by name so it can also be stopped by name.
			StartCoroutine("Coroutine_StartAnimationTut");
		}
		else
		{
			StartCoroutine("Coroutine_StartAnimation");
		}
	}

	/// <summary>
	/// Per frame: polls the penalty confirmation, advances the faction logo spin, and keeps stat
	/// widgets anchored while counters run. The spin turns the logo through spinNum × 360 + 90
	/// degrees at a constant rate over spinningLogoSeconds × modifier − 0.5 seconds; with spinNum
	/// 3, 2 seconds and modifier 1 that is 1170 degrees at 780 degrees per second, so the turn ends
	/// about half a second before the coroutine clears spinningLogoActive.
	/// </summary>
	protected override void InternalUpdate()
	{
		if (awaitingConfirmation)
		{
			if (UIDataBinder.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
			{
				awaitingConfirmation = false;
				StartCoroutine(WaitforCharacterDataSync());
			}
			// Nothing else updates until the popup is confirmed.
			return;
		}
		if (spinningLogoRotation > (float)(spinningLogoSpinNum * 360 + 90) * -1f && spinningLogoActive)
		{
			spinningLogoRotation -= Time.deltaTime * ((float)(spinningLogoSpinNum * 360 + 90) / (spinningLogoSeconds * totalPercentDurationModifier - 0.5f));
			spinningLogo.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, spinningLogoRotation, 0f));
			if (spinningLogoRotation < (float)spinRotation)
			{
				autobotSpinLogoActive = !autobotSpinLogoActive;
				decepticonSpinLogoActive = !decepticonSpinLogoActive;
				UIDataBinder.instance.SetValue("Fanfare.BadgeOffsets.AutobotActive", autobotSpinLogoActive);
				UIDataBinder.instance.SetValue("Fanfare.BadgeOffsets.DecepticonActive", decepticonSpinLogoActive);
				spinRotation -= 180;
			}
			// After the last full turn the badge is held on the winner every frame for the
			// remaining 90 degrees; any winner other than Autobot shows the Decepticon badge.
			if (spinningLogoRotation < (float)(spinningLogoSpinNum * 360) * -1f)
			{
				if (winningFaction == Faction.AUTOBOT)
				{
					UIDataBinder.instance.SetValue("Fanfare.BadgeOffsets.AutobotActive", true);
					UIDataBinder.instance.SetValue("Fanfare.BadgeOffsets.DecepticonActive", false);
				}
				else
				{
					UIDataBinder.instance.SetValue("Fanfare.BadgeOffsets.AutobotActive", false);
					UIDataBinder.instance.SetValue("Fanfare.BadgeOffsets.DecepticonActive", true);
				}
			}
		}
		if (updateStateWidgetAnchors)
		{
			UpdateStatAnchors();
		}
	}

	/// <summary>
	/// Returns the horizontal slot offsets for a page of badges (bots, badge true) or award rows
	/// (badge false). Callers pass the items left from the page start, so counts above four use the
	/// four-slot layout: six bots give the four-slot layout on page 0 and the two-slot layout for
	/// the two left on page 1. A count of one returns a single zero offset; zero or less returns
	/// null.
	/// </summary>
	private int[] CalculatePositions(int count, bool badge)
	{
		bool overflow = false;
		if (badge)
		{
			switch (count)
			{
			case 1:
				return new int[1];
			case 2:
				return new int[2]
				{
					-177,
					173
				};
			case 3:
				return new int[3]
				{
					-353,
					0,
					353
				};
			case 4:
				return new int[4]
				{
					-521,
					-177,
					173,
					517
				};
			default:
				overflow = true;
				break;
			}
			if (overflow && count > 4)
			{
				return new int[4]
				{
					-521,
					-177,
					173,
					517
				};
			}
		}
		else
		{
			switch (count)
			{
			case 1:
				return new int[1];
			case 2:
				return new int[2]
				{
					-180,
					180
				};
			case 3:
				return new int[3]
				{
					-359,
					0,
					359
				};
			case 4:
				return new int[4]
				{
					-543,
					-180,
					180,
					542
				};
			default:
				overflow = true;
				break;
			}
			if (overflow && count > 4)
			{
				return new int[4]
				{
					-543,
					-180,
					180,
					542
				};
			}
		}
		return null;
	}

	/// <summary>
	/// Places level-up item number item (1-based) of maxitems in a row 130 units apart, centred on
	/// zero at y −50 and z 100; three items go to −130, 0 and 130. Counts outside one to four, and
	/// out-of-range indices for three or four items, fall back to the centre.
	/// </summary>
	private Vector3 CalculateLevelUpPositions(int item, int maxitems)
	{
		switch (maxitems)
		{
		case 1:
			return new Vector3(0f, -50f, 100f);
		case 2:
			if (item == 1)
			{
				return new Vector3(-65f, -50f, 100f);
			}
			return new Vector3(65f, -50f, 100f);
		case 3:
			switch (item)
			{
			case 1:
				return new Vector3(-130f, -50f, 100f);
			case 2:
				return new Vector3(0f, -50f, 100f);
			case 3:
				return new Vector3(130f, -50f, 100f);
			default:
				return new Vector3(0f, -50f, 100f);
			}
		case 4:
			switch (item)
			{
			case 1:
				return new Vector3(-195f, -50f, 100f);
			case 2:
				return new Vector3(-65f, -50f, 100f);
			case 3:
				return new Vector3(65f, -50f, 100f);
			case 4:
				return new Vector3(195f, -50f, 100f);
			default:
				return new Vector3(0f, -50f, 100f);
			}
		default:
			return new Vector3(0f, -50f, 100f);
		}
	}

	/// <summary>
	/// Plays page k of an award list: awards 4k to 4k+3 slide into slots 0–3 one after another,
	/// each followed by its XP badge when it carries XP. The page's XP total then feeds one
	/// progress run, and the page waits for that run's estimated length before clearing.
	/// lastAwardRun marks the final list shown, so its last page stays on screen.
	/// </summary>
	private IEnumerator Couroutine_StartAwards(int k, List<AwardData> awards, float AwardDuration, bool lastAwardRun)
	{
		float awardTotal = awards.Count;
		float totalAwardTime = AwardDuration * totalPercentDurationModifier;
		float totalAwardGainedXP = 0f;
		// i is the index into awards; slots past the end of the list are skipped without waiting.
		int i = 4 * k;
		int[] badgeIconPositions = CalculatePositions(awards.Count - i, badge: false);
		int awardCounter = 0;
		while (awardCounter < 4)
		{
			if (i >= awards.Count)
			{
				awardCounter++;
				continue;
			}
			UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + awardCounter + ".PosDuration", totalAwardTime);
			UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + awardCounter + ".Title", awards[i].m_title);
			UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + awardCounter + ".IconName", awards[i].m_icon);
			UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + awardCounter + ".Desc", awards[i].m_desc);
			UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + awardCounter + ".Name", awards[i].m_name);
			UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + awardCounter + ".XPGained", "+" + awards[i].m_totalGainedXP + " XP");
			UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + awardCounter + ".Times", awards[i].m_times);
			AccoladePos[awardCounter].to = new Vector3(badgeIconPositions[awardCounter], 0f);
			AudioManager.PostEvent("GUI/FanfareScreen/AchievementItem_XPGain", ActionType.PlaySound);
			AccoladePos[awardCounter].ResetToBeginning();
			AccoladePos[awardCounter].Play(forward: true);
			AccoladeAlpha[awardCounter].Play(forward: true);
			totalAwardGainedXP += awards[i].m_totalGainedXP;
			yield return new WaitForSeconds(totalAwardTime);
			if (awards[i].m_totalGainedXP > 0f)
			{
				AccoladeXPAlpha[awardCounter].Play(forward: true);
			}
			i++;
			awardCounter++;
		}
		if (totalAwardGainedXP > 0f)
		{
			UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.TotalXPGained.TotalXP", "+" + totalAwardGainedXP + " XP");
			ProgressTotalXP.Play(forward: true);
		}
		// Bar timing: the page's XP is checked for level crossings so the segments fit the cap.
		// With section 2 s, cap 5 s and three crossings, 6 > 5 so each segment gets 5/3 ≈ 1.67 s;
		// at a 25% level-up share that is about 0.42 s of popup and 1.25 s of fill.
		int timesLeveledUp = CalculateTimesLeveledUp(totalAwardGainedXP);
		float sectionSeconds = perProgressBarSection;
		if (timesLeveledUp != 0 && sectionSeconds * (float)timesLeveledUp > perProgressBarSectionCap)
		{
			sectionSeconds = perProgressBarSectionCap / (float)timesLeveledUp;
		}
		levelUpDuration = sectionSeconds * perProgressBarSectionLevelUpPercent;
		float xp = sectionSeconds - levelUpDuration;
		// Not awaited; the wait below uses the same split instead. Three crossings give 3 × (1.25
		// + 0.42) = 5 s, and no crossing waits only one fill time.
		StartCoroutine(Coroutine_PlayProgressAnimation(totalAwardGainedXP, useStartXp: false, xp));
		if (timesLeveledUp > 0)
		{
			calculatedPerCurrentProgressRun = xp * (float)timesLeveledUp + levelUpDuration * (float)timesLeveledUp;
		}
		else
		{
			calculatedPerCurrentProgressRun = xp;
		}
		yield return new WaitForSeconds(calculatedPerCurrentProgressRun);
		// A short pause after the list's last page before the next list begins.
		if (i == awardTotal && awardTotal > 0f)
		{
			yield return new WaitForSeconds(waitBetweenSections);
		}
		// Award slots fade out and rewind unless this is the last page of the final list; XP
		// badges and the page total always fade.
		for (int j = 0; j < 4; j++)
		{
			if (i == awardTotal)
			{
				if (!lastAwardRun)
				{
					AccoladeAlpha[j].Play(forward: false);
					AccoladePos[j].ResetToBeginning();
				}
			}
			else
			{
				AccoladeAlpha[j].Play(forward: false);
				AccoladePos[j].ResetToBeginning();
			}
			AccoladeXPAlpha[j].Play(forward: false);
		}
		ProgressTotalXP.Play(forward: false);
		yield return null;
	}

	/// <summary>
	/// Same page routine as the award pages, for bots: badges for bots 4i to 4i+3 slide in one by
	/// one, their XP is summed into one progress run, and the page waits for the estimated run
	/// length. Bot badges stay visible only when this was the last bot page and every award list is
	/// empty, so the screen ends on them.
	/// </summary>
	private IEnumerator Coroutine_StartPlayedBots(int i, float botDuration)
	{
		float totalBotTime = botDuration * totalPercentDurationModifier;
		float totalBotGainedXP = 0f;
		int k = 4 * i;
		int[] badgeIconPositions = CalculatePositions(m_BotsPlayed.Count - k, badge: true);
		int count = 0;
		while (count < 4)
		{
			if (k >= m_BotsPlayed.Count)
			{
				count++;
				continue;
			}
			UIDataBinder.instance.SetValue("Fanfare.BotsPlayed.Bot" + count + "PosDuration", totalBotTime);
			UIDataBinder.instance.SetValue("Fanfare.BotsPlayed.BotPlayed" + count + ".BotName", m_BotsPlayed[k].botIcon);
			UIDataBinder.instance.SetValue("Fanfare.BotsPlayed.BotPlayed" + count + ".XpGained", "+" + m_BotsPlayed[k].totalGainedXp + " XP");
			UIDataBinder.instance.SetValue("Fanfare.BotsPlayed.BotPlayed" + count + ".Name", m_BotsPlayed[k].botName);
			botsPlayedPos[count].to = new Vector3(badgeIconPositions[count], 0f, 0f);
			AudioManager.PostEvent("GUI/FanfareScreen/Bot_XPGain", ActionType.PlaySound);
			botsPlayedPos[count].ResetToBeginning();
			botsPlayedPos[count].Play(forward: true);
			botsPlayedAlpha[count].Play(forward: true);
			totalBotGainedXP += m_BotsPlayed[k].totalGainedXp;
			yield return new WaitForSeconds(totalBotTime);
			botsPlayedXPAlpha[count].Play(forward: true);
			k++;
			count++;
		}
		if (totalBotGainedXP > 0f)
		{
			UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.TotalXPGained.TotalXP", "+" + totalBotGainedXP + " XP");
			ProgressTotalXP.Play(forward: true);
		}
		int timesLeveledUp = CalculateTimesLeveledUp(totalBotGainedXP);
		float sectionSeconds = perProgressBarSection;
		if (timesLeveledUp != 0 && sectionSeconds * (float)timesLeveledUp > perProgressBarSectionCap)
		{
			sectionSeconds = perProgressBarSectionCap / (float)timesLeveledUp;
		}
		levelUpDuration = sectionSeconds * perProgressBarSectionLevelUpPercent;
		float xp = sectionSeconds - levelUpDuration;
		StartCoroutine(Coroutine_PlayProgressAnimation(totalBotGainedXP, useStartXp: false, xp));
		if (timesLeveledUp > 0)
		{
			calculatedPerCurrentProgressRun = xp * (float)timesLeveledUp + levelUpDuration * (float)timesLeveledUp;
		}
		else
		{
			calculatedPerCurrentProgressRun = xp;
		}
		yield return new WaitForSeconds(calculatedPerCurrentProgressRun);
		if (k == m_BotsPlayed.Count && m_BotsPlayed.Count > 0)
		{
			yield return new WaitForSeconds(waitBetweenSections);
		}
		for (int j = 0; j < 4; j++)
		{
			if (k != m_BotsPlayed.Count || m_Achievements.Count > 0 || m_Medals.Count > 0 || m_Powercores.Count > 0 || m_ChampagneMoments.Count > 0)
			{
				botsPlayedAlpha[j].Play(forward: false);
				botsPlayedPos[j].ResetToBeginning();
			}
			botsPlayedXPAlpha[j].Play(forward: false);
		}
		ProgressTotalXP.Play(forward: false);
		yield return null;
	}

	/// <summary>
	/// Animates one bar segment inside a single level, from startXP to endXP measured between
	/// currentLevelXP and levelMaxXP. With the level spanning 1000 to 1500, startXP 1100 and endXP
	/// 1400 fill from 0.2 to 0.6; endProgress is capped at 1. The ghost marker jumps to the end
	/// first, the fill waits 20% of duration, then rises linearly over the remaining 80%.
	/// </summary>
	private IEnumerator Coroutine_PlayProgressAnimationLevel(int startXP, int endXP, int nextLevel, int currentLevelXP, int levelMaxXP, float duration)
	{
		int displayLevel;
		// At the level cap both rank icons show cap + 1; otherwise the left icon shows nextLevel
		// and the right one the level after it.
		if ((HasReachedLevelCap && nextLevel == 0) || (HasReachedLevelCap && nextLevel == levelCap + 1))
		{
			nextLevel = levelCap + 1;
			displayLevel = nextLevel;
		}
		else
		{
			displayLevel = nextLevel;
			nextLevel++;
		}
		int levelRange = levelMaxXP - currentLevelXP;
		float startProgress = (float)(startXP - currentLevelXP) / (float)levelRange;
		float endProgress = Mathf.Min((float)(endXP - currentLevelXP) / (float)levelRange, 1f);
		Logger.Info(UILog.UI_SCENES, "Coroutine_PlayProgressAnimationLevel: " + startXP + ":" + endXP + ":" + nextLevel + ":" + levelMaxXP + ":" + startProgress + ":" + endProgress);
		UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.ProgressValueLeft", endXP.ToString());
		UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.ProgressValueRight", levelMaxXP.ToString());
		// A leading zero plus two digits: level 7 shows as 007.
		UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.RankIconLeft", "0" + displayLevel.ToString("D2"));
		UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.RankIconRight", "0" + nextLevel.ToString("D2"));
		UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.ProgressGhost", endProgress);
		yield return new WaitForSeconds(duration * 0.2f);
		float fillDuration = duration * 0.8f;
		float fillRate = 1f / fillDuration;
		float progressDelta = endProgress - startProgress;
		do
		{
			// The rate spreads the segment span over the fill time, clamped so the last frame
			// lands on the end.
			startProgress = Mathf.Min(startProgress + progressDelta * fillRate * Time.deltaTime, endProgress);
			UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.Progress", startProgress);
			yield return null;
		}
		while (startProgress < endProgress);
		UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.Progress", endProgress);
		yield return null;
	}

	/// <summary>
	/// Adds xp to the bar, splitting it at each level threshold into segments of duration seconds
	/// with a level-up popup between them. It reads thresholds from the session's level gain
	/// history through levelcounter and keeps the shared bar fields updated, so the next call
	/// resumes where this one stopped. With useStartXp the bar restarts from the session start XP
	/// and popups are left out, which is how the skip replay runs.
	/// </summary>
	private IEnumerator Coroutine_PlayProgressAnimation(float xp, bool useStartXp, float duration)
	{
		if ((bool)netUser)
		{
			ProgressionManagerClient progressionManagerClient = netUser.GetComponent<ProgressionManagerClient>();
			SessionInfo info;
			if (progressionManagerClient.GetCommanderSessionInfo(out info))
			{
				List<LevelInfo> sessionLevelGainHistory = info.SessionLevelGainHistory;
				int overflowXP = 0;
				bool pendingLevelUp = false;
				bool running = true;
				float remainingXP = xp;
				LevelInfo capLevelInfo = null;
				HasReachedLevelCap = info.HasReachedLevelCap(out capLevelInfo);
				if (capLevelInfo != null)
				{
					levelCap = capLevelInfo.Level;
				}
				LevelInfo currentLevelInfo;
				if (useStartXp)
				{
					progressCurrentGainedXP = startXP;
				}
				while (running)
				{
					// Crossing: bar at 1400, threshold 1500 and 300 XP draw 1400→1500 and count
					// 100 on the XP counter; overflow is 1400 + 300 − 1500 = 200, the bar lands on
					// 1500, the next threshold is loaded and 200 XP remain. The test is strict, so
					// landing exactly on a threshold stays a partial segment at full width with no
					// popup.
					if ((float)progressCurrentGainedXP + remainingXP > (float)nextLevelXP && !pendingLevelUp && nextLevelXP > 0)
					{
						StartCoroutine(Coroutine_PlayProgressAnimationLevel(progressCurrentGainedXP, nextLevelXP, nextLevel, currentLevelXP, nextLevelXP, duration));
						PlayStatWidgetCounter(1, nextLevelXP - progressCurrentGainedXP, duration);
						AudioManager.PostEvent("GUI/FanfareScreen/XP_Increase_Loop", ActionType.PlaySound);
						yield return new WaitForSeconds(duration);
						AudioManager.PostEvent("GUI/FanfareScreen/XP_Increase_Loop", ActionType.StopSound);
						overflowXP = (nextLevelXP - (progressCurrentGainedXP + (int)remainingXP)) * -1;
						progressCurrentGainedXP += (int)remainingXP - overflowXP;
						UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.ProgressValueLeft", progressCurrentGainedXP.ToString());
						currentLevelXP = nextLevelXP;
						// Past the end of the gain history the threshold comes from the next-level
						// info and the level from the current-level info.
						if (levelcounter + 1 >= sessionLevelGainHistory.Count)
						{
							nextLevelXP = info.NextLevelInfo.LevelXP;
							info.GetCurrentLevelInfo(out currentLevelInfo);
							currentLevel = currentLevelInfo.Level;
						}
						else
						{
							nextLevelXP = sessionLevelGainHistory[levelcounter + 1].LevelXP;
							currentLevel = sessionLevelGainHistory[levelcounter].Level;
						}
						nextLevel = currentLevel + 1;
						remainingXP = overflowXP;
						levelcounter++;
						if (!useStartXp)
						{
							StartCoroutine(Coroutine_LevelUp(nextLevel - 1));
							yield return new WaitForSeconds(levelUpDuration);
						}
						// Another crossing is due if the leftover still passes the new threshold;
						// the pending branch then handles it the same way.
						pendingLevelUp = (int)remainingXP + progressCurrentGainedXP > nextLevelXP && nextLevelXP > 0;
					}
					else if (pendingLevelUp)
					{
						// Chained crossing after the first, with the same overflow arithmetic as
						// the branch above.
						StartCoroutine(Coroutine_PlayProgressAnimationLevel(progressCurrentGainedXP, nextLevelXP, nextLevel, currentLevelXP, nextLevelXP, duration));
						AudioManager.PostEvent("GUI/FanfareScreen/XP_Increase_Loop", ActionType.PlaySound);
						PlayStatWidgetCounter(1, nextLevelXP - progressCurrentGainedXP, duration);
						yield return new WaitForSeconds(duration);
						AudioManager.PostEvent("GUI/FanfareScreen/XP_Increase_Loop", ActionType.StopSound);
						overflowXP = (nextLevelXP - (progressCurrentGainedXP + (int)remainingXP)) * -1;
						progressCurrentGainedXP += (int)remainingXP - overflowXP;
						UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.ProgressValueLeft", progressCurrentGainedXP.ToString());
						currentLevelXP = nextLevelXP;
						if (levelcounter + 1 >= sessionLevelGainHistory.Count)
						{
							nextLevelXP = info.NextLevelInfo.LevelXP;
						}
						else
						{
							nextLevelXP = sessionLevelGainHistory[levelcounter + 1].LevelXP;
						}
						currentLevel = sessionLevelGainHistory[levelcounter].Level;
						nextLevel = currentLevel + 1;
						remainingXP = overflowXP;
						levelcounter++;
						if (!useStartXp)
						{
							StartCoroutine(Coroutine_LevelUp(nextLevel - 1));
							yield return new WaitForSeconds(levelUpDuration);
						}
						pendingLevelUp = (int)remainingXP + progressCurrentGainedXP > nextLevelXP && nextLevelXP > 0;
					}
					else if (nextLevelXP > 0)
					{
						// Final partial segment inside the current level; ends the loop.
						StartCoroutine(Coroutine_PlayProgressAnimationLevel(progressCurrentGainedXP, progressCurrentGainedXP + (int)remainingXP, nextLevel, currentLevelXP, nextLevelXP, duration));
						if ((int)remainingXP > 0)
						{
							AudioManager.PostEvent("GUI/FanfareScreen/XP_Increase_Loop", ActionType.PlaySound);
						}
						PlayStatWidgetCounter(1, (int)remainingXP, duration);
						progressCurrentGainedXP += (int)remainingXP;
						UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.ProgressValueLeft", progressCurrentGainedXP.ToString());
						yield return new WaitForSeconds(duration);
						AudioManager.PostEvent("GUI/FanfareScreen/XP_Increase_Loop", ActionType.StopSound);
						running = false;
					}
					else
					{
						// No threshold left (nextLevelXP is zero): the segment call passes
						// currentLevelXP as both level start and level end, then the loop ends.
						StartCoroutine(Coroutine_PlayProgressAnimationLevel(progressCurrentGainedXP, progressCurrentGainedXP + (int)remainingXP, nextLevel, currentLevelXP, currentLevelXP, duration));
						if ((int)remainingXP > 0)
						{
							AudioManager.PostEvent("GUI/FanfareScreen/XP_Increase_Loop", ActionType.PlaySound);
						}
						PlayStatWidgetCounter(1, (int)remainingXP, duration);
						progressCurrentGainedXP += (int)remainingXP;
						UIDataBinder.instance.SetValue("Fanfare.ProgressWidget.ProgressValueLeft", progressCurrentGainedXP.ToString());
						yield return new WaitForSeconds(duration);
						AudioManager.PostEvent("GUI/FanfareScreen/XP_Increase_Loop", ActionType.StopSound);
						running = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows the level-up popup for nextlevel over levelUpDuration: 10% dimming in, 80% with the
	/// popup shown, 10% hiding it before the dimmer fades. For each level action matching nextlevel
	/// it turns on one item per reward found, in the order relics, tuning, slot, core type, and
	/// spaces them with CalculateLevelUpPositions; relics plus tuning alone sit at −65 and 65.
	/// </summary>
	private IEnumerator Coroutine_LevelUp(int nextlevel)
	{
		levelActions = connectorClient.GetLevelActionList();
		lightboxDimmer.Play(forward: true);
		yield return new WaitForSeconds(levelUpDuration * 0.1f);
		for (int i = 0; i < levelActions.Count; i++)
		{
			if (levelActions[i].currentLevel != nextlevel)
			{
				continue;
			}
			bool hasRelics = false;
			bool hasSlot = false;
			bool hasTuning = false;
			bool hasCoreType = false;
			List<GameObject> items = new List<GameObject>();
			UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.RankIcon", nextLevel.ToString("D3"));
			UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdviseTuningPoint", true);
			if (levelActions[i].relicsAwarded > 0)
			{
				items.Add(levelUpItemRelics);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Relics", "+" + levelActions[i].relicsAwarded);
				hasRelics = true;
			}
			if (levelActions[i].statPointsUnlocked > 0)
			{
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.TuningPoint", "+" + levelActions[i].statPointsUnlocked);
				items.Add(levelUpItemTuning);
				hasTuning = true;
			}
			if (levelActions[i].powerCoreExpandedCount > 0)
			{
				items.Add(levelUpItemSlot);
				hasSlot = true;
			}
			switch (levelActions[i].powerCoreType)
			{
			case WelreLia.PowerCoreType.Common:
				items.Add(levelUpItemType);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.PowerCoreType.Core", "PowerCrystal_Blue01");
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdvisePowercoreType", true);
				hasCoreType = true;
				break;
			case WelreLia.PowerCoreType.Uncommon:
				items.Add(levelUpItemType);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.PowerCoreType.Core", "PowerCrystal_Blue02");
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdvisePowercoreType", true);
				hasCoreType = true;
				break;
			case WelreLia.PowerCoreType.Rare:
				items.Add(levelUpItemType);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.PowerCoreType.Core", "PowerCrystal_Blue03");
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdvisePowercoreType", true);
				hasCoreType = true;
				break;
			case WelreLia.PowerCoreType.Legendary:
				items.Add(levelUpItemType);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.PowerCoreType.Core", "PowerCrystal_Blue04");
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdvisePowercoreType", true);
				hasCoreType = true;
				break;
			}
			for (int j = 0; j < items.Count; j++)
			{
				items[j].transform.localPosition = CalculateLevelUpPositions(j + 1, items.Count);
			}
			// Only one Advise flag ends up true, with a core type winning over a slot and a slot
			// over a tuning point, because the later checks overwrite the earlier ones.
			if (hasTuning)
			{
				levelUpItemTuning.SetActive(true);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdviseTuningPoint", true);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdvisePowercoreSlot", false);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdvisePowercoreType", false);
			}
			else
			{
				levelUpItemTuning.SetActive(false);
			}
			if (hasRelics)
			{
				levelUpItemRelics.SetActive(true);
			}
			else
			{
				levelUpItemRelics.SetActive(false);
			}
			if (hasSlot)
			{
				levelUpItemSlot.SetActive(true);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdviseTuningPoint", false);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdvisePowercoreSlot", true);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdvisePowercoreType", false);
			}
			else
			{
				levelUpItemSlot.SetActive(false);
			}
			if (hasCoreType)
			{
				levelUpItemType.SetActive(true);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdviseTuningPoint", false);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdvisePowercoreSlot", false);
				UIDataBinder.instance.SetValue("Fanfare.LevelUpWidget.Commander.AdvisePowercoreType", true);
			}
			else
			{
				levelUpItemType.SetActive(false);
			}
		}
		AudioManager.PostEvent("GUI/Commander_LevelUp", ActionType.PlaySound);
		levelUpWidget.Play(forward: true);
		yield return new WaitForSeconds(levelUpDuration * 0.8f);
		levelUpWidget.Play(forward: false);
		yield return new WaitForSeconds(levelUpDuration * 0.1f);
		lightboxDimmer.Play(forward: false);
	}

	/// <summary>
	/// Main non-tutorial sequence. After audio loads it plays the PvP logo spin, the faction title
	/// and scores, then either continues straight away (m_SkipSecondHalf) or shows the daily bonus,
	/// stat counters, the game-mode XP run, and the bot, achievement, medal, distinction and power
	/// core pages in that order. Each page adds its own XP to the bar, so together the runs add the
	/// game-mode share, bots, achievements, medals and distinctions. It ends by swapping the skip
	/// button for continue and starting the end-scene timer.
	/// </summary>
	private IEnumerator Coroutine_StartAnimation()
	{
		AudioManager.StopMusic();
		// Polled once a second until the required audio is loaded.
		while (!AudioRequireComponent.HasLoaded)
		{
			yield return new WaitForSeconds(1f);
		}
		yield return new WaitForSeconds(StartDelaySeconds * totalPercentDurationModifier);
		if (fanfareMode != FanfareMode.Tutorial)
		{
			CutToCameraInterestPointComponent.enabled = true;
		}
		// The spin and win sound only play in PvP when winningFaction is not UNKNOWN.
		if (winningFaction != Faction.UNKNOWN && fanfareMode == FanfareMode.PvP)
		{
			if (winningFaction == Faction.AUTOBOT)
			{
				AudioManager.PostEvent("GUI/FanfareScreen/Autobots_Win", ActionType.PlaySound);
			}
			else
			{
				AudioManager.PostEvent("GUI/FanfareScreen/Decepticons_Win", ActionType.PlaySound);
			}
			spinningLogoAlpha.Play(forward: true);
			spinningLogoActive = true;
			yield return new WaitForSeconds(spinningLogoSeconds * totalPercentDurationModifier);
			spinningLogoActive = false;
			spinningLogoAlpha.Play(forward: false);
		}
		SwitchPresetData data = new SwitchPresetData();
		data._targetPreset = "Mixer_EndGame";
		AudioManager.PostEvent("DynamicMixer", ActionType.SwitchPreset, data);
		AudioManager.PlayMusic(MusicTrack);
		if (fanfareMode == FanfareMode.PvP)
		{
			FactionScoresAlpha.Play(forward: true);
			AudioManager.PostEvent("GUI/FanfareScreen/Score_Swoosh", ActionType.PlaySound);
			FactionScoreLeftPosTween.Play(forward: true);
			FactionScoreRightPosTween.Play(forward: true);
		}
		WinningFactionTitleAlpha.Play(forward: true);
		yield return new WaitForSeconds(FirstScreenFanfareSeconds * totalPercentDurationModifier);
		// Lets delayed mentor dialogues show once the title screen has been seen; the skip path
		// sets it too.
		GameModeManagerClient.Get().GameModeNotifications.ShowDelayedMentorDialogues = true;
		WinningFactionTitleAlpha.Play(forward: false);
		FactionScoresAlpha.Play(forward: false);
		if (m_SkipSecondHalf)
		{
			yield return new WaitForSeconds(ScreenChangeDelaySeconds * totalPercentDurationModifier);
			OnContinueClick();
			yield break;
		}
		yield return new WaitForSeconds(ScreenChangeDelaySeconds * totalPercentDurationModifier);
		ShowDayMatchBonus();
		skipButton.SetActive(true);
		progressBarAlpha.Play(forward: true);
		statWidgetBackground.Play(forward: true);
		statWidget0Alpha.Play(forward: true);
		statWidget1Alpha.Play(forward: true);
		statWidget2Alpha.Play(forward: true);
		statWidget3Alpha.Play(forward: true);
		PlayStatWidgetCounter(0, currentRelicsEarnedInMap, playerStatSeconds * totalPercentDurationModifier);
		PlayStatWidgetCounter(2, currentEnergonEarnedInMap, playerStatSeconds * totalPercentDurationModifier);
		PlayStatWidgetCounter(3, m_PowercoresEarned, playerStatSeconds * totalPercentDurationModifier);
		// The counter loop sound and its wait only happen when at least one counter has something
		// to count; this wait is not scaled by the duration modifier.
		if (currentRelicsEarnedInMap > 0 || currentEnergonEarnedInMap > 0 || m_PowercoresEarned > 0)
		{
			AudioManager.PostEvent("GUI/FanfareScreen/Score_Increase_Loop", ActionType.PlaySound);
			yield return new WaitForSeconds(playerStatSeconds);
			AudioManager.PostEvent("GUI/FanfareScreen/Score_Increase_Loop", ActionType.StopSound);
		}
		// Same timing split as the pages but with its own base and cap: with 3 s per section, a 6
		// s cap and two crossings, 6 is not above 6 so each section stays 3 s, and the wait is 2 ×
		// 3 s plus the pause between sections.
		if (gameModeXPToAdd > 0)
		{
			int timesLeveledUp = CalculateTimesLeveledUp(gameModeXPToAdd);
			float perSection = perProgressBarGameModeSeconds;
			if (perSection * (float)timesLeveledUp > progressBarGameModeSecondsCap)
			{
				perSection = progressBarGameModeSecondsCap / (float)timesLeveledUp;
			}
			levelUpDuration = perSection * perProgressBarSectionLevelUpPercent;
			float perProgressRun = perSection - levelUpDuration;
			StartCoroutine(Coroutine_PlayProgressAnimation(gameModeXPToAdd, useStartXp: false, perProgressRun));
			yield return new WaitForSeconds(perProgressRun * (float)timesLeveledUp + levelUpDuration * (float)timesLeveledUp);
			yield return new WaitForSeconds(waitBetweenSections);
		}
		UIDataBinder.instance.SetValue("Fanfare.ItemTitle.Text", TextManager.Text(TextID.ScoreboardWarriorsLabel));
		ItemTitleAlpha.Play(forward: true);
		// Bots share botSecondCap when their default time exceeds it: eight bots at 1 s with a 6 s
		// cap get 0.75 s each, over ceil(8 / 4) = 2 pages.
		float botcount = m_BotsPlayed.Count;
		float totalSecondsBots = perBotSecond * (float)botcount;
		float secondsPerBot = perBotSecond;
		if (totalSecondsBots > botSecondCap)
		{
			secondsPerBot = botSecondCap / (float)botcount;
		}
		for (int i = 0; (float)i < Mathf.Ceil((float)botcount / 4f); i++)
		{
			yield return StartCoroutine(Coroutine_StartPlayedBots(i, secondsPerBot));
		}
		if (m_Achievements.Count > 0)
		{
			UIDataBinder.instance.SetValue("Fanfare.ItemTitle.Text", TextManager.Text(TextID.ScoreboardAchievementsLabel));
		}
		float AchievementCount = m_Achievements.Count;
		float totalAchievementSeconds = perAwardSecond * (float)AchievementCount;
		float secondsPerAchievement = perAwardSecond;
		if (totalAchievementSeconds > awardSecondCap)
		{
			secondsPerAchievement = awardSecondCap / (float)AchievementCount;
		}
		// Achievements are the final list, keeping their last page visible, only when no medals or
		// distinctions follow.
		for (int i = 0; (float)i < Mathf.Ceil((float)AchievementCount / 4f); i++)
		{
			if (m_Medals.Count > 0 || m_ChampagneMoments.Count > 0)
			{
				yield return StartCoroutine(Couroutine_StartAwards(i, m_Achievements, secondsPerAchievement, lastAwardRun: false));
			}
			else
			{
				yield return StartCoroutine(Couroutine_StartAwards(i, m_Achievements, secondsPerAchievement, lastAwardRun: true));
			}
		}
		if (m_Medals.Count > 0)
		{
			UIDataBinder.instance.SetValue("Fanfare.ItemTitle.Text", TextManager.Text(TextID.ScoreboardMedalsLabel));
		}
		float medalCount = m_Medals.Count;
		float totalMedalSeconds = perAwardSecond * (float)medalCount;
		float secondsPerMedal = perAwardSecond;
		if (totalMedalSeconds > awardSecondCap)
		{
			secondsPerMedal = awardSecondCap / (float)medalCount;
		}
		// Medals are the final list when no distinctions or power cores follow.
		for (int i = 0; (float)i < Mathf.Ceil((float)medalCount / 4f); i++)
		{
			if (m_ChampagneMoments.Count > 0 || m_Powercores.Count > 0)
			{
				yield return StartCoroutine(Couroutine_StartAwards(i, m_Medals, secondsPerMedal, lastAwardRun: false));
			}
			else
			{
				yield return StartCoroutine(Couroutine_StartAwards(i, m_Medals, secondsPerMedal, lastAwardRun: true));
			}
		}
		if (m_ChampagneMoments.Count > 0)
		{
			UIDataBinder.instance.SetValue("Fanfare.ItemTitle.Text", TextManager.Text(TextID.ScoreboardDistinctionsLabel));
		}
		float awardCount = m_ChampagneMoments.Count;
		float totalChampSeconds = perAwardSecond * (float)awardCount;
		float secondsPerChamp = perAwardSecond;
		if (totalChampSeconds > awardSecondCap)
		{
			secondsPerChamp = awardSecondCap / (float)awardCount;
		}
		for (int i = 0; (float)i < Mathf.Ceil((float)awardCount / 4f); i++)
		{
			if (m_Powercores.Count > 0)
			{
				yield return StartCoroutine(Couroutine_StartAwards(i, m_ChampagneMoments, secondsPerChamp, lastAwardRun: false));
			}
			else
			{
				yield return StartCoroutine(Couroutine_StartAwards(i, m_ChampagneMoments, secondsPerChamp, lastAwardRun: true));
			}
		}
		if (m_Powercores.Count > 0)
		{
			UIDataBinder.instance.SetValue("Fanfare.ItemTitle.Text", TextManager.Text(TextID.ScoreboardPowerCoresLabel));
		}
		float powercoreCount = m_Powercores.Count;
		float totalPowerCoreCount = perAwardSecond * (float)powercoreCount;
		float secondsPerPowercore = perAwardSecond;
		if (totalPowerCoreCount > awardSecondCap)
		{
			secondsPerPowercore = awardSecondCap / (float)powercoreCount;
		}
		// Power cores are always shown last, so their last page always stays.
		for (int i = 0; (float)i < Mathf.Ceil((float)powercoreCount / 4f); i++)
		{
			yield return StartCoroutine(Couroutine_StartAwards(i, m_Powercores, secondsPerPowercore, lastAwardRun: true));
		}
		ItemTitleAlpha.Play(forward: false);
		skipButton.SetActive(false);
		continueButton.SetActive(true);
		// Started by name so it can also be stopped by name.
		StartCoroutine("Coroutine_StartEndScene");
	}

	/// <summary>
	/// Tutorial sequence: no skip or continue buttons, the title, then counters 4 and 5, then the
	/// end-scene timer, which hands control back to the tutorial sequence through OnContinueClick.
	/// Counter 4 counts to a fixed 150 rather than a session value; counter 5 shows the map Energon
	/// total.
	/// </summary>
	private IEnumerator Coroutine_StartAnimationTut()
	{
		skipButton.SetActive(false);
		continueButton.SetActive(false);
		yield return new WaitForSeconds(StartDelaySeconds * totalPercentDurationModifier);
		WinningFactionTitleAlpha.Play(forward: true);
		yield return new WaitForSeconds(FirstScreenFanfareSeconds * totalPercentDurationModifier);
		statWidgetBackgroundTut.Play(forward: true);
		statWidgetCounters[4] = 0f;
		statWidgetCounters[5] = 0f;
		statWidget4Alpha.Play(forward: true);
		statWidget5Alpha.Play(forward: true);
		PlayStatWidgetCounter(4, 150, playerStatSeconds * totalPercentDurationModifier);
		PlayStatWidgetCounter(5, currentEnergonEarnedInMap, playerStatSeconds * totalPercentDurationModifier);
		yield return new WaitForSeconds(playerStatSeconds * totalPercentDurationModifier);
		StartCoroutine("Coroutine_StartEndScene");
		yield return null;
	}

	protected override void InternalOnDestroy()
	{
		StopCoroutine("Couroutine_LevelUp");
		StopCoroutine("Coroutine_StartPlayedbots");
		StopCoroutine("Couroutine_StartPlayedBots");
		StopCoroutine("Couroutine_PlayProgressAnimationLevel");
		StopCoroutine("Coroutine_StartEndScene");
		StopCoroutine("Coroutine_StartAnimation");
		StopCoroutine("Coroutine_StartAnimationTut");
	}

	/// <summary>
	/// Counts widget i up from its running total by amount over duration; with 400 stored and 100
	/// added it counts 400 to 500 and stores 500. Duration is set before the tween is reset and
	/// played, and the finish callback, named as a string, clears anchor updating.
	/// </summary>
	private void PlayStatWidgetCounter(int i, int amount, float duration)
	{
		UIDataBinder.instance.SetValue("Fanfare.CounterWidget" + i + ".From", (int)statWidgetCounters[i]);
		UIDataBinder.instance.SetValue("Fanfare.CounterWidget" + i + ".To", (int)(statWidgetCounters[i] + (float)amount));
		updateStateWidgetAnchors = true;
		statWidgetComponents[i].duration = duration;
		statWidgetComponents[i].ResetToBeginning();
		statWidgetComponents[i].Play(forward: true);
		statWidgetComponents[i].callWhenFinished = "StopAnchorsUpdating";
		statWidgetCounters[i] += amount;
	}

	/// <summary>
	/// Called by name when a counter tween finishes.
	/// </summary>
	private void StopAnchorsUpdating()
	{
		updateStateWidgetAnchors = false;
	}

	/// <summary>
	/// Re-anchors the first three stat widgets each frame while a counter runs.
	/// </summary>
	private void UpdateStatAnchors()
	{
		for (int i = 0; i < 3; i++)
		{
			statWidgetComponent[i].UpdateAnchors();
		}
	}

	/// <summary>
	/// Predicts how many level thresholds XPGained will cross from the bar's current XP and
	/// threshold, without changing any shared field, so callers can size the bar's timing. It
	/// repeats the progress run's overflow step: from 1400 with threshold 1500, 300 XP crosses once
	/// and carries 200, which is then tested against the next threshold from the gain history or
	/// the next-level info. A threshold of zero, a missing manager or missing session info gives no
	/// crossings.
	/// </summary>
	private int CalculateTimesLeveledUp(float XPGained)
	{
		ProgressionManagerClient progressionManager = netUser.GetComponent<ProgressionManagerClient>();
		if (progressionManager == null)
		{
			Debug.LogError("Progression Manager is null, how does this happen?");
			return 0;
		}
		SessionInfo info;
		if (progressionManager.GetCommanderSessionInfo(out info))
		{
			List<LevelInfo> sessionLevelGainHistory = info.SessionLevelGainHistory;
			bool running = true;
			int levelXP = nextLevelXP;
			int levelsGained = 0;
			int currentXP = progressCurrentGainedXP;
			int overflowXP = 0;
			while (running)
			{
				if ((float)currentXP + XPGained > (float)levelXP && levelXP != 0)
				{
					overflowXP = (levelXP - (currentXP + (int)XPGained)) * -1;
					currentXP += (int)XPGained - overflowXP;
					if (levelsGained + 1 >= sessionLevelGainHistory.Count)
					{
						levelXP = info.NextLevelInfo.LevelXP;
					}
					else
					{
						levelXP = sessionLevelGainHistory[levelsGained + 1].LevelXP;
					}
					levelsGained++;
					XPGained = overflowXP;
					continue;
				}
				return levelsGained;
			}
		}
		return 0;
	}

	/// <summary>
	/// Puts the last page of the given award list on screen at once with 0.1 s slides, or of the
	/// bots when the list is null. The page holds count % 4 items, or four when that is zero: six
	/// awards show entries 4 and 5 in a two-slot layout. Award rows sit 30 units lower than on the
	/// animated pages, and no XP or times text is bound.
	/// </summary>
	private void SetSkipClickBotAwards(List<AwardData> AwardToUse)
	{
		if (AwardToUse != null)
		{
			int visibleCount = AwardToUse.Count % 4;
			if (visibleCount == 0)
			{
				visibleCount = 4;
			}
			int[] positions = CalculatePositions(visibleCount, badge: false);
			int slot = 0;
			for (int i = AwardToUse.Count - visibleCount; i < AwardToUse.Count; i++)
			{
				UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + slot + ".PosDuration", 0.1f);
				UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + slot + ".Title", AwardToUse[i].m_title);
				UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + slot + ".IconName", AwardToUse[i].m_icon);
				UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + slot + ".Desc", AwardToUse[i].m_desc);
				UIDataBinder.instance.SetValue("Fanfare.Accolades.Award" + slot + ".Name", AwardToUse[i].m_name);
				AccoladePos[slot].to = new Vector3(positions[slot], -30f, 0f);
				AccoladePos[slot].Play(forward: true);
				AccoladeAlpha[slot].Play(forward: true);
				slot++;
			}
		}
		else
		{
			int visibleBotCount = m_BotsPlayed.Count % 4;
			if (visibleBotCount == 0)
			{
				visibleBotCount = 4;
			}
			int[] botPositions = CalculatePositions(visibleBotCount, badge: true);
			int botSlot = 0;
			for (int j = m_BotsPlayed.Count - visibleBotCount; j < m_BotsPlayed.Count; j++)
			{
				UIDataBinder.instance.SetValue("Fanfare.BotsPlayed.Bot" + botSlot + "PosDuration", 0.1f);
				UIDataBinder.instance.SetValue("Fanfare.BotsPlayed.BotPlayed" + botSlot + ".BotName", m_BotsPlayed[j].botIcon);
				UIDataBinder.instance.SetValue("Fanfare.BotsPlayed.BotPlayed" + botSlot + ".Name", m_BotsPlayed[j].botName);
				botsPlayedPos[botSlot].to = new Vector3(botPositions[botSlot], 0f, 0f);
				botsPlayedPos[botSlot].Play(forward: true);
				botsPlayedAlpha[botSlot].Play(forward: true);
				botSlot++;
			}
		}
	}

	/// <summary>
	/// Jumps to the end state: stops every coroutine and loop sound, shows the last page of the
	/// last non-empty list (power cores, then distinctions, medals, achievements, else bots), and
	/// replays the whole session XP on the bar. The replay total is the game-mode share plus every
	/// bot, achievement, medal and distinction value, started from the session start XP with
	/// 3-second segments and no level-up popups. Counters 0–3 restart from zero; relics and Energon
	/// recount over 3 s, and the XP counter counts the replay.
	/// </summary>
	private void OnSkipClick()
	{
		// Stopping all coroutines also halts any progress run or level-up popup half way; the
		// dimmer and popup are faded out below.
		StopAllCoroutines();
		AudioManager.PostEvent("GUI/FanfareScreen/Score_Increase_Loop", ActionType.StopSound);
		AudioManager.PostEvent("GUI/FanfareScreen/XP_Increase_Loop", ActionType.StopSound);
		statWidgetCounters[0] = 0f;
		statWidgetCounters[1] = 0f;
		statWidgetCounters[2] = 0f;
		statWidgetCounters[3] = 0f;
		float totalXP = 0f;
		totalXP += (float)gameModeXPToAdd;
		for (int i = 0; i < m_BotsPlayed.Count; i++)
		{
			totalXP += m_BotsPlayed[i].totalGainedXp;
		}
		for (int j = 0; j < m_Achievements.Count; j++)
		{
			totalXP += m_Achievements[j].m_totalGainedXP;
		}
		for (int k = 0; k < m_Medals.Count; k++)
		{
			totalXP += m_Medals[k].m_totalGainedXP;
		}
		for (int l = 0; l < m_ChampagneMoments.Count; l++)
		{
			totalXP += m_ChampagneMoments[l].m_totalGainedXP;
		}
		for (int m = 0; m < 4; m++)
		{
			botsPlayedAlpha[m].Play(forward: false);
			botsPlayedXPAlpha[m].Play(forward: false);
			AccoladeAlpha[m].Play(forward: false);
			AccoladeXPAlpha[m].Play(forward: false);
		}
		ProgressTotalXP.Play(forward: false);
		ProgressTotalXP.Play(forward: false);
		if (m_Powercores.Count > 0)
		{
			SetSkipClickBotAwards(m_Powercores);
		}
		else if (m_ChampagneMoments.Count > 0)
		{
			SetSkipClickBotAwards(m_ChampagneMoments);
		}
		else if (m_Medals.Count > 0)
		{
			SetSkipClickBotAwards(m_Medals);
		}
		else if (m_Achievements.Count > 0)
		{
			SetSkipClickBotAwards(m_Achievements);
		}
		else
		{
			SetSkipClickBotAwards(null);
		}
		StartCoroutine(Coroutine_PlayProgressAnimation((int)totalXP, useStartXp: true, 3f));
		WinningFactionTitleAlpha.Play(forward: false);
		FactionScoresAlpha.Play(forward: false);
		spinningLogoAlpha.Play(forward: false);
		skipButton.SetActive(false);
		continueButton.SetActive(true);
		lightboxDimmer.Play(forward: false);
		levelUpWidget.Play(forward: false);
		progressBarAlpha.Play(forward: true);
		statWidgetBackground.Play(forward: true);
		statWidget0Alpha.Play(forward: true);
		statWidget1Alpha.Play(forward: true);
		statWidget2Alpha.Play(forward: true);
		PlayStatWidgetCounter(0, currentRelicsEarnedInMap, 3f);
		PlayStatWidgetCounter(2, currentEnergonEarnedInMap, 3f);
		GameModeManagerClient.Get().GameModeNotifications.ShowDelayedMentorDialogues = true;
	}

	/// <summary>
	/// Waits endSceneWaitBeforeContinue, then continues as if the continue button were pressed.
	/// </summary>
	private IEnumerator Coroutine_StartEndScene()
	{
		yield return new WaitForSeconds(endSceneWaitBeforeContinue);
		OnContinueClick();
		yield return null;
	}

	/// <summary>
	/// In a tutorial it only notifies the tutorial sequence. Otherwise it stops sounds and
	/// coroutines, hides and closes this scene, and opens the major accolades scene when the mode
	/// has rewards and the player's faction was awarded medals, or the result screen with the
	/// scoreboard when not. It relies on playerStatsManager having been set by GetMedals.
	/// </summary>
	private void OnContinueClick()
	{
		if (fanfareMode == FanfareMode.Tutorial)
		{
			TutorialSequence.instance.FanfareClosed();
			return;
		}
		AudioManager.PostEvent("GUI/FanfareScreen/Score_Increase_Loop", ActionType.StopSound);
		AudioManager.PostEvent("GUI/FanfareScreen/XP_Increase_Loop", ActionType.StopSound);
		StopAllCoroutines();
		TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene(base.gameObject.name));
		TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(base.gameObject));
		StatsDataComponent statsDataComponent = playerStatsManager.GetStatsDataComponent();
		StatsDataComponent.AwardedMedalData[] awardedMedals = new StatsDataComponent.AwardedMedalData[0];
		Faction factionClient = IGameUI.GetFactionClient();
		// A faction other than the two playable ones keeps the empty list, which leads to the
		// result screen.
		switch (factionClient)
		{
		case Faction.AUTOBOT:
			awardedMedals = statsDataComponent.m_AutobotAwardedMedals;
			break;
		case Faction.DECEPTICON:
			awardedMedals = statsDataComponent.m_DecepticonAwardedMedals;
			break;
		}
		if (GameModeManager.Get().GameModeRuleset.hasRewards && awardedMedals.Length > 0)
		{
			TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIMajorAccolades", TUUILayer.Popup0));
		}
		else
		{
			TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIResultScreen", TUUILayer.Popup0));
			UIResultScreen.SetResultScreenMode(UIResultScreen.ResultScreenMode.ResultsMode);
			TUUIRoot.instance.DispatchEvent(new OpenScoreboardEvent());
		}
		GameModeManagerClient gameModeManagerClient = GameModeManagerClient.Get();
		InputManager.LockCursor(this);
		// The next-map timer only starts when both the owner network user and the client manager
		// exist.
		if (NetworkUserSingleton.instance.OwnerNetworkUser != null && gameModeManagerClient != null)
		{
			gameModeManagerClient.PlayerStatus.StartPlayerNextMapTimer(NetworkUserSingleton.instance.OwnerNetworkUser.gameObject);
		}
	}
}
