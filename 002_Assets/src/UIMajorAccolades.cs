/*
 * Three UI scene components live here: an end-of-match medals screen, a map selection menu and a
 * message box. UIMajorAccolades indexes scoreboard rows by player name in Start and picks the
 * awarded medals for the local player's faction. A one-frame-delayed coroutine then writes each
 * medal's details, winner and participant rows into "MajorAccolades." properties, and Update
 * refreshes the next-match countdown every frame. UIMapSelection groups active game modes by
 * ruleset id into tabs, lists map names for the selected tab, and on a click either requests a map
 * change or redeploys the bot. UIMessageBox records which button was pressed and dispatches a
 * close-scene event.
 */
using Fabric;
using Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using WelreLia;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;
using TUUIEvent_ScoreBoardPlayerAddFriend = AddFriendEvent;
using TextIDUtils = TextLookup;

public class UIMajorAccolades : MonoBehaviour
{
	/// <summary>
	/// Every property key written by UIMajorAccolades starts with this prefix, which matches the
	/// category name OnDisable clears.
	/// </summary>
	private string propertyPrefix = "MajorAccolades.";
	/// <summary>
	/// Gives the order in which known medals take the first slots on screen; awarded medals missing
	/// from this array are appended after them by PopulateMedalsData.
	/// </summary>
	public Medal[] medals;

	/// <summary>
	/// Fetched in Start and retried from Update until non-null; the countdown only runs once it is
	/// set.
	/// </summary>
	GameModeManagerClient gameModeManagerClient = null;
	private GameObject localUser;
	/// <summary>
	/// Holds the last whole second that posted a tick sound, so each second inside the final
	/// countdown ticks once even though Update runs every frame.
	/// </summary>
	private float m_NextGameAudioTimer = 0f;
    /// <summary>
    /// Set in Start from the local user's plain display name and compared with each medal winner's
    /// name to hide the add-friend button on the local player's own medals.
    /// </summary>
    private string localUserName = string.Empty;

	private FanfareMode m_FanfareMode;
	private GameModePlayerStatsManager playerStatsManagerComponent;
	
	// Contains a dictionary that contains ScoreboardName -> ScoreboardData
	Dictionary<string, ScoreboardData> scoreboardDataIndex = new Dictionary<string, ScoreboardData>();

	#region Util

	/// <summary>
	/// Treats playerId as the raw value of a network view id and resolves the faction through the
	/// player stats manager.
	/// </summary>
	private Faction GetFaction (int playerId)
	{
		uLink.NetworkViewID networkViewID = new uLink.NetworkViewID(playerId);
		return GameModeManager.Get().PlayerStatsManager.GetFactionFromViewID(networkViewID);
	}

	/// <summary>
	/// Checks the client state component first and falls back to the proxy state; returns UNKNOWN
	/// when neither component exists.
	/// </summary>
	private Faction GetFaction (GameObject gameObject)
	{
		Faction faction = Faction.UNKNOWN;

		// Check if Local Player - "client"
		NetworkUserClientState clientState = gameObject.GetComponent<NetworkUserClientState> ();
		if (clientState)
		{
			faction = clientState.Character.faction;
		} 
		else
		{
			// Otherwise, we are a Remote Player - "proxy"
			NetworkUserProxyState proxyState = gameObject.GetComponent<NetworkUserProxyState>();
			if (proxyState)
			{
				faction = proxyState.Character.faction;
			}
		}

		return faction;
	}

	/// <summary>
	/// Same client-then-proxy lookup as GetFaction; returns an empty array instead of null when
	/// neither component exists.
	/// </summary>
	private BotStats[] GetBotStats (GameObject gameObject)
	{
		BotStats[] statsList = new BotStats[0];

		// Check if Local Player - "client"
		NetworkUserClientState clientState = gameObject.GetComponent<NetworkUserClientState> ();
		if (clientState)
		{
			statsList = clientState.Character.sessionStats.m_BotStats;
		} 
		else
		{
			// Otherwise, we are a Remote Player - "proxy"
			NetworkUserProxyState proxyState = gameObject.GetComponent<NetworkUserProxyState>();
			if (proxyState)
			{
				statsList = proxyState.Character.sessionStats.m_BotStats;
			}
		}

		return statsList;
	}

