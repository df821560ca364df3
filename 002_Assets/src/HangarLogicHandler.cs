/*
 * Builds a faction's list of selectable hangar bots and fills the shared UI data store with the
 * text, icons, colours and numbers that describe a selected bot. GetAvailableBots filters the item
 * database's bot entries by faction and a preferred order, and keeps the result in one static
 * cache; FlushCachedBots empties that cache and unloads its asset bundles. The SetupBot methods
 * each take a BotData, do nothing on null, and write values under keys beginning with "Garage.".
 * They share the helpers further down, which turn icon names, enum values and text keys into
 * localised strings and colour-tagged labels. The global alias lets every file in the project
 * reach this class as GarageHelper.
 */
global using GarageHelper = HangarLogicHandler;
using TutorialStage = TutorialSequence.HangarProgress;
using UnityEngine;
using System;
using System.Linq;
using System.Text.RegularExpressions;


/// <summary>
/// Handles logic for the hangar
/// </summary>
/// 
public class HangarLogicHandler
{
	/// <summary>
	/// One entry in the array GetAvailableBots returns. That method fills only botUID, name,
	/// prefabName, m_botData, m_botNumber and sometimes botActive. FlushCachedBots unloads and
	/// clears bundle when it is set.
	/// </summary>
	[Serializable]
	public class TAvailableBot
	{
		public string prefabName;
		public WelreLia.Bot botUID;
		public string name;
		public Bundle bundle;
		public AudioRequire botAudioRequire;
		public GameObject m_botPrefab;
		public BotData m_botData;
		/// <summary>
		/// Stays true unless the hangar tutorial stage is BuilCompleted when the list is built, in
		/// which case it copies the bot's tutorial flag.
		/// </summary>
		public bool botActive = true;
		/// <summary>
		/// Keeps -1 until GetAvailableBots parses the first run of digits out of name.
		/// </summary>
		public int m_botNumber = -1;
	}

	/// <summary>
	/// Shared by every caller. Null means the next GetAvailableBots call rebuilds the list;
	/// otherwise it holds whichever faction's list was built first, until FlushCachedBots clears
	/// it.
	/// </summary>
	private static TAvailableBot[] s_cachedAvailableBots = null;

	/// <summary>
	/// SetStatWidgetTooltipData uses each entry both as the text lookup key and as the data store
	/// key suffix. Renaming an entry changes the text that is fetched and also the "Garage." key
	/// the UI must read.
	/// </summary>
	public static string[] statTooltipTextLookups = new string[] {
		"UIHangarBotStatAttackSingle",
		"UIHangarBotStatDefenseSelf",
		"UIHangarBotStatUtilitySelf",
		"UIHangarBotStatAttackMultiple",
		"UIHangarBotStatDefenseAllies",
		"UIHangarBotStatUtilityOthers",
		"UIHangarBotStatDefenseOtherTooltip",
		"UIHangarBotStatDefenseTooltip",
		"UIHangarBotStatAttackOtherTooltip",
		"UIHangarBotStatAttackTooltip",
		"UIHangarBotStatUtilityOtherTooltip",
		"UIHangarBotStatUtilityTooltip",
		"UIHangarOffensiveDesc",
		"UIHangarDefensiveDesc",
		"UIHangarUtilityDesc"
	};

	/// <summary>
	/// Default category colours, with components in the 0 to 1 range. For example, 0.98039216,
	/// 0.28235295 and 0.5137255 times 255 give 250, 72 and 131, which is hex fa4883, the same value
	/// as the tag GetAbilityCategoryString writes for Offensive.
	/// </summary>
	private static Color _offensiveAbilityColour = new Color(0.98039216f, 0.28235295f, 0.5137255f);
	private static Color _defensiveAbilityColour = new Color(0.22745098f, 1f, 0.34901962f);
	private static Color _utilityAbilityColour = new Color(1f, 0.47058824f, 0f);

	/// <summary>
	/// The setters change what GetAbilityCatergoryColour returns. The hex tags in
	/// GetAbilityCategoryString are fixed text and do not follow these setters.
	/// </summary>
	public static Color OffensiveAbilityColour { get { return _offensiveAbilityColour; } set { _offensiveAbilityColour = value; } }
	public static Color DefensiveAbilityColour { get { return _defensiveAbilityColour; } set { _defensiveAbilityColour = value; } }
	public static Color UtilityAbilityColour { get { return _utilityAbilityColour; } set { _utilityAbilityColour = value; } }

	/// <summary>
	/// Drops the cached bot list so the next GetAvailableBots call rebuilds it, possibly for
	/// another faction. Each entry's bundle is unloaded first. Does nothing when no list is cached.
	/// </summary>
	public static void FlushCachedBots()
	{
		if (s_cachedAvailableBots != null)
		{
			foreach (TAvailableBot bot in s_cachedAvailableBots)
			{
				if (bot.bundle != null)
				{
					bot.bundle.UnloadLazy();
					// Clearing the reference means any caller still holding this entry sees no
					// bundle, rather than one that has been unloaded.
					bot.bundle = null;
				}
			}

			s_cachedAvailableBots = null;
		}
	}

