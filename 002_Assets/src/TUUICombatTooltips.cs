/*
 * Shows timed or key-held tooltip panels for the local player's weapon, passive, three equipment
 * slots and three consumable slots, and fills their text through TUUIDataStore keys under
 * "CombatTooltips.". Once the owner network user exists, OnUserInstantiated caches that user's
 * components and each panel's widgets. If the game mode ruleset asks for it, it also shows the
 * panels after spawn and again on every UIRefreshPlayerCombatPanelEvent. Each panel has an on flag
 * and a reset time: an Activate method plays its tweens forward and fills text, and the matching
 * Deactivate method plays them back only once the reset time has passed. Update refreshes the
 * weapon panel every frame and drives ActivateAll and DeactivateAll from the held state of the
 * EquipmentToolTips action.
 */
using Assets.Scripts.Game.Events.Systems;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TUUICombatTooltips : MonoBehaviour
{

	/// <summary>
	/// Moved horizontally by ActivateAll, to defaultPosX on foot and to vehiclePosX when
	/// IGameUI.IsInVehicle() reports a vehicle, with y always set to 0.
	/// </summary>
	public GameObject assetsObject;
	public float defaultPosX;
	public float vehiclePosX = 210f;

	public Color offensiveColor;
	public Color defensiveColor;
	public Color utilityColor;
	public Color defaultColor;

	public TUUIBuffManager buffManager;

	/// <summary>
	/// Seconds a panel stays up when shown without reset: its reset time becomes now plus this
	/// value, and the spawn coroutines wait this long before calling DeactivateAll.
	/// </summary>
	public float elementShowTime = 5f;

	/// <summary>
	/// Each panel group pairs a root object, a title label that is reprocessed after new data is
	/// set, tweens played forward to show and backward to hide, and a widget array cached in
	/// OnUserInstantiated for re-anchoring. The public references are dereferenced without null
	/// checks, so all of them must be assigned.
	/// </summary>
	public GameObject Equipment1;
	public UILabel equipment1TitleLabel;
	public UITweener[] equipment1Tweens;
	UIWidget[] equipment1Widgets;

	public GameObject Equipment2;
	public UILabel equipment2TitleLabel;
	public UITweener[] equipment2Tweens;
	UIWidget[] equipment2Widgets;

	public GameObject Equipment3;
	public UILabel equipment3TitleLabel;
	public UITweener[] equipment3Tweens;
	UIWidget[] equipment3Widgets;

	public GameObject Consumable1;
	public UILabel consumable1TitleLabel;
	public UITweener[] consumable1Tweens;
	UIWidget[] consumable1Widgets;

	public GameObject Consumable2;
	public UILabel consumable2TitleLabel;
	public UITweener[] consumable2Tweens;
	UIWidget[] consumable2Widgets;

	public GameObject Consumable3;
	public UILabel consumable3TitleLabel;
	public UITweener[] consumable3Tweens;
	UIWidget[] consumable3Widgets;

	public GameObject Passives;
	public UILabel passivesTitleLabel;
	public UITweener[] passivesTweens;
	UIWidget[] passivesWidgets;

	public GameObject Weapons;
	public UILabel weaponsTitleLabel;
	public UITweener[] weaponsTweens;
	UIWidget[] weaponsWidgets;

	/// <summary>
	/// Set by an Activate method when it shows its panel and cleared by the matching Deactivate
	/// method. While a flag is set, further Activate calls never refill text; with reset they only
	/// move the reset time.
	/// </summary>
	bool equipment1TooltipOn = false;
	bool equipment2TooltipOn = false;
	bool equipment3TooltipOn = false;
	bool consumable1TooltipOn = false;
	bool consumable2TooltipOn = false;
	bool consumable3TooltipOn = false;
	bool passivesTooltipOn = false;
	bool weaponsTooltipOn = false;

	GameObject localUser;
	NetworkUserClientState networkUserClientState;
	CombatTooltipsData combatTooltipsData;

	/// <summary>
	/// Last vehicle state seen by ActivateAll; a change makes it hide the equipment and passive
	/// panels so they can be refilled for the new state.
	/// </summary>
	bool previousIsInVehicleState;

	/// <summary>
	/// Earliest Time.time at which the matching Deactivate method may hide the panel. Showing
	/// without reset sets it to now plus elementShowTime. Showing with reset, or calling Activate
	/// with reset while already shown, sets it to now, so the next Deactivate hides at once.
	/// Example: a panel shown at t = 12 with elementShowTime 5 gets 17, and DeactivateEquipment1 at
	/// t = 15 returns without hiding.
	/// </summary>
	float equipment1ResetTime;
	float equipment2ResetTime;
	float equipment3ResetTime;
	float consumable1ResetTime;
	float consumable2ResetTime;
	float consumable3ResetTime;
	float passivesResetTime;
	float weaponsResetTime;

	/// <summary>
	/// If the owner user is not set yet, waits for NetworkUserSingleton.OnNetworkUserReady;
	/// otherwise sets up at once with the existing user. Either way OnUserInstantiated receives the
	/// owner user.
	/// </summary>
	void OnEnable()
	{
		if (!RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser)
		{
			NetworkUserSingleton.OnNetworkUserReady += OnUserInstantiated;
		}
		else
		{
			OnUserInstantiated(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser);
		}
	}

	void OnDisable()
	{
		// Removes the ready handler so a disabled component is not set up by a later ready event.
		NetworkUserSingleton.OnNetworkUserReady -= OnUserInstantiated;
	}

	void OnUserInstantiated(NetworkUserClient user)
	{
		// The component lookups are skipped if the user's GameObject is missing, which leaves
		// combatTooltipsData and networkUserClientState unset.
		localUser = user.gameObject;

		if (localUser)
		{
			combatTooltipsData = localUser.GetComponent<CombatTooltipsData>();
			networkUserClientState = localUser.GetComponent<NetworkUserClientState>();
		}

		// The true argument includes widgets on inactive children, so panels that are hidden at
		// this point are still re-anchored later by UpdateWidgetAnchors.
		equipment1Widgets = Equipment1.GetComponentsInChildren<UIWidget>(true);
		equipment2Widgets = Equipment2.GetComponentsInChildren<UIWidget>(true);
		equipment3Widgets = Equipment3.GetComponentsInChildren<UIWidget>(true);
		consumable1Widgets = Consumable1.GetComponentsInChildren<UIWidget>(true);
		consumable2Widgets = Consumable2.GetComponentsInChildren<UIWidget>(true);
		consumable3Widgets = Consumable3.GetComponentsInChildren<UIWidget>(true);
		passivesWidgets = Passives.GetComponentsInChildren<UIWidget>(true);
		weaponsWidgets = Weapons.GetComponentsInChildren<UIWidget>(true);

		IGameModeRuleset gameModeRuleset = GameModeManager.Get().GameModeRuleset;
		bool showCombatTooltipsOnSpawn = gameModeRuleset.ShowCombatTooltipsOnSpawn;
		// When the ruleset turns spawn tooltips off, neither the first display nor the refresh
		// event listener is set up, so the panels then appear only when shown some other way, such
		// as by the held key in Update.
		if (!showCombatTooltipsOnSpawn)
		{
			return;
		}

		// Shows the panels for elementShowTime right away, then listens for refresh events that
		// repeat the display.
		StartCoroutine(OnRespawnComplete());
		EventDispatcher.instance.AddEventListener<UIRefreshPlayerCombatPanelEvent>(this, OnRespawnComplete);
	}

	private void OnDestroy()
	{
		// This runs on destroy rather than on disable, so refresh events can still arrive while
		// the object is inactive.
		EventDispatcher.instance.RemoveEventListener<UIRefreshPlayerCombatPanelEvent>(OnRespawnComplete);
	}

	/// <summary>
	/// Ignores events whose showTooltip is false; otherwise showPrompt picks the prompt coroutine
	/// or the plain one. Both starts are guarded by the active checks because Unity cannot start a
	/// coroutine on an inactive GameObject.
	/// </summary>
	void OnRespawnComplete(UIRefreshPlayerCombatPanelEvent respawnEvent)
	{
		if(!respawnEvent.showTooltip)
		{ return; }

		if(!respawnEvent.showPrompt)
		{
			if (gameObject.activeSelf && gameObject.activeInHierarchy)
			{
				StartCoroutine(OnRespawnComplete());
			}
		}
		else
		{
			if (gameObject.activeSelf && gameObject.activeInHierarchy)
			{
				StartCoroutine(OnRespawnCompleteWithPrompt());
			}
		}
	}

	/// <summary>
	/// Runs the same timed display as OnRespawnComplete, then posts a low-priority secondary
	/// notification. Its text is the TutorialPromptLoadoutMenu format with the short name of the
	/// key bound to the EquipmentToolTips action filled in.
	/// </summary>
	IEnumerator OnRespawnCompleteWithPrompt()
	{
		ActivateAll();
		yield return new WaitForSeconds(elementShowTime);
		DeactivateAll();

		string notification = System.String.Format(TextManager.Text(TextID.TutorialPromptLoadoutMenu), InputManager.GetKeyName(InputToAction.InputContext.InGame, InputToAction.BindingKeySlot.action, InputToAction.ActionIndex.EquipmentToolTips, InputToAction.ActionNameFormat.ShortName));
		IGameUI.SecondaryNotification(notification, true, 10, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
	}

	/// <summary>
	/// Shows the panels without reset, so each one gets a reset time of now plus elementShowTime in
	/// this same frame. WaitForSeconds resumes no earlier than that time, so DeactivateAll then
	/// passes the time checks set here.
	/// </summary>
	IEnumerator OnRespawnComplete()
	{
		ActivateAll();
		yield return new WaitForSeconds(elementShowTime);
		DeactivateAll();
	}

	/// <summary>
	/// Returns the largest m_Duration.m_Val1 among the effects of all groups, starting from 0, so
	/// an empty list or only non-positive durations give 0. Example: one group holding 3 and 7.5
	/// and another holding 5 give 7.5.
	/// </summary>
	float GetLongestEffectDuration(List<ModuleEffectGroup> modEffGroupList)
	{
		float longestDuration = 0;
		foreach (ModuleEffectGroup group in modEffGroupList)
		{
			List<ModuleEffect> theList = group.m_Effects;
			foreach(ModuleEffect effect in theList)
			{
				if(effect.m_Duration.m_Val1 > longestDuration)
				{
					longestDuration = effect.m_Duration.m_Val1;
				}
			}
		}
		return longestDuration;
	}

	/// <summary>
	/// Maps Defensive, Offensive and Utility to their inspector colours; any other category gets
	/// defaultColor.
	/// </summary>
	Color GetCategoryColor(AbilityCategory category)
	{
		if(category == AbilityCategory.Defensive)
		{
			return defensiveColor;
		}
		else if (category == AbilityCategory.Offensive)
		{
			return offensiveColor;
		}
		else if(category == AbilityCategory.Utility)
		{
			return utilityColor;
		}
		else
		{
			return defaultColor;
		}
	}

	/// <summary>
	/// Fills panel Equipment1 from equipment slot 0 of the bot data, and returns before touching
	/// any state when that slot has no module.
	/// </summary>
	void ActivateEquipment1(BotData myData, bool reset = false)
	{
		if (myData.m_EquipmentData[0].module == null)
		{
			return;
		}
		// Only the reset time moves here. If the panel is already shown, the method returns next,
		// so a reset while shown just makes the panel hideable at once.
		if (reset)
		{
			equipment1ResetTime = Time.time;
		}
		if (equipment1TooltipOn)
		{
			return;
		}

		equipment1TooltipOn = true;
		equipment1ResetTime = Time.time + elementShowTime;
		if(reset)
		{ equipment1ResetTime = Time.time; }
		Equipment1.SetActive(true);
		foreach (UITweener tween in equipment1Tweens)
		{
			tween.Play(true);

		}
		// Localisation keys are built from "BotCombatData", the equipment asset name and a suffix;
		// for example, an asset named X gives "BotCombatDataXEquipmentName" and
		// "BotCombatDataXEquipmentEffect".
		string name = "BotCombatData" + myData.m_EquipmentData[0].name;
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.Title", TextLookup.Localize(name + "EquipmentName"));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.Description", TextLookup.Localize(name + "EquipmentEffect"));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.Cooldown", System.String.Format(TextManager.Text(TextID.AbilityHelpCooldownSeconds), myData.m_EquipmentData[0].cooldownDuration));
		// Key and KeyBG hold the key label and its background for the panel; equipment slots 0, 1
		// and 2 use "4", "5" and "6".
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.Key", "4");
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.KeyBG", "Icon_Keyboard_Plain");

		// A positive m_DurationOverride is used as is; zero or negative falls back to the longest
		// effect duration of the slot's module. For example, override 0 with effects of 2 and 6
		// gives 6.
		float seconds = myData.m_EquipmentData[0].m_DurationOverride;
		if(seconds <= 0)
		{ seconds = GetLongestEffectDuration(myData.m_EquipmentData[0].module.m_ModuleEffects); }
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.Duration", seconds.ToString() + " seconds");

		Color color = GetCategoryColor(myData.m_EquipmentData[0].m_AbilityCategory);
		TUUIDataStore.instance.SetValue<Color>("CombatTooltips.Equipment1.CategoryColor", color);

		// ProcessText makes the title label pick up the new value, and the anchors are refreshed
		// at the end of the frame, after all the values are set.
		equipment1TitleLabel.ProcessText();
		StartCoroutine(UpdateWidgetAnchors(equipment1Widgets));
	}

	/// <summary>
	/// Same steps as ActivateEquipment1 for slot 1 into panel Equipment2, with key "5" and the
	/// duration passed through the AbilityHelpCooldownSeconds format.
	/// </summary>
	void ActivateEquipment2(BotData myData, bool reset = false)
	{
		if (myData.m_EquipmentData[1].module == null)
		{
			return;
		}
		if (reset)
		{
			equipment2ResetTime = Time.time;
		}
		if (equipment2TooltipOn)
		{
			return;
		}

		equipment2TooltipOn = true;
		equipment2ResetTime = Time.time + elementShowTime;
		if (reset)
		{ equipment2ResetTime = Time.time; }
		Equipment2.SetActive(true);
		foreach(UITweener tween in equipment2Tweens)
		{
			tween.Play(true);

		}

		string name = "BotCombatData" + myData.m_EquipmentData[1].name;
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.Title", TextLookup.Localize(name + "EquipmentName"));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.Description", TextLookup.Localize(name + "EquipmentEffect"));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.Cooldown", System.String.Format(TextManager.Text(TextID.AbilityHelpCooldownSeconds), myData.m_EquipmentData[1].cooldownDuration));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.Key", "5");
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.KeyBG", "Icon_Keyboard_Plain");
		
		float seconds = myData.m_EquipmentData[1].m_DurationOverride;
		if (seconds <= 0)
		{ seconds = GetLongestEffectDuration(myData.m_EquipmentData[1].module.m_ModuleEffects); }
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.Duration", System.String.Format(TextManager.Text(TextID.AbilityHelpCooldownSeconds), seconds.ToString()));
		
		Color color = GetCategoryColor(myData.m_EquipmentData[1].m_AbilityCategory);
		TUUIDataStore.instance.SetValue<Color>("CombatTooltips.Equipment2.CategoryColor", color);
		
		equipment2TitleLabel.ProcessText();
		StartCoroutine(UpdateWidgetAnchors(equipment2Widgets));
	}

	/// <summary>
	/// Same steps for slot 2 into panel Equipment3, with key "6".
	/// </summary>
	void ActivateEquipment3(BotData myData, bool reset = false)
	{
		if (myData.m_EquipmentData[2].module == null)
		{
			return;
		}
		if (reset)
		{
			equipment3ResetTime = Time.time;
		}
		if (equipment3TooltipOn)
		{
			return;
		}

		equipment3TooltipOn = true;
		equipment3ResetTime = Time.time + elementShowTime;
		if (reset)
		{ equipment3ResetTime = Time.time; }
		Equipment3.SetActive(true);
		foreach (UITweener tween in equipment3Tweens)
		{
			tween.Play(true);

		}

		string name = "BotCombatData" + myData.m_EquipmentData[2].name;
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment3.Title", TextLookup.Localize(name + "EquipmentName"));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment3.Description", TextLookup.Localize(name + "EquipmentEffect"));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment3.Cooldown", System.String.Format(TextManager.Text(TextID.AbilityHelpCooldownSeconds), myData.m_EquipmentData[2].cooldownDuration));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment3.Key", "6");
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment3.KeyBG", "Icon_Keyboard_Plain");

		float seconds = myData.m_EquipmentData[2].m_DurationOverride;
		if (seconds <= 0)
		{ seconds = GetLongestEffectDuration(myData.m_EquipmentData[2].module.m_ModuleEffects); }
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment3.Duration", System.String.Format(TextManager.Text(TextID.AbilityHelpCooldownSeconds), seconds.ToString()));
		
		Color color = GetCategoryColor(myData.m_EquipmentData[2].m_AbilityCategory);
		TUUIDataStore.instance.SetValue<Color>("CombatTooltips.Equipment3.CategoryColor", color);
		
		equipment3TitleLabel.ProcessText();
		StartCoroutine(UpdateWidgetAnchors(equipment3Widgets));
	}

	/// <summary>
	/// Used in a vehicle, where equipment slot 3 is shown in panel Equipment1. It shares that
	/// panel's flag, reset time and data store keys, so ActivateAll hides the panel on a vehicle
	/// state change before it can be refilled with this slot.
	/// </summary>
	void ActivateEquipmentVehicle(BotData myData, bool reset = false)
	{
		if (myData.m_EquipmentData[3].module == null)
		{
			return;
		}
		if (reset)
		{
			equipment1ResetTime = Time.time;
		}
		if (equipment1TooltipOn)
		{
			return;
		}

		equipment1TooltipOn = true;
		equipment1ResetTime = Time.time + elementShowTime;
		if (reset)
		{ equipment1ResetTime = Time.time; }
		Equipment1.SetActive(true);
		foreach(UITweener tween in equipment1Tweens)
		{
			tween.Play(true);

		}

		string name = "BotCombatData" + myData.m_EquipmentData[3].name;
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.Title", TextLookup.Localize(name + "EquipmentName"));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.Description", TextLookup.Localize(name + "EquipmentEffect"));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.Cooldown", System.String.Format(TextManager.Text(TextID.AbilityHelpCooldownSeconds), myData.m_EquipmentData[3].cooldownDuration));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.Key", "4");
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.KeyBG", "Icon_Keyboard_Plain");

		float seconds = myData.m_EquipmentData[3].m_DurationOverride;
		if (seconds <= 0)
		{ seconds = GetLongestEffectDuration(myData.m_EquipmentData[3].module.m_ModuleEffects); }
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment1.Duration", System.String.Format(TextManager.Text(TextID.AbilityHelpCooldownSeconds), seconds.ToString()));
		
		Color color = GetCategoryColor(myData.m_EquipmentData[3].m_AbilityCategory);
		TUUIDataStore.instance.SetValue<Color>("CombatTooltips.Equipment1.CategoryColor", color);
		
		equipment1TitleLabel.ProcessText();
		StartCoroutine(UpdateWidgetAnchors(equipment1Widgets));
	}

	/// <summary>
	/// Also used only in a vehicle: slot 4 goes into panel Equipment2 under its shared flag and
	/// keys, with an empty key label and the mouse scroll background instead of a number key.
	/// </summary>
	void ActivateEquipmentTransformationAction(BotData myData, bool reset = false)
	{
		if (myData.m_EquipmentData[4].module == null)
		{
			return;
		}
		if (reset)
		{
			equipment2ResetTime = Time.time;
		}
		if (equipment2TooltipOn)
		{
			return;
		}

		equipment2TooltipOn = true;
		equipment2ResetTime = Time.time + elementShowTime;
		if (reset)
		{ equipment2ResetTime = Time.time; }
		Equipment2.SetActive(true);
		foreach (UITweener tween in equipment2Tweens)
		{
			tween.Play(true);

		}

		string name = "BotCombatData" + myData.m_EquipmentData[4].name;
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.Title", TextLookup.Localize(name + "EquipmentName"));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.Description", TextLookup.Localize(name + "EquipmentEffect"));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.Cooldown", System.String.Format(TextManager.Text(TextID.AbilityHelpCooldownSeconds), myData.m_EquipmentData[4].cooldownDuration));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.Key", string.Empty);
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.KeyBG", "Icon_Mouse_Scroll");

		float seconds = myData.m_EquipmentData[4].m_DurationOverride;
		if (seconds <= 0)
		{ seconds = GetLongestEffectDuration(myData.m_EquipmentData[4].module.m_ModuleEffects); }
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Equipment2.Duration", System.String.Format(TextManager.Text(TextID.AbilityHelpCooldownSeconds), seconds.ToString()));
		
		Color color = GetCategoryColor(myData.m_EquipmentData[4].m_AbilityCategory);
		TUUIDataStore.instance.SetValue<Color>("CombatTooltips.Equipment2.CategoryColor", color);
		
		equipment2TitleLabel.ProcessText();
		StartCoroutine(UpdateWidgetAnchors(equipment2Widgets));
	}
	
	
	/// <summary>
	/// Fills Consumable1 with the first loadout consumable whose type is Probe. With no loadout, no
	/// consumables list or no probe, it falls through to the MK1 probe text.
	/// </summary>
	void ActivateConsumable1(LoadOut loadout, bool reset = false)
	{
		if (reset)
		{
			consumable1ResetTime = Time.time;
		}
		if (consumable1TooltipOn)
		{
			return;
		}

		consumable1TooltipOn = true;
		consumable1ResetTime = Time.time + elementShowTime;
		if (reset)
		{ consumable1ResetTime = Time.time; }
		Consumable1.SetActive(true);
		foreach(UITweener tween in consumable1Tweens)
		{
			tween.Play(true);

		}


		if (loadout != null && loadout.consumables != null)
		{
			foreach (WelreLia.Consumable itemUID in loadout.consumables)
			{
				ConsumableData consumable = GameItemDatabase.GetItem((int)itemUID) as ConsumableData;
				if (consumable.type == ConsumableData.ConsumableType.Probe)
				{
					TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable1.Title", TextManager.Text(consumable.localisedNameTextID));
					TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable1.Description", TextManager.Text(consumable.localisedDescriptionTextID));
					TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable1.Key", "F");
					consumable1TitleLabel.ProcessText();
					StartCoroutine(UpdateWidgetAnchors(consumable1Widgets));
					// Returning here skips the fallback text below; on this path KeyBG is not
					// written and keeps its earlier value.
					return;
				}
			}
		}

		//stat defaults
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable1.Title", TextManager.Text(TextID.MK1ProbeName));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable1.Description", TextManager.Text(TextID.MK1ProbeStats));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable1.Key", "F");
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable1.KeyBG", "Icon_Keyboard_Plain");
		consumable1TitleLabel.ProcessText();
		StartCoroutine(UpdateWidgetAnchors(consumable1Widgets));

		return;
	}

	/// <summary>
	/// Follows the same pattern as ActivateConsumable1 but picks the first consumable of type
	/// Consumable, skipping null lookups. Otherwise it falls back to the prototype label and
	/// description, with key "R".
	/// </summary>
	void ActivateConsumable2(LoadOut loadout, bool reset = false)
	{
		if (reset)
		{
			consumable2ResetTime = Time.time;
		}
		if (consumable2TooltipOn)
		{
			return;
		}

		consumable2TooltipOn = true;
		consumable2ResetTime = Time.time + elementShowTime;
		if (reset)
		{ consumable2ResetTime = Time.time; }
		Consumable2.SetActive(true);
		foreach(UITweener tween in consumable2Tweens)
		{
			tween.Play(true);

		}


		if (loadout != null && loadout.consumables != null)
		{
			foreach (WelreLia.Consumable itemUID in loadout.consumables)
			{
				ConsumableData consumable = GameItemDatabase.GetItem((int)itemUID) as ConsumableData;
				if (consumable && consumable.type == ConsumableData.ConsumableType.Consumable)
				{
					TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable2.Title", TextManager.Text(consumable.localisedNameTextID));
					TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable2.Description", TextManager.Text(consumable.localisedDescriptionTextID));
					TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable2.Key", "R");
					consumable2TitleLabel.ProcessText();
					StartCoroutine(UpdateWidgetAnchors(consumable2Widgets));
					return;
				}
			}
		}
		//stat defaults
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable2.Title", TextManager.Text(TextID.UIGamePrototypeLabel));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable2.Description", TextManager.Text(TextID.UIGamePrototypeNoneDesc));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable2.Key", "R");
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable2.KeyBG", "Icon_Keyboard_Plain");
		consumable2TitleLabel.ProcessText();
		StartCoroutine(UpdateWidgetAnchors(consumable2Widgets));	
		return;
	}

	/// <summary>
	/// Takes no loadout: the third consumable panel always shows the fixed energon shield block
	/// text with key "E".
	/// </summary>
	void ActivateConsumable3(bool reset = false)
	{
		if (reset)
		{
			consumable3ResetTime = Time.time;
		}
		if (consumable3TooltipOn)
		{
			return;
		}

		consumable3TooltipOn = true;
		consumable3ResetTime = Time.time + elementShowTime;
		if (reset)
		{ consumable3ResetTime = Time.time; }
		Consumable3.SetActive(true);
		foreach(UITweener tween in consumable3Tweens)
		{
			tween.Play(true);

		}

		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable3.Title", TextManager.Text(TextID.EnergonShieldBlockName));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable3.Description", TextManager.Text(TextID.EnergonShieldBlockStats));
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable3.Key", "E");
		TUUIDataStore.instance.SetValue<string>("CombatTooltips.Consumable3.KeyBG", "Icon_Keyboard_Plain");
		consumable3TitleLabel.ProcessText();
		StartCoroutine(UpdateWidgetAnchors(consumable3Widgets));
	}

	/// <summary>
	/// Returns the hangar label for the Ammo, Overheat and Charge fire types and a single space for
	/// any other type.
	/// </summary>
	string ReturnLocalisedFireType(WeaponData.FireType type)
	{
		if(type == WeaponData.FireType.Ammo)
		{
			return TextManager.Text(TextID.UIHangarFiringAmmoName);
		}
		else if (type == WeaponData.FireType.Overheat)
		{
			return TextManager.Text(TextID.UIHangarFiringSustainedName);
		}
		else if (type == WeaponData.FireType.Charge)
		{
			return TextManager.Text(TextID.UIHangarFiringChargeUpName);
		}
		else
		{
			return " ";
		}
	}

	/// <summary>
	/// Refills the weapon panel. It does nothing unless that panel is on and the user is known, so
	/// Update's per-frame call leaves the data store alone while the panel is hidden.
	/// </summary>
	void SetWeapon(WeaponData currentWeapon, TransformationTiers tier)
	{
		if (weaponsTooltipOn == false)
		{
			return;
		}

		if (localUser == null)
		{
			return;
		}

		// Update passes null, so the weapon is read fresh from the user's WeaponControlClient each
		// frame, and a weapon swap shows while the panel is up.
		if(!currentWeapon)
		{
			WeaponControlClient weapon = localUser.GetComponentInChildren<WeaponControlClient>();
			if(weapon)
			{
				currentWeapon = weapon.m_CurrentWeaponData;
			}
		}

		if (currentWeapon)
		{
			string name = "BotCombatData" + currentWeapon.name;
			// The damage type comes from the first primary module only, so m_PrimaryModuleData
			// must hold at least one entry.
			ModuleEffect.DamageType dType = currentWeapon.m_PrimaryModuleData[0].m_DamageType;
			WeaponData.FireType fType = currentWeapon.m_FireType;
			
			TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.Title", TextLookup.Localize(name + "WeaponName"));
			// On foot the description is the special attack heading with the module name and
			// special effect; in a vehicle it is the weapon's primary description.
			bool vehicle = IGameUI.IsInVehicle();
			if (vehicle == false)
			{
				TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.Description", TextManager.Text(TextID.UIHangarSpecialAttackHeading) + " - " + TextLookup.Localize(name + "ModuleName") + "\n" + TextLookup.Localize(name + "SpecialEffect"));
			}
			else
			{
				TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.Description", TextLookup.Localize(name + "PrimaryDesc"));
			}
			// The damage type enum value is spliced into a key, so a value named X gives
			// "UIHangarXDamageName"; the fire type label follows after a slash.
			TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.DamageType", TextLookup.Localize("UIHangar" + dType + "DamageName") + " / " + ReturnLocalisedFireType(fType));

			TextID textID;
			// The special attack text is shown only from tech tier 1 up, and only when a
			// localisation entry exists for it. Update passes the local user's current tier.
			if (tier >= TransformationTiers.TechTier1 && TextLookup.Lookup(name + "SpecialEffect", out textID))
			{
				TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.SpecialTitle", TextManager.Text(TextID.UIHangarSpecialAttackHeading) + " - " + TextLookup.Localize(name + "ModuleName"));
				TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.SpecialDescription", TextLookup.Localize(name + "SpecialEffect"));

			}
			else
			{
				TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.SpecialTitle", string.Empty);
				TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.SpecialDescription", TextManager.Text(TextID.AbilityHelpSTechUnavailable));
			}

			weaponsTitleLabel.ProcessText();
			StartCoroutine(UpdateWidgetAnchors(weaponsWidgets));
		}
		else
		{
			// With no weapon found, the panel shows the no-weapon text and clears the special and
			// damage fields, so values from an earlier weapon do not stay visible.
			TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.Title", TextManager.Text(TextID.AbilityHelpCurrentWeaponLabel));
			TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.Description", TextManager.Text(TextID.AbilityHelpNoWeaponEquipped));
			TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.SpecialTitle", string.Empty);
			TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.SpecialDescription", string.Empty);
			TUUIDataStore.instance.SetValue<string>("CombatTooltips.Weapons.DamageType", string.Empty);
			weaponsTitleLabel.ProcessText();
			StartCoroutine(UpdateWidgetAnchors(weaponsWidgets));
		}
	}

	/// <summary>
	/// Shows the weapon panel, then fills it through SetWeapon, which needs weaponsTooltipOn to be
	/// set already.
	/// </summary>
	void ActivateWeapons(WeaponData currentWeapon, TransformationTiers tier, bool reset = false)
	{
		if (reset)
		{
			weaponsResetTime = Time.time;
		}
		if (weaponsTooltipOn)
		{
			return;
		}

		weaponsTooltipOn = true;
		weaponsResetTime = Time.time + elementShowTime;
		if (reset)
		{ weaponsResetTime = Time.time; }
		Weapons.SetActive(true);
		foreach(UITweener tween in weaponsTweens)
		{
			tween.Play(true);

		}
		
		SetWeapon(currentWeapon, tier);
	}

	/// <summary>
	/// Fills the passive panel from the bot's numeric name keys on foot, or from the vehicle
	/// passive in a vehicle.
	/// </summary>
	void ActivatePassives(BotData myData, bool reset = false)
	{

		if (reset)
		{
			passivesResetTime = Time.time;
		}
		if (passivesTooltipOn)
		{
			return;
		}

		passivesTooltipOn = true;
		passivesResetTime = Time.time + elementShowTime;
		if (reset)
		{ passivesResetTime = Time.time; }
		Passives.SetActive(true);
		foreach(UITweener tween in passivesTweens)
		{
			tween.Play(true);

		}
		bool vehicle = IGameUI.IsInVehicle();
		if (vehicle == false)
		{
			TUUIDataStore.instance.SetValue<string>("CombatTooltips.Passives.Title", TextLookup.Localize(myData.m_NumericName + "PassiveName"));
			TUUIDataStore.instance.SetValue<string>("CombatTooltips.Passives.Description", TextLookup.Localize(myData.m_NumericName + "PassiveStats"));
		}
		else
		{
			// Reads the health percentage from the first effect of the first effect group of the
			// vehicle passive module, so those first entries must exist; the value is placed into
			// the VehiclePassiveDesc format.
			float modifierAmount = myData.m_VehiclePassiveData.module.m_ModuleEffects[0].m_Effects[0].m_OutputCategoryData.m_HealthPercentage.m_Val1;
			TUUIDataStore.instance.SetValue<string>("CombatTooltips.Passives.Title", TextManager.Text(TextID.VehiclePassiveName));
			TUUIDataStore.instance.SetValue<string>("CombatTooltips.Passives.Description", string.Format(TextManager.Text(TextID.VehiclePassiveDesc), modifierAmount.ToString()));
		}

		passivesTitleLabel.ProcessText();
		StartCoroutine(UpdateWidgetAnchors(passivesWidgets));
	}


	/// <summary>
	/// Hides panel Equipment1 only when it is on and Time.time has reached its reset time. The
	/// tweens play in reverse and the root object stays active. Each Deactivate method below
	/// applies the same rule to its own panel.
	/// </summary>
	void DeactivateEquipment1()
	{
		if (equipment1TooltipOn == false)
		{
			return;
		}

		if (Time.time < equipment1ResetTime)
		{
			return;
		}

		equipment1TooltipOn = false;
		foreach(UITweener tween in equipment1Tweens)
		{
			tween.Play(false);

		}
	}

	void DeactivateEquipment2()
	{
		if (equipment2TooltipOn == false)
		{
			return;
		}

		if (Time.time < equipment2ResetTime)
		{
			return;
		}

		equipment2TooltipOn = false;
		foreach(UITweener tween in equipment2Tweens)
		{
			tween.Play(false);

		}
	}

	void DeactivateEquipment3()
	{
		if (equipment3TooltipOn == false)
		{
			return;
		}

		if (Time.time < equipment3ResetTime)
		{
			return;
		}

		equipment3TooltipOn = false;
		foreach(UITweener tween in equipment3Tweens)
		{
			tween.Play(false);

		}
	}

	void DeactivateConsumable1()
	{
		if (consumable1TooltipOn == false)
		{
			return;
		}

		if (Time.time < consumable1ResetTime)
		{
			return;
		}

		consumable1TooltipOn = false;
		foreach(UITweener tween in consumable1Tweens)
		{
			tween.Play(false);

		}
	}

	void DeactivateConsumable2()
	{
		if (consumable2TooltipOn == false)
		{
			return;
		}

		if (Time.time < consumable2ResetTime)
		{
			return;
		}

		consumable2TooltipOn = false;
		foreach(UITweener tween in consumable2Tweens)
		{
			tween.Play(false);

		}
	}

	void DeactivateConsumable3()
	{
		if (consumable3TooltipOn == false)
		{
			return;
		}

		if (Time.time < consumable3ResetTime)
		{
			return;
		}

		consumable3TooltipOn = false;
		foreach(UITweener tween in consumable3Tweens)
		{
			tween.Play(false);

		}
	}

	/// <summary>
	/// Once this flag clears, the per-frame SetWeapon call from Update stops refreshing the weapon
	/// panel.
	/// </summary>
	void DeactivateWeapons()
	{
		if (weaponsTooltipOn == false)
		{
			return;
		}

		if (Time.time < weaponsResetTime)
		{
			return;
		}

		weaponsTooltipOn = false;
		foreach(UITweener tween in weaponsTweens)
		{
			tween.Play(false);

		}
	}

	void DeactivatePassives()
	{
		if (passivesTooltipOn == false)
		{
			return;
		}

		if (Time.time < passivesResetTime)
		{
			return;
		}

		passivesTooltipOn = false;
		foreach(UITweener tween in passivesTweens)
		{
			tween.Play(false);

		}
	}

	/// <summary>
	/// Shows the panels that fit the user's tier and vehicle state; consumable panels are never
	/// shown from here. With reset true, each panel it shows becomes hideable at once.
	/// </summary>
	void ActivateAll(bool reset = false)
	{
		bool combatToolTipsAble = true;
		if (combatToolTipsAble == false)
		{
			return;
		}

		if (localUser == null)
		{
			return;
		}
		
		// Requires a PlayerInterface under the user object; its bot data feeds the equipment and
		// passive panels.
		PlayerInterface player = localUser.GetComponentInChildren<PlayerInterface>();
		BotData myData = player.GetBotData();

		


		bool isInVehicle = IGameUI.IsInVehicle();
		// Equipment1 and Equipment2 carry different slots on foot and in a vehicle, so on a change
		// the shared panels and the passive panel are hidden first, letting the Activate calls
		// below refill them. The hide still waits on each panel's reset time.
		if(isInVehicle != previousIsInVehicleState)
		{//swap state
		 //disable other assets
			previousIsInVehicleState = isInVehicle;

			DeactivateEquipment1();
			DeactivateEquipment2();
			DeactivateEquipment3();
			DeactivatePassives();

		}

		TransformationTiers tier = (TransformationTiers)networkUserClientState.Character.m_Tier;

		WeaponControlClient weapon = localUser.GetComponentInChildren<WeaponControlClient>();
		WeaponData currentWeapon = null;
		if(weapon)
		{
			currentWeapon = weapon.m_CurrentWeaponData;
		}
		else
		{
			Debug.LogWarning("Could not find a weapon control in TUUICombatTooltips.ActivateAll()");
		}

		// In a vehicle the panel group shifts to vehiclePosX and, from MobileWarrior tier up,
		// shows vehicle slots 3 and 4 in the first two equipment panels; Equipment3 is not used in
		// this branch.
		if (isInVehicle)
		{
			assetsObject.transform.localPosition = new Vector2(vehiclePosX,0.0f);

			if (tier >= TransformationTiers.Base)
			{
				ActivateWeapons(currentWeapon, tier, reset);
				ActivatePassives(myData, reset);
			}
			if (tier >= TransformationTiers.MobileWarrior)
			{
				ActivateEquipmentVehicle(myData, reset);
				ActivateEquipmentTransformationAction(myData, reset);
			}
		}
		else
		{
			assetsObject.transform.localPosition = new Vector2(defaultPosX, 0.0f);

			if (tier >= TransformationTiers.Base)
			{
				ActivateWeapons(currentWeapon, tier, reset);
				ActivatePassives(myData, reset);
			}
			// On foot, the three equipment panels need both the player's tier and the game mode's
			// tier to be at MobileWarrior or above.
			if (tier >= TransformationTiers.MobileWarrior && (TransformationTiers)GameModeManagerClient.Get().GameMode.Tier >= TransformationTiers.MobileWarrior)
			{
				ActivateEquipment1(myData, reset);
				ActivateEquipment2(myData, reset);
				ActivateEquipment3(myData, reset);
			}
		}

	}

	/// <summary>
	/// m_VHeld records whether the tooltip key was held last frame. m_IsInVehicle is the vehicle
	/// state at the last key activation and is used to spot a change while the key is held.
	/// </summary>
	bool m_VHeld = false;
	bool m_IsInVehicle = false;

	void Update()
	{
		if (!localUser)
		{
			return;
		}

		// The per-frame weapon refresh reads the tier only when the panel is on. Otherwise it
		// passes Invalid, which SetWeapon never uses because it returns early.
		SetWeapon(null, weaponsTooltipOn ? (TransformationTiers)networkUserClientState.Character.m_Tier : TransformationTiers.Invalid);

		// handle button down or held;
		bool isInVehicle = IGameUI.IsInVehicle();
		// A vehicle state change counts like a new press, so the panels are reactivated for the
		// new state while the key stays held.
		bool resetTimer = m_IsInVehicle != isInVehicle;
		if (InputManager.IsActionHeld(InputToAction.ActionIndex.EquipmentToolTips, InputToAction.InputContext.InGame))
		{
			if (m_VHeld == false || resetTimer)
			{
				// Records the ViewedLoadoutTooltips progress flag on the local player each time
				// the key activates the panels.
				PlayerControlClient.localPlayer.GetComponent<PlayerInterface>().SetPlayerProgressState(ProgressStateFlags.ViewedLoadoutTooltips);

				// Reset true sets every shown panel's reset time to now, so releasing the key
				// hides them on the first frame the release is seen rather than after
				// elementShowTime.
				ActivateAll(true);
				m_VHeld = true;
				if (resetTimer)
				{
					m_IsInVehicle = isInVehicle;
				}
			}
		}
		// handle button released;
		else if (m_VHeld == true)
		{
			// Runs once per release, because m_VHeld is cleared right after.
			DeactivateAll();
			m_VHeld = false;
		}
	}

	/// <summary>
	/// Tries to hide all eight panels; each Deactivate method decides from its own reset time
	/// whether it may.
	/// </summary>
	void DeactivateAll()
	{
		DeactivateEquipment1();
		DeactivateEquipment2();
		DeactivateEquipment3();
		DeactivateConsumable1();
		DeactivateConsumable2();
		DeactivateConsumable3();
		DeactivateWeapons();
		DeactivatePassives();

	}

	/// <summary>
	/// Shows one equipment panel when the tooltip state kept for that slot in CombatTooltipsData is
	/// at least 1, then calls SetEquipmentTooltipState for the slot. Slots 0 to 2 map to Equipment1
	/// to Equipment3; other slots show nothing but still reach the set call. No reset is passed, so
	/// a panel stays up for elementShowTime.
	/// </summary>
	void OnEquipmentActivate(UIEquipmentActivationEvent evt)
	{
		int state = combatTooltipsData.GetEquipmentTooltipState(evt.equipmentSlot);
		if (state < 1)
		{
			return;
		}

		PlayerInterface player = localUser.GetComponentInChildren<PlayerInterface>();
		BotData myData = player.GetBotData();
		if(evt.equipmentSlot == 0)
		{
			ActivateEquipment1(myData);
		}
		if (evt.equipmentSlot == 1)
		{
			ActivateEquipment2(myData);
		}
		if (evt.equipmentSlot == 2)
		{
			ActivateEquipment3(myData);
		}
		combatTooltipsData.SetEquipmentTooltipState(evt.equipmentSlot);
	}

	/// <summary>
	/// Works like OnEquipmentActivate for consumables. Slots 0 and 1 need the loadout looked up by
	/// the bot's BotUID, and slot 2 needs none.
	/// </summary>
	void OnConsumableActivate(UIConsumableActivationEvent evt)
	{
		int state = combatTooltipsData.GetConsumableTooltipState(evt.consumableSlot);
		if (state < 1)
		{
			return;
		}

		PlayerInterface player = localUser.GetComponentInChildren<PlayerInterface>();
		BotData myData = player.GetBotData();
		LoadOut loadout = LoadoutHelper.GetLoadOut(myData.BotUID);

		if(evt.consumableSlot == 0)
		{
			ActivateConsumable1(loadout);
		}
		if (evt.consumableSlot == 1)
		{
			ActivateConsumable2(loadout);
		}
		if (evt.consumableSlot == 2)
		{
			ActivateConsumable3();
		}
		combatTooltipsData.SetConsumableTooltipState(evt.consumableSlot);
	}

	void OnWeaponActivate(UIWeaponActivationEvent evt)
	{
	}

	/// <summary>
	/// Re-anchors the given widgets at the end of the frame, after the data store values and label
	/// text set earlier in that frame are in place. A null or empty array ends the coroutine at
	/// once.
	/// </summary>
	IEnumerator UpdateWidgetAnchors(UIWidget[] widgets)
	{
		if (widgets == null || widgets.Length == 0)
		{
			yield break;
		}

		yield return new WaitForEndOfFrame();
		foreach (UIWidget widget in widgets)
		{
			widget.UpdateAnchors();
		}
	}
}