	private string GetPlayerName (int playerId)
	{
		uLink.NetworkViewID networkViewID = new uLink.NetworkViewID (playerId);
		return GameModeManager.Get ().PlayerStatsManager.GetNameFromViewID (networkViewID);
	}

	#endregion

	/// <summary>
	/// Fills slot i under "MajorAccolades.MedalEntry{i}." with the medal's details and its winner,
	/// taken as participants[0]. It returns false before writing anything when the winner has no
	/// scoreboard row, so the caller does not advance i and the next medal reuses that slot: medal
	/// 0 ok gives slot 0, medal 1 unknown winner returns false, medal 2 then gets slot 1.
	/// </summary>
	private bool ProcessMedal (StatsDataComponent.AwardedMedalData awardedMedalData, int i)
	{
		string medalPropertyPrefix = "MedalEntry";

		// An empty participants array throws here, since index 0 is read unchecked.
		if (!scoreboardDataIndex.ContainsKey(awardedMedalData.participants[0].displayName))
		{
			UnityEngine.Debug.LogError ("Couldn't find entry in scoreboardDataIndex for key " + awardedMedalData.participants[0].displayName);
			return false;
		}

		ScoreboardData awardWinnerData = scoreboardDataIndex[awardedMedalData.participants[0].displayName];
        string playerName = awardedMedalData.participants[0].displayName;
        bool showAddToFriendButton = true;
        // Players cannot befriend themselves, so the button is hidden when the winner's name
        // equals the local user's name.
        if(playerName == localUserName)
        {
            showAddToFriendButton = false;
        }
        UIInterfaceManager.Get().SetValue<bool>(this.propertyPrefix + medalPropertyPrefix + i + ".ShowAddToFriendButton", showAddToFriendButton);

        // Get Metadata about the Medal Type
		string medalMetaDataPropertyPrefix = propertyPrefix + medalPropertyPrefix + i + ".Medal";
		// The medal enum value, cast to int, doubles as the item id in the game item database.
		MedalData medalData = GameItemDatabase.GetItem<MedalData>((int)awardedMedalData.medal);

		string iconName = medalData.GetIconName();
		UIInterfaceManager.Get().SetValue<string>(medalMetaDataPropertyPrefix + "Icon", iconName);

		string medalName = medalData.GetName().ToUpper();
		UIInterfaceManager.Get().SetValue<string>(medalMetaDataPropertyPrefix + "Name", medalName);

		MedalData.MedalType medalType = medalData.m_Type;
		// Starts from the minor-award text and switches only for the Major medal type.
		string medalTypeText = TextManager.Text(TextID.ScoreboardMinorAward);
		if (medalType == MedalData.MedalType.Major)
		{
			medalTypeText = TextManager.Text(TextID.ScoreboardMajorAward);
		}
		UIInterfaceManager.Get().SetValue<string>(medalMetaDataPropertyPrefix + "Type", medalTypeText);

		string medalDescription = medalData.GetDescription();
		UIInterfaceManager.Get().SetValue<string>(medalMetaDataPropertyPrefix + "Desc", medalDescription);

		// Get Data about the Winner for the medal
		string participantPropertyPrefix = propertyPrefix + medalPropertyPrefix + i + ".Player";

		// Because the index is keyed by m_Name and this row was found with the participant's
		// displayName, Name and NameNormal receive the same string.
		string displayName = awardWinnerData.m_Name;
		UIInterfaceManager.Get().SetValue<string>(participantPropertyPrefix + "Name", awardedMedalData.participants[0].displayName);
		UIInterfaceManager.Get().SetValue<string>(participantPropertyPrefix + "NameNormal", displayName);

		string rankInsignia = awardWinnerData.m_Rank;
		UIInterfaceManager.Get().SetValue<string>(participantPropertyPrefix + "Rank", rankInsignia);

		// The last entry of m_botsUsed is the bot shown; an empty array throws here.
		Bot botUsed = awardWinnerData.m_botsUsed[awardWinnerData.m_botsUsed.Length - 1];
		string botPortraitFile = botUsed.ToString();
		UIInterfaceManager.Get().SetValue<string>(participantPropertyPrefix + "UsedBotPortrait", botPortraitFile);

		// Builds the text id key from "Name" plus the bot enum's name.
		TextID textId = TextIDUtils.Lookup("Name" + botUsed, true);
		string botName = TextManager.Text(textId);
		UIInterfaceManager.Get().SetValue<string>(participantPropertyPrefix + "UsedBotName", botName);

		// All medals have the same prefab, make the same set of data in the properties for that
		//     prefab + index. This is just to make the UI work.
		UIInterfaceManager.Get().SetValue<string>(participantPropertyPrefix + "ParticipantPrefabName", "Participant" + i);
		// This prefix omits "MedalEntry" and matches the ParticipantPrefabName value written
		// above, giving each medal's participant list its own namespace.
		string participantsPropertyPrefix = propertyPrefix + "Participant" + i;

		// Counts every transmitted participant, including those the coroutine skips for lacking a
		// scoreboard row.
		UIInterfaceManager.Get().SetValue<int>(participantPropertyPrefix + "ParticipantTotal", awardedMedalData.participants.Length);

		// Participants 
		this.StartCoroutine (PopuplateParticipantsData (awardedMedalData, participantsPropertyPrefix));

		// XP Reward
		string rewardPropertyPrefix = propertyPrefix + medalPropertyPrefix + i + ".Reward";

		int xpReward = (int)Mathf.FloorToInt (playerStatsManagerComponent.GetXPAwardForMedal (awardedMedalData.medal));
		UIInterfaceManager.Get().SetValue<string>(rewardPropertyPrefix + "Total", "+" + xpReward);

		return true;
	}