	/// <summary>
	/// Returns the cached list when one exists. The faction argument is then used only for the
	/// UNKNOWN check, so the list built for the first faction is returned until FlushCachedBots
	/// runs. UNKNOWN logs an error and returns null without touching the cache. On a miss, the loop
	/// walks the faction's preferred order and, for each name, scans every bot item. The output
	/// therefore follows the preferred order, not database order.
	/// </summary>
	public static TAvailableBot[] GetAvailableBots(Faction faction)
	{
		if (faction == Faction.UNKNOWN)
		{
			Debug.LogError("Error! Called GetAvailableBots() with Faction Unknown!");
			return null;
		}

		if (s_cachedAvailableBots == null)
		{
			// The array is created at the database item count on the first match, then trimmed to
			// the number of entries filled. If nothing matches it stays null.
			TAvailableBot[] result = null;
			BotData[] itemsInSection = GameItemDatabase.GetItemsInSection<BotData>(typeof(WelreLia.Bot));
			int availableBots = 0;
			string[] preferredBotOrder = null;

			if (faction == Faction.AUTOBOT)
			{
				preferredBotOrder = HangarSettings.preferredAutobotOrder;
			}
			else if (faction == Faction.DECEPTICON)
			{
				preferredBotOrder = HangarSettings.preferredDecepticonOrder;
			}

			// The outer loop sets the order of the result. A database bot whose numeric name is
			// missing from the preferred list never appears.
			foreach (String numericBotName in preferredBotOrder)
			{
				foreach (BotData currentBot in itemsInSection)
				{
					// Null items, items of other factions and items flagged as excluded from the
					// database are skipped. The numeric name must equal the preferred-order entry
					// exactly.
					if (currentBot != null && currentBot.m_BotFaction == faction && !currentBot.GetExcludeFromDatabase() && currentBot.m_NumericName == numericBotName)
					{
						if (result == null)
						{
							result = new TAvailableBot[itemsInSection.Length];
						}

						TAvailableBot availableBot = new TAvailableBot();
						int itemUID = currentBot.GetItemUID();
						// The item UID is cast to the bot enum. Both name and prefabName come from
						// the enum's name; prefabName adds "_HangarPrefab".
						availableBot.botUID = (WelreLia.Bot)itemUID;
						availableBot.name = availableBot.botUID.ToString();
						availableBot.prefabName = ((WelreLia.Bot)itemUID).ToString() + "_HangarPrefab";
						availableBot.m_botData = currentBot;
						// Takes the first run of digits in the enum name. For example, a name
						// "X27" yields "27", which becomes 27.
						availableBot.m_botNumber = Convert.ToInt32(Regex.Match(availableBot.name, @"\d+").Value);

						// Only at this tutorial stage are bots limited to those marked as tutorial
						// bots. At every other stage the default of true is kept.
						if (HangarManagerClient.GetHangarTutorialProgress() == TutorialStage.BuilCompleted)
						{
							availableBot.botActive = currentBot.m_IsTutorialBot;
						}
						// availableBots is both the next write index and the final count.
						result[availableBots++] = availableBot;
					}
				}
			}
			// Trims the unused tail. When result is still null, Array.Resize creates an empty
			// array, so an empty list is cached rather than null.
			Array.Resize<TAvailableBot>(ref result, availableBots);

			s_cachedAvailableBots = result;

		}

		return s_cachedAvailableBots;
	}

	/// <summary>
	/// Publishes the class name, description, icon sprite name and the localised "class" label. An
	/// icon name not known to the class helpers shows as "???".
	/// </summary>
	public static void SetupBotClassInfo(BotData selectedBot)
	{
		if (selectedBot != null)
		{
			UIDataStore.instance.SetValue<string>("Garage.ClassIcon.Name", GetClassString(selectedBot.m_BotClassIcon));
			UIDataStore.instance.SetValue<string>("Garage.ClassIcon.Description", GetClassDescriptionString(selectedBot.m_BotClassIcon));
			UIDataStore.instance.SetValue<string>("Garage.ClassIcon.Icon", selectedBot.m_BotClassIcon);
			UIDataStore.instance.SetValue<string>("Garage.ClassIcon.Type", TextManager.Text(TextID.UIHangarClassLabel));
		}
	}

	/// <summary>
	/// Publishes the difficulty icon sprite name and its localised name. Unknown icon names show as
	/// "???".
	/// </summary>
	public static void SetupBotDifficultyInfo(BotData selectedBot)
	{
		if (selectedBot != null)
		{
			UIDataStore.instance.SetValue<string>("Garage.DifficultyIcon.Icon", selectedBot.m_BotDifficultyIcon);
			UIDataStore.instance.SetValue<string>("Garage.DifficultyIcon.Name", GetDifficultyString(selectedBot.m_BotDifficultyIcon));
		}
	}

	/// <summary>
	/// Publishes the passive ability. Category and icon fall back to a single space when the bot
	/// has no passive data or no passive icon. The name and stats text are still looked up from the
	/// numeric name plus "PassiveName" and "PassiveStats" in that case.
	/// </summary>
	public static void SetupBotPassiveInfo(BotData selectedBot)
	{
		if (selectedBot != null)
		{
			string category = " ";
			string icon = " ";

			if (selectedBot.m_RobotPassiveData != null)
			{
				category = GetAbilityCategoryString(selectedBot.m_RobotPassiveData.m_AbilityCategory);
				if (selectedBot.m_RobotPassiveData.m_Icon != null) { icon = selectedBot.m_RobotPassiveData.m_Icon; }
			}

			// The passive name is upper-cased. Its key is built from m_NumericName, not from the
			// passive data.
			UIDataStore.instance.SetValue<string>("Garage.PassiveIcon.Name", TextLookup.Localize(selectedBot.m_NumericName + "PassiveName").ToUpper());
			// Info and AbilityCategory receive the same coloured category string.
			UIDataStore.instance.SetValue<string>("Garage.PassiveIcon.Info", category);
			UIDataStore.instance.SetValue<string>("Garage.PassiveIcon.Stats", TextLookup.Localize(selectedBot.m_NumericName + "PassiveStats"));
			UIDataStore.instance.SetValue<string>("Garage.PassiveIcon.Icon", icon);
			UIDataStore.instance.SetValue<string>("Garage.PassiveIcon.Type", TextManager.Text(TextID.UIHangarPassiveLabel));
			UIDataStore.instance.SetValue<string>("Garage.PassiveIcon.AbilityCategory", selectedBot.m_RobotPassiveData != null ? GetAbilityCategoryString(selectedBot.m_RobotPassiveData.m_AbilityCategory) : " ");
			// The category enum name doubles as the sprite name for the category icon.
			UIDataStore.instance.SetValue<string>("Garage.PassiveIcon.AbilityCategoryIcon", selectedBot.m_RobotPassiveData != null ? selectedBot.m_RobotPassiveData.m_AbilityCategory.ToString() : " ");
		}
	}

