/*
 * Shows the quick match menu and starts a matchmade game for the local player's current bot. Start
 * reads the player's matchmaking tier and keeps it in a field for the click handlers. It shows the
 * EnergonQuest and KOTH options only from the advanced tier up, then hides any option whose
 * ruleset GameModeProvider reports as unavailable. Each mode button ends in SetupQuickMatch, which
 * sends the request and closes the scene. OnDestroy undoes the input context and cursor change
 * made in OnEnable.
 */
using Assets.Scripts.Game.Events.Systems;
using System.Collections.Generic;
using UnityEngine;
using WelreLia;
using GameModeSelectionSets = MatchmakingSettings.GameModeSelectionSets;

/// <summary>
/// The script for the UIQuickMatch scene.
/// </summary>
public class UIQuickMatch : MonoBehaviour 
{
	public GameObject tdmModeObject;
	public GameObject eqModeObject;
	public GameObject kothModeObject;

	/// <summary>
	/// Set only in Start. If Start returns early it keeps the enum's default value, which the click
	/// handlers still compare against.
	/// </summary>
	UserMatchmakingTier tier;

	void Start()
	{
		// Without a local player, Start returns before reading the tier, so every option keeps the
		// visibility it was authored with.
		GameObject localPlayer = PlayerControlClient.localPlayer;
		if (!localPlayer)
		{
			//Not in in a local game at the moment?
			return;
		}
		UserGameModeFilter userFilter = IGameUI.GetLocalUser().GetComponent<UserGameModeFilter>();
		tier = (UserMatchmakingTier)userFilter.GetMatchmakingTierForPlayer();
		
		//Disabled by default, only players of the advanced tier and above may use them.
		if(tier < UserMatchmakingTier.AdvancedPlayer)
		{
			eqModeObject.SetActive(false);
			kothModeObject.SetActive(false);
		}
		else
		{
			eqModeObject.SetActive(true);
			kothModeObject.SetActive(true);
		}
		//Check if rulesets are available and enabled serverside, disable option if not
		if(!RegistrySingleton<GameModeProvider>.instance.IsGameModeWithRulesetAvailable(GameModeRulesetId.TDM))
		{
			// TDM has no tier gate. Only server availability can hide it.
			tdmModeObject.SetActive(false);
		}
		if(!RegistrySingleton<GameModeProvider>.instance.IsGameModeWithRulesetAvailable(GameModeRulesetId.EnergonQuest))
		{
			eqModeObject.SetActive(false);
		}
		if(!RegistrySingleton<GameModeProvider>.instance.IsGameModeWithRulesetAvailable(GameModeRulesetId.KOTH))
		{
			kothModeObject.SetActive(false);
		}
	}

	void OnEnable()
	{
		//Allows me to use the escape key to close the panel
		InputManager.PushContext(InputToAction.InputContext.NoInputWithoutPause);
		//Unlock the mouse if it's locked
		InputManager.UnlockCursor(gameObject);
	}

	void OnDestroy()
	{
		//Allows me to use the escape key to close the panel
		InputManager.PopContext(InputToAction.InputContext.NoInputWithoutPause);
		//Lock the mouse if it's unlocked
		InputManager.LockCursor(gameObject);
	}

	void SetupQuickMatch(GameModeRulesetId rulesetId, GameModeSelectionSets gameModeSet)
	{
		// Wraps the single ruleset in a one-element list, so every request goes through the list
		// overload.
		SetupQuickMatch(new List<GameModeRulesetId>(){rulesetId}, gameModeSet);
	}
	