	/// <summary>
	/// Waits one frame, then writes a row for each participant found in the index. Row index i
	/// advances only on a hit, so rows stay contiguous and positions read "1.", "2.", and so on;
	/// for medal 1, row 0 the name key is "MajorAccolades.Participant10.ParticipantName".
	/// </summary>
	private IEnumerator PopuplateParticipantsData (StatsDataComponent.AwardedMedalData awardedMedalData, string participantsPropertyPrefix)
	{
		yield return null;

		int i = 0;

		foreach (StatsDataComponent.AwardedMedalTransmitParticipantData awardedMedalTransmitParticipantData in awardedMedalData.participants)
		{
			if (scoreboardDataIndex.ContainsKey (awardedMedalTransmitParticipantData.displayName))
			{
				string participantPropertyPrefix = participantsPropertyPrefix + i + ".Participant";

				ScoreboardData participantData = scoreboardDataIndex [awardedMedalTransmitParticipantData.displayName];

				UIInterfaceManager.Get ().SetValue<string> (participantPropertyPrefix + "Position", (i + 1) + ".");

				string displayName = participantData.m_Name;
				UIInterfaceManager.Get ().SetValue<string> (participantPropertyPrefix + "Name", displayName);

				// A positive float score wins over the int score and is truncated: scoreInt 12
				// with scoreFloat 3.9 shows "3"; when neither is positive the score is 0.
				int score = 0;
				if (awardedMedalTransmitParticipantData.scoreInt > 0) {
					score = awardedMedalTransmitParticipantData.scoreInt;
				}
				if (awardedMedalTransmitParticipantData.scoreFloat > 0) {
					score = (int)awardedMedalTransmitParticipantData.scoreFloat;
				}
				UIInterfaceManager.Get ().SetValue<string> (participantPropertyPrefix + "Score", "" + score);

				Faction faction = participantData.m_Faction;
				string factionIconFile = string.Empty;
				// Factions other than the two named ones get an empty icon name.
				if (faction == Faction.AUTOBOT)
				{
					factionIconFile = "HUD_Scoreboard_AutobotLogoSmall";
				}
				else if (faction == Faction.DECEPTICON)
				{
					factionIconFile = "HUD_Scoreboard_DecepticonLogoSmall";
				}

				UIInterfaceManager.Get ().SetValue<string> (participantPropertyPrefix + "Faction", factionIconFile);

				i++;
			}
		}

		yield break;
	}