	/// <summary>
	/// Publishes the bot's name, strapline, bio, hint, portrait and three play-style lines.
	/// Strapline, bio and hint keys end in m_NumericName, while the portrait and play-style keys
	/// use the BotUID enum name.
	/// </summary>
	public static void SetupBotBioInfo(BotData selectedBot)
	{
		if (selectedBot != null)
		{
			UIDataStore.instance.SetValue<string>("Garage.BotLocalisedName", TextManager.Text(selectedBot.GetLocalisedNameTextID()));
			UIDataStore.instance.SetValue<string>("Garage.BotBioIntro", TextLookup.Localize("BotStrapline" + selectedBot.m_NumericName));
			UIDataStore.instance.SetValue<string>("Garage.BotBio", TextLookup.Localize("BotBio" + selectedBot.m_NumericName));
			UIDataStore.instance.SetValue<string>("Garage.BotHint", TextLookup.Localize("BotHint" + selectedBot.m_NumericName));
			UIDataStore.instance.SetValue<string>("Garage.SelectedBotPortrait", selectedBot.BotUID.ToString());

			// Despite the variable name, this holds the enum name. The keys are "BotPlayStyle0",
			// "BotPlayStyle1" and "BotPlayStyle2" followed by that name.
			string botNumber = selectedBot.BotUID.ToString();
			string botPlaystyle1 = TextManager.Text(TextLookup.Lookup("BotPlayStyle0" + botNumber, true));
			string botPlaystyle2 = TextManager.Text(TextLookup.Lookup("BotPlayStyle1" + botNumber, true));
			string botPlaystyle3 = TextManager.Text(TextLookup.Lookup("BotPlayStyle2" + botNumber, true));
			UIDataStore.instance.SetValue<string>("Garage.SelectedBot.BotPlaystyle1", botPlaystyle1);
			UIDataStore.instance.SetValue<string>("Garage.SelectedBot.BotPlaystyle2", botPlaystyle2);
			UIDataStore.instance.SetValue<string>("Garage.SelectedBot.BotPlaystyle3", botPlaystyle3);
		}
	}

