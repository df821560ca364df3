/*
 * A static facade that game logic and UI code both call to reach the local player's state and to
 * drive the HUD. Its query methods look up the local owner NetworkUserClient through
 * RegistrySingleton<NetworkUserSingleton> on every call, search its hierarchy for one component
 * and return a value, or a fixed fallback when the user or component is missing. Game-mode queries
 * read rule objects from GameModeManager or GameModeManagerClient. Command methods build a UI
 * event object and send it through EventDispatcher.instance, and the notification overloads all
 * funnel into private underscore helpers that can also post a voice audio event first. A few
 * static fields hold shared state: a cached client faction, the radar object, a hide-UI flag, a
 * guest-bot override, a timer value and the pause, settings and hangar flags that the On...
 * callbacks write and the other methods read.
 */
global using LogicToUIPassthrough = IGameUI;
global using ClientFacade = IGameUI;
using Assets.Scripts.Game.Events.Systems;
using Assets.Scripts.Game.Events.Notifications;
using Assets.Scripts.Game.Events.Objective;
using Assets.Scripts.Game.Events.HUD.NPC;
using System.Collections.Generic;
using UnityEngine;
using uLink;
using WelreLia;
using Logger = Logging.Logger;
using MatchmakingTypeHelper = MatchmakingTypeExtensions;

/// <summary>
/// Don't know if we need this but I'll want a way to reduce back and forths between two files.
/// Thus this is just a proxy file
/// This only has statics
/// </summary>
public static class IGameUI {

	// Other members of the class.
	static private GameObject m_Radar;
	/// <summary>
	/// This flag is only stored and returned through ShouldHideUI and IsUIHidden; nothing else in
	/// this class reads it.
	/// </summary>
	static private bool m_hideUI = false;
	/// <summary>
	/// A one-shot switch: SetGuestBotOverride sets it, and the next OpenHangar call clears it and
	/// takes the guest-deploy path instead of opening the hangar scenes.
	/// </summary>
	static private bool m_GuestBotOverride = false;

	/// <summary>
	/// UNKNOWN means "not resolved yet"; GetFactionClient fills this in once and ClearFactionClient
	/// puts it back to UNKNOWN so the next call reads it again.
	/// </summary>
	static private Faction m_ClientFaction = Faction.UNKNOWN;

	public static void SetGuestBotOverride()
	{
		m_GuestBotOverride = true;
	}

	public static bool GetGuestBotOverride()
	{
		return m_GuestBotOverride;
	}

	/// <summary>
	/// Searches the scene for the first object tagged "Registry" on every call, so callers that
	/// need Chat each frame may want to keep the result.
	/// </summary>
	public static Chat GetChat()
	{
		GameObject objectWithTag = GameObject.FindGameObjectWithTag ("Registry");
		// Unity's bool conversion on an Object is false for both null and destroyed objects, so a
		// destroyed registry also gives null.
		if (!objectWithTag)
		{
			return null;
		}
		Chat comp = objectWithTag.GetComponent<Chat>();
		if (!comp)
		{
			return null;
		}
		return comp;
	}

	/// <summary>
	/// Returns null whenever this process is not a uLink client, whatever userIn is passed.
	/// </summary>
	public static FactionComponent GetFactionComponent(NetworkUserClient userIn = null)
	{
		FactionComponent factionComp = null;
		if (uLink.Network.isClient)
		{
			if (userIn == null)
			{
				// With no user passed in, falls back to the local owner user; that can itself be
				// null before the user has spawned, which leads to the null return below.
				userIn = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
			}
			
			if (userIn != null)
			{
				// GetComponentInChildren also checks the user's own object before its children.
				factionComp = userIn.gameObject.GetComponentInChildren<FactionComponent>();
			}
		}
		return factionComp;
	}