	/// <summary>
	/// Runs once before the first Update; everything the coroutine reads (index, medal list, stats
	/// manager) is prepared here before it starts.
	/// </summary>
	private void Start()
    {
		localUser = IGameUI.GetLocalUser();
        // Requires the local user object to carry a DisplayNameProviderClient component.
        localUserName = localUser.GetComponent<DisplayNameProviderClient>().displayName.DisplayNamePlain;
		
		// Collect data needed
		playerStatsManagerComponent = GameModeManager.Get().PlayerStatsManager;
		List<ScoreboardData> scoreboardData = playerStatsManagerComponent.GenerateScoreboardData(true, Faction.UNKNOWN);

		foreach (ScoreboardData sd in scoreboardData)
		{
			scoreboardDataIndex [sd.m_Name] = sd;
		}

		Faction localUserFaction = IGameUI.GetFactionClient (null);
		StatsDataComponent statsDataComponent = playerStatsManagerComponent.GetStatsDataComponent ();

		// A new list is built because PopulateMedalsData removes entries from it, which leaves the
		// stats component's own medal collections untouched. A faction other than the two named
		// ones leaves it empty, which later closes the screen at once.
		List<StatsDataComponent.AwardedMedalData> awardDataList = new List<StatsDataComponent.AwardedMedalData>();

		if (localUserFaction == Faction.AUTOBOT)
		{
			foreach (StatsDataComponent.AwardedMedalData m in statsDataComponent.m_AutobotAwardedMedals) 
			{
				awardDataList.Add (m);
			}
		} 
		else if (localUserFaction == Faction.DECEPTICON)
		{
			foreach (StatsDataComponent.AwardedMedalData m in statsDataComponent.m_DecepticonAwardedMedals) 
			{
				awardDataList.Add (m);
			}
		}

		// Sets some default values for the properties
		UIInterfaceManager.Get().SetValue<bool>(propertyPrefix + "ShowNextGameTime", true);
		if (gameModeManagerClient == null)
		{
			gameModeManagerClient = GameModeManagerClient.Get ();
		}
		// When no manager is found, m_FanfareMode keeps its default value and the time bar stays
		// visible.
		if (gameModeManagerClient)
		{
			// Grab the current fanfare type so that we can check the time later
			m_FanfareMode = gameModeManagerClient.GameModeRuleset.fanfareMode;

			// If it's pve, we need to hide the text bar that shows time left to next match
			if (m_FanfareMode == FanfareMode.PvE)
			{
				UIInterfaceManager.Get().SetValue<bool>(propertyPrefix + "ShowNextGameTime", false);
			}
		} 

		if (localUserFaction == Faction.AUTOBOT)
		{
			UIInterfaceManager.Get().SetValue<string>(propertyPrefix + "HeaderFactionIcon", "HUD_ScoreBoard_AutobotLogo");
			UIInterfaceManager.Get().SetValue<string>(propertyPrefix + "HeaderTitle", TextManager.Text(TextID.ScoreboardAutobotBattleHonors));
		}
		else if (localUserFaction == Faction.DECEPTICON)
		{
			UIInterfaceManager.Get().SetValue<string>(propertyPrefix + "HeaderFactionIcon", "HUD_ScoreBoard_DecepticonLogo");
			UIInterfaceManager.Get().SetValue<string>(propertyPrefix + "HeaderTitle", TextManager.Text(TextID.ScoreboardDecepticonBattleHonors));
		}

		// Each of these should be the same as the # of Medals Awarded over all team members
		UIInterfaceManager.Get().SetValue<int>(propertyPrefix + "TotalMedals", Math.Min(awardDataList.Count, 5));
		StartCoroutine(PopulateMedalsData(awardDataList));
	}


