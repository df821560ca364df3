/*
 * Runs the pre-match waiting screen. It keeps one list of player GameObjects per faction, turns
 * each player's game-mode status into a WaitingState, and writes the result into TUUIDataStore
 * keys of the form PlayerWaiting.<Faction>Entry<n>.*, where n is the player's index in its list.
 * Awake subscribes to proxy, timer and game-over events. OnUserInstantiated seeds the lists with
 * the local user and the proxies already in the scene, and OnGameModeInitialise caches
 * gameModeManagerClient and resets every slot. Update does nothing until both the local user and
 * the manager exist; it then renders once and afterwards drives the ready timer, the countdown,
 * late-faction players and the boost notice. OnDisable restores the HUD, input and the game mode's
 * music.
 */
using Game.Progression.LevellingData;
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Progression;
using Logging;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;
using Assets.Scripts.Game.Events.Notifications;

public class UIPlayerWaiting : MonoBehaviour
{
	/// <summary>
	/// Display state of a slot, chosen by ConvertPlayerStatusToWaitingState; ProcessPlayer picks
	/// the status text, outline colour and portrait visibility from it.
	/// </summary>
	private enum WaitingState
	{
		loading,
		ready,
		lockedin,
		playing
	}

	public Color lockInColor;

	public Color playingColor;

	public Color waitingColor;

	public Color findingPlayerTextColor;

	public Color loadingPlayerTextColor;

	public Color dimFactionLogoColor;

	public Color normalFactionLogoColor;

	public UILabel countdownTimeLabel;

	public UILabel playerBoostNoticeLabel;

	public GameObject switchWarriorButton;

	/// <summary>
	/// Seconds left on the local player's ready timer, copied from its status each time the local
	/// player is converted; Update shows it truncated to whole seconds and treats 0 as no
	/// countdown.
	/// </summary>
	private float lockInTime;

	/// <summary>
	/// Set once the local player asks to lock in or the status reports Ready; it blocks further
	/// SetReady calls and stops the countdown.
	/// </summary>
	private bool lockInRequestSent;

	/// <summary>
	/// Cleared when the user or game mode initialises or when the local player first becomes fully
	/// loaded, so that Update asks for the ready timer again on its next run.
	/// </summary>
	private bool m_SentStartReadyTimer;

	/// <summary>
	/// Previous FullyLoaded value for the local player, kept to catch the false-to-true edge so the
	/// lock-in controls are enabled once per transition rather than every pass.
	/// </summary>
	private bool m_LastFullyLoaded;

	/// <summary>
	/// Last whole second for which a tick sound played, so each second in the final six plays one
	/// sound even though Update runs every frame.
	/// </summary>
	private int m_NextGameAudioTimer;

	private GameObject localUser;

	private GameModeManagerClient gameModeManagerClient;

	private bool isChallengeMode;

	private LevellingCommanderProgressionInfo levellingData;

	private bool m_Initialised;

	/// <summary>
	/// The list order is the slot order: a player's index here is the n in its Entry keys, so
	/// removing an entry moves later players up one slot on the next full pass.
	/// </summary>
	private List<GameObject> autobotPlayers = new List<GameObject>();

	private List<GameObject> decepticonPlayers = new List<GameObject>();

	/// <summary>
	/// Proxies whose faction was UNKNOWN when they were instantiated; Update moves at most one per
	/// frame into a faction list once its faction is set.
	/// </summary>
	private List<NetworkUserProxyState> unknownFactionPlayers = new List<NetworkUserProxyState>();

	private string autobotLogo = "EndGameFanfare_AutobotsLarge";

	private string decepticonLogo = "EndGameFanfare_DecepticonLarge";

	/// <summary>
	/// ProcessPlayer shows names only for players on this faction; players on the other side get an
	/// empty name.
	/// </summary>
	private Faction localFaction = Faction.UNKNOWN;

	/// <summary>
	/// Last boost level shown. It starts at 1 so that a first reading above 1 shows the notice; -1
	/// marks that no levelling data was available.
	/// </summary>
	private int boostedLevel = 1;