	/// <summary>
	/// Only rulesetId[0] drives the display event, so an empty list throws when it is indexed.
	/// </summary>
	void SetupQuickMatch(List<GameModeRulesetId> rulesetId, GameModeSelectionSets gameModeSet)
	{
		GameObject netUser = IGameUI.GetLocalUser();
		TUUIConnectorClient uiConnector = netUser.GetComponent<TUUIConnectorClient>();
		GameObject localPlayer = PlayerControlClient.localPlayer;
		PlayerControlClient playerControl = localPlayer.GetComponent<PlayerControlClient>();
		BotData botData = playerControl.GetBotData();
		string botBuildName = botData.NumericName;

		QuickMatchData quickMatchData = new QuickMatchData();
		quickMatchData.BotBuildName = botBuildName;
		quickMatchData.VehicleMode = false;
		quickMatchData.GameModeRulesets = rulesetId.ToArray();
		quickMatchData.selectionSet = gameModeSet;
		quickMatchData.UseMatchmaking = true;

		// A null ruleset sends the event with blank mode, icon and map text and an Invalid tier.
		IGameModeRuleset modeRuleset = RegistrySingleton<GameModeProvider>.instance.GetRuleSetById(rulesetId[0]);
		UserMatchmakingTier userTier = (UserMatchmakingTier)netUser.GetComponent<UserGameModeFilter>().GetMatchmakingTierForPlayer();
		UIMatchmakingSetGameMapModeEvent matchingInfoEvent = new UIMatchmakingSetGameMapModeEvent();

		if (modeRuleset != null)
		{
			matchingInfoEvent.mode = TextManager.Text(modeRuleset.RulesetNameTextId);
			matchingInfoEvent.map = string.Empty;
			matchingInfoEvent.icon = GetModeIcon(modeRuleset.RulesetNameTextId);
			// True for non-PvP matchmaking types, so co-op style modes show only the player's own
			// faction progress.
			matchingInfoEvent.onlyShowOwnFactionProgress = !MatchmakingTypeExtensions.IsPvP(modeRuleset.matchmakingType);
			// Tiers below IntermediatePlayer are cast directly to GameModeTier. Any higher tier
			// becomes Invalid.
			matchingInfoEvent.tier = (GameModeTier)(userTier < UserMatchmakingTier.IntermediatePlayer ? userTier : UserMatchmakingTier.Invalid);
		}
		else
		{
			matchingInfoEvent.mode = string.Empty;
			matchingInfoEvent.map = string.Empty;
			matchingInfoEvent.onlyShowOwnFactionProgress = false;
			matchingInfoEvent.icon = string.Empty;
			matchingInfoEvent.tier = GameModeTier.Invalid;
		}
		// The display event is dispatched before the request is sent and the scene is closed.
		EventDispatcher.instance.DispatchEvent(matchingInfoEvent);

		uiConnector.QuickMatchRequest(quickMatchData);
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIQuickMatch"));
	}

	string GetModeIcon(TextID rulesetNameTextId) 
	{
		// Any text id not listed here falls back to the TDM icon.
		switch(rulesetNameTextId) 
		{
			case TextID.GameModeTDM: 
				return "Grounbridge_Icon_TDMGM";
			case TextID.GameModeKOTH: 
				return "Grounbridge_Icon_KOTHGM";
			case TextID.GameModeDefense: 
				return "Grounbridge_Icon_DefenceGM";
			case TextID.GameModeEnergonQuest: 
				return "Grounbridge_Icon_EQuestGM";
			default: 
				return "Grounbridge_Icon_TDMGM";
		}
	}

	void OnTDMClick()
	{
		SetupQuickMatch(GameModeRulesetId.TDM, GameModeSelectionSets.TDM);
	}

	void OnDefenceClick()
	{
		//no defense below the advanced tier
		if (tier >= UserMatchmakingTier.AdvancedPlayer)
		{
			// Defence is requested with selection set None, as EnergonQuest is.
			SetupQuickMatch(GameModeRulesetId.DefenseV2, GameModeSelectionSets.None);
		}
	}
	
	void OnEQClick()
	{
		//no eq below the advanced tier
		if (tier >= UserMatchmakingTier.AdvancedPlayer)
		{
			SetupQuickMatch(GameModeRulesetId.EnergonQuest, GameModeSelectionSets.None);
		}
	}

	void OnKOTHClick()
	{
		//no koth below the advanced tier
		if (tier >= UserMatchmakingTier.AdvancedPlayer)
		{
			SetupQuickMatch(GameModeRulesetId.KOTH, GameModeSelectionSets.KOTH);
		}
	}

	void OnCancelClick()
	{
		// Closes the scene without sending a match request.
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIQuickMatch"));
	}


}