	/// <summary>
	/// Unlike the faction getters, this does not check uLink.Network.isClient; it only needs the
	/// owner user to exist.
	/// </summary>
	public static GameObject GetLocalUser()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			return user.gameObject;
		}

		return null;
	}

	public static void ClearFactionClient()
	{
		m_ClientFaction = Faction.UNKNOWN;
	}

	/// <summary>
	/// Once a faction has been cached, later calls return it straight away and ignore userIn. For
	/// example, the first call resolves AUTOBOT and stores it, so a later call that passes a
	/// Decepticon user still returns AUTOBOT until ClearFactionClient runs.
	/// </summary>
	public static Faction GetFactionClient(NetworkUserClient userIn = null)
	{
		// While the cache is still UNKNOWN, every call tries again, so calls made before the user
		// or its state exists keep returning UNKNOWN without caching it.
		if (m_ClientFaction == Faction.UNKNOWN && uLink.Network.isClient)
		{
			if (userIn == null)
			{
				userIn = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
			}
			
			//Get the faction once - then just return
			if (userIn != null)
			{
				// The state is looked up only on the user's own object, not its children, unlike
				// the FactionComponent search above.
				NetworkUserClientState state = userIn.gameObject.GetComponent<NetworkUserClientState>();
				if (state != null) {
					m_ClientFaction = state.Character.faction;
				}
			}
		}
		return m_ClientFaction;
	}

	/// <summary>
	/// Like GetFactionComponent, this yields null on anything that is not a uLink client.
	/// </summary>
	public static GroupingUserClient GetGroupingUser()
	{
		GroupingUserClient groupUser = null;
		if (uLink.Network.isClient)
		{
			NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
			if (user != null)
			{
				// Component.GetComponent searches the user's own object only.
				groupUser = user.GetComponent<GroupingUserClient>();
			}
		}
		return groupUser;
	}

	/// <summary>
	/// Camera.main is the first enabled camera tagged MainCamera; with none in the scene this
	/// returns null.
	/// </summary>
	public static Transform GetCameraTransform()
	{
		if (Camera.main)
		{
			return Camera.main.transform;
		}
		return null;
	}

	public static void ShouldHideUI(bool toHide)
	{
		m_hideUI = toHide;
	}

	public static bool IsUIHidden()
	{
		return m_hideUI;
	}

	/// <summary>
	/// Returns the transform of the first CharacterController found under the user, which is the
	/// bot's object, not the transform of the network user itself.
	/// </summary>
	public static Transform LocalPosition()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			CharacterController bot = user.GetComponentInChildren<CharacterController>();
			if (bot)
			{
				return bot.gameObject.transform;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns -1 as a sentinel when there is no user or no CharacterController, so callers must
	/// check for it before using the value as a size.
	/// </summary>
	public static float LocalBotHeight()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			CharacterController bot = user.GetComponentInChildren<CharacterController>();
			if (bot)
			{
				return bot.height;
			}
		}
		return -1;
	}

	/// <summary>
	/// The search starts at the root of the user's hierarchy, so a DisplayNameProviderClient on a
	/// parent or on a sibling branch is found too.
	/// </summary>
	public static string GetDisplayName()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
			
		if (user)
		{
			DisplayNameProviderClient displayNameOwner = user.transform.root.GetComponentInChildren<DisplayNameProviderClient>();
			if (displayNameOwner)
			{
				return displayNameOwner.displayName.DisplayNamePlain;
			}
		}
		// The empty-string fallback covers both a missing user and a missing name provider.
		return string.Empty;
	}

	/// <summary>
	/// Radar stays null until something registers it here; EnableRadar and DisableRadar do nothing
	/// until then, or after the object is destroyed.
	/// </summary>
	public static void SetRadar(GameObject radar){
		m_Radar = radar;
	}

	public static GameObject Radar(){
		return m_Radar;
	}

	public static void EnableRadar()
	{
		GameObject radar = Radar();
		
		if (radar)
		{
			radar.SetActive(true);
		}
	}

	public static void DisableRadar()
	{
		GameObject radar = Radar();
		
		if (radar)
		{
			radar.SetActive(false);
		}
	}

	/// <summary>
	/// Searches the user's hierarchy by the joint name "T_SH_spineBaseJ"; with no local user it
	/// returns null without searching.
	/// </summary>
	public static Transform GetBotSpineTransform()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
			
		if (user)
		{
			return GameObjectExtensions.FindChildTransformByName(user.gameObject, "T_SH_spineBaseJ", true);
		}
		return null;
	}

	/// <summary>
	/// False is returned both when the player is not in a vehicle and when the user or
	/// PlayerControl cannot be found.
	/// </summary>
	public static bool IsInVehicle()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
			
		if (user)
		{
			PlayerControl playerControl = user.gameObject.GetComponentInChildren<PlayerControl>();
			if (playerControl)
			{
				return playerControl.IsPhysicsVehicle();
			}
		}
		return false;
	}

	/// <summary>
	/// Like IsInVehicle, a missing user or PlayerControl reads as false; GetShieldUseability relies
	/// on this value.
	/// </summary>
	public static bool IsRobot()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;

		if (user)
		{
			PlayerControl playerControl = user.gameObject.GetComponentInChildren<PlayerControl>();
			if (playerControl)
			{
				return playerControl.IsRobot();
			}
		}
		return false;
	}

	/// <summary>
	/// Returns 0 when no WeaponControlClient is found, which callers cannot tell apart from a real
	/// value of 0.
	/// </summary>
	public static float GetICR()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			WeaponControlClient wc = user.gameObject.GetComponentInChildren<WeaponControlClient>();
			if (wc)
			{
				return wc.ICR;
			}
		}
		return 0.0f;
	}

	/// <summary>
	/// The UIModuleInfo is built here and passed by ref so the ModuleController can fill it; when
	/// no controller is found, the caller gets it as freshly constructed.
	/// </summary>
	public static UIModuleInfo GetUIModuleInfo()
	{
		UIModuleInfo moduleInfo = new UIModuleInfo();
		
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user)
		{
			ModuleController moduleController  = user.gameObject.GetComponentInChildren<ModuleController>();
			
			if (moduleController)
			{
                moduleController.SetupUIModuleInfo(ref moduleInfo);
			}
		}

		return moduleInfo;
	}

	/// <summary>
	/// A null target means "use the player's current target": the target comes from the
	/// UITargetInfo that PlayerTargeting builds, and only its m_Object is kept.
	/// </summary>
	public static UIModuleInfo GetUITargetModuleInfo(GameObject target)
	{
		if (!target)
		{
			NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
			if (user)
			{
				PlayerTargeting playerTarting  = user.gameObject.GetComponentInChildren<PlayerTargeting>();	
				if (playerTarting)	
				{ 
					UITargetInfo uiTargetInfo = playerTarting.SetupUITargetInfo();
					target = uiTargetInfo.m_Object;
				}
			}
		}
		
		UIModuleInfo moduleInfo = new UIModuleInfo();
		
		if (target != null)
		{
            // The ModuleController may sit above or below the target object, so both directions
            // are searched.
            ModuleController  moduleController = target.GetComponentInParentsOrChildren<ModuleController>();
			
			if (moduleController)
			{
                moduleController.SetupUIModuleInfo(ref moduleInfo);
			}
		}
		
		return moduleInfo;
	}
	
	public static PlayerControlClient GetPlayerControlComponent()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		if (user)
		{
			return user.gameObject.GetComponentInChildren<PlayerControlClient>();
		}
		return null;
	}

	public static WeaponControlClient GetWeaponControlComponent()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			return user.gameObject.GetComponentInChildren<WeaponControlClient>();
		}
		return null;
	}

	/// <summary>
	/// Never returns null: without a user or a PlayerTargeting component, a new empty UITargetInfo
	/// comes back.
	/// </summary>
	public static UITargetInfo GetUITargetInfo()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			PlayerTargeting playerTarting  = user.gameObject.GetComponentInChildren<PlayerTargeting>();	
			if (playerTarting)	
			{ 
				return playerTarting.SetupUITargetInfo();
			}
		}

		UITargetInfo uiTargetInfo = new UITargetInfo();
		return uiTargetInfo;
	}

	/// <summary>
	/// The four health and shield getters all fall back to 100; if a HUD divides current by max,
	/// the fallbacks give 100 / 100 = 1, a full bar, instead of dividing by zero.
	/// </summary>
	public static float GetMaxHealth()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			HealthComponent hp = user.gameObject.GetComponentInChildren<HealthComponent>();
			if (hp)
			{
				return hp.MaxHealth;
			}
		}
		return 100;
	}


	public static float GetMaxShield()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			HealthComponent hp = user.gameObject.GetComponentInChildren<HealthComponent>();
			if (hp)
			{
				return hp.MaxShields;
			}
		}
		return 100;
	}


	public static float GetCurrentHealth()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			HealthComponent hp = user.gameObject.GetComponentInChildren<HealthComponent>();
			if (hp)
			{
				return hp.Health;
			}
		}
		return 100;
	}


	public static float GetCurrentShield()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			HealthComponent hp = user.gameObject.GetComponentInChildren<HealthComponent>();
			if (hp)
			{
				return hp.Shields;
			}
		}
		return 100;
	}

	/// <summary>
	/// Returns the component itself, so callers can read several values with one hierarchy search
	/// instead of calling the getters above one after another.
	/// </summary>
	public static HealthComponent GetHealthComponent()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			return user.gameObject.GetComponentInChildren<HealthComponent>();
		}
		
		return null;
	}


	/// <summary>
	/// Reads from the EnergonStoreComponent and returns 0 when it is missing; GetShieldUseability
	/// compares this value against the shield cost.
	/// </summary>
	public static int GetCurrentEnergon()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			EnergonStoreComponent energonStore = user.gameObject.GetComponentInChildren<EnergonStoreComponent>();
			if (energonStore)
			{
                return energonStore.GetCurrentEnergon();
			}
		}
		return 0;
	}

	/// <summary>
	/// A warning is logged on every call that cannot find the component, so calling this each frame
	/// without a player spams the log.
	/// </summary>
	public static float GetShieldFactor()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			PlayerControlClient playerControl = user.gameObject.GetComponentInChildren<PlayerControlClient>();
			if (playerControl)
			{
				return playerControl.GetShieldFactor();
			}
		}
	    Logger.Warning(GameLog.INTERFACES, "Couldn't get shield factor, returning 0");
		
		return 0;
	}

	/// <summary>
	/// Reports whether the shield is currently active, as the PlayerControlClient says, and logs a
	/// warning with false when it cannot be found.
	/// </summary>
	public static bool GetShieldState()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			PlayerControlClient playerControl = user.gameObject.GetComponentInChildren<PlayerControlClient>();
			if (playerControl)
			{
				return playerControl.GetShieldActive();
			}
		}

	    Logger.Warning(GameLog.INTERFACES, "Couldn't get shield state, returning 0");
		
		return false;
	}

	/// <summary>
	/// True only when the player is a robot, a NetPlayerClient with shield data exists, and the
	/// current energon covers at least one second of shield use. For example, with 20 energon and a
	/// per-second cost of 25 it returns false; with exactly 25 it returns true, because the
	/// comparison is &gt;=.
	/// </summary>
	public static bool GetShieldUseability()
	{
        if (IsRobot())
        {
            // IsRobot and GetCurrentEnergon each look up the owner user again, so this method
            // searches the hierarchy several times.
            NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;

            if (user)
            {
                NetPlayerClient netPlayer = user.gameObject.GetComponentInChildren<NetPlayerClient>();
                if (netPlayer)
                {
                    ShieldData shieldData = netPlayer.GetShieldData();
                    if (shieldData)
                    {
                        if (GetCurrentEnergon() >= shieldData.EnergonCostForOneSecond())
                        {
                            return true;
                        }
                    }
                }
            }
        }

		return false; // Client does not have enough energon.
	}


	/// <summary>
	/// A slot counts as present when the index is below the equipment array length: with three
	/// entries, indices 0 to 2 give true and 3 gives false. The slot's contents are not checked.
	/// </summary>
	public static bool HasEquipment(int index)
	{
		bool retVal = false;
		
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
        {
            var pi = user.gameObject.GetComponentInChildren<PlayerInterface>();
            if (pi != null)
            {
                var botData = pi.GetBotData();
                if (botData != null)
                {
                    retVal = (index < botData.m_EquipmentData.Length);
                }
            }
		}

		return retVal;
	}

	/// <summary>
	/// The flags ride on the event; how the panel uses showTooltip and showPrompt is up to the
	/// listener.
	/// </summary>
	public static void RefreshPlayerCombatPanel(bool showTooltip = true, bool showPrompt = false)
	{
		UIRefreshPlayerCombatPanelEvent evt = new UIRefreshPlayerCombatPanelEvent();
		evt.showTooltip = showTooltip;
		evt.showPrompt = showPrompt;
		EventDispatcher.instance.DispatchEvent(evt);
	}

	// Icon sprite name
	public static string GetEquipmentIcon(int index)
	{
		// The index is used directly on m_EquipmentData, so it must be in range; HasEquipment can
		// check that first. The empty-string result covers a missing user or interface and an
		// empty slot.
		string iconName = string.Empty;
		
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			var pi = user.gameObject.GetComponentInChildren<PlayerInterface>();
			if (pi && pi.GetBotData().m_EquipmentData[index] != null)
			{
				iconName = pi.GetBotData().m_EquipmentData[index].icon;
			}
		}
 		
		return iconName;
	}
	
	/// <summary>
	/// Every out parameter gets a neutral value before any lookup, so callers get no cooldown, zero
	/// times and AbilityCategory.None when the user or components are missing.
	/// </summary>
	public static void GetEquipmentState(int index, out float cooldownDuration, out float cooldowRemaining, out bool onCooldown, out bool onCooldownReadyOveride, out AbilityCategory abilityCategory)
	{
		onCooldown = false;
		cooldownDuration = 0;
		cooldowRemaining = 0;
		onCooldownReadyOveride = false;
		
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		abilityCategory = AbilityCategory.None;
		
		if (user)
		{
			PlayerControlClient playerControl = user.gameObject.GetComponentInChildren<PlayerControlClient>();
			if (playerControl)
			{
				float cooldownTimer = playerControl.GetEquipmentCooldownTimer(index);
				// The cooldown timer is an absolute Time.time deadline; the slot is on cooldown
				// while the current time is still before it.
				if (Time.time < cooldownTimer)
				{
					onCooldown = true;
				}
				if (onCooldown)
				{
 					// For example, a deadline of 12.5 at Time.time 10.0 gives 2.5 seconds
 					// remaining.
 					cooldowRemaining = cooldownTimer - Time.time;
				}
				
				abilityCategory = playerControl.GetEquipmentAbilityCategory(index);
			}
 			// The full cooldown duration comes from the bot's equipment data and is read only
 			// while the slot is on cooldown; otherwise it stays 0.
 			if (onCooldown)
			{
				PlayerInterface playerInterface = user.gameObject.GetComponentInChildren<PlayerInterface>();
				if (playerInterface)
				{
					cooldownDuration = playerInterface.GetBotData().m_EquipmentData[index].cooldownDuration;
				}
			}
			
			// The ready override depends only on a disabled CharacterController, not on the
			// cooldown timer, so it can be true while the slot is also on cooldown.
			CharacterController characterController = user.gameObject.GetComponentInChildren<CharacterController>();
			if (characterController && !characterController.enabled)
			{
				onCooldownReadyOveride = true;
			}
		}
	}

	/// <summary>
	/// Returns the list built by the player interface, or a new empty list when none is found, so
	/// callers can iterate without a null check.
	/// </summary>
	public static List<float> GetDirectionHitmarkList()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			PlayerInterface playerInterface = user.gameObject.GetComponentInChildren<PlayerInterface>();
			if (playerInterface)
			{
 				List<float> getUIHitMarks = playerInterface.SetupUIHitMarks();
				
				return getUIHitMarks;
			}
		}
		
		return new List<float>();
	}
	
	/// <summary>
	/// Direction and damage hitmarks are kept apart; clearing one list leaves the other alone.
	/// </summary>
	public static void ClearDirectionHitmarkList()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			PlayerInterface playerInterface = user.gameObject.GetComponentInChildren<PlayerInterface>();
			if (playerInterface)
			{
				playerInterface.ClearHitMarks();
			}
		}
	}
	
	public static void ClearDamageHitmarkList()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			PlayerInterface playerInterface = user.gameObject.GetComponentInChildren<PlayerInterface>();
			if (playerInterface)
			{
				playerInterface.ClearDamageHitMarks();
			}
		}
	}

	/// <summary>
	/// Like GetDirectionHitmarkList, an empty list stands in for a missing user or interface.
	/// </summary>
	public static List<float> GetDamageHitmarkList()
	{
		NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
		
		if (user)
		{
			PlayerInterface playerInterface = user.gameObject.GetComponentInChildren<PlayerInterface>();
			if (playerInterface)
			{
 				List<float> getUIHitMarks = playerInterface.ReturnDamageHitmarkList();
				
				return getUIHitMarks;
			}
		}
		
		return new List<float>();
	}


    /// <summary>
    /// With no user or no client state this returns WelreLia.Bot.A001, not None.
    /// </summary>
    public static WelreLia.Bot CalcCurrentBotUID()
    {
        WelreLia.Bot currentBotNo = WelreLia.Bot.A001;

        NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (user != null)
        {
            NetworkUserClientState state = user.gameObject.GetComponent<NetworkUserClientState>();
            if (state != null)
            {
                currentBotNo = state.Character.currentBotId;
            }
        }

        return currentBotNo;
    }

    /// <summary>
    /// "D3" pads the number with zeros to at least three digits: 7 becomes "A007", 42 becomes
    /// "A042" and 1234 stays "A1234"; the resulting name is then looked up in the WelreLia.Bot
    /// enumeration through UidUtils.
    /// </summary>
    public static int ConvertBotNumberToBotUID(int botNo)
    {
        string botStr = "A" + botNo.ToString("D3");
        int botUID = WelreLia.UidUtils.GetUidValueFromName(typeof(WelreLia.Bot), botStr);
        return botUID;
    }

	// If player has a consumable in activeBots.localUserItems
    public static void GetConsumableState(out bool hasConsumable, out float cooldownDuration, out float cooldoRemaining, out bool onCooldown, out int numAbility, out AbilityCategory consumableAbilityCategory, out int consumableDataUID)
	{
		// Every out value is reset first, so a missing user gives no consumable, no cooldown and
		// UID 0.
		hasConsumable = false;
		numAbility = 0;
		onCooldown = false;
		cooldownDuration = 0f;
		cooldoRemaining = 0f;
		consumableAbilityCategory = AbilityCategory.None;
        consumableDataUID = 0;

        WelreLia.Bot currentBotNo = WelreLia.Bot.None;

        NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (user)
        {
            currentBotNo = CalcCurrentBotUID();
            LoadOut currentLoadout = LoadoutHelper.GetLoadOut(currentBotNo);

            // hasConsumable starts as true as soon as the loadout lists any item at all, even if
            // none of them turns out to be of the Consumable type.
            if (currentLoadout != null && currentLoadout.consumables != null && currentLoadout.consumables.Length > 0)
            {
                hasConsumable = true;
                for (int i = 0; i < currentLoadout.consumables.Length; i++)
                {
                    ConsumableData cData = GameItemDatabase.GetItem((int)currentLoadout.consumables[i]) as ConsumableData;
                    // Only entries of the Consumable type update the outputs; when several match,
                    // the last one wins. An entry whose inventory count is 0 or less sets
                    // hasConsumable to false, and a later entry does not set it back.
                    if (cData.type == ConsumableData.ConsumableType.Consumable)
                    {
                        cooldownDuration = cData.cooldownDuration;
                        consumableDataUID = cData.GetItemUID();

                        Consumable cUIDEnum = (Consumable)consumableDataUID;
                        numAbility = PlayerInventory.ConsumableCount(cUIDEnum);
                        consumableAbilityCategory = cData.m_AbilityCategory;
                        if (numAbility <= 0)
                        {
                            hasConsumable = false;
                        }
                    }
                }
            }
            
            // The cooldown comes from the player control's single consumable timer, separate from
            // the loadout scan; it uses the same absolute-deadline rule as the equipment cooldown.
            PlayerControlClient playerControl = user.gameObject.GetComponentInChildren<PlayerControlClient>();
            if (playerControl)
            {
                float cooldownTimer = playerControl.GetConsumableCooldownTimer();
                if (Time.time < cooldownTimer)
                {
                    onCooldown = true;
                }
                if (onCooldown)
                {
                    cooldoRemaining = cooldownTimer - Time.time;
                }
            }
        }
	}

    /// <summary>
    /// Unlike GetConsumableState, this does not look up the user first; it relies on
    /// CalcCurrentBotUID falling back to A001. It returns the inventory count of the last
    /// Consumable-type entry, or 0 when there is none.
    /// </summary>
    public static int GetConsumableCount()
    {
        int numAbility = 0;

        WelreLia.Bot currentBotNo = WelreLia.Bot.None;
        currentBotNo = CalcCurrentBotUID();
        LoadOut currentLoadout = LoadoutHelper.GetLoadOut(currentBotNo);

        if (currentLoadout != null && currentLoadout.consumables.Length > 0)
        {
            for (int i = 0; i < currentLoadout.consumables.Length; i++)
            {
                ConsumableData cData = GameItemDatabase.GetItem((int)currentLoadout.consumables[i]) as ConsumableData;
                if (cData.type == ConsumableData.ConsumableType.Consumable)
                {
                    int cUIDUint = cData.GetItemUID();
                    Consumable cUIDEnum = (Consumable)cUIDUint;
                    numAbility = PlayerInventory.ConsumableCount(cUIDEnum);
                }
             }
        }

        return numAbility;
    }

    public static void GetProbeState(out int probeCount)
    {
        // -1 means no user or no probe in the loadout, so callers can tell that apart from owning
        // zero probes.
        probeCount = -1;

        NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (user)
        {
            WelreLia.Bot currentBotNo = CalcCurrentBotUID();
            LoadOut currentLoadout = LoadoutHelper.GetLoadOut(currentBotNo);

            if (currentLoadout != null && currentLoadout.consumables != null && currentLoadout.consumables.Length > 0)
            {
                for (int i = 0; i < currentLoadout.consumables.Length; i++)
                {
                    ConsumableData cData = GameItemDatabase.GetItem((int)currentLoadout.consumables[i]) as ConsumableData;

                    // Same scan as the consumable methods, but this one picks entries of the Probe
                    // type; the last matching entry sets the count.
                    if (cData.type == ConsumableData.ConsumableType.Probe)
                    {
                        int cUIDUint = cData.GetItemUID();
                        Consumable cUIDEnum = (Consumable)cUIDUint;
                        probeCount = PlayerInventory.ConsumableCount(cUIDEnum);
                    }
                }
            }
        }
    }

	// GameMode functions
	public static bool IsSetup()
	{
		// Callers should check this before the GameModeManagerClient-based getters below, since
		// those dereference the game mode without null checks.
		return GameModeManager.IsInitialised;
	}

	public static bool HasTimeLimit()
	{
		// A time limit exists exactly when the current mode has a GameModeRuleTimer.
		GameModeRuleTimer timerRule = GameModeManager.GetRule<GameModeRuleTimer>();
		return (timerRule != null);
	}

	public static System.TimeSpan GetTimeLeft()
	{
		GameModeRuleTimer timerRule = GameModeManager.GetRule<GameModeRuleTimer>();
		if (timerRule)
		{
			// A negative time left is clamped to zero, so an overrun of -3.2 seconds shows
			// TimeSpan.Zero, and 75.5 becomes 1 minute 15.5 seconds.
			return System.TimeSpan.FromSeconds(System.Math.Max(timerRule.m_timeLeft, 0d));
		}
		return System.TimeSpan.Zero;
	}

	//Score rule
	public static int GetAutobotScore()
	{
		// The score getters return -1 when the mode has no score rule, so a HUD can tell "no score
		// in this mode" from a real score of 0.
		GameModeRuleScore scoreRule = GameModeManager.GetRule<GameModeRuleScore>();
		if (scoreRule)
		{
			return scoreRule.m_autobotScore;
		}
		return -1;
	}

	public static int GetDecepticonScore()
	{
		GameModeRuleScore scoreRule = GameModeManager.GetRule<GameModeRuleScore>();
		if (scoreRule)
		{
			return scoreRule.m_decepticonScore;
		}
		return -1;
	}

	public static int GetAutobotScoreTarget()
	{
		GameModeRuleScore scoreRule = GameModeManager.GetRule<GameModeRuleScore>();
		if (scoreRule)
		{
			return scoreRule.m_autobotScoreTarget;
		}
		return -1;
	}

	public static int GetDecepticonScoreTarget()
	{
		GameModeRuleScore scoreRule = GameModeManager.GetRule<GameModeRuleScore>();
		if (scoreRule)
		{
			return scoreRule.m_decepticonScoreTarget;
		}
		return -1;
	}

    public static bool GetIsGameRaidable()
    {
        // The next raid and mode getters dereference GameModeManagerClient.Get().GameMode
        // directly, so they need a manager and a loaded game mode.
        return GameModeManagerClient.Get().GameMode.isRaidable;
    }

    public static int GetAttackerRaidObjectiveTarget()
    {
        return GameModeManagerClient.Get().GameMode.attackerRaidObjectiveTarget;
    }

	public static string GetCurrentGameModeName()
	{
	    return GameModeManagerClient.Get().GameMode.name;
	}

	public static ScorebarPrefabType GetGameModeHUDPrefab()
	{
        GameModeManagerClient gameModeManager = GameModeManagerClient.Get();
        if (!gameModeManager)
        {
            // Each missing link in the manager, mode and ruleset chain logs an error and returns
            // ScorebarPrefabType.None, so the HUD can skip the scorebar instead of failing.
            Logger.Error(UILog.COMPONENTS, "IGameUI:GetGameModeHUDPrefab No gameModeManagerClient found, returning " + ScorebarPrefabType.None);
            return ScorebarPrefabType.None;
        }

        IGameMode gameMode = gameModeManager.GameMode;
        if (gameMode == null)
        {
            Logger.Error(UILog.COMPONENTS, "IGameUI:GetGameModeHUDPrefab No gameMode found, returning " + ScorebarPrefabType.None);
            return ScorebarPrefabType.None;
        }

        IGameModeRuleset gamemodeRuelset = gameMode.gameModeTemplateRuleset;
        if (gamemodeRuelset == null)
        {
            Logger.Error(UILog.COMPONENTS, "IGameUI:GetGameModeHUDPrefab No ruleset found, returning " + ScorebarPrefabType.None);
            return ScorebarPrefabType.None;
        }
	
        return gamemodeRuelset.scorebarPrefabType;
	}

	public static bool HasLimitedLives()
	{
		return GameModeManagerClient.Get().GameMode.hasLimitedLives;
	}

	public static System.TimeSpan GetRaidTime()
	{
        // The remaining raid time comes from the client manager's raid dispatcher; like the other
        // direct getters, it needs the manager to exist.
        return GameModeManagerClient.Get().RaidDispatcher.GetRaidTimeRemanining();
	}
	
	//Ticket rule
	public static int GetAutobotKills()
	{
		// The ticket getters use the same -1 convention as the score getters when the mode has no
		// ticket rule.
		GameModeRuleTickets ticketRule = GameModeManager.GetRule<GameModeRuleTickets>();
		if (ticketRule)
		{
			return ticketRule.m_autobotKills;
		}
		return -1;
	}
	
	public static int GetDecepticonKills()
	{
		GameModeRuleTickets ticketRule = GameModeManager.GetRule<GameModeRuleTickets>();
		if (ticketRule)
		{
			return ticketRule.m_decepticonKills;
		}
		return -1;
	}

	public static int GetAutobotKillsMax()
	{
		GameModeRuleTickets ticketRule = GameModeManager.GetRule<GameModeRuleTickets>();
		if (ticketRule)
		{
			return ticketRule.m_autobotKillsMax;
		}
		return -1;
	}
	
	public static int GetDecepticonKillsMax()
	{
		GameModeRuleTickets ticketRule = GameModeManager.GetRule<GameModeRuleTickets>();
		if (ticketRule)
		{
			return ticketRule.m_decepticonKillsMax;
		}
		return -1;
	}

	public static bool IsRunning()
	{
		// False when there is no client game-mode manager yet; OpenDeathScreen checks the same
		// flag without this null guard.
		GameModeManagerClient gameModeManager = GameModeManagerClient.Get();
		if (gameModeManager)
		{
			return gameModeManager.IsRunning;
		}
		return false;
	}


	// UI interface functions
	public static void PrimaryNotification(string text, bool state, int duration = 3, Faction faction = Faction.UNKNOWN, string voiceOverAudioEvent = null, 
	                                       GameObject killer = null, GameObject target = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
	    // Raw text skips the TextID lookup, so every call logs a localization warning before it
	    // shares the common path.
	    Logger.Warning(GameLog.INTERFACES, "Localization: Primary Notification: '" + text + "'\nnon-text ID, this might not be localized");
		_PrimaryNotification(text, state, duration, faction, voiceOverAudioEvent, killer, target, priority);
	}

    public static void PrimaryNotification(LocalizedString text, bool state, int duration, Faction faction = Faction.UNKNOWN, string voiceOverAudioEvent = null,
                                           GameObject killer = null, GameObject target = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
    {
        // When the caller gives no voice event, the LocalizedString's own voice event is used;
        // this overload has no default duration, unlike the string and TextID ones.
        if(voiceOverAudioEvent == null)
            voiceOverAudioEvent = text.GetVoiceAudioEvent();
        
        _PrimaryNotification(text.GetLocalizedText(), state, duration, faction, voiceOverAudioEvent, killer, target, priority);       
    }

	public static void PrimaryNotification(TextID textID, bool state, int duration = 3, Faction faction = Faction.UNKNOWN, string voiceOverAudioEvent = null, 
	                                       GameObject killer = null, GameObject target = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
		// An unknown TextID still sends the notification, with empty text and no voice fallback.
		TextEntry textEntry = TextManager.TextEntry(textID);
		string text = textEntry != null ? textEntry.text : string.Empty;

		// Hack to add a voice event if one was not assigned by the caller, a TextID asset is more likely to have one associated.
		if(voiceOverAudioEvent == null && textEntry != null)
			voiceOverAudioEvent = textEntry.voice;
        
		_PrimaryNotification(text, state, duration, faction, voiceOverAudioEvent, killer, target, priority);		
	}
	
	public static void PrimaryNotification(TextID dmTextID, TextID conTextID, int duration, 
	                                       string audioEvent = null, GameObject killer = null, GameObject target = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
		// The text is chosen by the cached client faction: dmTextID for AUTOBOT, conTextID for
		// DECEPTICON, always shown with state true. Any other faction, including an unresolved
		// UNKNOWN, logs an error and shows nothing.
		Faction fac = GetFactionClient();
		if(fac == Faction.AUTOBOT)
		{
			_PrimaryNotification(TextManager.Text(dmTextID), true, duration, fac, audioEvent, killer, target, priority);
		}
		else if (fac == Faction.DECEPTICON)
		{
			_PrimaryNotification(TextManager.Text(conTextID), true, duration, fac, audioEvent, killer, target, priority);
		}		
		else
		{
			Debug.LogError("Failed to find client faction to display text: \n" + dmTextID + "\n" + conTextID);
		}
	}
	
	private static void _PrimaryNotification(string text, bool state, int duration, Faction faction = Faction.UNKNOWN, 
	                                         string voiceOverAudioEvent = null, GameObject killer = null, GameObject target = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
		// All public primary overloads end here, so this is the only place the event fields are
		// filled.
		UIPrimaryNotificationEvent evt = new UIPrimaryNotificationEvent();

		evt.text = text;
		evt.state = state;
		evt.duration = duration;
		evt.faction = faction;
		evt.killer = killer;
		evt.target = target;
		evt.priority = priority;

		// The voice event is posted before the notification is sent; a null event plays no audio.
		if(voiceOverAudioEvent != null)
		{
			AudioManager.PostEvent(voiceOverAudioEvent);
		}

		EventDispatcher.instance.DispatchEvent(evt);
	}

	public static void HidePrimaryNotification()
	{
		// Hiding is a normal notification with state false, empty text, zero duration and the
		// Overwrite priority level.
		_PrimaryNotification(string.Empty, false, 0, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Overwrite);
	}

	
	public static void SecondaryNotification(LocalizedString textID, bool state, int duration, Faction faction = Faction.UNKNOWN,
	                                         string voiceOverAudioEvent = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
		// Unlike the primary LocalizedString overload, this one does not take a voice event from
		// the LocalizedString; only the voiceOverAudioEvent argument plays.
		_SecondaryNotification(textID.GetLocalizedText(), state, duration, faction, voiceOverAudioEvent, priority);		
	}
	public static void SecondaryNotification(TextID textID, bool state, int duration, Faction faction = Faction.UNKNOWN,
	                                         string voiceOverAudioEvent = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
		_SecondaryNotification(TextManager.Text(textID), state, duration, faction, voiceOverAudioEvent, priority);		
	}

	public static void SecondaryNotification(string text, bool state, int duration = 3, Faction faction = Faction.UNKNOWN, 
	                                         string voiceOverAudioEvent = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
	    // Raw text logs a localization warning on every call, as the primary string overload does.
	    Logger.Warning(GameLog.INTERFACES, "Localization: Secondary Notification: '" + text + "'\nnon-text ID, this might not be localized");
		_SecondaryNotification(text, state, duration, faction, voiceOverAudioEvent, priority);
	}
	
	private static void _SecondaryNotification(string text, bool state, int duration, Faction faction = Faction.UNKNOWN, 
	                                           string voiceOverAudioEvent = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
		// Secondary events carry no killer or target, unlike primary ones.
		UISecondaryNotificationEvent evt = new UISecondaryNotificationEvent();

		evt.text = text;
		evt.state = state;
		evt.duration = duration;
		evt.faction = faction;
		evt.priority = priority;
		
		if(voiceOverAudioEvent != null)
		{
			AudioManager.PostEvent(voiceOverAudioEvent);
		}

		EventDispatcher.instance.DispatchEvent(evt);
	}

	public static void HideSecondaryNotification()
	{
		_SecondaryNotification(string.Empty, false, 0, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Overwrite);
	}


	public static void TertiaryNotification(LocalizedString textID, bool state, int duration, Faction faction = Faction.UNKNOWN,
	                                        string voiceOverAudioEvent = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
		// The tertiary overloads mirror the secondary ones; here even the string overload has no
		// default duration.
		_TertiaryNotification(textID.GetLocalizedText(), state, duration, faction, voiceOverAudioEvent, priority);
	}
	public static void TertiaryNotification(TextID textID, bool state, int duration, Faction faction = Faction.UNKNOWN,
	                                        string voiceOverAudioEvent = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
		_TertiaryNotification(TextManager.Text(textID), state, duration, faction, voiceOverAudioEvent, priority);
	}

	public static void TertiaryNotification(string text, bool state, int duration, Faction faction = Faction.UNKNOWN, 
	                                        string voiceOverAudioEvent = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
	    Logger.Warning(GameLog.INTERFACES, "Localization: Tertiary Notification: '" + text + "'\nnon-text ID, this might not be localized");
		_TertiaryNotification(text, state, duration, faction, voiceOverAudioEvent, priority);
	}

	private static void _TertiaryNotification(string text, bool state, int duration, Faction faction = Faction.UNKNOWN,
	                                          string voiceOverAudioEvent = null, TUUINotification.PriorityLevel priority = TUUINotification.PriorityLevel.Overwrite)
	{
		// The same shape as the secondary helper: audio is posted first, then the event is sent.
		UITertiaryNotificationEvent evt = new UITertiaryNotificationEvent();
		
		evt.text = text;
		evt.state = state;
		evt.duration = duration;
		evt.faction = faction;
		evt.priority = priority;
		
		if(voiceOverAudioEvent != null)
		{
			AudioManager.PostEvent(voiceOverAudioEvent);
		}

		EventDispatcher.instance.DispatchEvent(evt);
	}

	public static void HideTertiaryNotification()
	{
		// Hides the tertiary line with state false, empty text and zero duration.
		_TertiaryNotification(string.Empty, false, 0, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Overwrite);
	}

	public static void AutobotsVictory(TextID message = TextID.GenericHUDAutobotWin, int delay = 0)
	{
	    // The three game-over methods differ only in the winner and the default message; delay is
	    // passed to the listener unchanged.
	    GameOverEvent evt = new GameOverEvent(GameOverEvent.GameWinner.AUTOBOT);
        evt.message = message;
        evt.delay = delay;
        EventDispatcher.instance.DispatchEvent(evt);
	}

    public static void DecepticonsVictory(TextID message = TextID.GenericHUDDecepticonWin, int delay = 0)
	{
        GameOverEvent evt = new GameOverEvent(GameOverEvent.GameWinner.DECEPTICON);
        evt.message = message;
        evt.delay = delay;
        EventDispatcher.instance.DispatchEvent(evt);
	}

    public static void MatchDrawn(TextID message = TextID.GenericHUDDraw, int delay = 0)
    {
       GameOverEvent evt = new GameOverEvent(GameOverEvent.GameWinner.DRAW);
       evt.message = message;
       evt.delay = delay;
       EventDispatcher.instance.DispatchEvent(evt);
    }

    public static void AFKNotification(TextID title, TextID details, NetworkKick.KickType type, float time)
    {
        // Title and details are turned from TextIDs into text here, so listeners receive plain
        // strings plus the seconds left before the kick.
        UIAFKNotificationEvent afkEvent = new UIAFKNotificationEvent();
        afkEvent.timeTillKick = time;
        afkEvent.title = TextManager.Text(title);
        afkEvent.details = TextManager.Text(details);
        afkEvent.type = type;
        EventDispatcher.instance.DispatchEvent(afkEvent);
    }

    public static void AFKHanagarConfirmation(TextID title, TextID details)
    {
        UIAFKHangarConfirmationEvent afkEvent = new UIAFKHangarConfirmationEvent();
        afkEvent.title = TextManager.Text(title);
        afkEvent.details = TextManager.Text(details);
        EventDispatcher.instance.DispatchEvent(afkEvent);
    }

    public static void AFKServerShutdownWarning(string title, string details)
    {
        // Unlike the other AFK popups, this one takes strings that are already built, not TextIDs.
        UIAFKServerShutdownWarningEvent afkEvent = new UIAFKServerShutdownWarningEvent();
        afkEvent.title = title;
        afkEvent.details = details;
        EventDispatcher.instance.DispatchEvent(afkEvent);
    }

    public static void AFKKickingClientToHangar()
    {
        // These two AFK events carry no data; listeners act on the event type alone.
        EventDispatcher.instance.DispatchEvent(new UIAFKKickingClientToHangarEvent());
    }

	public static void ReturnToKeyboardNotification()
	{
		EventDispatcher.instance.DispatchEvent(new UIAFKReturnToKeyboardEvent());
	}


	public static void OnDeath(GameObject dealer, GameObject receiver, string weapon)
	{
		// Both objects are required; with either one null, the call only logs an error and no kill
		// event is sent. A null weapon is passed through.
		if (dealer == null || receiver == null)
		{
			Logger.Error(GameLog.INTERFACES, "OnDeath: " + dealer + ":" + receiver + ":" + weapon);
			return;
		}
		
		UIOnDeathEvent evt = new UIOnDeathEvent();
		evt.dealer = dealer;
		evt.receiver = receiver;
		evt.weapon = weapon;
		EventDispatcher.instance.DispatchEvent(evt);
	}
	
	public static void AddGenericKillLog(GameObject player, string icon, string action)
	{
		// Sends a kill-log entry built from a player, an icon name and an action string instead of
		// a dealer and receiver pair.
		UIGenericKillLogEvent evt = new UIGenericKillLogEvent();
		evt.player = player;
		evt.icon = icon;
		evt.action = action;	
		EventDispatcher.instance.DispatchEvent(evt);		
	}

    /// <summary>
    /// Shows UI elements for game HUD critical notifications
    /// </summary>
    public static void CriticalNotification(string text, TUUICriticalNotifications.notificationPriority priority, float duration = -1, bool removeNotification = false, string voiceOverAudioEvent = null)
    {
        // The duration default of -1 and removeNotification are forwarded unchanged; what they
        // mean is left to the notification listener.
        Logger.Warning(GameLog.INTERFACES, "Localization: Primary Notification: '" + text + "'\nnon-text ID, this might not be localized");
        _CriticalNotification(text, priority, duration, removeNotification,voiceOverAudioEvent);
    }

    private static void _CriticalNotification(string text, TUUICriticalNotifications.notificationPriority priority, float duration = -1, bool removeNotification = false, string voiceOverAudioEvent = null)
    {
        // Critical notifications follow the same audio-then-send order as the other notification
        // helpers.
        UICriticalNotificationEvent evt = new UICriticalNotificationEvent();
        evt.text = text;
        evt.priority = priority;
        evt.duration = duration;
        evt.removeNotification = removeNotification;

        if (voiceOverAudioEvent != null)
        {
            AudioManager.PostEvent(voiceOverAudioEvent);
        }
        EventDispatcher.instance.DispatchEvent(evt);
    }

    public static void ChampAwardNotification(string icon, string text, string streakStyle, float delay)
    {
        // Note the field mapping: the delay argument goes into evt.duration and streakStyle into
        // evt.streakNum.
        UIAwardBannerEvent evt = new UIAwardBannerEvent();
        evt.mainText = text;
        evt.iconName = icon;
        evt.streakNum = streakStyle;
        evt.duration = delay;
        EventDispatcher.instance.DispatchEvent(evt);
    }

    public static TextID GetGameModeEnterMessageForFaction(Faction faction)
    {
        // Uses GameModeManager.Get(), not the client manager. With no mode loaded, or a faction
        // other than the two teams, it returns TextID.Unassigned.
        IGameMode gameMode = GameModeManager.Get().GameMode;
        if (gameMode != null)
        {
            switch (faction)
            {
                case Faction.AUTOBOT:
                    return gameMode.autobotEnterText;
                case Faction.DECEPTICON:
                    return gameMode.decepticonEnterText;
                default:
                    break;
            }
        }
        return TextID.Unassigned;
    }

	/// <summary>
	/// Querie for the remaining energon pool.  Map enrgon pool for SECTOR highlight.
	/// </summary>
	/// <returns>
	/// The remaining energon pool.
	/// </returns>
	public static float GetMapEnergonPoolLeft()
	{
		// The three energon-pool getters return 100 when the mode has no energon-pool rule.
		GameModeRuleEnergonPool energon = GameModeManager.GetRule<GameModeRuleEnergonPool>();
		if (energon)
		{
			return energon.GetEnergonPoolLeft();
		}
		return 100;
	}

    public static float GetAutobotEnergonPool()
    {
        GameModeRuleEnergonPool energon = GameModeManager.GetRule<GameModeRuleEnergonPool>();
        if (energon)
        {
            return energon.GetAutobotEnergonPool();
        }
        return 100;
    }

    public static float GetDecepticonEnergonPool()
    {
        GameModeRuleEnergonPool energon = GameModeManager.GetRule<GameModeRuleEnergonPool>();
        if (energon)
        {
            return energon.GetDecepticonEnergonPool();
        }
        return 100;
    }

    public static float GetAutobotHQHealth()
    {
        // HQ health also falls back to 100 when the mode has no inventory rule.
        var inventory = GameModeManager.GetRule<GameModeRuleInventory>();
        if (inventory != null)
            return inventory.GetHQHealth(Faction.AUTOBOT);

        return 100;
    }

    public static float GetDecepticonHQHealth()
    {
        var inventory = GameModeManager.GetRule<GameModeRuleInventory>();
        if (inventory != null)
            return inventory.GetHQHealth(Faction.DECEPTICON);

        return 100;
    }

    public static GameModeDefenceStatus GetDefenceMapStatus()
    {
        // Without an inventory rule, this logs an error, adding the mode name when the manager is
        // initialised, and returns a default GameModeDefenceStatus.
        var inventory = GameModeManager.GetRule<GameModeRuleInventory>();
        if (inventory != null)
            return inventory.GetDefenceStatus();
        else
        {
            string error = "No inventory found, returning default";
            if(GameModeManager.IsInitialised)
                error += "On: " + GameModeManagerClient.Get().GameMode.name;
            Logger.Error(GameLog.INTERFACES, error);
        }

        return new GameModeDefenceStatus();
    }

	public static void SetKOTHCapturePointActive(KOTHCapturePointComponent capturePoint)
	{
		// Capture-point activation and deactivation are separate event types that carry the same
		// component reference.
		UIKOTHCapturePointActiveEvent evt = new UIKOTHCapturePointActiveEvent();
		evt.capturePoint = capturePoint;
		EventDispatcher.instance.DispatchEvent(evt);
	}

	public static void SetKOTHCapturePointInactive(KOTHCapturePointComponent capturePoint)
	{
		UIKOTHCapturePointInactiveEvent evt = new UIKOTHCapturePointInactiveEvent();
		evt.capturePoint = capturePoint;
		EventDispatcher.instance.DispatchEvent(evt);
	}

	public static void SetTimerActive(bool active = true)
	{
		// Only sends the show/hide event; the time shown is kept apart, in timerTimeRemaining.
		UISetTimerActiveEvent evt = new UISetTimerActiveEvent();
		evt.active = active;
		EventDispatcher.instance.DispatchEvent(evt);
	}

	/// <summary>
	/// A plain holder written by SetTimerTimeRemaining and read by GetTimerTimeRemaining. It is not
	/// tied to the GameModeRuleTimer value that GetTimeLeft reports.
	/// </summary>
	private static System.TimeSpan timerTimeRemaining = new System.TimeSpan();

	public static void SetTimerTimeRemaining(System.TimeSpan timeSent)
	{
		timerTimeRemaining = timeSent;
	}

	public static System.TimeSpan GetTimerTimeRemaining()
	{
		return timerTimeRemaining;
	}

	public static void SetPublicMissionActive(bool active = true)
	{
		UIPublicMissionActiveEvent evt = new UIPublicMissionActiveEvent();
		evt.active = active;
		EventDispatcher.instance.DispatchEvent(evt);
	}

	public static void SetPublicMissionData(TextID textHUDid, Color barColour, int iconIdx)
	{
		// Sends the mission text, bar colour and icon index in one event; progress is sent
		// separately.
		UISetPublicMissionDataEvent evt = new UISetPublicMissionDataEvent();
		evt.textHUDId = textHUDid;
		evt.barColour = barColour;
		evt.iconIdx = iconIdx;
		EventDispatcher.instance.DispatchEvent(evt);
	}

	public static void SetPublicMissionProgress(float progress)
	{
		UISetPublicMissionProgressEvent evt = new UISetPublicMissionProgressEvent();
		evt.progress = progress;
		EventDispatcher.instance.DispatchEvent(evt);
	}

	/// <summary>
	/// These flags record what the menu scenes reported through the On... callbacks and
	/// SetPauseMenuConfirmation, not what was asked for; OpenPauseMenu reads them.
	/// </summary>
	static private bool s_pauseMenuOpen = false;
	static private bool s_settingsMenuOpen = false;
	static private bool s_pauseMenuConfirmationOpen = false;

    public static bool IsPauseMenuOpen()
	{
		return s_pauseMenuOpen;
	}
	
	public static bool IsSettingsMenuOpen()
	{
		return s_settingsMenuOpen;
	}
	
	public static bool IsPauseMenuConfirmationOpen()
	{
		return s_pauseMenuConfirmationOpen;
	}
	
	public static void SetPauseMenuConfirmation(bool open) 
	{
		s_pauseMenuConfirmationOpen = open;
	}

    public static void OpenPauseMenu()
    {
	    // The pause menu is not opened over the hangar scene.
	    if (IsHangarOpen())
	    {
	        return;
	    }

		// The flags are set only once the scene calls OnPauseMenuOpen or OnSettingsMenuOpen, so
		// this guard covers calls made after those callbacks.
		if((IsPauseMenuOpen() || IsSettingsMenuOpen())) // This check should already be happening but we're seeing preious session's packets behaving badly and trying to reopen the menu.
		{
			return;
		}
        // Not thread safe. looking for better method. 
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIOptionsMenu", TUUILayer.OptionsMenu));
    }

	public static void OnPauseMenuOpen()
	{
		// Pushes the PauseMenu input context; each push needs a matching PopContext in
		// OnPauseMenuClosed or OnSettingsMenuClosed.
		InputManager.PushContext(InputToAction.InputContext.PauseMenu);
		s_pauseMenuOpen = true;
    }
	
	public static void OnSettingsMenuOpen()
	{
		// Moves from the pause state to the settings state without touching the input context, so
		// the PauseMenu context pushed earlier stays until OnSettingsMenuClosed pops it.
		s_pauseMenuOpen = false;
		s_settingsMenuOpen = true;
	}

    /// <summary>
    /// Only asks for the scene to close; s_pauseMenuOpen is cleared later, when the scene calls
    /// OnPauseMenuClosed.
    /// </summary>
    public static void ClosePauseMenu()
    {
        // Not thread safe. looking for better method. 
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIOptionsMenu"));
    }

	public static void OnPauseMenuClosed()
	{
		// Pops the context pushed in OnPauseMenuOpen before clearing the flag.
		InputManager.PopContext(InputToAction.InputContext.PauseMenu);
		s_pauseMenuOpen = false;
	}

    public static void CloseSettingsMenu()
    {
        // The settings scene is named "UIOptions", unlike the pause menu scene "UIOptionsMenu".
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIOptions"));
    }

	public static void OnSettingsMenuClosed()
	{
		// Pops the PauseMenu context that is still on the stack from the pause menu that led into
		// settings.
		InputManager.PopContext(InputToAction.InputContext.PauseMenu);
		s_settingsMenuOpen = false;
	}

	public static void WaitForPlayerOppopsingSideJoined(uLink.NetworkViewID viewID)
	{
		UIWaitForPlayerOpposingSideJoinedEvent evt = new UIWaitForPlayerOpposingSideJoinedEvent();
		evt.viewID = viewID;
		EventDispatcher.instance.DispatchEvent(evt);
	}
	
	public static void ShowUIOverview(bool show = true)
	{
		// Looks up the garage object by name each call; without it, or its UIGarage component,
		// nothing happens.
		GameObject garageObject = GameObject.Find ("UIGarage");
		if(garageObject != null)
		{
			UIGarage uiGarage = garageObject.GetComponent<UIGarage>();
			if(uiGarage != null)
			{
				bool alreadyOpen = TUUIDataStore.instance.GetValue<bool>("Garage.OverviewButton.Selected");
				
				// Showing always calls ShowOverview; hiding closes the subscreen only when the
				// data-store flag says the overview button is selected, otherwise it does nothing.
				if(show)
				{
					uiGarage.ShowOverview();
				}

				if(!show && alreadyOpen)
				{
					uiGarage.CloseSubscreen();
				}
			}
		}
	}
	
	public static bool HasUserClickedDeploy()
	{
		// False also covers a missing garage object or component.
		bool isDeploying = false;
		
		GameObject garageObject = GameObject.Find ("UIGarage");
		if(garageObject != null)
		{
			UIGarage uiGarage = garageObject.GetComponent<UIGarage>();
			if(uiGarage != null)
			{
				isDeploying = uiGarage.m_bClickedDeploy;
			}
		}
		
		return isDeploying;
	}

    public static void OpenDeathScreen()
	{
		// The death screen opens only while the match is running.
		if(!GameModeManagerClient.Get().IsRunning)
			return;

        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIDeathScreen", TUUILayer.UIDeathScreen));
    }

	/// <summary>
	/// Set through SetHangarInstanceOpenBool and cleared by CloseHangar. IsHangarOpen does not read
	/// it; that method asks TUUIRoot whether the "UIHangar" scene is open.
	/// </summary>
	static private bool s_hangarInstanceOpen = false;

	public static bool IsHangarOpen()
	{
		// Without a TUUIRoot instance the hangar counts as closed.
		if (TUUIRoot.instance == null)
		{
			return false;
		}
		return TUUIRoot.instance.IsSceneOpened("UIHangar");
	}

	public static bool IsHangarInstanceOpen()
	{
		return s_hangarInstanceOpen;
	}

	/// <summary>
	/// The guest path comes first so that a pending guest deploy is not blocked by the
	/// hangar-already-open check below. It closes the pause menu, clears the one-shot override,
	/// asks the server by RPC to deploy the guest bot from the owner's network view, enables the
	/// waiting camera and returns without opening any hangar scenes. That path needs a local owner
	/// user and a main camera.
	/// </summary>
	public static void OpenHangar()
	{
		// Spawning guest should not be blocked by anything
		if (m_GuestBotOverride)
		{
			ClosePauseMenu();

	        uLink.NetworkView netview = uLink.NetworkView.Get(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.gameObject);
			m_GuestBotOverride = false;
			netview.RPC("DeployGuestBotRequest",uLink.RPCMode.Server);

			// If this is hidden when the PlayerWaitingState is in operation, this stops it from running properly.
			GameObject mainCamera = Camera.main.gameObject;
			if (mainCamera != null)
			{
				WaitForPlayersCameraComponent tpCameraWFP = mainCamera.GetComponent<WaitForPlayersCameraComponent>();
				tpCameraWFP.enabled = true;
			}
			return;
		}
	    // On the normal path, a second call while the hangar scene is open does nothing.
	    if (IsHangarOpen())
	    {
	        return;
	    }

        ClosePauseMenu();


        // The background, hangar and deploying scenes are opened on their own layers in this
        // order, and the ground-bridge scene is hidden.
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIBackground", TUUILayer.Background));

		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIHangar", TUUILayer.Menu3));

		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIDeploying", TUUILayer.Deploying));

		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene("UIGroundBridge"));

		// The waiting camera is enabled on this path too, so both hangar paths leave it running.
		GameObject camera = Camera.main.gameObject;
		if (camera != null)
		{
			WaitForPlayersCameraComponent tpCameraWFP = camera.GetComponent<WaitForPlayersCameraComponent>();
			tpCameraWFP.enabled = true;
		}
		GameModeManagerClient gameMode = GameModeManagerClient.Get();
		// The local player is marked as in the hangar; CloseHangar clears this mark.
		gameMode.PlayerStatus.SetPlayerInHangar(GetLocalUser(), true);
	}

	public static void CloseHangar()
	{ 
		// The in-hangar mark and the instance flag are cleared even when the hangar scene is
		// already closed; this method does not close the "UIHangar" scene itself.
		GameModeManagerClient gameMode = GameModeManagerClient.Get();
		gameMode.PlayerStatus.SetPlayerInHangar(GetLocalUser(), false);

		s_hangarInstanceOpen = false;

		if (!IsHangarOpen())
		{
	        return;
		}

	    // Unused bundles are unloaded only while the hangar scene is still reported open.
	    BundleLoader.UnloadUnusedAsync();
	}

	public static void SetHangarInstanceOpenBool(bool isOpen)
	{
		s_hangarInstanceOpen = isOpen;
	}

    public static void SetMatchmakingProgress(string progressa, string progressd, string buttonLabelProgress, string gameMap, string gameMode,
                                              GameModeTier gameTier, string avgWaitTime, string currentWaitTime, string gameModeTextID, MatchmakingPanel matchmakingPanel,
                                              float fCurrnetWaitTime)
    {
        // Copies every argument into one progress event; fCurrnetWaitTime is the numeric wait
        // time, sent next to the preformatted currentWaitTime string.
        UIMatchmakingProgressEvent evt = new UIMatchmakingProgressEvent();
        evt.matchmakingPanel = matchmakingPanel;
        evt.progressa = progressa;
        evt.progressd = progressd;
        evt.buttonLabelProgress = buttonLabelProgress;
        evt.gameMap = gameMap;
        evt.gameMode = gameMode;
        evt.gameTier = gameTier;
        evt.avgWaitTime = avgWaitTime;
        evt.currentWaitTime = currentWaitTime;
        evt.gameModeTextID = gameModeTextID;
        evt.fCurrnetWaitTime = fCurrnetWaitTime;

        EventDispatcher.instance.DispatchEvent(evt);
    }

    public static void StopMatchmakingProgress()
    {
        // The close event only sets close to true.
        UIMatchmakingProgressCloseEvent evt = new UIMatchmakingProgressCloseEvent();
        evt.close = true;

        EventDispatcher.instance.DispatchEvent(evt);
    }
	
	/// <summary>
	/// Opens the match making progress UI
	/// </summary>
	/// <param name="progressa">string.  Label that displays additional information on the current progress.  Eg. "4 possible maps" </param>
	/// <param name="progressd">string.  Label that displays additional information on the current progress.  This one got used as PlayTier.ToString</param>
	/// <param name="buttonLabelProgress">string.  Label that displays additional information on the current progress.  Eg. "4 maps searched" </param>
	/// <param name="avgWaitTime">string.  Label displaying the expected wait time.</param>
	/// <param name="currentWaitTime">string.  Label displaying the time the player has currently waited</param>
	public static void OpenMatchmaking(string progressa, string progressd, string buttonLabelProgress, string avgWaitTime, string currentWaitTime,
                                       string gameModeTextID, TextID titleTextID, MatchmakingPanel matchmakingPanel, float fCurrnetWaitTime, bool challengeMode)
    {
        // The open event carries the same progress labels as SetMatchmakingProgress, plus the
        // title, the challenge-mode flag and the panel to use.
        UIMatchmakingOpenEvent evt = new UIMatchmakingOpenEvent();
        evt.matchmakingPanel = matchmakingPanel;
        evt.progressa = progressa;
        evt.progressd = progressd;
        evt.buttonLabelProgress = buttonLabelProgress;
        evt.avgWaitTime = avgWaitTime;
        evt.currentWaitTime = currentWaitTime;
        evt.gameModeTextID = gameModeTextID;
        evt.fCurrnetWaitTime = fCurrnetWaitTime;
        evt.challengeMode = challengeMode;
        evt.titleTextID = titleTextID;


        EventDispatcher.instance.DispatchEvent(evt);
    }

    public static void SetMatchmakingHeader(TextID title,TextID headerTextID, bool challengeMode = false)
    {
        // Only the title and header text IDs and the challenge flag are sent.
        UIMatchmakingSetHeaderTextEvent headerEvent = new UIMatchmakingSetHeaderTextEvent();

        headerEvent.headerTextID = headerTextID;
        headerEvent.titleTextID = title;
        headerEvent.challengeMode = challengeMode;
        EventDispatcher.instance.DispatchEvent(headerEvent);
    }

    // Helper function, in the interface so it can call it more easily.
    public static void OpenMatchmakingJoinQueue()
    {
        // Sends a join-queue event with no data.
        UIMatchmakingJoinQueueEvent joinQueueEvent = new UIMatchmakingJoinQueueEvent();
        EventDispatcher.instance.DispatchEvent(joinQueueEvent);
    }

    // Helper function, in the interface so it can call it more easily.
    public static void OpenMatchmakingStartingMatch(TextID title, TextID headerTextID, float timeUntilMatchStart, bool showAbortButton = true,string gameMap ="",string gameMode ="",string gameModeTextID = "", bool challengeMode = false)
    {
        // The map, mode and text-ID strings default to empty and the abort button to shown.
        UIMatchmakingStartingMatchEvent startingEvent = new UIMatchmakingStartingMatchEvent();
        startingEvent.titleTextID = title;
        startingEvent.headerTextID = headerTextID;
        startingEvent.timeUntilMatchStart = timeUntilMatchStart;
        startingEvent.showAbortButton = showAbortButton;
        startingEvent.gameMap = gameMap;
        startingEvent.gameMode = gameMode;
        startingEvent.gameModeTextID = gameModeTextID;
        startingEvent.challengeMode = challengeMode;

        EventDispatcher.instance.DispatchEvent(startingEvent);
    }

    public static void EquipmentActivated(int equipmentSlot)
    {
        // Equipment and consumable activations pass only a slot index; weapon activation passes
        // nothing.
        UIEquipmentActivationEvent evt = new UIEquipmentActivationEvent();
        evt.equipmentSlot = equipmentSlot;
        EventDispatcher.instance.DispatchEvent(evt);
    }

    public static void ConsumableActivated(int consumableSlot)
    {
        UIConsumableActivationEvent evt = new UIConsumableActivationEvent();
        evt.consumableSlot = consumableSlot;
        EventDispatcher.instance.DispatchEvent(evt);
    }

    public static void WeaponActivated()
    {
        UIWeaponActivationEvent evt = new UIWeaponActivationEvent();
        EventDispatcher.instance.DispatchEvent(evt);
    }

    public static void HUDElementAdd(LogicHUDElementTrigger element)
    {
        // Add sends the logic-side trigger; Update sends the defence scorebar element itself.
        UIHUDElementAddEvent evt = new UIHUDElementAddEvent();
        evt.hudElementTrigger = element;
        EventDispatcher.instance.DispatchEvent(evt);
    }

    public static void HUDElementUpdate(TUUIScorebarDefenceV2HUDElement element)
    {
        UIHUDElementUpdateEvent evt = new UIHUDElementUpdateEvent();
        evt.hudElement = element;
        EventDispatcher.instance.DispatchEvent(evt);
    }

    public static bool IsFadeShown()
    {        
        // Looks for the "UIDeploying" object, the scene OpenHangar opens; without it, or its
        // component, no fade is reported.
        GameObject fadingObject = GameObject.Find("UIDeploying");
		if(fadingObject != null)
		{
            UIDeploying fadingColour = fadingObject.GetComponent<UIDeploying>();
            if (fadingColour != null && fadingColour.IsFadeShown())
            {
                return true;
            }
        }
        return false;
    }

    public static void FadeToBlack(bool toBlack, bool showDeployingWheel = false, float duration = 0.0f)
    {       
        // A duration of 0 is the default, passed through to the fade listener unchanged.
        UIFadeEvent evt = new UIFadeEvent();
        evt.toBlack = toBlack;
        evt.showDeployingWheel = showDeployingWheel;
        evt.duration = duration;
        EventDispatcher.instance.DispatchEvent(evt);
    }

    public static void FadeToBlackInOut(float fadeToBlackInDuration, float fadeToBlackOutDuration, float holdAtBlackDuration)
    {
        UIFadeInOutEvent evt = new UIFadeInOutEvent();
        evt.fadeToBlackInDuration = fadeToBlackInDuration; // Time it takes to fully fade to black in seconds, set to zero for no transition
		evt.fadeToBlackOutDuration = fadeToBlackOutDuration; // Time it takes to fully fade to clear in seconds, set to zero for no transition
		evt.holdAtBlackDuration = holdAtBlackDuration; // How long to stay at fully black in seconds, set to zero for no hold
        EventDispatcher.instance.DispatchEvent(evt);
    }

    public static void UpdatedZoomLevel(int level)
    {
        // Passes the new minimap zoom level to listeners as a plain integer.
        MinimapZoomChangedEvent evt = new MinimapZoomChangedEvent();
        evt.level = level;
        EventDispatcher.instance.DispatchEvent(evt);
    }

	public static void ShowLoadingWheel(bool isShowing, int layer)
	{
		// The layer is a plain int passed to the event constructor along with the show flag.
		UIShowLoadingWheelEvent evt = new UIShowLoadingWheelEvent(isShowing, layer);
		EventDispatcher.instance.DispatchEvent(evt);
	}

	public static void OpenTierProgression(bool doProgression)
	{
	}

	public static void OpenUIPOSConfirmation()
	{
		// Closes any open confirmation scene first, then opens it again on the Popup3 layer, so a
		// repeat call reopens it instead of stacking a second copy.
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPOSConfirmation", true));
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIPOSConfirmation", TUUILayer.Popup3));
	}

	public static void CloseSelectorHUD()
	{
		// The removal event is sent with owningObject left null.
		RemoveSelectorHUDMessage evt = new RemoveSelectorHUDMessage ();
		evt.owningObject = null;
		EventDispatcher.instance.DispatchEvent(evt);
	}

	public static void OpenPlayerWaiting()
	{
		// last person from a team left sp dont display message if its not pvp and is not in challenge mode
		GameModeManagerClient gameManager = GameModeManagerClient.Get();
		// When the game is over, or the ruleset's matchmaking type is not PvP, the waiting screen
		// is skipped and the local user's transfer component ends deploying instead.
		if (gameManager.IsGameOver
		    || !MatchmakingTypeHelper.IsPvP(gameManager.GameModeRuleset.matchmakingType))
		{
			GetLocalUser().GetComponent<UserTransferClient>().EndDeploying();
			return;
		}

		// Players already playing, or in the hangar after playing, never get the waiting screen; a
		// player with no status record falls through and sees it.
		GameModePlayerStatus.PlayerStatus playerStatus = gameManager.PlayerStatus.GetPlayerStatus(PlayerControlClient.localPlayer);
		if (playerStatus != null)
		{
			if (playerStatus.Playing() == true || playerStatus.InHangarFromPlaying() == true)
			{
				return;
			}
		}

		// Otherwise the waiting scene opens on the PopupTierProgress layer.
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIPlayerWaiting", TUUILayer.PopupTierProgress));
	}

    public static void ProxyInstantiated(GameObject proxyObject)
    {
        // The proxy events for instantiation, spawn and leave each carry only the proxy object.
        UIProxyInstantiatedEvent evt = new UIProxyInstantiatedEvent();
        evt.proxyObject = proxyObject;
		EventDispatcher.instance.DispatchEvent(evt);
    }

	public static void ProxySpawned(GameObject proxyObject)
	{
		UIProxySpawnedEvent evt = new UIProxySpawnedEvent();
		evt.proxyObject = proxyObject;
		EventDispatcher.instance.DispatchEvent(evt);
	}

	public static void ProxyLeave(GameObject proxyObject)
	{
		UIProxyLeaveEvent evt = new UIProxyLeaveEvent();
		evt.proxyObject = proxyObject;
		EventDispatcher.instance.DispatchEvent(evt);
	}
	
	public static void SetUITargetNoHide(bool enabled)
	{
		// Forwards the no-hide flag for the target UI as an event.
		UISetTargetNoHideEvent evt = new UISetTargetNoHideEvent();
		evt.noHideEnabled = enabled;
		EventDispatcher.instance.DispatchEvent(evt);
	}
}