	/// <summary>
	/// Hides the HUD, registers the handlers and switches to pre-match music and the pre-match
	/// mixer preset. If the owner network user already exists it is handled at once; otherwise
	/// OnUserInstantiated waits for the ready event, whose subscription OnDisable removes.
	/// </summary>
	private void Awake()
	{
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene("UIHud", false));
		EventDispatcher.instance.AddEventListener<UIProxyInstantiatedEvent>(this, OnProxyInstantiated);
		EventDispatcher.instance.AddEventListener<UIProxySpawnedEvent>(this, OnProxySpawned);
		EventDispatcher.instance.AddEventListener<UIProxyLeaveEvent>(this, OnProxyLeave);
		EventDispatcher.instance.AddEventListener<PlayerTimersChangedEvent>(this, OnPlayerUpdate);
		EventDispatcher.instance.AddEventListener<GameOverEvent>(this, OnGameOver);
		GameModeManager.OnInitialisedCallback += OnGameModeInitialise;
		AudioManager.PlayMusic("Music_PreMatch");
		Fabric.SwitchPresetData switchPresetData = new Fabric.SwitchPresetData();
		switchPresetData._targetPreset = "Mixer_PreMatch";
		AudioManager.PostEvent("DynamicMixer", Fabric.ActionType.SwitchPreset, switchPresetData);
		if (!RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser)
		{
			NetworkUserSingleton.OnNetworkUserReady += OnUserInstantiated;
		}
		else
		{
			OnUserInstantiated(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser);
		}
	}

	/// <summary>
	/// Closes the screen straight away if the match is already over or the fanfare scene is open;
	/// gameModeManagerClient must already have been set by OnGameModeInitialise when this runs.
	/// </summary>
	private void Start()
	{
		if (gameModeManagerClient.IsGameOver || TUUIRoot.instance.IsSceneOpened("UIFanfareScreenV3", true))
		{
			EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPlayerWaiting", false));
		}
	}

	/// <summary>
	/// Records the local user and its faction and adds it first to its faction list, so it takes
	/// slot 0. Every NetworkUserProxyState already in the scene is then added to the list of its
	/// faction; proxies of neither faction are not added here.
	/// </summary>
	private void OnUserInstantiated(NetworkUserClient networkUser)
	{
		localUser = networkUser.gameObject;
		localFaction = RegistrySingleton<NetworkUserSingleton>.instance.GetFaction();
		if (localFaction == Faction.AUTOBOT)
		{
			autobotPlayers.Add(localUser);
		}
		else if (localFaction == Faction.DECEPTICON)
		{
			decepticonPlayers.Add(localUser);
		}
		else
		{
			Logger.Error(GameLog.INTERFACES, "UIPlayerWaiting Start localFaction is invalid: " + localFaction);
		}
		foreach (NetworkUserProxyState networkUserProxyState in (NetworkUserProxyState[])UnityEngine.Object.FindObjectsOfType(typeof(NetworkUserProxyState)))
		{
			Faction faction = networkUserProxyState.Character.faction;
			if (faction == Faction.AUTOBOT)
			{
				autobotPlayers.Add(networkUserProxyState.gameObject);
			}
			else if (faction == Faction.DECEPTICON)
			{
				decepticonPlayers.Add(networkUserProxyState.gameObject);
			}
		}
		// Re-arms the ready-timer request so that Update sends it for the newly known user.
		m_SentStartReadyTimer = false;
		RegistrySingleton<ClientEventRecorder>.instance.PushFlag(ClientEventFlag.UIPlayerWaiting);
	}

	/// <summary>
	/// Caches the client manager that Update and the status lookups need, and fills the header
	/// values (map, mode, icon and description). Leave and lock-in start disabled;
	/// ConvertPlayerStatusToWaitingState enables them when the local player first reports fully
	/// loaded.
	/// </summary>
	private void OnGameModeInitialise()
	{
		gameModeManagerClient = GameModeManagerClient.Get();
		if (GameModeModifications.HasActiveModification<ChallengeModeModification>(GameModeManager.Get().GameMode))
		{
			isChallengeMode = true;
		}
		TUUIDataStore.instance.SetValue("PlayerWaiting.MapName", TextManager.Text(gameModeManagerClient.Map.mapNameTextId));
		TUUIDataStore.instance.SetValue("PlayerWaiting.ModeName", TextManager.Text(gameModeManagerClient.GameModeRuleset.RulesetNameTextId));
		TUUIDataStore.instance.SetValue("PlayerWaiting.ModeIcon", gameModeManagerClient.GameModeRuleset.groundbridgeIcon);
		TUUIDataStore.instance.SetValue("PlayerWaiting.ModeDesc", TextManager.Text(gameModeManagerClient.GameModeRuleset.modeDesc));
		TUUIDataStore.instance.SetValue("PlayerWaiting.MapHeader", gameModeManagerClient.Map.playerWaitingPortrait);
		TUUIDataStore.instance.SetValue("PlayerWaiting.ShowLeaveButton", false);
		TUUIDataStore.instance.SetValue("PlayerWaiting.LockInRequestSent", true);
		TUUIDataStore.instance.SetValue("PlayerWaiting.PlayerLockedIn", true);
		TUUIDataStore.instance.SetValue("PlayerWaiting.CannotLockIn", true);
		TUUIDataStore.instance.SetValue("PlayerWaiting.CanSwitchBot", true);
		TUUIDataStore.instance.SetValue("PlayerWaiting.WaitingCountdown", string.Empty);
		m_SentStartReadyTimer = false;
		SetSlotDefaults();
	}

	/// <summary>
	/// Undoes what Awake set up: removes the two callbacks, restores the in-game input context and
	/// the HUD, then starts the game mode's music.
	/// </summary>
	private void OnDisable()
	{
		NetworkUserSingleton.OnNetworkUserReady -= OnUserInstantiated;
		GameModeManager.OnInitialisedCallback -= OnGameModeInitialise;
		InputManager.PopContext(InputToAction.InputContext.NoInputWithPause);
		InputManager.SetContext(InputToAction.InputContext.InGame);
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_ShowScene("UIHud"));
		IGameUI.RefreshPlayerCombatPanel();
		WelreLia.Music musicForCurrentGameMode = GameModeAudio.GetMusicForCurrentGameMode();
		// A Random value is replaced by a pick from the mode's random set, taken from the first
		// MusicManager found; with no MusicManager the value stays Random and goes on to the
		// validity check.
		if (musicForCurrentGameMode == WelreLia.Music.Random)
		{
			UnityEngine.Object[] array = UnityEngine.Object.FindObjectsOfType(typeof(MusicManager));
			if (array.Length > 0)
			{
				WelreLia.RandomMusicSet randomMusicSetForCurrentGameMode = GameModeAudio.GetRandomMusicSetForCurrentGameMode();
				musicForCurrentGameMode = ((MusicManager)array[0]).GetRandomMusic(randomMusicSetForCurrentGameMode);
			}
		}
		// A valid Uid other than None plays as "Music_" plus the Uid's name, and None stops the
		// music; an invalid Uid leaves the current music playing.
		if (WelreLia.UidUtils.IsUidValid(musicForCurrentGameMode))
		{
			if (musicForCurrentGameMode != WelreLia.Music.None)
			{
				string text = "Music_" + WelreLia.UidUtils.GetUidName((int)musicForCurrentGameMode);
				Logger.Info(UILog.INTERNAL, "Playing music " + text + " (" + musicForCurrentGameMode + ")");
				AudioManager.PlayMusic(text);
			}
			else
			{
				Logger.Info(UILog.INTERNAL, "Music 'None' requested for game mode, stopping music...");
				AudioManager.StopMusic();
			}
		}
		// EndDeploying is called only when a local user was recorded.
		if ((bool)localUser)
		{
			localUser.GetComponent<UserTransferClient>().EndDeploying();
		}
	}

	/// <summary>
	/// Resets four slots per faction to the finding-players look with a dim logo, with an empty
	/// status in challenge mode. ProcessPlayer then overwrites the slots that have players, so
	/// calling this before ProcessAllPlayers blanks any slot left over after a player leaves.
	/// </summary>
	private void SetSlotDefaults()
	{
		for (int i = 0; i < 4; i++)
		{
			TUUIDataStore.instance.SetValue("PlayerWaiting.AutobotEntry" + i + ".ShowPortrait", false);
			TUUIDataStore.instance.SetValue("PlayerWaiting.AutobotEntry" + i + ".ShowOutline", false);
			TUUIDataStore.instance.SetValue("PlayerWaiting.AutobotEntry" + i + ".ShowFactionLogo", true);
			TUUIDataStore.instance.SetValue("PlayerWaiting.AutobotEntry" + i + ".PlayerName", string.Empty);
			TUUIDataStore.instance.SetValue("PlayerWaiting.AutobotEntry" + i + ".Status", (!isChallengeMode) ? TextManager.Text(TextID.UIGameMapWaitingFindingPlayers) : string.Empty);
			TUUIDataStore.instance.SetValue("PlayerWaiting.AutobotEntry" + i + ".StatusTextColor", findingPlayerTextColor);
			TUUIDataStore.instance.SetValue("PlayerWaiting.AutobotEntry" + i + ".Portrait", string.Empty);
			TUUIDataStore.instance.SetValue("PlayerWaiting.AutobotEntry" + i + ".FactionLogo", autobotLogo);
			TUUIDataStore.instance.SetValue("PlayerWaiting.AutobotEntry" + i + ".FactionLogoColor", dimFactionLogoColor);
		}
		for (int j = 0; j < 4; j++)
		{
			TUUIDataStore.instance.SetValue("PlayerWaiting.DecepticonEntry" + j + ".ShowPortrait", false);
			TUUIDataStore.instance.SetValue("PlayerWaiting.DecepticonEntry" + j + ".ShowOutline", false);
			TUUIDataStore.instance.SetValue("PlayerWaiting.DecepticonEntry" + j + ".ShowFactionLogo", true);
			TUUIDataStore.instance.SetValue("PlayerWaiting.DecepticonEntry" + j + ".PlayerName", string.Empty);
			TUUIDataStore.instance.SetValue("PlayerWaiting.DecepticonEntry" + j + ".Status", (!isChallengeMode) ? TextManager.Text(TextID.UIGameMapWaitingFindingPlayers) : string.Empty);
			TUUIDataStore.instance.SetValue("PlayerWaiting.DecepticonEntry" + j + ".StatusTextColor", findingPlayerTextColor);
			TUUIDataStore.instance.SetValue("PlayerWaiting.DecepticonEntry" + j + ".Portrait", string.Empty);
			TUUIDataStore.instance.SetValue("PlayerWaiting.DecepticonEntry" + j + ".FactionLogo", decepticonLogo);
			TUUIDataStore.instance.SetValue("PlayerWaiting.DecepticonEntry" + j + ".FactionLogoColor", dimFactionLogoColor);
		}
	}

	/// <summary>
	/// Maps a player's status to a WaitingState; a missing player, manager or status all read as
	/// loading. Hangar flags are checked first, then not-loaded, then loaded-and-ready, then
	/// playing, and anything else is ready. For example, a status that is FullyLoaded and Ready and
	/// also InHangarFromPlaying returns playing, not lockedin.
	/// </summary>
	private WaitingState ConvertPlayerStatusToWaitingState(GameObject player)
	{
		if (player == null)
		{
			return WaitingState.loading;
		}
		if ((bool)gameModeManagerClient)
		{
			GameModePlayerStatus.PlayerStatus playerStatus = gameModeManagerClient.PlayerStatus.GetPlayerStatus(player);
			if (playerStatus != null)
			{
				// For the local player this conversion also copies the timer and updates the
				// lock-in flags, so these side effects run on every pass that reaches the local
				// player.
				if ((bool)RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser && player == RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.gameObject)
				{
					lockInTime = playerStatus.GetTimer();
					// Runs only on the first pass after the local player becomes fully loaded: it
					// enables lock-in, leave and bot switching, and re-arms the ready-timer
					// request.
					if (playerStatus.FullyLoaded() && !m_LastFullyLoaded)
					{
						m_SentStartReadyTimer = false;
						TUUIDataStore.instance.SetValue("PlayerWaiting.LockInRequestSent", false);
						TUUIDataStore.instance.SetValue("PlayerWaiting.PlayerLockedIn", false);
						TUUIDataStore.instance.SetValue("PlayerWaiting.CannotLockIn", false);
						TUUIDataStore.instance.SetValue("PlayerWaiting.ShowLeaveButton", true);
						TUUIDataStore.instance.SetValue("PlayerWaiting.CanSwitchBot", true);
					}
					m_LastFullyLoaded = playerStatus.FullyLoaded();
					// When the server reports Ready, the lock-in is treated as sent even if
					// LockInClicked was never used; this also stops the countdown in Update.
					if (playerStatus.Ready())
					{
						TUUIDataStore.instance.SetValue("PlayerWaiting.PlayerLockedIn", true);
						TUUIDataStore.instance.SetValue("PlayerWaiting.LockInRequestSent", true);
						TUUIDataStore.instance.SetValue("PlayerWaiting.CanSwitchBot", true);
						lockInRequestSent = true;
					}
				}
				if (playerStatus.InHangarFromReady())
				{
					return WaitingState.lockedin;
				}
				if (playerStatus.InHangarFromPlaying())
				{
					return WaitingState.playing;
				}
				if (playerStatus.InHangarFromWaiting())
				{
					return WaitingState.ready;
				}
				if (!playerStatus.FullyLoaded())
				{
					return WaitingState.loading;
				}
				if (playerStatus.FullyLoaded() && playerStatus.Ready())
				{
					return WaitingState.lockedin;
				}
				if (playerStatus.Playing())
				{
					return WaitingState.playing;
				}
				return WaitingState.ready;
			}
		}
		return WaitingState.loading;
	}

	/// <summary>
	/// Returns true when the status has any of the three hangar flags; ProcessPlayer then shows the
	/// hangar text instead of the state's own text.
	/// </summary>
	private bool GetInHangarState(GameObject player)
	{
		if (player == null)
		{
			return false;
		}
		if ((bool)gameModeManagerClient)
		{
			GameModePlayerStatus.PlayerStatus playerStatus = gameModeManagerClient.PlayerStatus.GetPlayerStatus(player);
			if (playerStatus != null && (playerStatus.InHangarFromPlaying() || playerStatus.InHangarFromReady() || playerStatus.InHangarFromWaiting()))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Re-renders every listed player into slots numbered by list position, first dropping
	/// destroyed GameObjects. Looping over a ToList copy lets the loop remove entries safely. A
	/// removed entry does not advance the slot counter, so the players after it move up a slot. The
	/// scorebar is shown if any player on either side is playing.
	/// </summary>
	private void ProcessAllPlayers()
	{
		int num = 0;
		bool value = false;
		foreach (GameObject item in autobotPlayers.ToList())
		{
			if (!item)
			{
				autobotPlayers.Remove(item);
				continue;
			}
			WaitingState waitingState = ProcessPlayer(item, num, Faction.AUTOBOT, ConvertPlayerStatusToWaitingState(item), GetInHangarState(item));
			if (waitingState == WaitingState.playing)
			{
				value = true;
			}
			num++;
		}
		num = 0;
		foreach (GameObject item2 in decepticonPlayers.ToList())
		{
			if (!item2)
			{
				decepticonPlayers.Remove(item2);
				continue;
			}
			WaitingState waitingState2 = ProcessPlayer(item2, num, Faction.DECEPTICON, ConvertPlayerStatusToWaitingState(item2), GetInHangarState(item2));
			if (waitingState2 == WaitingState.playing)
			{
				value = true;
			}
			num++;
		}
		TUUIDataStore.instance.SetValue("PlayerWaiting.ShowScorebar", value);
	}

	/// <summary>
	/// Writes one slot's data keys from the player's name, bot id and waiting state, and returns
	/// the state unchanged. The bot id comes from the proxy's PlayerControlProxy for remote players
	/// and from NetworkUserClientState otherwise.
	/// </summary>
	private WaitingState ProcessPlayer(GameObject player, int slotNumber, Faction faction, WaitingState waitState, bool isInHangar)
	{
		if (player == null)
		{
			Logger.Error(GameLog.INTERFACES, "UIPlayerWaiting ProcessPlayer player is null");
			return WaitingState.loading;
		}
		string value = "Decepticon";
		string value2 = decepticonLogo;
		if (faction == Faction.AUTOBOT)
		{
			value = "Autobot";
			value2 = autobotLogo;
		}
		string text = player.GetComponent<DisplayNameProviderClient>().displayName.DisplayNamePlain;
		NetworkUserProxyState component2 = player.GetComponent<NetworkUserProxyState>();
		string text2 = string.Empty;
		if ((bool)component2)
		{
			PlayerControlProxy componentInChildren = component2.GetComponentInChildren<PlayerControlProxy>();
			if (componentInChildren != null && componentInChildren.GetBotData() != null)
			{
				text2 = componentInChildren.GetBotData().BotUID.ToString();
			}
		}
		else
		{
			NetworkUserClientState component3 = player.GetComponent<NetworkUserClientState>();
			if ((bool)component3)
			{
				text2 = component3.Character.currentBotId.ToString();
			}
		}
		string value3 = string.Empty;
		bool value4 = false;
		// These defaults give the loading look. Outside loading, the status text keeps the
		// finding-players colour and the logo stays dim, but the portrait is shown in place of the
		// logo.
		Color value5 = lockInColor;
		bool value6 = false;
		bool value7 = false;
		Color value8 = findingPlayerTextColor;
		Color value9 = dimFactionLogoColor;
		switch (waitState)
		{
		case WaitingState.loading:
			value3 = TextManager.Text(TextID.UIGameMapWaitingStatusLoadingIn);
			value7 = true;
			value8 = loadingPlayerTextColor;
			value9 = normalFactionLogoColor;
			break;
		case WaitingState.ready:
			value3 = ((!isInHangar) ? TextManager.Text(TextID.UIGameMapWaitingStatusWaiting) : TextManager.Text(TextID.UIGameMapWaitingStatusHangar));
			value4 = true;
			value5 = waitingColor;
			value6 = true;
			break;
		case WaitingState.lockedin:
			value3 = ((!isInHangar) ? TextManager.Text(TextID.UIGameMapWaitingStatusReady) : TextManager.Text(TextID.UIGameMapWaitingStatusHangar));
			value4 = true;
			value5 = lockInColor;
			value6 = true;
			break;
		case WaitingState.playing:
			value3 = ((!isInHangar) ? TextManager.Text(TextID.UIGameMapWaitingStatusInGame) : TextManager.Text(TextID.UIGameMapWaitingStatusHangar));
			value4 = true;
			value5 = playingColor;
			value6 = true;
			break;
		}
		// With no bot id there is no portrait to show, so the faction logo is shown in its normal
		// colour.
		if (text2.IsNullOrWhiteSpace())
		{
			value7 = true;
			value6 = false;
			value9 = normalFactionLogoColor;
		}
		// Names longer than 10 characters become their first 8 characters plus "...". A
		// 12-character name is therefore shown as 11 characters, while a 10-character name is
		// shown whole.
		if (text.Length > 10)
		{
			text = text.Substring(0, 8) + "...";
		}
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".StatusTextColor", value8);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".ShowPortrait", value6);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".ShowFactionLogo", value7);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".PlayerName", (faction != localFaction) ? string.Empty : text);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".Status", value3);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".Portrait", text2);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".FactionLogo", value2);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".FactionLogoColor", value9);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".ShowOutline", value4);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".OutlineText", value3);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".OutlineColor", value5);
		// Bot details are loaded from Resources at BotData/<id>Data. If no asset loads, the name
		// and class fields and the switch button keep their earlier values.
		BotData botData = Resources.Load("BotData/" + text2 + "Data", typeof(BotData)) as BotData;
		if (!botData)
		{
			return waitState;
		}
		string localizedName = TextManager.Text(botData._localisedNameTextID);
		string text4 = botData.m_BotClassIcon;
		string classString = HangarLogicHandler.GetClassString(text4);
		string classDescriptionString = HangarLogicHandler.GetClassDescriptionString(text4);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".BotName", localizedName);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".ClassTitle", classString);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".ClassIcon", text4);
		TUUIDataStore.instance.SetValue("PlayerWaiting." + value + "Entry" + slotNumber + ".ClassDesc", classDescriptionString);
		// Only the local player's slot toggles the switch-warrior button: hidden while loading,
		// shown in every other state.
		if (player == localUser)
		{
			bool active = waitState != WaitingState.loading;
			switchWarriorButton.SetActive(active);
		}
		return waitState;
	}

	/// <summary>
	/// Adds a new proxy to its faction list unless it is already there, then renders it in the last
	/// slot of that list. A proxy with no faction yet is parked in unknownFactionPlayers for
	/// Update.
	/// </summary>
	private void OnProxyInstantiated(UIProxyInstantiatedEvent proxyEvent)
	{
		if (!proxyEvent.proxyObject)
		{
			return;
		}
		GameObject proxyObject = proxyEvent.proxyObject;
		NetworkUserProxyState component = proxyObject.GetComponent<NetworkUserProxyState>();
		Faction faction = component.Character.faction;
		if (faction == Faction.AUTOBOT)
		{
			int num = CheckExisting(proxyObject, Faction.AUTOBOT);
			if (num == -1)
			{
				autobotPlayers.Add(proxyObject);
			}
			ProcessPlayer(proxyObject, autobotPlayers.Count - 1, Faction.AUTOBOT, ConvertPlayerStatusToWaitingState(proxyObject), GetInHangarState(proxyObject));
		}
		else if (faction == Faction.DECEPTICON)
		{
			int num2 = CheckExisting(proxyObject, Faction.DECEPTICON);
			if (num2 == -1)
			{
				decepticonPlayers.Add(proxyObject);
			}
			ProcessPlayer(proxyObject, decepticonPlayers.Count - 1, Faction.DECEPTICON, ConvertPlayerStatusToWaitingState(proxyObject), GetInHangarState(proxyObject));
		}
		else
		{
			unknownFactionPlayers.Add(component);
		}
	}

	/// <summary>
	/// Resolves the spawned object to its NetworkUserProxy root and re-renders that player in the
	/// slot that CheckExisting reports for it.
	/// </summary>
	private void OnProxySpawned(UIProxySpawnedEvent spawnEvent)
	{
		if (!spawnEvent.proxyObject)
		{
			return;
		}
		NetworkUserProxy componentInParents = GameObjectExtensions.GetComponentInParents<NetworkUserProxy>(spawnEvent.proxyObject);
		GameObject gameObject = componentInParents.gameObject;
		Faction faction = FactionProvider.GetFaction(gameObject);
		if (faction == Faction.AUTOBOT)
		{
			int defaultSlotNumber = CheckExisting(gameObject, Faction.AUTOBOT);
			ProcessPlayer(gameObject, defaultSlotNumber, Faction.AUTOBOT, ConvertPlayerStatusToWaitingState(gameObject), GetInHangarState(gameObject));
		}
		else if (faction == Faction.DECEPTICON)
		{
			int defaultSlotNumber2 = CheckExisting(gameObject, Faction.DECEPTICON);
			ProcessPlayer(gameObject, defaultSlotNumber2, Faction.DECEPTICON, ConvertPlayerStatusToWaitingState(gameObject), GetInHangarState(gameObject));
		}
	}

	/// <summary>
	/// Removes the leaving proxy and redraws every slot from the defaults, because the players
	/// after it move up one slot and the last used slot must be blanked.
	/// </summary>
	private void OnProxyLeave(UIProxyLeaveEvent leaveEvent)
	{
		if (!leaveEvent.proxyObject)
		{
			return;
		}
		GameObject proxyObject = leaveEvent.proxyObject;
		Faction faction = proxyObject.GetComponent<NetworkUserProxyState>().Character.faction;
		if (faction == Faction.AUTOBOT)
		{
			autobotPlayers.Remove(proxyObject);
		}
		else if (faction == Faction.DECEPTICON)
		{
			decepticonPlayers.Remove(proxyObject);
		}
		SetSlotDefaults();
		ProcessAllPlayers();
	}

	/// <summary>
	/// Each timer change re-renders all players, which also refreshes lockInTime for the countdown.
	/// </summary>
	private void OnPlayerUpdate(PlayerTimersChangedEvent updateEvent)
	{
		ProcessAllPlayers();
	}

	private void OnGameOver(GameOverEvent gameOverEvent)
	{
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPlayerWaiting", false));
	}

	/// <summary>
	/// Returns the proxy's index in its faction's list, which is its slot number, or -1 if it is
	/// absent; any faction other than AUTOBOT searches the Decepticon list.
	/// </summary>
	private int CheckExisting(GameObject proxy, Faction faction)
	{
		List<GameObject> list = decepticonPlayers;
		if (faction == Faction.AUTOBOT)
		{
			list = autobotPlayers;
		}
		int num = 0;
		foreach (GameObject item in list)
		{
			if (item == proxy)
			{
				return num;
			}
			num++;
		}
		return -1;
	}

	/// <summary>
	/// Sends the ready request at most once. The lock-in and bot-switch controls are disabled
	/// before the request is sent, and SetReady is called only when both the owner user and the
	/// manager exist.
	/// </summary>
	private void SendLockInRequest()
	{
		if (!lockInRequestSent)
		{
			TUUIDataStore.instance.SetValue("PlayerWaiting.LockInRequestSent", true);
			TUUIDataStore.instance.SetValue("PlayerWaiting.CannotLockIn", true);
			TUUIDataStore.instance.SetValue("PlayerWaiting.CanSwitchBot", false);
			lockInRequestSent = true;
			if (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser != null && (bool)gameModeManagerClient)
			{
				gameModeManagerClient.PlayerStatus.SetReady(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.gameObject);
			}
		}
	}

	/// <summary>
	/// The first frame on which both the local user and the manager exist only does a full render
	/// pass; the per-frame work starts on the next frame.
	/// </summary>
	private void Update()
	{
		if (!localUser)
		{
			return;
		}
		if (!gameModeManagerClient)
		{
			return;
		}
		if (!m_Initialised)
		{
			ProcessAllPlayers();
			m_Initialised = true;
			return;
		}
		// The close is requested here, but the rest of this frame's work still runs.
		if (gameModeManagerClient.IsGameOver || TUUIRoot.instance.IsSceneOpened("UIFanfareScreenV3", true))
		{
			EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPlayerWaiting", false));
		}
		if (!m_SentStartReadyTimer)
		{
			gameModeManagerClient.PlayerStatus.StartReadyTimer(localUser);
			m_SentStartReadyTimer = true;
		}
		// The countdown runs only while a timer is set, the player is fully loaded and no lock-in
		// has been sent. For example, a lockInTime of 5.7 shows "5". In the last six seconds a
		// tick plays once each time the whole second changes, with a different sound at 0.
		if (lockInTime != 0f && !lockInRequestSent && m_LastFullyLoaded)
		{
			int num = (int)lockInTime;
			countdownTimeLabel.text = num.ToString("0");
			if (num <= 6)
			{
				if (num != m_NextGameAudioTimer && num != 0)
				{
					AudioManager.PostEvent("GUI/Generic/TimerTick", Fabric.ActionType.PlaySound);
					m_NextGameAudioTimer = num;
				}
				else if (num != m_NextGameAudioTimer && num == 0)
				{
					AudioManager.PostEvent("GUI/Generic/TimerTickLast", Fabric.ActionType.PlaySound);
					m_NextGameAudioTimer = num;
				}
			}
		}
		else
		{
			TUUIDataStore.instance.SetValue("PlayerWaiting.WaitingCountdown", string.Empty);
		}
		// At most one player leaves the unknown list per frame; the break after Remove is needed
		// because modifying the list invalidates the running foreach.
		if (unknownFactionPlayers.Count > 0)
		{
			foreach (NetworkUserProxyState unknownFactionPlayer in unknownFactionPlayers)
			{
				Faction faction = unknownFactionPlayer.Character.faction;
				if (faction != Faction.UNKNOWN)
				{
					GameObject gameObject = unknownFactionPlayer.gameObject;
					if (faction == Faction.AUTOBOT)
					{
						autobotPlayers.Add(gameObject);
						ProcessPlayer(gameObject, autobotPlayers.Count - 1, Faction.AUTOBOT, ConvertPlayerStatusToWaitingState(gameObject), GetInHangarState(gameObject));
					}
					else if (faction == Faction.DECEPTICON)
					{
						decepticonPlayers.Add(gameObject);
						ProcessPlayer(gameObject, decepticonPlayers.Count - 1, Faction.DECEPTICON, ConvertPlayerStatusToWaitingState(gameObject), GetInHangarState(gameObject));
					}
					unknownFactionPlayers.Remove(unknownFactionPlayer);
					break;
				}
			}
		}
		UpdateBoostedLevel();
	}

	/// <summary>
	/// Reads the commander levelling data every frame but changes the notice only when the boost
	/// level changes; a level above 1 shows the localized all-players-boosted text with that level.
	/// With no data, the notice is hidden once and -1 records that state.
	/// </summary>
	private void UpdateBoostedLevel()
	{
		if (localUser != null)
		{
			ProgressionManagerClient component = localUser.GetComponent<ProgressionManagerClient>();
			if (component != null)
			{
				component.GetLevellingDataCommander(out levellingData);
			}
		}
		if (levellingData != null)
		{
			if (boostedLevel != levellingData.boostedLevel)
			{
				boostedLevel = levellingData.boostedLevel;
				if (boostedLevel > 1)
				{
					playerBoostNoticeLabel.text = LocalizedString.New(TextID.ScoreboardAllPlayersBeingBoosted, boostedLevel).GetLocalizedText();
					playerBoostNoticeLabel.gameObject.SetActive(true);
				}
				else
				{
					playerBoostNoticeLabel.gameObject.SetActive(false);
				}
			}
		}
		else if (boostedLevel == 1)
		{
			boostedLevel = -1;
			playerBoostNoticeLabel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Leaves by requesting the faction's default game mode with the current bot, without
	/// matchmaking.
	/// </summary>
	private void LeaveMatchClicked()
	{
		if ((bool)localUser)
		{
			Faction factionClient = IGameUI.GetFactionClient();
			string name = RegistrySingleton<GameModeProvider>.instance.GetFactionDefaultGameMode(factionClient).name;
			ChangeMapRequest changeGameModeEvent = new ChangeMapRequest();
			changeGameModeEvent.BotBuildName = localUser.GetComponent<NetworkUserClientState>().Character.currentBotId.ToString();
			changeGameModeEvent.VehicleMode = false;
			changeGameModeEvent.GameModeName = name;
			changeGameModeEvent.UseMatchmaking = false;
			EventDispatcher.instance.DispatchEvent(changeGameModeEvent);
		}
	}

	/// <summary>
	/// SendLockInRequest keeps repeated clicks to a single request.
	/// </summary>
	private void LockInClicked()
	{
		if ((bool)localUser)
		{
			SendLockInRequest();
		}
	}

	/// <summary>
	/// Closes this screen before opening the hangar.
	/// </summary>
	private void OpenHangarClicked()
	{
		if ((bool)localUser)
		{
			EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPlayerWaiting", false));
			IGameUI.OpenHangar();
		}
	}
}
