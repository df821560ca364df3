/*
 * Runs a four-slot team HUD by writing values into UIPropertyStore under keys such as
 * "TeamView.TeamView2.playerhealth", which the UI widgets read. Proxy events and a scan at start
 * feed AddNetWorkUserObjectToList. It puts players whose faction is still UNKNOWN in a waiting
 * list, drops other factions, and keeps local-faction players in m_playerTeamMates. Once a second,
 * InternalUpdate retries the waiting list, decides whether the panel is visible and calls
 * RefreshTeam. RefreshTeam orders the members through GetSortedTeamList, fills slots 1 to 4 with
 * name, portrait, health, status, class, buffs and distance, and clears or animates out the unused
 * slots. Bot changes are tracked per display name. An ally's change animates that slot's portrait,
 * and an enemy's change is queued and shown one at a time in the substitution panel. InternalStart
 * must run before any proxy event is handled, because faction checks read
 * localNetworkUserClientState, which is set there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logger = Logging.Logger;
using HudModuleInfo = BuffDataCollection;
using Assets.Scripts.Game.Events.Systems;
using MatchmakingTypeUtils = MatchmakingTypeExtensions;

/// <summary>
/// A HUD scene whose per-frame work happens in InternalUpdate, throttled to one pass per second;
/// the event handlers only change the member lists and bot dictionaries that the next pass reads.
/// </summary>
public class TUUITeamView : TUUIBaseScene
{
	/// <summary>
	/// Keys are built as this prefix, then the slot number 1 to 4, then a field name, for example
	/// "TeamView.TeamView3.buff2.active".
	/// </summary>
	private string m_propertyPrefix = "TeamView.TeamView";

	/// <summary>
	/// Joined with a value from m_classesNamesMapping to form sprite names such as
	/// "Grouping_Icon_Medic", which GetClassString and GetClassDescriptionString then match
	/// exactly.
	/// </summary>
	private string m_classIconNamePrefix = "Grouping_Icon_";

	/// <summary>
	/// Bot data of the local player's own bot; CheckBuffHighlight compares buff tags against its
	/// ally highlight list, and while it is null no buff is highlighted.
	/// </summary>
	private BotData currentBotData;

	/// <summary>
	/// The local user's entry plus every local-faction proxy; GetSortedTeamList reads it each
	/// refresh, and OnProxyLeave removes entries from it.
	/// </summary>
	private List<TeamMemberInfo> m_playerTeamMates = new List<TeamMemberInfo>();

	/// <summary>
	/// Players whose faction was UNKNOWN when first seen; InternalUpdate passes each of them to
	/// AddNetWorkUserObjectToList again every second until the faction is known.
	/// </summary>
	private List<TeamMemberInfo> m_playersWaitingForFaction = new List<TeamMemberInfo>();

	public Color teamColor;

	public Color groupColor;

	public Color defaultColor;

	public GameObject assetsObject;

	/// <summary>
	/// Printed width limit in NGUI units for a slot's name label; SetPlayerName shortens longer
	/// names and appends "...".
	/// </summary>
	public float maxNameWidth;

	/// <summary>
	/// Indexed by slot number minus one, so it needs at least four labels for slots 1 to 4.
	/// </summary>
	public List<UILabel> playerNameLabels;

	/// <summary>
	/// Panel that ShowBotSubstitution slides in when an enemy player switches bots; it is hidden at
	/// start and by HideBotSubstitution.
	/// </summary>
	public GameObject botSubstitutionPanel;

	/// <summary>
	/// Keys are compared with the integer value of BotData.m_class in SetPlayerClass; a class
	/// missing here falls back to the Soldier entry.
	/// </summary>
	private Dictionary<int, string> m_classesNamesMapping = new Dictionary<int, string>();

	private GroupingUserClient groupingUser;

	/// <summary>
	/// The local player's in-game object, found lazily by RefreshTeam from
	/// PlayerControlClient.localPlayer; it is distinct from localUser, the network user object, and
	/// is needed for distances.
	/// </summary>
	private GameObject localPlayer;

	private GameObject localUser;

	/// <summary>
	/// Time.time after which InternalUpdate may run its next one-second pass.
	/// </summary>
	private float nextUpdateTime;

	private string statusBGNormal = "HUD_Grouping_StatusFrame";

	private string statusBGRed = "HUD_Grouping_StatusFrameRed";

	private NetworkUserClientState localNetworkUserClientState;

	/// <summary>
	/// Per-slot flag, true while a SwitchPlayerPortrait coroutine animates that slot; while it is
	/// set, RefreshTeam skips the slot and SetPlayerPortrait returns early, so the animation is not
	/// overwritten.
	/// </summary>
	private bool[] playerPortraitSwitching = new bool[4];

	/// <summary>
	/// Entry for the local user; GetSortedTeamList finds it by reference and always places it
	/// first, which makes the local user slot 1.
	/// </summary>
	private TeamMemberInfo m_LocalInfo;

	private GameModeManagerClient m_GameModeManager;

	/// <summary>
	/// Keyed by plain display name; a bot change for one of these players is queued for the
	/// substitution panel, and OnProxyLeave removes the entry.
	/// </summary>
	private Dictionary<string, PlayerBotInfo> m_playerEnemies = new Dictionary<string, PlayerBotInfo>();

	/// <summary>
	/// Keyed by plain display name; a bot change for one of these players animates their team view
	/// slot, and entries are kept after the player leaves.
	/// </summary>
	private Dictionary<string, PlayerBotInfo> m_playerAllies = new Dictionary<string, PlayerBotInfo>();

	/// <summary>
	/// First-in, first-out queue; InternalUpdate starts at most one entry per pass, and only while
	/// no substitution is showing.
	/// </summary>
	private List<PlayerBotInfo> m_botSubstitutionQueue = new List<PlayerBotInfo>();

	private bool showingBotSubstitution;

	/// <summary>
	/// InternalUpdate treats a substitution still marked as showing 5 seconds after this time as
	/// stuck and hides it.
	/// </summary>
	private float showingBotSubstitutionStartTime;

	/// <summary>
	/// In challenge mode, unused slots are switched off instead of following the ruleset's
	/// showTeamView flag.
	/// </summary>
	private bool isChallengeMode;

	/// <summary>
	/// Slot-relative paths, appended after "Assets/TeamView" plus the slot number when looking up
	/// child transforms.
	/// </summary>
	private string TeamViewSearchingForPlayerPath = "/Assets/SearchingForPlayers";

	private string TeamViewPortraitPath = "/Assets/Portrait";

	private string TeamViewContentPath = "/Assets/Content";

	private string TeamViewBackgroundPath = "/Assets/Sprite_BG";

	/// <summary>
	/// Join flags start true so the first fill of each slot plays the join animation.
	/// PlayerJoinAnimation clears a slot's join flag and sets its leave flag, and
	/// PlayerLeaveAnimation does the reverse, so each slot alternates between the two.
	/// </summary>
	private bool[] TeamViewPlayJoiningAnimation = new bool[4] { true, true, true, true };

	private bool[] TeamViewPlayLeavingAnimation = new bool[4];

	/// <summary>
	/// One member row. NetUser is null for a group member with no network object in this instance;
	/// the name, bot id and game mode copied from the group info are then used instead.
	/// </summary>
	private class TeamMemberInfo
	{
		public GameObject NetUser;

		public string displayname;

		public string botId;

		public string gameMode;

		public TeamMemberInfo(GameObject _NetUser, string _DisplayName, string _botID, string _gameMode)
		{
			NetUser = _NetUser;
			displayname = _DisplayName;
			botId = _botID;
			gameMode = _gameMode;
		}
	}

	/// <summary>
	/// The current and previous bot chosen by one player, kept across spawns so a change of bot can
	/// be detected and shown.
	/// </summary>
	private class PlayerBotInfo
	{
		public string playerName;

		public string oldBotId;

		public string oldBotName;

		public string newBotId;

		public string newBotName;

		public PlayerBotInfo(string _playerName, string _botID, string _botName)
		{
			playerName = _playerName;
			newBotId = _botID;
			newBotName = _botName;
		}

		/// <summary>
		/// Returns true only when the id really changes. A blank id leaves every field untouched;
		/// otherwise the current pair always moves to old, even when the id is the same. Example:
		/// with newBotId "5", calling ReplaceBot("5", ...) returns false with old and new both "5",
		/// and a later ReplaceBot("7", ...) returns true with old "5" and new "7".
		/// </summary>
		public bool ReplaceBot(string _newBotId, string _newName)
		{
			if (StringUtils.IsNullOrWhiteSpace(_newBotId))
			{
				return false;
			}
			oldBotId = newBotId;
			oldBotName = newBotName;
			newBotId = _newBotId;
			newBotName = _newName;
			return newBotId != oldBotId;
		}
	}

	/// <summary>
	/// Registers the proxy listeners, fills the class map, seeds m_playerTeamMates with the local
	/// user and the proxies already present, then shows or hides the assets from the ruleset.
	/// Without a local user it stops early, before the lists, faction state, panel and ruleset
	/// steps run.
	/// </summary>
	protected override void InternalStart()
	{
		Logger.InfoFormat(UILog.HUD, "Starting TUUITeamView");
		EventDispatcher.instance.AddEventListener<UIProxyInstantiatedEvent>(this, OnProxyAdded);
		EventDispatcher.instance.AddEventListener<UIProxySpawnedEvent>(this, OnProxySpawned);
		EventDispatcher.instance.AddEventListener<UIProxyLeaveEvent>(this, OnProxyLeave);
		groupingUser = IGameUI.GetGroupingUser();
		// Each value appears once, and SetPlayerClass prefixes it with m_classIconNamePrefix;
		// GetClassString has a branch for each of these twelve names.
		m_classesNamesMapping.Add(815529988, "Assassin");
		m_classesNamesMapping.Add(815529993, "Sentinel");
		m_classesNamesMapping.Add(815529996, "Controller");
		m_classesNamesMapping.Add(815529994, "Medic");
		m_classesNamesMapping.Add(815529985, "Soldier");
		m_classesNamesMapping.Add(815529989, "Demolisher");
		m_classesNamesMapping.Add(815529995, "Guardian");
		m_classesNamesMapping.Add(815529986, "Auxiliary");
		m_classesNamesMapping.Add(815529991, "Engineer");
		m_classesNamesMapping.Add(815529987, "Specialist");
		m_classesNamesMapping.Add(815529992, "Technician");
		m_classesNamesMapping.Add(815529990, "Vanguard");
		localUser = IGameUI.GetLocalUser();
		if (!localUser)
		{
			return;
		}
		m_LocalInfo = new TeamMemberInfo(localUser, null, null, null);
		localNetworkUserClientState = localUser.GetComponent<NetworkUserClientState>();
		// The local user goes in first and takes part in every later ProxyAlreadyAdded check.
		m_playerTeamMates.Add(m_LocalInfo);
		// Proxies that already exist when the view starts are gathered here, because the listeners
		// registered above only see events raised afterwards.
		foreach (NetworkUserProxyState networkUserProxyState in (NetworkUserProxyState[])UnityEngine.Object.FindObjectsOfType(typeof(NetworkUserProxyState)))
		{
			AddNetWorkUserObjectToList(new TeamMemberInfo(networkUserProxyState.gameObject, null, null, null));
		}
		if ((bool)localPlayer)
		{
			currentBotData = localPlayer.GetComponent<PlayerInterface>().GetBotData();
		}
		if (botSubstitutionPanel != null)
		{
			Logger.WarningFormat(UILog.HUD, "hiding botSubstitutionPanel");
			botSubstitutionPanel.gameObject.SetActive(false);
		}
		else
		{
			Logger.WarningFormat(UILog.HUD, "botSubstitutionPanel is null!");
		}
		// The assets are hidden when the ruleset has no team view, but InternalUpdate switches
		// them back on while the local user is in a group.
		if (!GameModeManager.Get().GameModeRuleset.showTeamView)
		{
			assetsObject.SetActive(false);
			return;
		}
		assetsObject.SetActive(true);
		m_GameModeManager = GameModeManagerClient.Get();
		if (GameModeModifications.HasActiveModification<ChallengeModeModification>(m_GameModeManager.GameMode))
		{
			isChallengeMode = true;
		}
	}

	/// <summary>
	/// Removes the three listeners added in InternalStart, so the dispatcher no longer calls into
	/// this object after it is destroyed.
	/// </summary>
	protected override void InternalOnDestroy()
	{
		EventDispatcher.instance.RemoveEventListener<UIProxyInstantiatedEvent>(OnProxyAdded);
		EventDispatcher.instance.RemoveEventListener<UIProxySpawnedEvent>(OnProxySpawned);
		EventDispatcher.instance.RemoveEventListener<UIProxyLeaveEvent>(OnProxyLeave);
		groupingUser = null;
		Logger.InfoFormat(UILog.HUD, "Destroying TUUITeamView");
	}

	private void OnEnable()
	{
		Logger.InfoFormat(UILog.HUD, "Enabling TUUITeamView");
	}

	private void OnDisable()
	{
		Logger.InfoFormat(UILog.HUD, "Disabling TUUITeamView");
	}

	/// <summary>
	/// Only reached for buffs that SortList kept, and SortList keeps only buffs whose icon guid is
	/// a key of m_BuffIconGenericNamesMapping.
	/// </summary>
	private void SetBuffIcon(BuffInfo buff, int member, int entry)
	{
		string text = TUUIBuffManager.m_BuffIconGenericNamesMapping[buff.m_GenericIconGuid];
		string propertyPath = m_propertyPrefix + member + ".buff" + entry + ".iconname";
		UIPropertyStore.instance.SetValue(propertyPath, text);
	}

	private void SetBuffColour(BuffInfo buff, int member, int entry)
	{
		string propertyPath = m_propertyPrefix + member + ".buff" + entry + ".iconcolor";
		Color color = TUUIBuffManager.m_BuffIconGenericColorMapping[buff.m_GenericIconGuid];
		UIPropertyStore.instance.SetValue(propertyPath, color);
	}

	private void SetBuffStackSize(BuffInfo buff, int member, int entry)
	{
		string propertyPath = m_propertyPrefix + member + ".buff" + entry + ".buffstack";
		// A single stack shows no number: a stack size of 1 writes an empty string, and 3 writes
		// "3".
		UIPropertyStore.instance.SetValue(propertyPath, (buff.m_StackSize < 2) ? string.Empty : buff.m_StackSize.ToString());
	}

	private void SetBuffProgress(BuffInfo buff, int member, int entry)
	{
		string propertyPath = m_propertyPrefix + member + ".buff" + entry + ".buffprogress";
		// Fraction of the buff's time left, for example 3 seconds remaining of 12 gives 0.25.
		UIPropertyStore.instance.SetValue(propertyPath, buff.m_RemainingDuration / buff.m_OriginalDuration);
	}

	private void SetBuffHighlight(BuffInfo buff, int member, int entry)
	{
		string propertyPath = m_propertyPrefix + member + ".buff" + entry + ".showhighlight";
		bool setHighlight = buff.m_SetHighlight;
		UIPropertyStore.instance.SetValue(propertyPath, setHighlight);
	}

	/// <summary>
	/// True when any of the buff's tags equals any entry of the local bot's ally highlight list. On
	/// a match it also sets m_SetHighlight on the buff itself, which SortList's second pass relies
	/// on. The break only leaves the inner tag loop.
	/// </summary>
	private bool CheckBuffHighlight(BuffInfo buff)
	{
		if (buff == null || buff.m_Tags == null)
		{
			return false;
		}
		if (currentBotData == null || currentBotData.m_BuffHighlightsAllies == null)
		{
			return false;
		}
		bool result = false;
		foreach (string buffHighlights in currentBotData.m_BuffHighlightsAllies)
		{
			foreach (string tag in buff.m_Tags)
			{
				if (tag == buffHighlights)
				{
					buff.m_SetHighlight = true;
					result = true;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Orders buffs for display in two passes: buffs with a known icon that pass CheckBuffHighlight
	/// come first, then known-icon buffs whose m_SetHighlight flag is clear. Unknown icons are
	/// dropped. Example: A (tag match), B (plain), C (icon guid not mapped) gives [A, B].
	/// </summary>
	private List<BuffInfo> SortList(List<BuffInfo> buffISC)
	{
		List<BuffInfo> list = new List<BuffInfo>();
		foreach (BuffInfo item in buffISC)
		{
			if (TUUIBuffManager.m_BuffIconGenericNamesMapping.ContainsKey(item.m_GenericIconGuid) && CheckBuffHighlight(item))
			{
				item.m_SetHighlight = true;
				list.Add(item);
			}
		}
		foreach (BuffInfo item2 in buffISC)
		{
			// The highlight flag set during the first pass keeps highlighted buffs from being
			// added a second time.
			if (TUUIBuffManager.m_BuffIconGenericNamesMapping.ContainsKey(item2.m_GenericIconGuid) && !item2.m_SetHighlight)
			{
				list.Add(item2);
			}
		}
		return list;
	}

	/// <summary>
	/// Marks buff entries from the given number up to 3 as inactive; with entry 4 the loop does
	/// nothing. Example: two buffs shown leaves entry 3 to be cleared.
	/// </summary>
	private void TurnOffBuffs(int member, int entry)
	{
		for (int i = entry; i < 4; i++)
		{
			string propertyPath = m_propertyPrefix + member + ".buff" + i + ".active";
			UIPropertyStore.instance.SetValue(propertyPath, false);
		}
	}

	/// <summary>
	/// Buff entries are numbered from 1. After the visible buffs are written, num points at the
	/// first unused entry, and TurnOffBuffs clears the remaining entries. A missing user or missing
	/// module info clears them all.
	/// </summary>
	private void UpdateBuffs(int member, GameObject user, bool isLocalPlayer)
	{
		int num = 1;
		if (!user)
		{
			TurnOffBuffs(member, num);
			return;
		}
		HudModuleInfo uITargetModuleInfo = IGameUI.GetUITargetModuleInfo(user);
		if (uITargetModuleInfo == null)
		{
			TurnOffBuffs(member, num);
			return;
		}
		List<BuffInfo> buffs = SortList(uITargetModuleInfo.m_Buffs);
		foreach (BuffInfo item in buffs)
		{
			if (TUUIBuffManager.m_BuffIconGenericNamesMapping.ContainsKey(item.m_GenericIconGuid))
			{
				string propertyPath = m_propertyPrefix + member + ".buff" + num + ".active";
				UIPropertyStore.instance.SetValue(propertyPath, true);
				SetBuffIcon(item, member, num);
				SetBuffColour(item, member, num);
				SetBuffStackSize(item, member, num);
				SetBuffProgress(item, member, num);
				SetBuffHighlight(item, member, num);
				num++;
			}
		}
		TurnOffBuffs(member, num);
	}

	/// <summary>
	/// Writes the health and shield fractions and returns the health fraction, which RefreshTeam
	/// uses to show the dead status. A 0/0 division gives NaN, which is shown as 0. Example: 50 of
	/// 200 health gives 0.25, and 0 of 0 shields gives 0.
	/// </summary>
	private float UpdateHealth(int member, HealthComponent userHealth)
	{
		if (!userHealth)
		{
			UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerHealth.Active", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerShield.Active", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".PlayerHealthFrame.Active", false);
			return 0f;
		}
		UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerHealth.Active", true);
		UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerShield.Active", true);
		UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".PlayerHealthFrame.Active", true);
		// Both values are left unclamped; they are written exactly as divided.
		float num = userHealth.Health / userHealth.MaxHealth;
		float num2 = userHealth.Shields / userHealth.MaxShields;
		num = (float.IsNaN(num) ? 0f : num);
		num2 = (float.IsNaN(num2) ? 0f : num2);
		string propertyPath = m_propertyPrefix + member + ".playerhealth";
		string propertyPath2 = m_propertyPrefix + member + ".playershield";
		UIPropertyStore.instance.SetValue(propertyPath, num);
		UIPropertyStore.instance.SetValue(propertyPath2, num2);
		return num;
	}

	/// <summary>
	/// Shows the distance in whole metres from the local player to the member's Player-tagged
	/// child; 12.6 shows as "13m". The text is blank for the local player's own slot or when either
	/// object is missing.
	/// </summary>
	private void UpdateDistance(int member, GameObject user, bool isLocalPlayer)
	{
		if ((bool)localPlayer && (bool)user)
		{
			GameObject gameObject = GameObjectExtensions.FindChildGameObjectByTag(user, "Player", true);
			if ((bool)gameObject)
			{
				float num = Vector3.Distance(localPlayer.transform.position, gameObject.transform.position);
				if (gameObject != localPlayer)
				{
					UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".distance", Mathf.Round(num).ToString("0") + "m");
					return;
				}
			}
		}
		UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".distance", string.Empty);
	}

	/// <summary>
	/// Runs its body at most once per second: retries waiting players, decides whether the panel is
	/// visible, refreshes the slots, then looks after the bot substitution queue.
	/// </summary>
	protected override void InternalUpdate()
	{
		if (!(Time.time < nextUpdateTime))
		{
			nextUpdateTime = Time.time + 1f;
			// Iterates a copy, because AddNetWorkUserObjectToList may remove entries from this
			// list. An entry that resolves to the local faction stays in the list and is checked
			// again each pass; ProxyAlreadyAdded keeps it from being added twice.
			foreach (TeamMemberInfo item in m_playersWaitingForFaction.ToList())
			{
				if (item != null)
				{
					AddNetWorkUserObjectToList(item);
					continue;
				}
				Logger.WarningFormat(UILog.HUD, "TV - Removing {0} from m_playersWaitingForFaction (3)", item.displayname);
				m_playersWaitingForFaction.Remove(item);
			}
			// The panel is visible whenever the ruleset shows a team view or the manager is not
			// yet initialised; otherwise it is visible only while the local user is in a group.
			bool flag = false;
			if (GameModeManager.IsInitialised && !GameModeManager.Get().GameModeRuleset.showTeamView)
			{
				if ((bool)groupingUser && groupingUser.InGroup)
				{
					flag = true;
				}
			}
			else
			{
				flag = true;
			}
			if (assetsObject.activeSelf != flag)
			{
				assetsObject.SetActive(flag);
			}
			RefreshTeam();
			if (showingBotSubstitution && Time.time > showingBotSubstitutionStartTime + 5f)
			{
				Logger.WarningFormat(UILog.HUD, "BotSubstitution: Coroutine stopped inadvertently!");
				HideBotSubstitution();
			}
			// The coroutine is started by name so that HideBotSubstitution can stop it with
			// StopCoroutine using the same string; only one substitution is shown at a time.
			if (!showingBotSubstitution && m_botSubstitutionQueue.Count > 0)
			{
				StartCoroutine("ShowBotSubstitution", m_botSubstitutionQueue[0]);
				Logger.WarningFormat(UILog.HUD, "BotSubstitution: Removed {0} <=> {1} from queue - queue size is now {2}", m_botSubstitutionQueue[0].oldBotId, m_botSubstitutionQueue[0].newBotId, m_botSubstitutionQueue.Count - 1);
				m_botSubstitutionQueue.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Prefers the live name from the user's DisplayNameProviderClient and falls back to the name
	/// passed in for absent members. The full name goes into the property store, where
	/// SwitchPlayerPortrait later looks it up, and only the label text is shortened.
	/// </summary>
	private void SetPlayerName(int member, GameObject user, string displayName)
	{
		string text = string.Empty;
		if ((bool)user)
		{
			DisplayNameProviderClient displayNameProviderClient = null;
			displayNameProviderClient = user.GetComponent<DisplayNameProviderClient>();
			text = displayNameProviderClient.displayName.DisplayNamePlain;
		}
		else
		{
			text = displayName;
		}
		UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playername", text);
		UILabel uILabel = playerNameLabels[member - 1];
		uILabel.text = text;
		uILabel.UpdateNGUIText();
		float x = NGUIText.CalculatePrintedSize(text).x;
		float x2 = NGUIText.CalculatePrintedSize("...").x;
		// Drops one character at a time until the remaining text plus the width of "..." is below
		// maxNameWidth. Example: with a limit of 100 and "..." measuring 12, characters are
		// removed until the text measures under 88, and then "..." is appended.
		if (x > maxNameWidth)
		{
			for (int num = text.Length; num > 0; num--)
			{
				text = text.Substring(0, text.Length - 1);
				x = NGUIText.CalculatePrintedSize(text).x + x2;
				if (x < maxNameWidth)
				{
					text += "...";
					break;
				}
			}
		}
		uILabel.text = text;
	}

	/// <summary>
	/// Chooses a bot id and name for the slot. A proxy's live bot data is used first, then the
	/// local client state's current bot id, then the botId argument from group info. A name that is
	/// still empty is looked up through BotData.GetBotName. Slots above 4, or slots in the middle
	/// of a switch animation, are left alone.
	/// </summary>
	private void SetPlayerPortrait(int member, GameObject user, string displayName, string botId)
	{
		if (member > 4 || playerPortraitSwitching[member - 1])
		{
			return;
		}
		string text = botId;
		string text2 = string.Empty;
		if ((bool)user)
		{
			NetworkUserProxyState component = user.GetComponent<NetworkUserProxyState>();
			if ((bool)component)
			{
				PlayerControlProxy componentInChildren = component.GetComponentInChildren<PlayerControlProxy>();
				if (componentInChildren != null && componentInChildren.GetBotData() != null)
				{
					text = componentInChildren.GetBotData().BotUID.ToString();
					text2 = TextManager.Text(componentInChildren.GetBotData().GetLocalisedNameTextID());
				}
			}
			else
			{
				NetworkUserClientState component2 = user.GetComponent<NetworkUserClientState>();
				if ((bool)component2)
				{
					text = component2.Character.currentBotId.ToString();
				}
			}
		}
		if (text2 == string.Empty && !StringUtils.IsNullOrWhiteSpace(text))
		{
			text2 = BotData.GetBotName(text);
		}
		// Resets the portrait icon to opaque white each refresh.
		transform.Find("Assets/TeamView" + member + TeamViewPortraitPath + "/Panel_Icon").GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
		string text3 = m_propertyPrefix + member;
		UIPropertyStore.instance.SetValue(text3 + ".playerportrait", text);
		UIPropertyStore.instance.SetValue(text3 + ".BotName", text2);
		UIPropertyStore.instance.SetValue(text3 + ".BotNameActive", false);
	}

	/// <summary>
	/// Finds the slot whose stored full name equals the player's name and starts the switch
	/// animation there for the first match only. Each slot checked before the match writes a
	/// warning.
	/// </summary>
	private void SwitchPlayerPortrait(PlayerBotInfo botData)
	{
		for (int i = 1; i <= 4; i++)
		{
			string value = UIPropertyStore.instance.GetValue<string>(m_propertyPrefix + i + ".playername");
			string playerName = botData.playerName;
			if (value == playerName)
			{
				StartCoroutine(SwitchPlayerPortrait(i, botData.oldBotId, botData.oldBotName, botData.newBotId, botData.newBotName));
				break;
			}
			Logger.WarningFormat(UILog.HUD, "SwitchPlayerPortrait {0} <=> {1}: couldn't find player slot for {2}", botData.oldBotId, botData.newBotId, playerName);
		}
	}

	/// <summary>
	/// Animates a portrait change in one slot over about two seconds. It waits for any earlier
	/// switch on the same slot, then hides the overlays and health bars and shows the old bot while
	/// the down arrow plays for 1 second. Next it shows the new bot while the up arrow plays for 1
	/// second, and finally restores the bars and clears the slot's flag.
	/// </summary>
	private IEnumerator SwitchPlayerPortrait(int index, string oldBotNumberStr, string oldBotName, string newBotNumberStr, string newBotName)
	{
		Logger.WarningFormat(UILog.HUD, "SwitchPlayerPortrait {0} <=> {1} waiting for previous switch", oldBotNumberStr, newBotNumberStr);
		while (playerPortraitSwitching[index - 1])
		{
			yield return null;
		}
		Logger.WarningFormat(UILog.HUD, "SwitchPlayerPortrait {0} <=> {1} starting", oldBotNumberStr, newBotNumberStr);
		// Set only after the wait, so two switches queued for the same slot run one after the
		// other. Until it is cleared, RefreshTeam leaves this slot untouched.
		playerPortraitSwitching[index - 1] = true;
		string iSCPath = m_propertyPrefix + index;
		string assetsPath = "Assets/TeamView" + index + "/Assets";
		Transform arrowDownTransform = transform.Find(assetsPath + "/Content/Sprite_ArrowDown");
		Transform arrowUpTransform = transform.Find(assetsPath + "/Content/Sprite_ArrowUp");
		if (arrowDownTransform == null || arrowUpTransform == null)
		{
			Logger.ErrorFormat(UILog.HUD, "SwitchPlayerPortrait - arrows not found: {0} {1}; transformPath: {2}", arrowDownTransform, arrowUpTransform, assetsPath);
		}
		UITweener arrowDownTweener = arrowDownTransform.GetComponent<TweenPosition>();
		UITweener arrowUpTweener = arrowUpTransform.GetComponent<TweenPosition>();
		if (arrowDownTweener == null || arrowUpTweener == null)
		{
			Logger.ErrorFormat(UILog.HUD, "SwitchPlayerPortrait - tweeners not found: {0} {1}", arrowDownTweener, arrowUpTweener);
		}
		Logger.WarningFormat(UILog.HUD, "SwitchPlayerPortrait {0} <=> {1} - Step 1 starting", oldBotNumberStr, newBotNumberStr);
		UIPropertyStore.instance.SetValue(iSCPath + ".PortraitOverlays.InHangarActive", false);
		UIPropertyStore.instance.SetValue(iSCPath + ".crossInstanceOverlay.Active", false);
		UIPropertyStore.instance.SetValue(iSCPath + ".PortraitOverlays.DiffrentInstanceActive", false);
		UIPropertyStore.instance.SetValue(iSCPath + ".playerHealth.Active", false);
		UIPropertyStore.instance.SetValue(iSCPath + ".playerShield.Active", false);
		UIPropertyStore.instance.SetValue(iSCPath + ".PlayerHealthFrame.Active", false);
		UIPropertyStore.instance.SetValue(iSCPath + ".BotName", oldBotName);
		UIPropertyStore.instance.SetValue(iSCPath + ".playerportrait", oldBotNumberStr);
		arrowDownTransform.gameObject.SetActive(true);
		arrowDownTweener.ResetToBeginning();
		arrowDownTweener.PlayForward();
		yield return new WaitForSeconds(1f);
		arrowDownTransform.gameObject.SetActive(false);
		yield return null;
		Logger.WarningFormat(UILog.HUD, "SwitchPlayerPortrait {0} <=> {1} - Step 2 starting", oldBotNumberStr, newBotNumberStr);
		UIPropertyStore.instance.SetValue(iSCPath + ".BotName", newBotName);
		UIPropertyStore.instance.SetValue(iSCPath + ".playerportrait", newBotNumberStr);
		arrowUpTransform.gameObject.SetActive(true);
		arrowUpTweener.ResetToBeginning();
		arrowUpTweener.PlayForward();
		yield return new WaitForSeconds(1f);
		arrowUpTransform.gameObject.SetActive(false);
		UIPropertyStore.instance.SetValue(iSCPath + ".BotNameActive", false);
		UIPropertyStore.instance.SetValue(iSCPath + ".playerHealth.Active", true);
		UIPropertyStore.instance.SetValue(iSCPath + ".playerShield.Active", true);
		UIPropertyStore.instance.SetValue(iSCPath + ".PlayerHealthFrame.Active", true);
		playerPortraitSwitching[index - 1] = false;
		Logger.WarningFormat(UILog.HUD, "SwitchPlayerPortrait {0} <=> {1} ending", oldBotNumberStr, newBotNumberStr);
	}

	/// <summary>
	/// Records which bot a known-faction proxy is using, keyed by plain display name in the ally or
	/// enemy dictionary. The first sighting only stores the bot. A later sighting with a different
	/// bot id animates the portrait for an ally or queues the substitution panel for an enemy. It
	/// reads localNetworkUserClientState, which InternalStart sets.
	/// </summary>
	private void AddPlayerBot(GameObject user)
	{
		if (user == null)
		{
			return;
		}
		NetworkUserProxy componentInParents = GameObjectExtensions.GetComponentInParents<NetworkUserProxy>(user, true);
		PlayerControlProxy componentInChildren = user.GetComponentInChildren<PlayerControlProxy>();
		if (componentInChildren == null || componentInParents == null)
		{
			return;
		}
		NetworkUserProxyState component = componentInParents.GetComponent<NetworkUserProxyState>();
		if ((bool)component)
		{
			Faction faction = component.Character.faction;
			Dictionary<string, PlayerBotInfo> dictionary = null;
			if (faction != Faction.UNKNOWN)
			{
				// Any faction other than the local user's counts as an enemy.
				dictionary = ((faction != localNetworkUserClientState.Character.faction) ? m_playerEnemies : m_playerAllies);
				DisplayNameProviderClient component2 = componentInParents.GetComponent<DisplayNameProviderClient>();
				if (component2 != null && componentInChildren.GetBotData() != null)
				{
					string displayNamePlain = component2.displayName.DisplayNamePlain;
					string text = componentInChildren.GetBotData().BotUID.ToString();
					string text2 = TextManager.Text(componentInChildren.GetBotData().GetLocalisedNameTextID());
					Logger.InfoFormat(UILog.HUD, "Adding player bot {0} for {1}", text, displayNamePlain);
					if (dictionary.ContainsKey(displayNamePlain))
					{
						if (dictionary[displayNamePlain].ReplaceBot(text, text2))
						{
							if (dictionary == m_playerAllies)
							{
								SwitchPlayerPortrait(dictionary[displayNamePlain]);
								Logger.WarningFormat(UILog.HUD, "SwitchPlayerPortrait: Switching {0} <=> {1}", dictionary[displayNamePlain].oldBotId, dictionary[displayNamePlain].newBotId);
							}
							else
							{
								m_botSubstitutionQueue.Add(dictionary[displayNamePlain]);
								Logger.WarningFormat(UILog.HUD, "BotSubstitution: Added {0} <=> {1} to queue - queue size is now {2}", dictionary[displayNamePlain].oldBotId, dictionary[displayNamePlain].newBotId, m_botSubstitutionQueue.Count);
							}
						}
					}
					else
					{
						dictionary.Add(displayNamePlain, new PlayerBotInfo(displayNamePlain, text, text2));
					}
				}
			}
		}
	}

	/// <summary>
	/// Stops the named substitution coroutine, hides the panel and clears the showing flag; it does
	/// nothing when nothing is showing, so repeated calls from RefreshTeam are harmless.
	/// </summary>
	private void HideBotSubstitution()
	{
		if (showingBotSubstitution)
		{
			Logger.WarningFormat(UILog.HUD, "BotSubstitution: Hiding Bot Substitution");
			StopCoroutine("ShowBotSubstitution");
			if (botSubstitutionPanel != null)
			{
				Logger.WarningFormat(UILog.HUD, "hiding botSubstitutionPanel");
				botSubstitutionPanel.gameObject.SetActive(false);
			}
			showingBotSubstitution = false;
		}
	}

	/// <summary>
	/// Plays one enemy substitution: slide in with the old bot (0.5 s), down arrow (1 s), new bot
	/// with up arrow (1 s), slide out (0.5 s), then a 1 s pause. That is 4 s plus a few frames,
	/// inside the 5 s limit InternalUpdate allows. The showing flag stays true until the end, so
	/// the queue does not start the next entry early.
	/// </summary>
	private IEnumerator ShowBotSubstitution(PlayerBotInfo e)
	{
		Logger.WarningFormat(UILog.HUD, "Starting BotSubstitution: {0} <=> {1}", e.oldBotId, e.newBotId);
		// Set before any yield, so the next InternalUpdate pass sees the panel as busy at once.
		showingBotSubstitution = true;
		showingBotSubstitutionStartTime = Time.time;
		string property = "TeamView.BotSubstitution";
		string transformPath = "BotSubstitutionPanel/BotSubstitution";
		Transform arrowDownTransform = transform.Find(transformPath + "/Sprite_ArrowDown");
		Transform arrowUpTransform = transform.Find(transformPath + "/Sprite_ArrowUp");
		if (arrowDownTransform == null || arrowUpTransform == null)
		{
			Logger.ErrorFormat(UILog.HUD, "ShowBotSubstitution - arrows not found: {0} {1}; transformPath: {2}", arrowDownTransform, arrowUpTransform, transformPath);
		}
		TUUITweenPosition tweener = botSubstitutionPanel.GetComponent<TUUITweenPosition>();
		TUUITweenPosition arrowDownTweener = arrowDownTransform.GetComponent<TUUITweenPosition>();
		TUUITweenPosition arrowUpTweener = arrowUpTransform.GetComponent<TUUITweenPosition>();
		if (tweener == null || arrowDownTweener == null || arrowUpTweener == null)
		{
			Logger.ErrorFormat(UILog.HUD, "ShowBotSubstitution - tweeners not found: {0} {1} {2}", arrowDownTweener, arrowUpTweener, tweener);
		}
		Logger.WarningFormat(UILog.HUD, "BotSubstitution {0} <=> {1} - Step 1 starting", e.oldBotId, e.newBotId);
		UIPropertyStore.instance.SetValue(property + ".PlayerName", e.playerName);
		UIPropertyStore.instance.SetValue(property + ".Icon", e.oldBotId);
		UIPropertyStore.instance.SetValue(property + ".IconActive", true);
		UIPropertyStore.instance.SetValue(property + ".OldBotName", e.oldBotName);
		UIPropertyStore.instance.SetValue(property + ".OldBotNameActive", true);
		Logger.WarningFormat(UILog.HUD, "showing botSubstitutionPanel");
		botSubstitutionPanel.gameObject.SetActive(true);
		arrowDownTransform.gameObject.SetActive(false);
		arrowUpTransform.gameObject.SetActive(false);
		tweener.ResetToStart();
		tweener.PlayForward();
		AudioManager.PostEvent("GUI/Notification/SwapBotStart", Fabric.ActionType.PlaySound, null);
		yield return new WaitForSeconds(0.5f);
		Logger.WarningFormat(UILog.HUD, "BotSubstitution {0} <=> {1} - Step 2 starting", e.oldBotId, e.newBotId);
		arrowDownTransform.gameObject.SetActive(true);
		arrowDownTweener.ResetToStart();
		arrowDownTweener.PlayForward();
		yield return new WaitForSeconds(1f);
		arrowDownTransform.gameObject.SetActive(false);
		UIPropertyStore.instance.SetValue(property + ".OldBotNameActive", false);
		UIPropertyStore.instance.SetValue(property + ".IconActive", false);
		yield return null;
		Logger.WarningFormat(UILog.HUD, "BotSubstitution {0} <=> {1} - Step 3 starting", e.oldBotId, e.newBotId);
		UIPropertyStore.instance.SetValue(property + ".Icon", e.newBotId);
		UIPropertyStore.instance.SetValue(property + ".IconActive", true);
		UIPropertyStore.instance.SetValue(property + ".NewBotName", e.newBotName);
		UIPropertyStore.instance.SetValue(property + ".NewBotNameActive", true);
		arrowUpTransform.gameObject.SetActive(true);
		arrowUpTweener.ResetToStart();
		arrowUpTweener.PlayForward();
		yield return new WaitForSeconds(1f);
		arrowUpTransform.gameObject.SetActive(false);
		yield return null;
		Logger.WarningFormat(UILog.HUD, "BotSubstitution {0} <=> {1} - Step 4 starting", e.oldBotId, e.newBotId);
		tweener.PlayReverse();
		AudioManager.PostEvent("GUI/Notification/SwapBotEnd", Fabric.ActionType.PlaySound, null);
		yield return new WaitForSeconds(0.5f);
		UIPropertyStore.instance.SetValue(property + ".NewBotNameActive", false);
		Logger.WarningFormat(UILog.HUD, "hiding botSubstitutionPanel");
		botSubstitutionPanel.gameObject.SetActive(false);
		yield return new WaitForSeconds(1f);
		Logger.WarningFormat(UILog.HUD, "BotSubstitution {0} <=> {1} - Ending successfully", e.oldBotId, e.newBotId);
		showingBotSubstitution = false;
	}

	/// <summary>
	/// Writes the class icon, tooltip icon, localized title, bot name and description for the
	/// slot's bot. A class missing from m_classesNamesMapping falls back to the Soldier entry.
	/// playerclassactive is true whenever a user object exists, even when no bot data was found.
	/// </summary>
	private void SetPlayerClass(int member, GameObject user, bool isLocalPlayer)
	{
		if ((bool)user)
		{
			PlayerInterface componentInChildren = user.GetComponentInChildren<PlayerInterface>();
			if ((bool)componentInChildren)
			{
				BotData botData = componentInChildren.GetBotData();
				if ((bool)botData)
				{
					if (m_classesNamesMapping.ContainsKey((int)botData.m_class))
					{
						string value = m_classIconNamePrefix + m_classesNamesMapping[(int)botData.m_class];
						UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerclass", value);
						UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playertooltipclass", botData.m_BotClassIcon);
						UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerclasstitle", GetClassString(value));
						UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerBotName", TextManager.Text(botData._localisedNameTextID));
						UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerclassdescription", GetClassDescriptionString(value));
					}
					else
					{
						string text = m_classIconNamePrefix + m_classesNamesMapping[815529985];
						UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerclass", text);
						UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playertooltipclass", botData.m_BotClassIcon);
						UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerBotName", TextManager.Text(botData._localisedNameTextID));
						UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerclasstitle", GetClassString(text));
						UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerclassdescription", GetClassDescriptionString(text));
					}
				}
			}
			UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerclassactive", true);
		}
		else
		{
			UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".playerclassactive", false);
		}
	}

	/// <summary>
	/// Maps each of the twelve icon names SetPlayerClass can produce to a localized class title;
	/// any other string returns "???".
	/// </summary>
	private string GetClassString(string ISC_ClassName)
	{
		if (ISC_ClassName == "Grouping_Icon_Soldier")
		{
			return TextLookup.Localize("BotClassDefaultName");
		}
		if (ISC_ClassName == "Grouping_Icon_Controller")
		{
			return TextLookup.Localize("BotClassControllerName");
		}
		if (ISC_ClassName == "Grouping_Icon_Sentinel")
		{
			return TextLookup.Localize("BotClassBurstHealerName");
		}
		if (ISC_ClassName == "Grouping_Icon_Engineer")
		{
			return TextLookup.Localize("BotClassSupportName");
		}
		if (ISC_ClassName == "Grouping_Icon_Technician")
		{
			return TextLookup.Localize("BotClassSustainedHealerName");
		}
		if (ISC_ClassName == "Grouping_Icon_Auxiliary")
		{
			return TextLookup.Localize("BotClassHybridName");
		}
		if (ISC_ClassName == "Grouping_Icon_Assassin")
		{
			return TextLookup.Localize("BotClassBurstDPSName");
		}
		if (ISC_ClassName == "Grouping_Icon_Specialist")
		{
			return TextLookup.Localize("BotClassSustainedDPSName");
		}
		if (ISC_ClassName == "Grouping_Icon_Demolisher")
		{
			return TextLookup.Localize("BotClassGlassCannonDPSName");
		}
		if (ISC_ClassName == "Grouping_Icon_Guardian")
		{
			return TextLookup.Localize("BotClassHealerTankName");
		}
		if (ISC_ClassName == "Grouping_Icon_Vanguard")
		{
			return TextLookup.Localize("BotClassTankName");
		}
		if (ISC_ClassName == "Grouping_Icon_Medic")
		{
			return TextLookup.Localize("BotClassDedicatedHealerName");
		}
		return "???";
	}

	/// <summary>
	/// Mirrors GetClassString with the description keys, covering the same twelve names; any other
	/// string returns "???".
	/// </summary>
	private string GetClassDescriptionString(string ISC_ClassName)
	{
		if (ISC_ClassName == "Grouping_Icon_Soldier")
		{
			return TextLookup.Localize("BotClassDefaultDesc");
		}
		if (ISC_ClassName == "Grouping_Icon_Controller")
		{
			return TextLookup.Localize("BotClassControllerDesc");
		}
		if (ISC_ClassName == "Grouping_Icon_Sentinel")
		{
			return TextLookup.Localize("BotClassBurstHealerDesc");
		}
		if (ISC_ClassName == "Grouping_Icon_Engineer")
		{
			return TextLookup.Localize("BotClassSupportDesc");
		}
		if (ISC_ClassName == "Grouping_Icon_Technician")
		{
			return TextLookup.Localize("BotClassSustainedHealerDesc");
		}
		if (ISC_ClassName == "Grouping_Icon_Auxiliary")
		{
			return TextLookup.Localize("BotClassHybridDesc");
		}
		if (ISC_ClassName == "Grouping_Icon_Assassin")
		{
			return TextLookup.Localize("BotClassBurstDPSDesc");
		}
		if (ISC_ClassName == "Grouping_Icon_Specialist")
		{
			return TextLookup.Localize("BotClassSustainedDPSDesc");
		}
		if (ISC_ClassName == "Grouping_Icon_Demolisher")
		{
			return TextLookup.Localize("BotClassGlassCannonDPSDesc");
		}
		if (ISC_ClassName == "Grouping_Icon_Guardian")
		{
			return TextLookup.Localize("BotClassHealerTankDesc");
		}
		if (ISC_ClassName == "Grouping_Icon_Vanguard")
		{
			return TextLookup.Localize("BotClassTankDesc");
		}
		if (ISC_ClassName == "Grouping_Icon_Medic")
		{
			return TextLookup.Localize("BotClassDedicatedHealerDesc");
		}
		return "???";
	}

	/// <summary>
	/// Shows the critical-health overlay only for other players who are alive and at critical
	/// health. DeadActive is only cleared here; RefreshTeam shows death through playerdeadoverlay
	/// instead.
	/// </summary>
	private void SetPlayerPortraitOverlay(int member, GameObject user, bool isLocalPlayer)
	{
		if (user == null)
		{
			UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".PortraitOverlays.DeadActive", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".PortraitOverlays.CriticalHealthActive", false);
			return;
		}
		HealthComponent component = user.GetComponent<HealthComponent>();
		if ((bool)component)
		{
			if (component.IsCriticalHealth() && !isLocalPlayer && component.IsAlive)
			{
				UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".PortraitOverlays.CriticalHealthActive", true);
			}
			else
			{
				UIPropertyStore.instance.SetValue(m_propertyPrefix + member + ".PortraitOverlays.CriticalHealthActive", false);
			}
		}
	}

	/// <summary>
	/// Decides whether a member counts as a group mate, which sets the name colour and, when the
	/// ruleset hides the team view, whether the member is shown at all. A null user (a group member
	/// absent here) counts as grouped. As a side effect, the member's locator is left visible only
	/// for group mates.
	/// </summary>
	private bool GetPlayerGroup(GroupingUserClient group, GameObject user)
	{
		if (!user)
		{
			return true;
		}
		if ((bool)group && group.InGroup)
		{
			string displayNameNormalised = user.GetComponent<DisplayNameProviderClient>().displayName.DisplayNameNormalised;
			LocatorHUDComponent componentInChildren = user.GetComponentInChildren<LocatorHUDComponent>();
			if ((bool)componentInChildren)
			{
				componentInChildren.isVisible = true;
			}
			if (group.IsInGroupWith(displayNameNormalised))
			{
				return true;
			}
		}
		LocatorHUDComponent componentInChildren2 = user.GetComponentInChildren<LocatorHUDComponent>();
		if ((bool)componentInChildren2)
		{
			componentInChildren2.isVisible = false;
		}
		return false;
	}

	/// <summary>
	/// Linear search of the team list by plain display name; returns null when no entry matches.
	/// Every entry in m_playerTeamMates has a non-null NetUser, because AddNetWorkUserObjectToList
	/// rejects null ones.
	/// </summary>
	private GameObject ReturnNetUserFromName(string sName, List<TeamMemberInfo> playerTeamMates)
	{
		foreach (TeamMemberInfo playerTeamMate in playerTeamMates)
		{
			if (playerTeamMate.NetUser.GetComponent<DisplayNameProviderClient>().displayName.DisplayNamePlain == sName)
			{
				return playerTeamMate.NetUser;
			}
		}
		return null;
	}

	/// <summary>
	/// Builds the display order. The local user comes first. When the local user is in a group but
	/// not its leader, the first group member comes next. Then come present group members in group
	/// order, then the other team mates. Last come group members with no object here, built from
	/// group info. While grouped, team mates without a Player-tagged child are dropped. Example:
	/// not leader, group [L, A, B] where only A is present, plus team mate T, gives [local, L, A,
	/// T, B].
	/// </summary>
	private List<TeamMemberInfo> GetSortedTeamList(List<TeamMemberInfo> playerTeamMates)
	{
		List<TeamMemberInfo> list = playerTeamMates.ToList();
		List<TeamMemberInfo> list2 = new List<TeamMemberInfo>();
		list2.Add(m_LocalInfo);
		list.Remove(m_LocalInfo);
		if ((bool)groupingUser && groupingUser.InGroup)
		{
			if (!groupingUser.IsLeader)
			{
				if (groupingUser.Members.First().Value != null)
				{
					// Group member values are player objects, and their parent is the network user
					// object that the rest of the view uses.
					list2.Add(new TeamMemberInfo(groupingUser.Members.First().Value.transform.parent.gameObject, groupingUser.Members.First().Key.displayName, groupingUser.Members.First().Key.botId.ToString(), groupingUser.Members.First().Key.gameMode));
				}
				foreach (TeamMemberInfo item in list.ToList())
				{
					string displayNamePlain = item.NetUser.GetComponent<DisplayNameProviderClient>().displayName.DisplayNamePlain;
					if (displayNamePlain == groupingUser.Members.First().Key.displayName)
					{
						list.Remove(item);
						break;
					}
				}
			}
			foreach (KeyValuePair<GroupMemberInfo, GameObject> member in groupingUser.Members)
			{
				foreach (TeamMemberInfo item2 in list.ToList())
				{
					GameObject gameObject = GameObjectExtensions.FindChildGameObjectByTag(item2.NetUser, "Player", true);
					// A team mate is matched to a group member by comparing its Player-tagged
					// child with the group member's object.
					if (gameObject == member.Value && member.Value != null)
					{
						list2.Add(item2);
						list.Remove(item2);
					}
					else if (!gameObject)
					{
						list.Remove(item2);
					}
				}
			}
		}
		foreach (TeamMemberInfo item3 in list.ToList())
		{
			list2.Add(item3);
			list.Remove(item3);
		}
		// Second grouped pass: adds group members whose object is null, first the first member and
		// then the rest. Each is given its team mate object when a name match exists, and
		// otherwise a null NetUser, which RefreshTeam shows as being in another instance.
		if ((bool)groupingUser && groupingUser.InGroup)
		{
			if (!groupingUser.IsLeader)
			{
				if (groupingUser.Members.First().Value == null)
				{
					GameObject gameObject2 = ReturnNetUserFromName(groupingUser.Members.First().Key.displayName, playerTeamMates);
					if (gameObject2 != null)
					{
						list2.Add(new TeamMemberInfo(gameObject2, groupingUser.Members.First().Key.displayName, groupingUser.Members.First().Key.botId.ToString(), groupingUser.Members.First().Key.gameMode));
					}
					else
					{
						list2.Add(new TeamMemberInfo(null, groupingUser.Members.First().Key.displayName, groupingUser.Members.First().Key.botId.ToString(), groupingUser.Members.First().Key.gameMode));
					}
				}
				foreach (TeamMemberInfo item4 in list.ToList())
				{
					string displayNamePlain2 = item4.NetUser.GetComponent<DisplayNameProviderClient>().displayName.DisplayNamePlain;
					if (displayNamePlain2 == groupingUser.Members.First().Key.displayName)
					{
						list.Remove(item4);
						break;
					}
				}
			}
			foreach (KeyValuePair<GroupMemberInfo, GameObject> member2 in groupingUser.Members)
			{
				if (member2.Value != null)
				{
					continue;
				}
				if (member2.Key.displayName != groupingUser.Members.First().Key.displayName)
				{
					GameObject gameObject3 = ReturnNetUserFromName(member2.Key.displayName, playerTeamMates);
					if (gameObject3 != null)
					{
						list2.Add(new TeamMemberInfo(gameObject3, member2.Key.displayName, member2.Key.botId.ToString(), member2.Key.gameMode));
						foreach (TeamMemberInfo item5 in list.ToList())
						{
							string displayNamePlain3 = item5.NetUser.GetComponent<DisplayNameProviderClient>().displayName.DisplayNamePlain;
							if (displayNamePlain3 == member2.Key.displayName)
							{
								list.Remove(item5);
								break;
							}
						}
					}
					else
					{
						list2.Add(new TeamMemberInfo(null, member2.Key.displayName, member2.Key.botId.ToString(), member2.Key.gameMode));
					}
				}
			}
		}
		return list2;
	}

	/// <summary>
	/// Fills slots in sorted order and then clears or animates out the unused ones. It does nothing
	/// until the game mode manager is initialised and the local player object exists. Entries past
	/// slot 4 are ignored. A slot in the middle of a portrait switch still uses up its number. When
	/// the ruleset hides the team view, non-group members are skipped without using a slot.
	/// </summary>
	private void RefreshTeam()
	{
		if (!GameModeManager.IsInitialised)
		{
			return;
		}
		int num = 1;
		if (!localPlayer)
		{
			localPlayer = PlayerControlClient.localPlayer;
			if ((bool)localPlayer)
			{
				currentBotData = localPlayer.GetComponent<PlayerInterface>().GetBotData();
			}
		}
		if (!localPlayer)
		{
			return;
		}
		bool flag = GameModeManager.Get().GameModeRuleset.showTeamView;
		List<TeamMemberInfo> sortedTeamList = GetSortedTeamList(m_playerTeamMates);
		foreach (TeamMemberInfo item in sortedTeamList)
		{
			// TeamViewPlayJoiningAnimation has four entries, so this limits the view to slots 1 to
			// 4.
			if (item == null || num > TeamViewPlayJoiningAnimation.Length)
			{
				continue;
			}
			if (num <= 4 && playerPortraitSwitching[num - 1])
			{
				num++;
				continue;
			}
			bool playerGroup = GetPlayerGroup(groupingUser, item.NetUser);
			if (!flag && !playerGroup)
			{
				continue;
			}
			bool flag2 = item.NetUser == localUser;
			bool flag3 = false;
			HealthComponent userHealth = null;
			if ((bool)item.NetUser)
			{
				userHealth = item.NetUser.GetComponentInChildren<HealthComponent>();
			}
			float num2 = UpdateHealth(num, userHealth);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playeractive", true);
			// BotName is written later in this loop by SetPlayerPortrait, so when it is still
			// empty for the slot, the join animation waits for a later pass.
			if (TeamViewPlayJoiningAnimation[num - 1] && UIPropertyStore.instance.GetValue<string>(m_propertyPrefix + num + ".BotName") != string.Empty)
			{
				PlayerJoinAnimation(num);
			}
			string text = string.Empty;
			if ((bool)item.NetUser)
			{
				text = item.NetUser.GetComponent<DisplayNameProviderClient>().displayName.DisplayNamePlain;
				// The first group member is treated as leader, matching the member
				// GetSortedTeamList places right after the local user.
				if ((bool)groupingUser && groupingUser.InGroup && text == groupingUser.Members.First().Key.displayName)
				{
					flag3 = true;
				}
				string text2 = null;
				string propertyPath = null;
				// Dead takes priority over leader. Health 0 gives the dead icon on the red frame;
				// a living leader gets the leader icon on the normal frame, and anyone else has no
				// status icon.
				if (num2 <= 0f)
				{
					text2 = "Grouping_Icon_Dead";
					propertyPath = statusBGRed;
				}
				else if (flag3)
				{
					text2 = "Grouping_Icon_Leader";
					propertyPath = statusBGNormal;
				}
				if (text2 != null)
				{
					UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerstatustype", text2);
					UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerstatusframe", propertyPath);
					UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerstatusactive", true);
				}
				else
				{
					UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerstatustype", string.Empty);
					UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerstatusframe", statusBGNormal);
					UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerstatusactive", false);
				}
				UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".crossInstanceOverlay.Active", false);
				UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".PortraitOverlays.DiffrentInstanceActive", false);
				if (m_GameModeManager == null)
				{
					m_GameModeManager = GameModeManagerClient.Get();
				}
				GameModePlayerStatus.PlayerStatus playerStatus = m_GameModeManager.PlayerStatus.GetPlayerStatus(item.NetUser);
				if (playerStatus != null)
				{
					// Any of the three hangar states hides an open substitution panel and shows
					// the in-hangar overlay instead of the dead overlay.
					if (playerStatus.InHangarFromPlaying() || playerStatus.InHangarFromReady() || playerStatus.InHangarFromWaiting())
					{
						HideBotSubstitution();
						UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".PortraitOverlays.InHangarActive", true);
						UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerdeadoverlay", false);
					}
					else
					{
						UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".PortraitOverlays.InHangarActive", false);
						UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".crossInstanceOverlay.Active", false);
						UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerdeadoverlay", num2 <= 0f);
					}
				}
				else
				{
					UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".PortraitOverlays.InHangarActive", false);
					UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".crossInstanceOverlay.Active", false);
					UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".PortraitOverlays.DiffrentInstanceActive", false);
				}
			}
			else
			{
				// A member with no object in this instance gets the different-instance overlay.
				UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".PortraitOverlays.DiffrentInstanceActive", true);
				UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".PortraitOverlays.InHangarActive", false);
			}
			SetPlayerName(num, item.NetUser, item.displayname);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playernamecolor", playerGroup ? groupColor : teamColor);
			// Reads back the hangar flag written above in this same pass, so a hangar portrait is
			// not replaced.
			if (!UIPropertyStore.instance.GetValue<bool>(m_propertyPrefix + num + ".PortraitOverlays.InHangarActive"))
			{
				SetPlayerPortrait(num, item.NetUser, item.displayname, item.botId);
			}
			SetPlayerPortraitOverlay(num, item.NetUser, flag2);
			SetPlayerClass(num, item.NetUser, isLocalPlayer: false);
			UpdateBuffs(num, item.NetUser, isLocalPlayer: false);
			UpdateDistance(num, item.NetUser, isLocalPlayer: false);
			num++;
		}
		// Continues from the first unused slot up to 4. A slot that has played its join animation
		// starts the leave animation once and is cleared on a later pass; any other slot is reset
		// field by field and its content and portrait objects are hidden.
		for (; num < 5; num++)
		{
			if (isChallengeMode)
			{
				UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playeractive", false);
			}
			else
			{
				// Outside challenge mode, empty frames stay active whenever the ruleset shows the
				// team view.
				UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playeractive", flag);
			}
			if (TeamViewPlayLeavingAnimation[num - 1])
			{
				StartCoroutine(PlayerLeaveAnimation(num));
				continue;
			}
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playername", string.Empty);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playernamecolor", defaultColor);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerportrait", string.Empty);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".BotName", string.Empty);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerhealth", 0f);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playershield", 0f);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerstatustype", string.Empty);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerstatusactive", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playershowkick", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playershowdisband", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playershowleave", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".crossInstanceOverlay.Active", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".PortraitOverlays.DiffrentInstanceActive", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".PortraitOverlays.InHangarActive", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerHealth.Active", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerShield.Active", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".PlayerHealthFrame.Active", false);
			UIPropertyStore.instance.SetValue(m_propertyPrefix + num + ".playerclassactive", false);
			transform.Find("Assets/TeamView" + num + TeamViewContentPath).gameObject.SetActive(false);
			transform.Find("Assets/TeamView" + num + TeamViewPortraitPath).gameObject.SetActive(false);
			TurnOffBuffs(num, 1);
		}
	}

	/// <summary>
	/// True when the object is already in m_playerTeamMates; it compares by object reference.
	/// </summary>
	private bool ProxyAlreadyAdded(GameObject user)
	{
		foreach (TeamMemberInfo playerTeamMate in m_playerTeamMates)
		{
			if (playerTeamMate.NetUser == user)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when the object is already waiting for its faction, which stops duplicate waiting
	/// entries.
	/// </summary>
	private bool WaitingForFactionAlreadyAdded(GameObject user)
	{
		foreach (TeamMemberInfo item in m_playersWaitingForFaction)
		{
			if (item.NetUser == user)
			{
				Logger.WarningFormat(UILog.HUD, "TV - User {0} already added to m_playersWaitingForFaction", item.displayname);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Routes a network user by faction. UNKNOWN goes to the waiting list once, another faction is
	/// removed from the waiting list and not added, and the local faction is added to
	/// m_playerTeamMates once. Only objects with NetworkUserProxyState reach AddPlayerBot, so enemy
	/// bots are recorded there too. Objects without it must carry NetworkUserClientState.
	/// </summary>
	private void AddNetWorkUserObjectToList(TeamMemberInfo user)
	{
		if (user.NetUser == null)
		{
			return;
		}
		NetworkUserProxyState component = user.NetUser.GetComponent<NetworkUserProxyState>();
		if ((bool)component)
		{
			if (component.Character.faction == Faction.UNKNOWN)
			{
				if (WaitingForFactionAlreadyAdded(user.NetUser))
				{
					return;
				}
				m_playersWaitingForFaction.Add(user);
				Logger.WarningFormat(UILog.HUD, "TV - Adding {0}({1}) to m_playersWaitingForFaction (1)", user.displayname, component.Character.faction);
				return;
			}
			AddPlayerBot(user.NetUser);
			if (localNetworkUserClientState.Character.faction != component.Character.faction)
			{
				m_playersWaitingForFaction.Remove(user);
				Logger.WarningFormat(UILog.HUD, "TV - Removing {0}({1}) from m_playersWaitingForFaction (1)", user.displayname, localNetworkUserClientState.Character.faction);
				return;
			}
		}
		else
		{
			NetworkUserClientState component2 = user.NetUser.GetComponent<NetworkUserClientState>();
			if (component2.Character.faction == Faction.UNKNOWN)
			{
				if (WaitingForFactionAlreadyAdded(user.NetUser))
				{
					return;
				}
				m_playersWaitingForFaction.Add(user);
				Logger.WarningFormat(UILog.HUD, "TV - Adding {0}({1}) to m_playersWaitingForFaction (2)", user.displayname, component2.Character.faction);
				return;
			}
			if (localNetworkUserClientState.Character.faction != component2.Character.faction)
			{
				m_playersWaitingForFaction.Remove(user);
				Logger.WarningFormat(UILog.HUD, "TV - Removing {0}({1}) from m_playersWaitingForFaction (2)", user.displayname, localNetworkUserClientState.Character.faction);
				return;
			}
		}
		if (!ProxyAlreadyAdded(user.NetUser))
		{
			m_playerTeamMates.Add(user);
		}
	}

	/// <summary>
	/// Wraps a newly instantiated proxy with no name or bot info, so all its details come from its
	/// components.
	/// </summary>
	private void OnProxyAdded(UIProxyInstantiatedEvent e)
	{
		AddNetWorkUserObjectToList(new TeamMemberInfo(e.proxyObject, null, null, null));
	}

	/// <summary>
	/// Removes the leaving proxy from the team list and drops its enemy entry by plain name. Ally
	/// entries are kept, so an ally who returns with a different bot triggers a portrait switch.
	/// </summary>
	private void OnProxyLeave(UIProxyLeaveEvent e)
	{
		TeamMemberInfo teamMemberInfo = null;
		foreach (TeamMemberInfo playerTeamMate in m_playerTeamMates)
		{
			if (playerTeamMate.NetUser == e.proxyObject)
			{
				teamMemberInfo = playerTeamMate;
				break;
			}
		}
		if (teamMemberInfo == null)
		{
			return;
		}
		m_playerTeamMates.Remove(teamMemberInfo);
		string displayNamePlain = e.proxyObject.GetComponent<DisplayNameProviderClient>().displayName.DisplayNamePlain;
		if (m_playerEnemies.ContainsKey(displayNamePlain))
		{
			m_playerEnemies.Remove(displayNamePlain);
		}
	}

	/// <summary>
	/// Checks the proxy's bot again on each spawn; this is how a bot change after respawn reaches
	/// AddPlayerBot.
	/// </summary>
	private void OnProxySpawned(UIProxySpawnedEvent e)
	{
		AddPlayerBot(e.proxyObject);
	}

	/// <summary>
	/// Starts the slot's background widen and "searching" text tweens, and switches the slot from
	/// join-pending to leave-pending so the join plays once per occupancy.
	/// </summary>
	public void PlayerJoinAnimation(int index)
	{
		TweenWidth component = transform.Find("Assets/TeamView" + index + TeamViewBackgroundPath).GetComponent<TweenWidth>();
		TweenAlpha component2 = transform.Find("Assets/TeamView" + index + TeamViewSearchingForPlayerPath).GetComponent<TweenAlpha>();
		component.gameObject.SetActive(true);
		component2.gameObject.SetActive(true);
		component.PlayForward();
		component2.PlayForward();
		TeamViewPlayJoiningAnimation[index - 1] = false;
		TeamViewPlayLeavingAnimation[index - 1] = true;
	}

	/// <summary>
	/// Reads UITweener.current, so it only works when called from a tween callback, where NGUI sets
	/// that field. It fades in the sibling named Portrait.
	/// </summary>
	public void PortraitJoinTween()
	{
		TweenAlpha component = UITweener.current.transform.parent.Find("Portrait").GetComponent<TweenAlpha>();
		component.gameObject.SetActive(true);
		component.PlayForward();
	}

	/// <summary>
	/// Like PortraitJoinTween, but fades in the sibling named Content.
	/// </summary>
	public void ContentJoinTween()
	{
		TweenAlpha component = UITweener.current.transform.parent.Find("Content").GetComponent<TweenAlpha>();
		component.gameObject.SetActive(true);
		component.PlayForward();
	}

	/// <summary>
	/// Fades out content and portrait, clears the bot name and backgrounds after 0.7 s, shrinks the
	/// background, and after a further 0.75 s reverses the searching text, about 1.45 s in total.
	/// Outside PvP the tweens are reset to their start first.
	/// </summary>
	public IEnumerator PlayerLeaveAnimation(int index)
	{
		TweenAlpha tweenContent = transform.Find("Assets/TeamView" + index + TeamViewContentPath).GetComponent<TweenAlpha>();
		TweenAlpha tweenPortrait = transform.Find("Assets/TeamView" + index + TeamViewPortraitPath).GetComponent<TweenAlpha>();
		TweenWidth tweenWidth = transform.Find("Assets/TeamView" + index + TeamViewBackgroundPath).GetComponent<TweenWidth>();
		TweenAlpha searchingForPlayerText = transform.Find("Assets/TeamView" + index + TeamViewSearchingForPlayerPath).GetComponent<TweenAlpha>();
		if (!MatchmakingTypeUtils.IsPvP(GameModeManager.Get().GameModeRuleset.matchmakingType))
		{
			tweenContent.ResetToBeginning();
			tweenPortrait.ResetToBeginning();
			tweenWidth.ResetToBeginning();
			searchingForPlayerText.ResetToBeginning();
		}
		// Cleared before any yield so the next RefreshTeam pass does not start this coroutine
		// again for the same slot.
		TeamViewPlayLeavingAnimation[index - 1] = false;
		tweenContent.PlayReverse();
		tweenPortrait.PlayReverse();
		yield return new WaitForSeconds(0.7f);
		UIPropertyStore.instance.SetValue(m_propertyPrefix + index + ".BotName", string.Empty);
		UIPropertyStore.instance.SetValue(m_propertyPrefix + index + ".PortraitBG.Active", false);
		UIPropertyStore.instance.SetValue(m_propertyPrefix + index + ".ContentBG.Active", false);
		tweenWidth.PlayReverse();
		yield return new WaitForSeconds(0.75f);
		searchingForPlayerText.PlayReverse();
		// Set only at the end, so a player filling the slot during the fade does not start the
		// join animation until the leave has finished.
		TeamViewPlayJoiningAnimation[index - 1] = true;
	}
}