	/// <summary>
	/// First pass walks the medals array and, for each, takes the first matching award, processes
	/// it and removes it from the list; medals with no award use no slot. Second pass processes the
	/// leftovers in list order. Example: medals [A,B] and awards [C,B,A] fill slots A, B, C.
	/// </summary>
	private IEnumerator PopulateMedalsData (List<StatsDataComponent.AwardedMedalData> awardDataList)
	{
		yield return null;

		int i = 0;

		// Go through each of the Medals and show metadata + winner
		foreach (Medal medal in this.medals)
		{
			foreach (StatsDataComponent.AwardedMedalData awardedMedalData in awardDataList)
			{
				if (awardedMedalData.medal == medal)
				{
					if (ProcessMedal (awardedMedalData, i))
					{
						i++;
					}

					// Removing from the list being enumerated is only workable because the break
					// that follows leaves the loop before the enumerator moves again. The award is
					// removed even when ProcessMedal failed, so it is not retried in the second
					// pass.
					awardDataList.Remove (awardedMedalData);
					break;
				}
			}
		}

		// Add any additional medals that exist
		foreach (StatsDataComponent.AwardedMedalData awardedMedalData in awardDataList)
		{
			if (ProcessMedal (awardedMedalData, i))
			{
				i++;
			}
		}

		// When no slot was filled, the continue path runs straight away so the player does not sit
		// on an empty screen.
		if (i < 1)
		{
			Logging.Logger.Error(UILog.HUD, "UIMajorAccolades:PopulateMedalsData No medals were generated, closing the MajorAccolades screen immediately");
			OnContinueClick ();
		}

		yield break;
	}

	/// <summary>
	/// Hides and closes this scene, opens the results screen in results mode, sends the end-of-game
	/// timer event and locks the cursor; PopulateMedalsData also calls it when nothing could be
	/// shown.
	/// </summary>
	public void OnContinueClick ()
	{
		TUUIRoot.TUUIEvent_HideScene hideMajorAccoladesScene = new TUUIRoot.TUUIEvent_HideScene(
			this.gameObject.name, false);
		TUUIRoot.instance.DispatchEvent (hideMajorAccoladesScene, true);

		TUUIRoot.TUUIEvent_CloseScene closeMajorAccoladesScene = new TUUIRoot.TUUIEvent_CloseScene(
			this.gameObject, false);
		TUUIRoot.instance.DispatchEvent (closeMajorAccoladesScene, true);

		TUUIRoot.TUUIEvent_OpenScene openResultsScene = new TUUIRoot.TUUIEvent_OpenScene(
			"UIResultScreen", TUUILayer.Popup0, false);
		TUUIRoot.instance.DispatchEvent (openResultsScene, true);
		UIResultScreen.SetResultScreenMode (UIResultScreen.ResultScreenMode.ResultsMode);

        // To unpause the game. Needed because the continue button doesnt send notify the input system
        TUUIRoot.TUUIEvent_OnEndOfGameTimerEnded eventEndGameTimer = new TUUIRoot.TUUIEvent_OnEndOfGameTimerEnded();
        TUUIRoot.instance.DispatchEvent(eventEndGameTimer, true);

        InputManager.LockCursor (this);
	}

	/// <summary>
	/// The friend request uses the clicked object's name as the player name, so those buttons must
	/// be named after their player.
	/// </summary>
	public void OnAddFriendClick(GameObject gameObject)
    {
        TUUIEvent_ScoreBoardPlayerAddFriend scoreboardEvent = new TUUIEvent_ScoreBoardPlayerAddFriend();
        scoreboardEvent.playerName = gameObject.name;
        TUUIRoot.instance.DispatchEvent(scoreboardEvent, true);
    }