	/// <summary>
	/// Publishes equipment slots 0 to 2 under "Garage.EquipmentIcon0" to "Garage.EquipmentIcon2",
	/// and slot 3 under "Garage.VehicleEquipmentIcon". Slot 3 is read by direct index.
	/// </summary>
	public static void SetupBotEquipmentInfo(BotData selectedBot)
	{
		if (selectedBot != null)
		{
			for (int equipmentIndex = 0; equipmentIndex < 3; equipmentIndex++)
			{
				// An index past the end of a shorter array counts as an empty slot.
				EquipmentData currentEquipment = equipmentIndex < selectedBot.m_EquipmentData.Length ? selectedBot.m_EquipmentData[equipmentIndex] : null;
				// Text keys for a piece of equipment start with "BotCombatData" plus the equipment
				// asset's name.
				string botName = currentEquipment != null ? "BotCombatData" + currentEquipment.name : string.Empty;
				string category = currentEquipment != null ? HangarLogicHandler.GetAbilityCategoryString(currentEquipment.m_AbilityCategory) : " ";
				// GetAffectsString already adds brackets, giving for example "[Self] [Cooldown
				// 8s]". The word Cooldown is fixed English here, unlike the vehicle line, which
				// uses localised text.
				string cooldown = currentEquipment != null ? string.Format("{0} [Cooldown {1}s]", GetAffectsString(currentEquipment.m_Affects), currentEquipment.cooldownDuration.ToString()) : string.Empty;
				// For an empty slot, only the Icon key is written, as empty text. The other keys
				// for that slot keep whatever an earlier call wrote.
				UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".Icon", (currentEquipment != null ? currentEquipment.icon : string.Empty));

				if (currentEquipment != null)
				{
					// When no duration override is set, use the longest duration among the effect groups.
					float duration = currentEquipment.m_DurationOverride;
					// An override above 1 is used as is. At 1 or below, the longest
					// m_Duration.m_Val1 across every effect in every group is used instead. For
					// example, with an override of 0 and groups holding durations {2, 5} and {3},
					// the result is 5. If any group or effect list is null, the override stays. An
					// empty list makes Max throw, and a null module throws on access; both land in
					// the catch, which shows 0.
					try
					{
						if (duration <= 1 && currentEquipment.module.m_ModuleEffects != null)
						{
							// Check all effects to prevent nulls.
							if (currentEquipment.module.m_ModuleEffects.All(group => group != null))
							{
								// Check if all effects groups are valid.
								if (currentEquipment.module.m_ModuleEffects.All(group => group.m_Effects != null))
								{
									duration = currentEquipment.module.m_ModuleEffects.Max(group => group.m_Effects.Max(effect => effect.m_Duration.m_Val1));
								}
							}
						}
					}
					catch
					{
						// Logs a warning and shows "0s" rather than failing the whole setup.
						Debug.LogWarning("Could not determine duration for equipment on selected bot");
						duration = 0;
					}

					// Writes the same icon that was written above.
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".Icon", currentEquipment.icon);
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".AbilityCategoryIcon", currentEquipment.m_AbilityCategory.ToString());
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(currentEquipment.m_AbilityCategory));
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".Category", category);
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".Name", TextLookup.Localize(botName + "EquipmentName").ToUpper());
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".Parameter.Affects", GetTooltipAffectsString(currentEquipment.m_Affects));
					// The raw float is shown with an "s" suffix.
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".Parameter.Duration", duration.ToString() + "s");
					// The range comes from GetMaxEffectRange with an "m" suffix. The vehicle slot
					// below derives its range differently.
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".Parameter.Range", currentEquipment.GetMaxEffectRange() + "m");
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".Parameter.CoolDown", currentEquipment.cooldownDuration.ToString() + "s");
					// Damage-type tokens are coloured here. The vehicle description below is
					// published without highlighting.
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".Description", HighlightDamageTypes(TextLookup.Localize(botName + "EquipmentEffect")));
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".StatIcon", currentEquipment.m_AbilityCategory.ToString());
					UIDataStore.instance.SetValue<string>("Garage.EquipmentIcon" + equipmentIndex.ToString() + ".Cooldown", cooldown);
				}
			}

			EquipmentData currentVehicleEquipment = selectedBot.m_EquipmentData[3];
			if (currentVehicleEquipment != null)
			{
				string clSectionName = "Garage.VehicleEquipmentIcon";
				string botName = "BotCombatData" + currentVehicleEquipment.name;
				// The conditional range is used by default. For cone and cylinder areas the radius
				// is used instead.
				float range = currentVehicleEquipment.m_ConditionalData.m_Range;
				if (currentVehicleEquipment.m_ConditionalData.m_AreaType == ModuleEffect.AreaCategory.AreaType.Cone || currentVehicleEquipment.m_ConditionalData.m_AreaType == ModuleEffect.AreaCategory.AreaType.Cylinder)
				{
					range = currentVehicleEquipment.m_ConditionalData.m_Radius;
				}

				// Values at or below 1 are shown as "0m". For example, a radius of 0.5 shows "0m",
				// while 12 shows "12m".
				if (range <= 1) { range = 0; }

				// When no duration override is set, use the longest duration among the effect groups.
				float duration = currentVehicleEquipment.m_DurationOverride;
				try
				{
					if (duration <= 1 && currentVehicleEquipment.module.m_ModuleEffects != null)
					{
						// Check all effects to prevent nulls.
						if (currentVehicleEquipment.module.m_ModuleEffects.All(group => group != null))
						{
							// Check if all effects groups are valid.
							if (currentVehicleEquipment.module.m_ModuleEffects.All(group => group.m_Effects != null))
							{
								duration = currentVehicleEquipment.module.m_ModuleEffects.Max(group => group.m_Effects.Max(effect => effect.m_Duration.m_Val1));
							}
						}
					}
				}
				catch
				{
					Debug.LogWarning("Could not determine duration for equipment on selected bot");
					duration = 0;
				}

				UIDataStore.instance.SetValue<string>(clSectionName + ".Category", HangarLogicHandler.GetAbilityCategoryString(currentVehicleEquipment.m_AbilityCategory));
				UIDataStore.instance.SetValue<string>(clSectionName + ".Name", TextLookup.Localize(botName + "EquipmentName").ToUpper());
				UIDataStore.instance.SetValue<string>(clSectionName + ".Description", TextLookup.Localize(botName + "EquipmentEffect"));
				UIDataStore.instance.SetValue<string>(clSectionName + ".StatIcon", currentVehicleEquipment.m_AbilityCategory.ToString());
				UIDataStore.instance.SetValue<string>(clSectionName + ".Icon", currentVehicleEquipment.icon);
				UIDataStore.instance.SetValue<string>(clSectionName + ".AbilityCategoryIcon", currentVehicleEquipment.m_AbilityCategory.ToString());
				UIDataStore.instance.SetValue<string>(clSectionName + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(currentVehicleEquipment.m_AbilityCategory));
				UIDataStore.instance.SetValue<string>(clSectionName + ".Parameter.Affects", GetTooltipAffectsString(currentVehicleEquipment.m_Affects));
				UIDataStore.instance.SetValue<string>(clSectionName + ".Parameter.Duration", duration.ToString() + "s");
				UIDataStore.instance.SetValue<string>(clSectionName + ".Parameter.Range", range.ToString() + "m");
				UIDataStore.instance.SetValue<string>(clSectionName + ".Parameter.CoolDown", currentVehicleEquipment.cooldownDuration.ToString() + "s");
				// The localised cooldown format receives the seconds as its first argument. The
				// bracketed affects label goes in front.
				string cooldownAffects = GetAffectsString(currentVehicleEquipment.m_Affects) + " [" + string.Format(TextManager.Text(TextID.UIHangarCooldownSeconds), currentVehicleEquipment.cooldownDuration.ToString()) + "]";
				UIDataStore.instance.SetValue<string>(clSectionName + ".Cooldown", cooldownAffects);
			}
		}
	}

	/// <summary>
	/// Publishes weapon slots 0 to 2 under "Garage.WeaponIcon0" to "Garage.WeaponIcon2", then slot
	/// 3 as the vehicle weapon. A null vehicle weapon logs an error and returns, after the regular
	/// slots have been written.
	/// </summary>
	public static void SetupBotWeaponInfo(BotData selectedBot)
	{
		if (selectedBot != null)
		{
			// Bar fill for ratings 0 to 8: index n gives n/8, so index 8 is a full bar. Only the
			// vehicle weapon uses this table, after clamping.
			float[] lowVisualisations = new float[] { 0f, 1f / 8f, 2f / 8f, 3f / 8f, 4f / 8f, 5f / 8f, 6f / 8f, 7f / 8f, 1f };

			// Regular Weapon Data
			for (int weaponIndex = 0; weaponIndex < 3; weaponIndex++)
			{
				// Null or missing slots are skipped entirely, leaving their keys as previously
				// written.
				WeaponData currentWeapon = weaponIndex < selectedBot.m_WeaponData.Length ? selectedBot.m_WeaponData[weaponIndex] : null;
				string partialClSectionName = "Garage.WeaponIcon" + weaponIndex.ToString();

				if (currentWeapon != null)
				{
					string botName = "BotCombatData" + currentWeapon.name;
					float primaryRange = currentWeapon.m_TargetingData.m_RangeRating;
					// Only the first primary module entry feeds the shield, health and damage-type
					// values.
					float primaryShield = currentWeapon.m_PrimaryModuleData[0].m_ShieldRating;
					float primarySpark = currentWeapon.m_PrimaryModuleData[0].m_HealthRating;
					float overheat = currentWeapon.m_OverheatOrChargeTime;
					float reload = currentWeapon.m_ReloadTime;
					float cool = currentWeapon.m_CoolTime;
					float hitChance = currentWeapon.m_TargetingData.m_BaseCriticalChance;
					float maxHitChance = 0;
					bool showFireLabel = false;

					// The stored chances are fractions. The maximum adds the hard-lock bonus only
					// when hard lock is allowed. For example, base 0.25, soft max 0.5 and bonus
					// 0.25 show "25% - 75%" with hard lock and "25% - 50%" without. Equal values
					// show a single "25%".
					if (currentWeapon.m_AllowHardLock)
					{
						maxHitChance = currentWeapon.m_TargetingData.m_MaxSoftCriticalChance + currentWeapon.m_TargetingData.m_HardLockCriticalChanceBonus;
					}
					else
					{
						maxHitChance = currentWeapon.m_TargetingData.m_MaxSoftCriticalChance;
					}
					maxHitChance *= 100f;
					hitChance *= 100f;

					// The long description is shown only when it localises to different text than
					// the short one. Otherwise its text is emptied and its label height set to 0,
					// so the same line is not repeated.
					if (TextLookup.Localize(botName + "PrimaryDesc") != TextLookup.Localize(botName + "PrimaryDescShort"))
					{
						showFireLabel = true;
					}

					UIDataStore.instance.SetValue<string>(partialClSectionName + ".Icon", currentWeapon.m_Icon);
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".DamageIcon", currentWeapon.m_PrimaryModuleData[0].m_DamageType.ToString());
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".LocalisedDamageType", HighlightDamageTypes(GetLocalizedDamageTypeName(currentWeapon.m_PrimaryModuleData[0].m_DamageType)));
					UIDataStore.instance.SetValue<bool>(partialClSectionName + ".ShowAbilityCategory", true);
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".StatIcon", currentWeapon.m_AbilityCategory.ToString());
					UIDataStore.instance.SetValue<Color>(partialClSectionName + ".CatergoryColour", GetAbilityCatergoryColour(currentWeapon.m_AbilityCategory));
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".Category", GetAbilityCategoryString(currentWeapon.m_AbilityCategory));
					// The slot number is shown as ".01", ".02" or ".03" through two-digit
					// formatting of index plus one.
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".ID", "." + (weaponIndex + 1).ToString("D2"));
					// The "Name" key gets the bracketed, upper-cased ModuleName text, while the
					// "ModuleName" key gets the WeaponName text.
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".Name", "[" + TextLookup.Localize(botName + "ModuleName").ToUpper() + "]");
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".ModuleName", TextLookup.Localize(botName + "WeaponName").ToUpper());
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".PrimaryDescShort", TextLookup.Localize(botName + "PrimaryDescShort").ToUpper());
					UIDataStore.instance.SetValue<bool>(partialClSectionName + ".ShowPrimaryFireInfo", true);

					// Primary Fire Symbols
					string botPrimaryFireKey = string.Empty;
					// GetKeySpriteName returns the sprite name and writes the binding label
					// through the out argument. Every slot shows the same fire and special
					// bindings.
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".PrimaryKeySprite", InputManager.GetKeySpriteName(InputToAction.InputContext.InGame, InputToAction.BindingKeySlot.action, InputToAction.ActionIndex.FireWeapon, out botPrimaryFireKey, InputToAction.ActionNameFormat.FullName));
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".PrimaryKeyLabel", botPrimaryFireKey);

					// S-Tech Symbols.
					string botSTechKey = string.Empty;
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".STechKeySprite", InputManager.GetKeySpriteName(InputToAction.InputContext.InGame, InputToAction.BindingKeySlot.action, InputToAction.ActionIndex.FireSpecial, out botSTechKey, InputToAction.ActionNameFormat.FullName));
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".STechKeyLabel", botSTechKey);

					if (showFireLabel)
					{
						UIDataStore.instance.SetValue<string>(partialClSectionName + ".PrimaryDesc", HighlightDamageTypes(TextLookup.Localize(botName + "PrimaryDesc")));
						UIDataStore.instance.SetValue<int>(partialClSectionName + ".PrimaryFireLabelHeight", 14);
					}
					else
					{
						UIDataStore.instance.SetValue<string>(partialClSectionName + ".PrimaryDesc", string.Empty);
						UIDataStore.instance.SetValue<int>(partialClSectionName + ".PrimaryFireLabelHeight", 0);
					}

					UIDataStore.instance.SetValue<string>(partialClSectionName + ".SecondaryDesc", HighlightDamageTypes(TextLookup.Localize(botName + "SpecialEffect")));

					// Ratings are shown out of 8, and their bars are the rating divided by 8
					// without clamping. For example, 6 shows "6/8" with a bar of 0.75.
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".Param0.Value", string.Format("{0}/8", primaryRange.ToString()));
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".Param1.Value", string.Format("{0}/8", primaryShield.ToString()));
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".Param2.Value", string.Format("{0}/8", primarySpark.ToString()));
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".Param3.Value", overheat.ToString() + "s");
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".Param4.Value", reload.ToString() + "s");
					UIDataStore.instance.SetValue<string>(partialClSectionName + ".Param5.Value", cool.ToString() + "s");
					if (maxHitChance == hitChance)
					{
						UIDataStore.instance.SetValue<string>(partialClSectionName + ".Param6.Value", maxHitChance.ToString() + "%");
					}
					else
					{
						UIDataStore.instance.SetValue<string>(partialClSectionName + ".Param6.Value", hitChance.ToString() + "% - " + maxHitChance.ToString() + "%");
					}
					UIDataStore.instance.SetValue<float>(partialClSectionName + ".Param0.Progress", (primaryRange / 8f));
					UIDataStore.instance.SetValue<float>(partialClSectionName + ".Param1.Progress", (primaryShield / 8f));
					UIDataStore.instance.SetValue<float>(partialClSectionName + ".Param2.Progress", (primarySpark / 8f));

					// The damage type is compared by its enum name. Healing weapons get repair
					// labels instead of damage labels.
					if (currentWeapon.m_PrimaryModuleData[0].m_DamageType.ToString() == "Healing")
					{
						UIDataStore.instance.SetValue<string>(partialClSectionName + ".ShieldDamageLabel", TextManager.Text(TextID.UIHangarWeaponShieldRepairsLabel));
						UIDataStore.instance.SetValue<string>(partialClSectionName + ".SparkDamageLabel", TextManager.Text(TextID.UIHangarWeaponHealthRepairsLabel));
					}
					else
					{
						UIDataStore.instance.SetValue<string>(partialClSectionName + ".ShieldDamageLabel", TextManager.Text(TextID.UIHangarWeaponShieldDamageLabel));
						UIDataStore.instance.SetValue<string>(partialClSectionName + ".SparkDamageLabel", TextManager.Text(TextID.UIHangarWeaponHealthDamageLabel));
					}
				}
			}

			// Vehicle Weapon
			WeaponData currentVehicleWeapon = selectedBot.m_WeaponData[3];
			string clSectionName = "Garage.VehicleWeaponIcon";
			if (currentVehicleWeapon == null)
			{
				Debug.LogError("No vehicle weapon data On Bot: " + selectedBot.BotUID);
				return;
			}
			else
			{
				// A missing icon is logged, but setup continues and the previous Icon value stays
				// in place.
				if (string.IsNullOrEmpty(currentVehicleWeapon.m_Icon))
				{
					Debug.LogError("No icon for vehicle weapon data: " + currentVehicleWeapon.m_Uid + " On Bot: " + selectedBot.BotUID);
				}
				else
				{
					UIDataStore.instance.SetValue<string>(clSectionName + ".Icon", currentVehicleWeapon.m_Icon);
				}
			}
			// Extra Stats
			UIDataStore.instance.SetValue<string>(clSectionName + ".DamageIcon", currentVehicleWeapon.m_PrimaryModuleData[0].m_DamageType.ToString());
			UIDataStore.instance.SetValue<string>(clSectionName + ".StatIcon", currentVehicleWeapon.m_AbilityCategory.ToString());
			UIDataStore.instance.SetValue<string>(clSectionName + ".Category", GetAbilityCategoryString(currentVehicleWeapon.m_AbilityCategory));
			// Primary Fire Info.
			string botName2 = "BotCombatData" + currentVehicleWeapon.name;
			// The vehicle weapon is always labelled ".01". Its ability category is hidden and its
			// S-Tech line is fixed English text.
			UIDataStore.instance.SetValue<string>(clSectionName + ".ID", ".01");
			UIDataStore.instance.SetValue<string>(clSectionName + ".ModuleName", TextLookup.Localize(botName2 + "WeaponName"));
			UIDataStore.instance.SetValue<string>(clSectionName + ".PrimaryDesc", TextLookup.Localize(botName2 + "PrimaryDesc"));
			UIDataStore.instance.SetValue<string>(clSectionName + ".PrimaryDescShort", TextLookup.Localize(botName2 + "PrimaryDescShort"));
			UIDataStore.instance.SetValue<string>(clSectionName + ".LocalisedDamageType", HighlightDamageTypes(GetLocalizedDamageTypeName(currentVehicleWeapon.m_PrimaryModuleData[0].m_DamageType)));
			UIDataStore.instance.SetValue<bool>(clSectionName + ".ShowAbilityCategory", false);
			UIDataStore.instance.SetValue<string>(clSectionName + ".SecondaryDesc", "S-Tech not available in vehicle mode");
			// Stats Widget
			int vehiclePrimaryRange = currentVehicleWeapon.m_TargetingData.m_RangeRating;
			int vehiclePrimaryShield = currentVehicleWeapon.m_PrimaryModuleData[0].m_ShieldRating;
			int vehiclePrimarySpark = currentVehicleWeapon.m_PrimaryModuleData[0].m_HealthRating;
			float vehicleHitChance = currentVehicleWeapon.m_TargetingData.m_BaseCriticalChance * 100f;
			// The chances are stored as fractions and shown as percentages, as for the regular
			// weapons above.
			float vehicleMaxHitChance = (currentVehicleWeapon.m_TargetingData.m_MaxSoftCriticalChance + (currentVehicleWeapon.m_AllowHardLock ? currentVehicleWeapon.m_TargetingData.m_HardLockCriticalChanceBonus : 0f)) * 100f;
			float vehicleOverheat = currentVehicleWeapon.m_OverheatOrChargeTime;
			float vehicleReload = currentVehicleWeapon.m_ReloadTime;
			float vehicleCool = currentVehicleWeapon.m_CoolTime;

			// Formatting primary mod stats.
			UIDataStore.instance.SetValue<string>(clSectionName + ".Param0.Value", string.Format("{0}/8", vehiclePrimaryRange.ToString()));
			UIDataStore.instance.SetValue<string>(clSectionName + ".Param1.Value", string.Format("{0}/8", vehiclePrimaryShield.ToString()));
			UIDataStore.instance.SetValue<string>(clSectionName + ".Param2.Value", string.Format("{0}/8", vehiclePrimarySpark.ToString()));
			UIDataStore.instance.SetValue<string>(clSectionName + ".Param3.Value", vehicleOverheat.ToString() + "s");
			UIDataStore.instance.SetValue<string>(clSectionName + ".Param4.Value", vehicleReload.ToString() + "s");
			UIDataStore.instance.SetValue<string>(clSectionName + ".Param5.Value", vehicleCool.ToString() + "s");

			// Primary Fire Symbols
			string botPrimaryFireKey2 = string.Empty;
			UIDataStore.instance.SetValue<string>(clSectionName + ".PrimaryKeySprite", InputManager.GetKeySpriteName(InputToAction.InputContext.InGame, InputToAction.BindingKeySlot.action, InputToAction.ActionIndex.FireWeapon, out botPrimaryFireKey2, InputToAction.ActionNameFormat.FullName));
			UIDataStore.instance.SetValue<string>(clSectionName + ".PrimaryKeyLabel", botPrimaryFireKey2);

			// Range needs clamping or icons can crash the hangar menu.
			vehiclePrimaryRange = Mathf.Clamp(vehiclePrimaryRange, 0, 8);
			vehiclePrimaryShield = Mathf.Clamp(vehiclePrimaryShield, 0, 8);
			vehiclePrimarySpark = Mathf.Clamp(vehiclePrimarySpark, 0, 8);
			if (vehicleMaxHitChance == vehicleHitChance)
			{
				UIDataStore.instance.SetValue<string>(clSectionName + ".Param6.Value", vehicleMaxHitChance.ToString() + "%");
			}
			else
			{
				UIDataStore.instance.SetValue<string>(clSectionName + ".Param6.Value", vehicleHitChance.ToString() + "% - " + vehicleMaxHitChance.ToString() + "%");
			}
			// Widget setup.
			UIDataStore.instance.SetValue<float>(clSectionName + ".Param0.Progress", lowVisualisations[vehiclePrimaryRange]);
			UIDataStore.instance.SetValue<float>(clSectionName + ".Param1.Progress", lowVisualisations[vehiclePrimaryShield]);
			UIDataStore.instance.SetValue<float>(clSectionName + ".Param2.Progress", lowVisualisations[vehiclePrimarySpark]);
		}
	}

	/// <summary>
	/// Resolves every tooltip key through TextLookup and TextManager and stores the text under
	/// "Garage." plus the key. No bot is needed.
	/// </summary>
	public static void SetStatWidgetTooltipData()
	{
		foreach (string statTooltipTextLookup in statTooltipTextLookups)
		{
			TextID textID = TextLookup.Lookup(statTooltipTextLookup, true);
			string statTooltipText = TextManager.Text(textID);
			UIDataStore.instance.SetValue<string>("Garage." + statTooltipTextLookup, statTooltipText);
		}
	}

	/// <summary>
	/// Maps a class icon sprite name to a localised class name by exact, case-sensitive comparison.
	/// Null or unknown names return "???". It recognises the same twelve names as
	/// GetClassDescriptionString, and the two must be changed together.
	/// </summary>
	public static string GetClassString(string botClassIcon)
	{
		if (botClassIcon == "ClassIcons_Soldier") { return TextLookup.Localize("BotClassDefaultName"); }
		else if (botClassIcon == "ClassIcons_Scientist") { return TextLookup.Localize("BotClassControllerName"); }
		else if (botClassIcon == "ClassIcons_Sentinel") { return TextLookup.Localize("BotClassBurstHealerName"); }
		else if (botClassIcon == "ClassIcons_Engineer") { return TextLookup.Localize("BotClassSupportName"); }
		else if (botClassIcon == "ClassIcons_Technician") { return TextLookup.Localize("BotClassSustainedHealerName"); }
		else if (botClassIcon == "ClassIcons_Auxilary") { return TextLookup.Localize("BotClassHybridName"); }
		else if (botClassIcon == "ClassIcons_Assasin") { return TextLookup.Localize("BotClassBurstDPSName"); }
		else if (botClassIcon == "ClassIcons_Specialist") { return TextLookup.Localize("BotClassSustainedDPSName"); }
		else if (botClassIcon == "ClassIcons_Demolisher") { return TextLookup.Localize("BotClassGlassCannonDPSName"); }
		else if (botClassIcon == "ClassIcons_Guardian") { return TextLookup.Localize("BotClassHealerTankName"); }
		else if (botClassIcon == "ClassIcons_Vanguard") { return TextLookup.Localize("BotClassTankName"); }
		else if (botClassIcon == "ClassIcons_Medic") { return TextLookup.Localize("BotClassDedicatedHealerName"); }
		else { return "???"; }
	}

	/// <summary>
	/// Same twelve icon names as GetClassString, mapped to the matching "Desc" text keys. Unknown
	/// names give "???".
	/// </summary>
	public static string GetClassDescriptionString(string botClassIcon)
	{
		if (botClassIcon == "ClassIcons_Soldier") { return TextLookup.Localize("BotClassDefaultDesc"); }
		else if (botClassIcon == "ClassIcons_Scientist") { return TextLookup.Localize("BotClassControllerDesc"); }
		else if (botClassIcon == "ClassIcons_Sentinel") { return TextLookup.Localize("BotClassBurstHealerDesc"); }
		else if (botClassIcon == "ClassIcons_Engineer") { return TextLookup.Localize("BotClassSupportDesc"); }
		else if (botClassIcon == "ClassIcons_Technician") { return TextLookup.Localize("BotClassSustainedHealerDesc"); }
		else if (botClassIcon == "ClassIcons_Auxilary") { return TextLookup.Localize("BotClassHybridDesc"); }
		else if (botClassIcon == "ClassIcons_Assasin") { return TextLookup.Localize("BotClassBurstDPSDesc"); }
		else if (botClassIcon == "ClassIcons_Specialist") { return TextLookup.Localize("BotClassSustainedDPSDesc"); }
		else if (botClassIcon == "ClassIcons_Demolisher") { return TextLookup.Localize("BotClassGlassCannonDPSDesc"); }
		else if (botClassIcon == "ClassIcons_Guardian") { return TextLookup.Localize("BotClassHealerTankDesc"); }
		else if (botClassIcon == "ClassIcons_Vanguard") { return TextLookup.Localize("BotClassTankDesc"); }
		else if (botClassIcon == "ClassIcons_Medic") { return TextLookup.Localize("BotClassDedicatedHealerDesc"); }
		else { return "???"; }
	}

	/// <summary>
	/// Only three difficulty sprite names are recognised; anything else gives "???".
	/// </summary>
	public static string GetDifficultyString(string botDifficultyIcon)
	{
		if (botDifficultyIcon == "Difficulty_Icon_Easy") { return TextLookup.Localize("UIHangarBotDifficultyEasy"); }
		else if (botDifficultyIcon == "Difficulty_Icon_Medium") { return TextLookup.Localize("UIHangarBotDifficultyMedium"); }
		else if (botDifficultyIcon == "Difficulty_Icon_Hard") { return TextLookup.Localize("UIHangarBotDifficultyHard"); }
		else { return "???"; }
	}

	/// <summary>
	/// Adds a hex colour tag in front of the localised category label. Unmatched categories get a
	/// single space, the same placeholder the setup methods use for missing data.
	/// </summary>
	public static string GetAbilityCategoryString(AbilityCategory abilityCategory)
	{
		if (abilityCategory == AbilityCategory.Offensive) { return "[fa4883]" + TextManager.Text(TextID.UIHangarOffensiveLabel); }
		else if (abilityCategory == AbilityCategory.Defensive) { return "[3aff59]" + TextManager.Text(TextID.UIHangarDefensiveLabel); }
		else if (abilityCategory == AbilityCategory.Utility) { return "[ff7800]" + TextManager.Text(TextID.UIHangarUtilityLabel); }
		return " ";
	}

	/// <summary>
	/// Wraps each of six exact, case-sensitive tokens in an "[ffa200]" tag and a closing "[-]". For
	/// example, "Deals [Spark] damage" becomes "Deals [ffa200][Spark][-] damage", while "[spark]"
	/// is left as it is.
	/// </summary>
	public static string HighlightDamageTypes(string message)
	{
		message = message.Replace("[Omni]", "[ffa200][Omni][-]");
		message = message.Replace("[Spark]", "[ffa200][Spark][-]");
		message = message.Replace("[Shield]", "[ffa200][Shield][-]");
		message = message.Replace("[OMNI]", "[ffa200][OMNI][-]");
		message = message.Replace("[SPARK]", "[ffa200][SPARK][-]");
		message = message.Replace("[SHIELD]", "[ffa200][SHIELD][-]");
		return message;
	}

	/// <summary>
	/// Only the four listed damage types have names; any other value gives empty text.
	/// </summary>
	public static string GetLocalizedDamageTypeName(ModuleEffect.DamageType damageType)
	{
		switch (damageType)
		{
			case ModuleEffect.DamageType.Physical: return TextManager.Text(TextID.UIHangarStatsPhysical);
			case ModuleEffect.DamageType.Electrical: return TextManager.Text(TextID.UIHangarStatsElectrical);
			case ModuleEffect.DamageType.Plasma: return TextManager.Text(TextID.UIHangarStatsPlasma);
			case ModuleEffect.DamageType.Healing: return TextManager.Text(TextID.UIHangarStatsHealing);
		}
		return string.Empty;
	}

	/// <summary>
	/// Bracketed affects label, used in the cooldown lines. Unlisted values give empty text with no
	/// brackets.
	/// </summary>
	public static string GetAffectsString(EquipmentData.Affects affects)
	{
		switch (affects)
		{
			case EquipmentData.Affects.Self: return "[" + TextManager.Text(TextID.UIHangarAffectsSelfLabel) + "]";
			case EquipmentData.Affects.Allies: return "[" + TextManager.Text(TextID.UIHangarAffectsAlliesLabel) + "]";
			case EquipmentData.Affects.Enemies: return "[" + TextManager.Text(TextID.UIHangarAffectsEnemiesLabel) + "]";
			case EquipmentData.Affects.SelfAndAllies: return "[" + TextManager.Text(TextID.UIHangarAffectsSelfAlliesLabel) + "]";
			case EquipmentData.Affects.SelfAndEnemies: return "[" + TextManager.Text(TextID.UIHangarAffectsSelfEnemiesLabel) + "]";
			case EquipmentData.Affects.AlliesAndEnemies: return "[" + TextManager.Text(TextID.UIHangarAffectsAlliesEnemiesLabel) + "]";
			case EquipmentData.Affects.All: return "[" + TextManager.Text(TextID.UIHangarAffectsAllLabel) + "]";
		}
		return string.Empty;
	}

	/// <summary>
	/// Tooltip form of the affects label without brackets, used for the Parameter.Affects keys.
	/// Unlisted values give empty text.
	/// </summary>
	public static string GetTooltipAffectsString(EquipmentData.Affects affects)
	{
		switch (affects)
		{
			case EquipmentData.Affects.Self: return TextManager.Text(TextID.UIHangarTooltipAffectsSelfLabel);
			case EquipmentData.Affects.Allies: return TextManager.Text(TextID.UIHangarTooltipAffectsAlliesLabel);
			case EquipmentData.Affects.Enemies: return TextManager.Text(TextID.UIHangarTooltipAffectsEnemiesLabel);
			case EquipmentData.Affects.SelfAndAllies: return TextManager.Text(TextID.UIHangarTooltipAffectsSelfAlliesLabel);
			case EquipmentData.Affects.SelfAndEnemies: return TextManager.Text(TextID.UIHangarTooltipAffectsSelfEnemiesLabel);
			case EquipmentData.Affects.AlliesAndEnemies: return TextManager.Text(TextID.UIHangarTooltipAffectsAlliesEnemiesLabel);
			case EquipmentData.Affects.All: return TextManager.Text(TextID.UIHangarTooltipAffectsAllLabel);
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns the current, settable category colour. Unlisted categories get opaque black, since
	/// the three-argument Color constructor sets alpha to 1.
	/// </summary>
	public static Color GetAbilityCatergoryColour(AbilityCategory abilityCategory)
	{
		switch (abilityCategory)
		{
			case AbilityCategory.Defensive:
				return DefensiveAbilityColour;
			case AbilityCategory.Offensive:
				return OffensiveAbilityColour;
			case AbilityCategory.Utility:
				return UtilityAbilityColour;
		}
		return new Color(0f, 0f, 0f);
	}
}
