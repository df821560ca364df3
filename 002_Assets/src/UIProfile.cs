/*
 * Fills a profile screen's data-bound properties with the local commander's match, map, bot, skill
 * and award stats, read from the NetworkUserClientState on netUser. Award tabs each name an enum
 * type whose values become the item list; UpdateItems builds that list into indexed "MedalItem{j}"
 * properties and selects the first entry. Selecting an entry shows its earned counts, sends a
 * mark-as-viewed RPC to the server and recomputes the "has new" flags for the tabs and the hangar.
 * mItems, m_currentTabCategory and m_selectedItemIndex are the state shared by these steps, so
 * UpdateItems must run before an item index can be selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Jboy;
using Logging;
using WelreLia;
using UnityEngine;

public class UIProfile : TUUIBaseScene
{
	public UIAtlas awardsAtlasReference;

	/// <summary>
	/// One entry per award tab; OnTabClicked finds the clicked tab by comparing its button with
	/// each entry's tabButton.
	/// </summary>
	[SerializeField]
	private TabCategory[] m_tabCategories;

	private TabCategory m_currentTabCategory;

	[SerializeField]
	private GameObject m_initialTabButton;

	/// <summary>
	/// Index into mItems of the selected entry; -1 means none is selected.
	/// </summary>
	private int m_selectedItemIndex = -1;

	/// <summary>
	/// Entries of the current tab in display order; position j matches the "MedalItem{j}" property
	/// prefix.
	/// </summary>
	private List<HangarItemData> mItems = new List<HangarItemData>();

	public enum AwardType
	{
		None,
		Medals,
		Achievements,
		ChampagneMoments,
		BotChallenges
	}

	/// <summary>
	/// Binds a tab button to the enum whose values list its awards (uidCategory) and to the award
	/// kind that picks the earned list used for counts and new flags.
	/// </summary>
	[Serializable]
	private class TabCategory
	{
		public GameObject tabButton;

		public string uidCategory;

		public AwardType type;
	}

	/// <summary>
	/// InitStats runs first, then the tab flags are set. Selecting index 0 only shows an item if
	/// mItems has already been filled; otherwise it sets SelectedItem.Valid to false.
	/// </summary>
	protected override void InternalStart()
	{
		UITutorialInfoPopup.SetCurrentHangarTutorial(HangarTutorialType.Awards);
		InitStats();
		SetAwardTabsNewStatus();
		UpdateSelectedItemIndex(0);
	}

	/// <summary>
	/// Sets one "has new" flag per award list, true when any award other than the one with UID a is
	/// still newly earned. The default -1 excludes nothing; UpdateSelectedItem passes the viewed
	/// UID so that award no longer counts toward its tab's flag. A null list leaves its flag as it
	/// was.
	/// </summary>
	private void SetAwardTabsNewStatus(int a = -1)
	{
		int ignoreUID = a;
		NetworkUserClientState component = netUser.GetComponent<NetworkUserClientState>();
		if (component.Character.commanderStats.m_MedalsEarned != null)
		{
			IEnumerable<AwardsEarned> arg = component.Character.commanderStats.m_MedalsEarned.Where((AwardsEarned e) => e.m_AwardlID != ignoreUID);
			if (arg.Any((AwardsEarned g) => g.m_newlyEarnedCount > 0))
			{
				SetProperty("MedalsHasNew", true, false);
			}
			else
			{
				SetProperty("MedalsHasNew", false, false);
			}
		}
		if (component.Character.commanderStats.m_ChampagneMomentsEarned != null)
		{
			IEnumerable<AwardsEarned> arg2 = component.Character.commanderStats.m_ChampagneMomentsEarned.Where((AwardsEarned e) => e.m_AwardlID != ignoreUID);
			if (arg2.Any((AwardsEarned h) => h.m_newlyEarnedCount > 0))
			{
				SetProperty("ChampagneHasNew", true, false);
			}
			else
			{
				SetProperty("ChampagneHasNew", false, false);
			}
		}
		if (component.Character.commanderStats.m_Achievements != null)
		{
			IEnumerable<AchievementStats> arg3 = component.Character.commanderStats.m_Achievements.Where((AchievementStats e) => e.m_Uid != ignoreUID);
			if (arg3.Any((AchievementStats i) => i.isNewlyAcquired))
			{
				SetProperty("AchievementHasNew", true, false);
			}
			else
			{
				SetProperty("AchievementHasNew", false, false);
			}
		}
	}

	/// <summary>
	/// Rebuilds the current tab, if one was chosen, and then refreshes the augment data.
	/// </summary>
	private void OnInventoryChanged()
	{
		if (m_currentTabCategory != null)
		{
			UpdateItems(m_currentTabCategory);
		}
		InitAugments();
	}

	private void OnInventoryItemClicked(GameObject a)
	{
		Logging.Logger.Info(UILog.UI_SCENES, "OnInventoryItemClicked " + a.name);
		// Clears the highlight on the previous entry first; with no selection this writes to
		// "MedalItem-1".
		SetProperty("MedalItem" + m_selectedItemIndex + ".IsSelected", false, false);
		// The index is the first run of digits in the clicked object's name, e.g. "MedalItem3"
		// gives 3. A name with no digits gives an empty match, which int.Parse rejects with an
		// exception.
		string value = Regex.Match(a.name, "\\d+").Value;
		m_selectedItemIndex = int.Parse(value);
		UpdateSelectedItemIndex(m_selectedItemIndex);
	}

	private void UpdateSelectedItemIndex(int a)
	{
		// Out-of-range indexes, including -1 and any index on an empty list, only mark the
		// selection as invalid.
		if (mItems.Count > a && a >= 0)
		{
			UpdateSelectedItem(mItems[a]);
			SetProperty<bool>("SelectedItem.Valid", true, false);
			CheckAndSetHasNew(a);
			// Clears the entry's new badge and highlights it; the earned data itself is changed
			// only through the server RPC in UpdateSelectedItem.
			SetProperty<bool>("MedalItem" + a + ".IsNew", false, false);
			SetProperty<bool>("MedalItem" + a + ".IsSelected", true, false);
		}
		else
		{
			SetProperty<bool>("SelectedItem.Valid", false, false);
		}
	}

	/// <summary>
	/// Computes Hangar.ProfileHasNew: true if any award in the three lists, other than the entry at
	/// index a, is still new, or else if any booster is newly acquired. An empty list after the
	/// exclusion counts as nothing new, and once a list sets the flag the later lists are skipped.
	/// </summary>
	private void CheckAndSetHasNew(int a)
	{
		NetworkUserClientState component = netUser.GetComponent<NetworkUserClientState>();
		bool flag = false;
		HangarItemData excludeItem = mItems[a];
		if (component.Character.commanderStats.m_MedalsEarned != null)
		{
			List<AwardsEarned> list = component.Character.commanderStats.m_MedalsEarned.Where((AwardsEarned e) => e.m_AwardlID != excludeItem.uid).ToList<AwardsEarned>();

			if (list.Count == 0)
			{
				flag = false;
			}
			else if (list.Any((AwardsEarned h) => h.m_newlyEarnedCount > 0) && !flag)
			{
				flag = true;
			}
		}
		if (component.Character.commanderStats.m_ChampagneMomentsEarned != null && !flag)
		{
			List<AwardsEarned> list2 = component.Character.commanderStats.m_ChampagneMomentsEarned.Where((AwardsEarned e) => e.m_AwardlID != excludeItem.uid).ToList<AwardsEarned>();
			if (list2.Count == 0)
			{
				flag = false;
			}
			else if (list2.Any((AwardsEarned i) => i.m_newlyEarnedCount > 0) && !flag)
			{
				flag = true;
			}
		}
		if (component.Character.commanderStats.m_Achievements != null && !flag)
		{
			List<AchievementStats> list3 = component.Character.commanderStats.m_Achievements.Where((AchievementStats e) => e.m_Uid != excludeItem.uid).ToList<AchievementStats>();
			if (list3.Count == 0)
			{
				flag = false;
			}
			else if (list3.Any((AchievementStats j) => j.isNewlyAcquired) && !flag)
			{
				flag = true;
			}
		}
		if (!flag)
		{
			flag = HasNewAugment();
		}
		// HasNewAugments is set from its own HasNewAugment call, apart from the award result.
		SetProperty("HasNewAugments", HasNewAugment(), false);
		TUUIDataStore.instance.SetValue("Hangar.ProfileHasNew", flag);
	}

	/// <summary>
	/// True if the player's booster inventory has a newly acquired item; a null collection counts
	/// as none.
	/// </summary>
	public static bool HasNewAugment()
	{
		ReadOnlyCollection<InventoryItem> val = PlayerInventory.Boosters();
		if (val != null)
		{
			return val.Any((InventoryItem a) => a.isNewlyAcquired);
		}
		return false;
	}

	private void UpdateSelectedItem(HangarItemData a)
	{
		HangarItemData item = a;
		NetworkUserClientState component = netUser.GetComponent<NetworkUserClientState>();
		// Defaults shown when the item is in neither earned list.
		string text = "+0";
		string value = "0";
		string value2 = "0";
		if (component.Character.commanderStats.m_MedalsEarned != null)
		{
			AwardsEarned val = component.Character.commanderStats.m_MedalsEarned.FirstOrDefault((AwardsEarned e) => e.m_AwardlID == item.uid);
			if (val != null)
			{
				// Example: earned count 5 with 2 newly earned shows "+2", previously "3" and total
				// "5". If the UID is in both lists, the champagne entry below overwrites the medal
				// values.
				text = "+" + val.m_newlyEarnedCount;
				value = (val.m_EarnedCount - val.m_newlyEarnedCount).ToString();
				value2 = val.m_EarnedCount.ToString();
			}
		}
		if (component.Character.commanderStats.m_ChampagneMomentsEarned != null)
		{
			AwardsEarned val2 = component.Character.commanderStats.m_ChampagneMomentsEarned.FirstOrDefault((AwardsEarned e) => e.m_AwardlID == item.uid);
			if (val2 != null)
			{
				text = "+" + val2.m_newlyEarnedCount;
				value = (val2.m_EarnedCount - val2.m_newlyEarnedCount).ToString();
				value2 = val2.m_EarnedCount.ToString();
			}
		}
		SetProperty<string>("SelectedItem.NewlyEarnedAmount", text, false);
		SetProperty<string>("SelectedItem.PreviouslyEarnedAmount", value, false);
		SetProperty<string>("SelectedItem.TotalEarned", value2, false);
		SetProperty<int>("SelectedItem.UID", item.uid, false);
		SetProperty<string>("SelectedItem.Icon", string.IsNullOrEmpty(item.icon) ? string.Empty : item.icon, false);
		SetProperty<string>("SelectedItem.Name", item.name, false);
		SetProperty<string>("SelectedItem.Description", item.description, false);
		// A negative rmtc means no price: blank price text and not purchasable.
		SetProperty<string>("SelectedItem.Price", (item.rmtc >= 0) ? item.rmtc.ToString() : string.Empty, false);
		SetProperty<bool>("SelectedItem.Purchasable", item.rmtc >= 0, false);
		SetProperty<bool>("SelectedItem.Usable", false, false);
		SetProperty<string>("SelectedItem.Count", (item.quantity > 0) ? item.quantity.ToString() : string.Empty, false);
		SetProperty<string>("SelectedItem.Quantity", "+" + item.batchQuantity, false);
		// Tells the server the item was viewed, picking the RPC by the current tab's kind; other
		// kinds send nothing.
		if (m_currentTabCategory.type == AwardType.Medals)
		{
			NetworkViewExtensions.VRPC(netUser.networkView, "MarkMedalAsViewed", 0, uLink.RPCMode.Server, item.uid);
		}
		else if (m_currentTabCategory.type == AwardType.ChampagneMoments)
		{
			NetworkViewExtensions.VRPC(netUser.networkView, "MarkChampagneAsViewed", 0, uLink.RPCMode.Server, item.uid);
		}
		else if (m_currentTabCategory.type == AwardType.Achievements)
		{
			NetworkViewExtensions.VRPC(netUser.networkView, "MarkAchievementAsViewed", 0, uLink.RPCMode.Server, item.uid);
		}
		// Recomputes the tab flags without this item, which has just been marked as viewed.
		SetAwardTabsNewStatus(item.uid);
	}

	public void OnTabClicked()
	{
		UIToggle val = UIToggle.current;
		// Toggles fire when switched off as well, so only the toggle being turned on rebuilds the
		// list.
		if (val.value)
		{
			for (int i = 0; i < m_tabCategories.Length; i++)
			{
				if (m_tabCategories[i].tabButton == val.gameObject)
				{
					UpdateItems(m_tabCategories[i]);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds mItems from every value of the tab's enum, writes one set of "MedalItem{j}"
	/// properties per entry and then selects index 0, which sends a viewed RPC for that item.
	/// Values without an item or item data in GameItemDatabase are skipped.
	/// </summary>
	private void UpdateItems(TabCategory a)
	{
		m_currentTabCategory = a;
		// Same currency icon name for every entry.
		string text = "Icon_Relic";
		mItems.Clear();
		m_selectedItemIndex = -1;
		NetworkUserClientState component = netUser.GetComponent<NetworkUserClientState>();
		// uidCategory must be the name of an enum in the WelreLia namespace. Any other name gives a
		// null type, and the tab then shows no items.
		Type type = Type.GetType("WelreLia." + a.uidCategory);
		if (type != null)
		{
			Array values = Enum.GetValues(type);
			foreach (int item in values)
			{
				IGameItem item2 = GameItemDatabase.GetItem(item);
				GameItemDatabase.ItemData itemData = GameItemDatabase.GetItemData(item2);
				AwardData item3 = GameItemDatabase.GetItem<AwardData>(item);
				if (item2 != null && itemData != null)
				{
					HangarItemData entry = new HangarItemData();
					entry.uid = item2.GetItemUID();
					// Owned count is only read while netUser is set; otherwise it is 0.
					entry.quantity = ((netUser != null) ? PlayerInventory.ItemCount(entry.uid) : 0);
					entry.name = GetAwardName(item3);
					entry.description = GetAwardDescription(item3);
					entry.icon = itemData.icon;
					entry.batchQuantity = 1;
					// rmtc is fixed at -1 here, so every entry is shown as not purchasable.
					entry.rmtc = -1;
					mItems.Add(entry);
				}
			}
		}
		SetProperty<int>("ItemsCount", mItems.Count, false);
		for (int j = 0; j < mItems.Count; j++)
		{
			float value = 1f;
			HangarItemData newItem = mItems[j];
			string awardCountString = GetAwardCountString(m_currentTabCategory.type, newItem.uid);
			string achievementTypeText = GetAchievementTypeText(newItem.uid);

			// Entries with none earned or 0% progress are drawn at half alpha.
			if (awardCountString == "0" || awardCountString == "0%")
			{
				value = 0.5f;
			}
			SetProperty<string>("MedalItem" + j + ".Icon", newItem.icon, false);
			SetProperty<string>("MedalItem" + j + ".Name", newItem.name, false);
			SetProperty<string>("MedalItem" + j + ".Description", newItem.description, false);
			SetProperty<string>("MedalItem" + j + ".AchievementText", achievementTypeText, false);
			SetProperty<string>("MedalItem" + j + ".Price", newItem.rmtc.ToString(), false);
			SetProperty<bool>("MedalItem" + j + ".Draggable", false, false);
			SetProperty<bool>("MedalItem" + j + ".Purchasable", newItem.rmtc >= 0, false);
			SetProperty<string>("MedalItem" + j + ".Count", awardCountString, false);
			SetProperty<string>("MedalItem" + j + ".CurrencyIcon", text, false);
			SetProperty<float>("MedalItem" + j + ".Alpha", value, false);
			bool flag = false;
			// The new badge is read from the earned list that matches the tab kind; any other
			// kind, or an award not in the list, leaves it false.
			if (a.type == AwardType.Medals)
			{
				AwardsEarned val = component.Character.commanderStats.m_MedalsEarned.Where((AwardsEarned e) => e.m_AwardlID == newItem.uid).FirstOrDefault();
				if (val != null)
				{
					flag = val.m_newlyEarnedCount > 0;
				}
			}
			else if (a.type == AwardType.ChampagneMoments)
			{
				AwardsEarned val2 = component.Character.commanderStats.m_ChampagneMomentsEarned.Where((AwardsEarned e) => e.m_AwardlID == newItem.uid).FirstOrDefault();
				if (val2 != null)
				{
					flag = val2.m_newlyEarnedCount > 0;
				}
			}
			else if (a.type == AwardType.Achievements)
			{
				AchievementStats val3 = component.Character.commanderStats.m_Achievements.Where((AchievementStats e) => e.m_Uid == newItem.uid).FirstOrDefault();
				if (val3 != null)
				{
					flag = val3.isNewlyAcquired;
				}
			}
			SetProperty<bool>("MedalItem" + j + ".IsNew", flag, false);
		}
		if (mItems.Count > 0)
		{
			m_selectedItemIndex = 0;
			UpdateSelectedItemIndex(m_selectedItemIndex);
		}
		else
		{
			m_selectedItemIndex = -1;
			SetProperty<bool>("SelectedItem.Valid", false, false);
		}
	}

	public string GetAwardName(AwardData a)
	{
		return a.GetName();
	}

	public string GetAwardDescription(AwardData a)
	{
		return a.GetDescription();
	}

	/// <summary>
	/// Returns the earned count as text for medals and champagne moments, or progress as a whole
	/// percent for achievements. Example: a progress factor of 0.456 gives "45%". Other kinds, a
	/// missing local user or an award not in the list give "0".
	/// </summary>
	private string GetAwardCountString(AwardType a, int b)
	{
		NetworkUserClientState networkUserClientState = null;
		GameObject localUser = IGameUI.GetLocalUser();
		if (localUser != null)
		{
			networkUserClientState = localUser.GetComponent<NetworkUserClientState>();
		}
		int num = 0;
		if (networkUserClientState != null)
		{
			if (a == AwardType.Medals)
			{
				for (int i = 0; i < networkUserClientState.Character.commanderStats.m_MedalsEarned.Length; i++)
				{
					if (networkUserClientState.Character.commanderStats.m_MedalsEarned[i].m_AwardlID == b)
					{
						num = networkUserClientState.Character.commanderStats.m_MedalsEarned[i].m_EarnedCount;
						break;
					}
				}
			}
			else if (a == AwardType.Achievements)
			{
				float achievementProgressFactor = CommanderStatsExtensions.GetAchievementProgressFactor(networkUserClientState.Character.commanderStats, (Achievement)b);
				return Mathf.FloorToInt(achievementProgressFactor * 100f) + "%";
			}
			// Achievements have already returned, so this check only matters for the remaining
			// kinds.
			if (a == AwardType.ChampagneMoments)
			{
				for (int j = 0; j < networkUserClientState.Character.commanderStats.m_ChampagneMomentsEarned.Length; j++)
				{
					if (networkUserClientState.Character.commanderStats.m_ChampagneMomentsEarned[j].m_AwardlID == b)
					{
						num = networkUserClientState.Character.commanderStats.m_ChampagneMomentsEarned[j].m_EarnedCount;
						break;
					}
				}
			}
		}
		return num.ToString();
	}

	/// <summary>
	/// Fills every stat panel once; called from InternalStart.
	/// </summary>
	private void InitStats()
	{
		InitMatches();
		InitMostPlayedMap();
		InitOverallStats();
		InitMostPlayedWarriorStats();
		InitAugments();
		InitSkillScore();
	}

	private void InitMatches()
	{
		ResultStats resultStats = netUser.GetComponent<NetworkUserClientState>().Character.commanderStats.m_ResultStats;
		int num = resultStats.m_LossCount + resultStats.m_WinCount;
		int num2 = 0;
		int num3 = 0;
		if (num > 0)
		{
			// Percentages are rounded separately, e.g. 2 wins and 1 loss give 67% and 33%. With no
			// matches both stay 0.
			num2 = Mathf.RoundToInt((float)resultStats.m_WinCount / (float)num * 100f);
			num3 = Mathf.RoundToInt((float)resultStats.m_LossCount / (float)num * 100f);
		}
		SetProperty<string>("MatchesPlayed", num.ToString(), false);
		SetProperty<string>("MatchesWon", resultStats.m_WinCount.ToString(), false);
		SetProperty<string>("MatchesLost", resultStats.m_LossCount.ToString(), false);
		SetProperty<string>("WinsPercent", "(" + num2 + "%)", false);
		SetProperty<string>("LossPercent", "(" + num3 + "%)", false);
	}

	/// <summary>
	/// Shows win and loss stats for the first entry of the most-played list whose map passes
	/// IsValidMap. Without one, the name stays "-" and all counts stay 0.
	/// </summary>
	private void InitMostPlayedMap()
	{
		NetworkUserClientState component = netUser.GetComponent<NetworkUserClientState>();
		MapStats[] array = CommanderStatsExtensions.MostPlayedMap(component.Character.commanderStats);
		string value = "-";
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		int num4 = 0;
		int num5 = 0;

		if (array.Length != 0)
		{
			int num6 = 0;
			MapStats val = null;
			if (array.Length > 0)
			{
				MapId val2 = array[num6].m_Uid;
				// Skips entries whose map is excluded. Running past the end steps back to the last
				// entry, which then fails the IsValidMap check below and leaves the defaults.
				// Example: [Hangar, X] with X a valid map selects X.
				while (!IsValidMap(val2))
				{
					num6++;
					if (num6 >= array.Length)
					{
						num6--;
						val2 = (array[num6] != null) ? array[num6].m_Uid : val2;
						break;
					}
					if (array[num6] != null)
					{
						val2 = array[num6].m_Uid;
					}
				}
				val = array[num6];
			}
			if (val != null && IsValidMap(val.m_Uid))
			{
				List<IGameMode> gameModesWithMap = RegistrySingleton<GameModeProvider>.instance.GetGameModesWithMap(val.m_Uid);
				num = CommanderStatsExtensions.Results(component.Character.commanderStats, val.m_Uid).m_WinCount;
				num2 = CommanderStatsExtensions.Results(component.Character.commanderStats, val.m_Uid).m_LossCount;
				num3 = num + num2;
				if (gameModesWithMap.Count > 0)
				{
					// The name comes from the first game mode that uses the map; with no mode or
					// empty text the name stays "-".
					string text = TextManager.Text(gameModesWithMap[0].map.mapNameTextId);
					if (!string.IsNullOrEmpty(text))
					{
						value = text;
					}
				}
				if (num3 > 0)
				{
					num4 = Mathf.RoundToInt((float)num / (float)num3 * 100f);
					num5 = Mathf.RoundToInt((float)num2 / (float)num3 * 100f);
				}
			}
		}
		SetProperty<string>("MostPlayedMapName", value.ToUpper(), false);
		SetProperty<string>("MapWinCount", num.ToString(), false);
		SetProperty<string>("MapLossCount", num2.ToString(), false);
		SetProperty<string>("MapWinPercent", "(" + num4 + "%)", false);
		SetProperty<string>("MapLossPercent", "(" + num5 + "%)", false);
		SetProperty<string>("MapTotalCount", num3.ToString(), false);
	}

	/// <summary>
	/// Returns false for tutorial, hangar, test and other listed maps, which are left out of the
	/// most-played choice.
	/// </summary>
	private bool IsValidMap(MapId a)
	{
		if (a == MapId.Autobot_Exterior_Tutorial || a == MapId.Autobot_Interior_Tutorial || a == MapId.Autobot_Mission_Tutorial || a == MapId.Decepticon_Interior_Tutorial || a == MapId.Autobot_Interior || a == MapId.Decepticon_Interior || a == MapId.Autobot_Exterior_Redux || a == MapId.Decepticon_Exterior || a == MapId.Hangar || a == MapId.Autobot_InteriorV02 || a == MapId.Autobot_Mission_Tutorial || a == MapId.Decepticon_Interior_Test)
		{
			return false;
		}
		return true;
	}

	private void InitOverallStats()
	{
		WeaponProficiencyStats weaponProficiency = netUser.GetComponent<NetworkUserClientState>().Character.commanderStats.m_WeaponProficiencyStats;
		// A null proficiency record shows all counts as 0.
		int num = ((weaponProficiency == null) ? 0 : weaponProficiency.m_Kills);
		int num2 = ((weaponProficiency == null) ? 0 : weaponProficiency.m_Deaths);
		int num3 = ((weaponProficiency == null) ? 0 : weaponProficiency.m_Assists);
		SetProperty<string>("TotalKills", num.ToString(), false);
		SetProperty<string>("TotalAssists", num3.ToString(), false);
		SetProperty<string>("TotalDeaths", num2.ToString(), false);
		float kADRatio = GetKADRatio(num, num3, num2);
		SetProperty<string>("KillDeathRatio", kADRatio.ToString("0.00"), false);
	}

	/// <summary>
	/// Shows stats for the first bot in the most-played list. The name stays "-" when that bot is
	/// not among the bots available to the client's faction, but its kills, assists and deaths are
	/// still shown.
	/// </summary>
	private void InitMostPlayedWarriorStats()
	{
		NetworkUserClientState component = netUser.GetComponent<NetworkUserClientState>();
		string value = "-";
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		BotStats[] array = CommanderStatsExtensions.MostPlayedBot(component.Character.commanderStats);
		Faction factionClient = IGameUI.GetFactionClient(null);
		HangarLogicHandler.TAvailableBot[] availableBots = HangarLogicHandler.GetAvailableBots(factionClient);
		if (array != null && array.Length != 0)
		{
			BotStats mostPlayedBot = array[0];
			HangarLogicHandler.TAvailableBot val = availableBots.Where((HangarLogicHandler.TAvailableBot b) => b.botUID == mostPlayedBot.m_Uid).FirstOrDefault();
			if (val != null)
			{
				value = TextManager.Text(val.m_botData.GetLocalisedNameTextID());
			}
			WeaponProficiencyStats val2 = CommanderStatsExtensions.WeaponProficiency(component.Character.commanderStats, mostPlayedBot.m_Uid);
			num = ((val2 == null) ? 0 : val2.m_Kills);
			num2 = ((val2 == null) ? 0 : val2.m_Assists);
			num3 = ((val2 == null) ? 0 : val2.m_Deaths);
		}
		float kADRatio = GetKADRatio(num, num2, num3);
		SetProperty<string>("BotName", value, false);
		SetProperty<string>("BotKills", num.ToString(), false);
		SetProperty<string>("BotAssists", num2.ToString(), false);
		SetProperty<string>("BotDeaths", num3.ToString(), false);
		SetProperty<string>("BotKDRatio", kADRatio.ToString("0.00"), false);
	}

	private void InitSkillScore()
	{
		float val = netUser.GetComponent<NetworkUserClientState>().Character.initialSkillScore;
		// The stored score is scaled by 50 for display, e.g. 1.2 shows as "60.00".
		val *= 50f;
		SetProperty("SkillScore", val.ToString("0.00"), false);
	}

	/// <summary>
	/// Picks the label from the section type of UID a; any other section yields the literal "BUG".
	/// </summary>
	public static string GetAchievementTypeText(int a)
	{
		Type uidSectionType = UidUtils.GetUidSectionType(a);
		if (uidSectionType == typeof(Achievement))
		{
			return TextManager.Text(TextID.ScoreboardAchievement).ToUpper();
		}
		if (uidSectionType == typeof(Medal))
		{
			return TextManager.Text(TextID.ScoreboardMedal).ToUpper();
		}
		if (uidSectionType == typeof(WelreLia.ChampagneMoment))
		{
			return TextManager.Text(TextID.ScoreboardDistinction).ToUpper();
		}
		return "BUG";
	}

	/// <summary>
	/// Returns (kills + assists) / deaths, with a = kills, b = assists and c = deaths. Example: 5,
	/// 3 and 4 give 2.00. With no deaths the sum itself is returned, so 5 and 3 give 8.
	/// </summary>
	private float GetKADRatio(int a, int b, int c)
	{
		float result = 0f;
		if (c == 0)
		{
			result = a + b;
		}
		else
		{
			result = (float)(a + b) / (float)c;
		}
		return result;
	}

	/// <summary>
	/// Refreshes the equipped augment data under the "Profile" key; runs at start and after
	/// inventory or booster bay changes.
	/// </summary>
	private void InitAugments()
	{
		MenuDataController.Instance.EquippedAugmentData.UpdateData("Profile");
	}

	private void OnBoosterBayChanged()
	{
		InitAugments();
	}
}