	/// <summary>
	/// Called every frame from Update once the manager exists; it writes either the ready-players
	/// count or the countdown into TimeRemaining.
	/// </summary>
	private void UpdateNextMatchTimer () {
		// No need to show when it's pve....no other players or map.
		if (m_FanfareMode == FanfareMode.PvE)
		{
			return;
		}

		string normalColorText = "[B0B0B0]";
		string nextMatchText = normalColorText + TextManager.Text (TextID.ScoreboardNextGameStartsIn) + "[-] ";

		GameModePlayerStatus.PlayerStatus playerStatus = gameModeManagerClient.PlayerStatus.GetPlayerStatus (localUser);

		// With no status the properties keep their previous values.
		if (playerStatus == null) {
			return;
		}

		// Once the local player is ready, the spinner shows and TimeRemaining shows ready players
		// over total across both factions, such as "(3/6)", and the countdown is skipped.
		UIInterfaceManager.Get().SetValue<bool>(propertyPrefix + "ShowSpinner", playerStatus.ReadyForNextMap());
		if (playerStatus.ReadyForNextMap())
		{
			int autobotPlayers = gameModeManagerClient.PlayerStatus.GetTotalPlayers(Faction.AUTOBOT);
			int decepticonPlayers = gameModeManagerClient.PlayerStatus.GetTotalPlayers(Faction.DECEPTICON);
			int autobotReady = gameModeManagerClient.PlayerStatus.GetNumberReadyForNextMatch (Faction.AUTOBOT);
			int decepticonReady = gameModeManagerClient.PlayerStatus.GetNumberReadyForNextMatch (Faction.DECEPTICON);
			
			// Want to show "Wating for Players" here while we wait for 6 people to join session
			UIInterfaceManager.Get().SetValue<string>(propertyPrefix + "TimeRemaining", normalColorText + TextManager.Text(TextID.UIGameMapWaitingForPlayers) + "[-] " 
			                                          														+ "(" + (autobotReady + decepticonReady) + "/" + (autobotPlayers + decepticonPlayers) + ")");

			return;
		}

		float nextGameTimer = playerStatus.GetTimer();
		TimeSpan timeSpan = TimeSpan.FromSeconds (nextGameTimer);
		// Minutes are unpadded and seconds padded to two digits: 75.4 seconds gives "1:15".
		string timeStr = timeSpan.Minutes.ToString ("0") + ":" + timeSpan.Seconds.ToString ("00");

		// In the last six seconds a tick plays whenever the whole second changes, and
		// TimerTickLast plays once on reaching 0: going from 1.2 to 0.8 changes the stored second
		// from 1 to 0.
		if (nextGameTimer <= 6.0f)
		{
			int wholeSeconds = (int)nextGameTimer;
			if (wholeSeconds != m_NextGameAudioTimer && wholeSeconds != 0)
			{
                AudioManager.PostEvent("GUI/Generic/TimerTick", ActionType.PlaySound, null);
				m_NextGameAudioTimer = wholeSeconds;
			}
			else if (wholeSeconds != m_NextGameAudioTimer && wholeSeconds == 0)
			{
                AudioManager.PostEvent("GUI/Generic/TimerTickLast", ActionType.PlaySound, null);
				m_NextGameAudioTimer = wholeSeconds;
			}
		}

		UIInterfaceManager.Get().SetValue<string>(propertyPrefix + "TimeRemaining", nextMatchText + timeStr);
	}

	/// <summary>
	/// Keeps retrying the manager lookup, so the countdown begins the frame after it becomes
	/// available.
	/// </summary>
	private void Update ()
	{
        if(!gameModeManagerClient)
        {
            //Its possible getting the local player happend when this UI was already opened
            gameModeManagerClient = GameModeManagerClient.Get();
        }
        else
        {
            UpdateNextMatchTimer();
        }
	}


	/// <summary>
	/// Drops every property under the "MajorAccolades" category when the screen goes inactive.
	/// </summary>
	private void OnDisable ()
	{
		UIInterfaceManager.Get().CleanCategory("MajorAccolades");
    }
}

public class UIMapSelection : TUUIBaseScene
{
    /// <summary>
    /// Tab 0 is "all"; tab n above 0 maps to the ruleset at position n-1 in m_gameModes.
    /// </summary>
    private int m_nSelectedTab = 0;
    /// <summary>
    /// Maps ruleset id to a List&lt;IGameMode&gt;; insertion order sets the tab order and allows
    /// the positional lookup in _UpdateScene.
    /// </summary>
    private System.Collections.Specialized.OrderedDictionary m_gameModes = new System.Collections.Specialized.OrderedDictionary();
    private int m_nSelectedMap = -1;
    /// <summary>
    /// Defers the first _UpdateScene from InternalStart to the next InternalUpdate.
    /// </summary>
    private bool m_bUpdateScene = false;

    /// <summary>
    /// Groups active game modes by their template ruleset id; modes without a ruleset are logged
    /// and left out. With no provider, only the "all" tab exists and it lists no maps.
    /// </summary>
    override protected void InternalStart()
    {
        if (RegistrySingleton<GameModeProvider>.instance != null)
        {
            GameModeQuery queryParams = new GameModeQuery();
            queryParams.Add(GameModeQuery.ActiveGameMode());
            List<IGameMode> gameModes = RegistrySingleton<GameModeProvider>.instance.GetGameModes(queryParams);

            if (gameModes != null)
            {
                for (int i = 0; i < gameModes.Count; i++)
                {
                    if (gameModes[i].gameModeTemplateRuleset != null)
                    {
                        List<IGameMode> list = null;
                        if (!m_gameModes.Contains(gameModes[i].gameModeTemplateRuleset.rulesetId))
                        {
                            list = new List<IGameMode>();
                        }
                        else
                        {
                            list = m_gameModes[gameModes[i].gameModeTemplateRuleset.rulesetId] as List<IGameMode>;
                        }

                        list.Add(gameModes[i]);
                        // Storing the list back is what inserts a newly created group; for an
                        // existing group it rewrites the same reference.
                        m_gameModes[gameModes[i].gameModeTemplateRuleset.rulesetId] = list;
                    }
                    else
                    {
                        Debug.LogError("gameModeTemplateRuleset null in " + gameModes[i] + ": This map won't show on the map select debug menu");
                    }
                }
            }
        }

        // One tab per ruleset plus the leading "all" tab.
        SetProperty<int>("TabButtonsCount", m_gameModes.Keys.Count + 1);
        SetProperty<string>("TabButton0.Name", "all");
        int tabIndex = 1;
        foreach (GameModeRulesetId key in m_gameModes.Keys)
        {
            SetProperty<string>("TabButton" + tabIndex++ + ".Name", key.ToString());
        }

        m_bUpdateScene = true;
    }

    void OnTabClicked(GameObject gObj)
    {
        // The tab index is the first digit run in the clicked object's name, so "TabButton3" gives
        // 3; a name without digits makes int.Parse throw a FormatException.
        string tabIndexStr = System.Text.RegularExpressions.Regex.Match(gObj.name, @"\d+").Value;
        m_nSelectedTab = int.Parse(tabIndexStr);
        _UpdateScene();
    }

    void OnMapClicked(GameObject gObj)
    {
        string mapIndex = System.Text.RegularExpressions.Regex.Match(gObj.name, @"\d+").Value;
        m_nSelectedMap = int.Parse(mapIndex); 
        // The map name is read back from the property _UpdateScene wrote, so the index refers to
        // the tab currently displayed.
        string mapName = GetProperty<string>("MapButton" + m_nSelectedMap + ".Name");

        if (ClientApplication.instance != null)
        {
            // Fallback build name used when there is no owner user or character.
            string botBuildName = "A001";
            NetworkUserClient networkUserClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
            if (networkUserClient)
            {
                NetworkUserClientState ncState = networkUserClient.GetComponent<NetworkUserClientState>();
                if (ncState != null && ncState.Character != null)
                {
                    botBuildName = ncState.Character.currentBotId.ToString();
                }
            }

			// For now, this is some debug code only so let's send the event with 2 things
			// 1. Set current botName
			// 2. Set an initial vehicleMode
			if (ClientApplication.instance.CurrentGameMode.name != mapName)
			{
				// To switch game modes
				ChangeMapRequest switchGameMode = new ChangeMapRequest();
				switchGameMode.BotBuildName = botBuildName;
				switchGameMode.VehicleMode = false;
				switchGameMode.GameModeName = mapName;
				switchGameMode.UseMatchmaking = false;

				TUUIRoot.instance.DispatchEvent (switchGameMode, true);
			}
			else
			{
				// To reset the level
				UILocalUserBotDeployMessage deployBotEvent = new UILocalUserBotDeployMessage();
				deployBotEvent.BotBuildName = botBuildName;
				deployBotEvent.VehicleMode = false;

				TUUIRoot.instance.DispatchEvent (deployBotEvent, true);

				IGameMode gameMode = GameModeManager.Get().GameMode;
				// The Hangar check only logs after the deploy event was already dispatched; it
				// does not stop it.
				if (gameMode != null && gameMode.GameModeId == GameModeId.Hangar)
				{
					Logging.Logger.Error(UILog.COMPONENTS, "UIMapSelection.OnMapClicked calling DispatchEvent with TUUIEvent_DeployBot when GameModeId is Hangar, this is very bad and should not happen.  Use call stack to fix this.");
				}
            }

            // The scene closes only when ClientApplication exists; otherwise a click just stores
            // the selected index.
            TUUIRoot.TUUIEvent_CloseScene cScene = new TUUIRoot.TUUIEvent_CloseScene(this.gameObject, false);
            TUUIRoot.instance.DispatchEvent(cScene, true);
        }
    }

    override protected void InternalUpdate()
    {
        if (m_bUpdateScene)
        {
            _UpdateScene();
            m_bUpdateScene = false;
        }
    }

    /// <summary>
    /// Marks the selected tab, then fills the map buttons. "All" concatenates every group with a
    /// running index, so groups of 2 and 3 maps fill MapButton0 to MapButton4 with a count of 5;
    /// another tab lists only its own group.
    /// </summary>
    private void _UpdateScene()
    {
        SetProperty<bool>("TabButton0.Selected", 0 == m_nSelectedTab);
        int tabIndex = 1;
        for (int i = 0; i < m_gameModes.Keys.Count; i++)
        {
            SetProperty<bool>("TabButton" + tabIndex + ".Selected", tabIndex == m_nSelectedTab);
            tabIndex++;
        }

        SetProperty<bool>("MapReposition", true);
        if (m_nSelectedTab == 0)
        {
            int mapIndex = 0;
            foreach (List<IGameMode> list in m_gameModes.Values)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    SetProperty<string>("MapButton" + mapIndex + ".Name", list[i].name);
                    mapIndex++;
                }
            }

            SetProperty<int>("MapButtonsCount", mapIndex);
        }
        else
        {
            // The int argument selects OrderedDictionary's positional indexer, so tab 2 reads the
            // second group; a position past the end throws ArgumentOutOfRangeException.
            var l = m_gameModes[m_nSelectedTab - 1] as List<IGameMode>;
            if (l != null)
            {
                for (int i = 0; i < l.Count; i++)
                {
                    SetProperty<string>("MapButton" + i + ".Name", l[i].name);
                }

                SetProperty<int>("MapButtonsCount", l.Count);
            }
        }
    }
}

public class UIMessageBox : TUUIBaseScene
{
    /// <summary>
    /// Leaves a true flag in UIInterfaceManager that other code can poll, then dispatches a
    /// close-scene event carrying the clicked object's name; the flag is not reset here.
    /// </summary>
    public void OnConfirmClicked(GameObject gObj)
    {
        UIInterfaceManager.Get().SetValue<bool>("MessageBox.ConfirmClicked", true);
        TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(gObj.name, false), true);
    }

    /// <summary>
    /// Same flow as OnConfirmClicked but sets the cancel flag.
    /// </summary>
    public void OnCancelClicked(GameObject gObj)
    {
        UIInterfaceManager.Get().SetValue<bool>("MessageBox.CancelClicked", true);
        TUUIRoot.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(gObj.name, false), true);
    }
}
