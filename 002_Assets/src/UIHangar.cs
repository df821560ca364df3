/*
 * Runs the hangar scene. Awake registers wallet, close and logout listeners, sets the faction
 * flags in the datastore and spawns a faction ambience object. InternalStart fills the commander
 * box, announces the hangar opened, hides the HUD and main camera, advances tutorial progress, and
 * fills tab badges, tooltips and the daily bonus box. InternalUpdate and wallet events re-read the
 * currency values and assign them through three properties that push each value into the
 * datastore. OnEnable and OnDisable swap music and mixer presets, with lastTrack and loggingOut
 * deciding whether the previous track resumes. Closing the scene restores the HUD and the camera
 * stored in disabledMainCamera.
 */
using Assets.Scripts.Game.Events.Systems;
using System;
using System.Linq;
using UnityEngine;
using Frontend = IGameUI;

//--------------------------------------------------------------
// Class: UIHangar
// Desc: Hangar UI handling
//--------------------------------------------------------------
public class UIHangar : TUUIBaseScene
	{
	//--------------------------------------------------------------------------
	// Inspector Variables	
	
	// String of last playing track
	private string lastTrack;
	
	// Store Toggle
	public UIToggle storeToggle;
	
	// Sounds
	public GameObject ambienceAutobot;
	public GameObject ambienceDecepticon;

    //--------------------------------------------------------------------------
    // Members

	private Color colorDecepticon = Color.white;
	/// <summary>
	/// UpdateCommander picks one of these by faction for Commander.IconColor; both start as white.
	/// </summary>
	private Color colorAutobot = Color.white;

    /// <summary>
    /// Set by the logout event and cleared in OnEnable; while true, OnDisable leaves music
    /// suspended and the mixer unchanged.
    /// </summary>
    private bool loggingOut;

	/// <summary>
	/// Backing fields for the three currency properties below; assign through the properties so the
	/// datastore is updated too.
	/// </summary>
	private uint m_nRMTCValue;
	private uint m_nRefinedEnergonValue;
	private uint m_nRawEnergonValue;

    // Only relevant for when running the hangar scene directly
    Camera disabledMainCamera;

    //--------------------------------------------------------------------------
    // Classes

    public class TUUIEvent_HangarOpened : TUUIEvent { }

    /// <summary>
    /// Dispatched, delayed, only when the scene being closed is this hangar's own object.
    /// </summary>
    public class TUUIEvent_HangarClosed : TUUIEvent { }
	
	//--------------------------------------------------------------------------
	// Unity methods	
	
	//--------------------------------------------------------------------------
	// Desc: Awake function
	void Awake()
    {
		// Registered with this object as owner; InternalOnDestroy removes the same three
		// listeners.
		EventDispatcher.instance.AddEventListener<MTXWalletUpdateEvent>(this, OnMTXWalletUpdate);
		EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnClose>(this, TUUIEventHandler_TUUIEvent_OnClose);        
		EventDispatcher.instance.AddEventListener<Assets.Scripts.Game.Events.Systems.LogoutEvent>(this, OnLoggingOut);

        // If the faction is neither AUTOBOT nor DECEPTICON, neither flag is written and no
        // ambience is spawned.
        Faction faction = Frontend.GetFactionClient();
        if (faction == Faction.AUTOBOT)
        {
            TUUIDataStore.instance.SetValue("FactionAutoBot", true);
            TUUIDataStore.instance.SetValue("FactionDecepticon", false);
        }
        if (faction == Faction.DECEPTICON)
        {
            TUUIDataStore.instance.SetValue("FactionAutoBot", false);
            TUUIDataStore.instance.SetValue("FactionDecepticon", true);
        }
		
		// Ambience
		if (faction == Faction.AUTOBOT  && ambienceAutobot != null)
		{
		  // Parenting under the hangar ties the ambience object's lifetime to this scene object.
		  GameObject ambience = Instantiate(ambienceAutobot) as GameObject;
		  ambience.transform.parent = this.gameObject.transform;
		}
		else if(faction == Faction.DECEPTICON  && ambienceDecepticon != null)
		{
		  GameObject ambience = Instantiate(ambienceDecepticon) as GameObject;
		  ambience.transform.parent = this.gameObject.transform;
		}
    }
	
	//--------------------------------------------------------------------------
	// Desc: OnDestroy function
	protected override void InternalOnDestroy()
    {
		EventDispatcher.instance.RemoveEventListener<MTXWalletUpdateEvent>(OnMTXWalletUpdate);
		EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnClose>(TUUIEventHandler_TUUIEvent_OnClose);
		EventDispatcher.instance.RemoveEventListener<Assets.Scripts.Game.Events.Systems.LogoutEvent>(OnLoggingOut);
		// The hangar handler's cached bots are dropped once the hangar is destroyed.
		HangarLogicHandler.FlushCachedBots();
    }
	
	//--------------------------------------------------------------------------
	// Desc: Start Function
	protected override void InternalStart()
	{		
		// Fills the commander datastore once at start; InternalUpdate refreshes it afterwards.
		UpdateCommander();

        EventDispatcher.instance.DispatchEvent(new TUUIEvent_HangarOpened(), true);

        // Hides UIHud and disables Camera.main, storing it in disabledMainCamera so ShowHud(true)
        // on close can re-enable it.
        ShowHud(false);

        // NotInitialized is promoted to HangarTutorial first, so the check below passes on a first
        // visit too and the tutorial instruction and mentor text are hidden.
        if (HangarManagerClient.GetHangarTutorialProgress() == TutorialSequence.HangarProgress.NotInitialized)
        {					
			HangarManagerClient.SetHangarTutorialProgress(TutorialSequence.HangarProgress.HangarTutorial);
        }
		if (HangarManagerClient.GetHangarTutorialProgress() >= TutorialSequence.HangarProgress.HangarTutorial && UITutorialInstruction.Instance != null)
        {
			UITutorialInstruction.Instance.HideInstruction(TutorialInstructionData.Priority.Override, true);			
			UITutorialMentorPanels.Instance.HideMentorText();
        }

		SetTabsNewStatus();
		SetupTooltipDatastores();
		InitNewsBox();
	}

	private void InitNewsBox()
	{
		// Both bonus flags come from the commander stats of the network user's client state.
		NetworkUserClientState ownerNetUserClientState = (NetworkUserClientState)netUser.GetComponent<NetworkUserClientState>();
		bool firstMatchBonus = ownerNetUserClientState.Character.commanderStats.FirstMatchBonusAwarded();
		bool firstWinBonus = ownerNetUserClientState.Character.commanderStats.FirstWinBonusAwarded();

		// The banner shows if either bonus is unclaimed, and the match bonus text wins: match
		// claimed but win not gives the win notice. With both claimed, none of these properties is
		// written.
		if(!firstMatchBonus || !firstWinBonus)
		{
			SetProperty("ShowDailyBonus", true);
		}
		if(!firstMatchBonus)
		{
			SetProperty("DailyBonusTooltip", TextManager.Text(TextID.UIHangarUnclaimedBonusNoticeToolTip));
			SetProperty("DailyBonusText", TextManager.Text(TextID.UIHangarUnclaimedBonusNotice));
		}
		else if(!firstWinBonus)
		{
			SetProperty("DailyBonusTooltip", TextManager.Text(TextID.UIHangarUnclaimedWinBonusNoticeToolTip));
			SetProperty("DailyBonusText", TextManager.Text(TextID.UIHangarUnclaimedWinBonusNotice));
		}
	}
	
	//--------------------------------------------------------------------------
	// Desc: Setup text for tooltips
	void SetupTooltipDatastores()
	{
		SetProperty("KBTooltipHeader", TextManager.Text(TextID.UIHangarKnowledgeBaseTooltipHeading));
		SetProperty("KBTooltipBody", TextManager.Text(TextID.UIHangarKnowledgeBaseTooltipDesc));
		
		SetProperty("OptionsTooltipHeader", TextManager.Text(TextID.UIHangarOptionsTooltipHeading));
		SetProperty("OptionsTooltipBody", TextManager.Text(TextID.UIHangarOptionsTooltipDesc));

        // RoundToInt turns 41.666668 into 42, which is inserted as the tooltip body's format
        // argument.
        string refundAmount = Mathf.RoundToInt(41.666668f).ToString();
        SetProperty("EnergonCounterTooltipHeader", TextManager.Text(TextID.UIHangarEnergonCounterTooltipHeading));
        SetProperty("EnergonCounterTooltipBody", string.Format(TextManager.Text(TextID.UIHangarEnergonCounterTooltipDesc), refundAmount));
		
		SetProperty("RelicsCounterTooltipHeader", TextManager.Text(TextID.UIHangarRelicsCounterTooltipHeading));
		SetProperty("RelicsCounterTooltipBody", TextManager.Text(TextID.UIHangarRelicsCounterTooltipDesc));
	}

    //--------------------------------------------------------------------------
    // Desc: Flags the tabs that have new content
    void SetTabsNewStatus()
	{
		//--- profile
		NetworkUserClientState ownerNetUserClientState = ((NetworkUserClientState)netUser.GetComponent<NetworkUserClientState>());
		// Becomes true if any medal or champagne moment has a newly earned count above zero, or
		// any achievement is newly acquired; null lists are skipped.
		bool hasNew = false;

		//-- Medals
		if (ownerNetUserClientState.Character.commanderStats.m_MedalsEarned != null)
		{
			if( ownerNetUserClientState.Character.commanderStats.m_MedalsEarned.Any( (a) => a.m_newlyEarnedCount > 0 ) )
			{   
				if( !hasNew )
				{
					hasNew = true;
				}
			}
		}

		//-- Champagne Moments
		if (ownerNetUserClientState.Character.commanderStats.m_ChampagneMomentsEarned != null)
		{
			if(ownerNetUserClientState.Character.commanderStats.m_ChampagneMomentsEarned.Any((a) => a.m_newlyEarnedCount > 0))
			{  
				if(!hasNew)
				{
					hasNew = true;
				}
			}
		}

		//-- Achievements
		if (ownerNetUserClientState.Character.commanderStats.m_Achievements != null)
		{
			if(ownerNetUserClientState.Character.commanderStats.m_Achievements.Any((a) => a.isNewlyAcquired))
			{
				if(!hasNew)
				{
					hasNew = true;
				}
			}
		}
		// Set profile
		SetProperty("ProfileHasNew", hasNew);
		
		//--- inventory
		hasNew = UIInventory.HasNew();
		// The profile result is overwritten here; each tab flag is computed on its own.
		SetProperty("InventoryHasNew", hasNew);

		//--- barracks -- Vehicles = garage
		hasNew = false;
		// True if any garage check or the new augment check reports something new; evaluation
		// stops at the first true.
		hasNew = UIGarage.TuningHasNew() || UIGarage.RespraysHasNew() || UIGarage.HasNewBot() || UIGarage.HasNewConsumable() || UIProfile.HasNewAugment();		
		SetProperty("BarracksHasNew", hasNew);
	}
	
	//--------------------------------------------------------------------------
	// Desc: Toggle hud display
	void ShowHud(bool show)
	{
		// With no UI root nothing happens, including the camera toggle.
		if (TUUIRoot.instance != null)
		{
			GameObject UIRoot = TUUIRoot.instance.gameObject;
			
			GameObject UIHud = GameObjectExtensions.FindChildGameObjectByName(UIRoot, "UIHud", true);
					
			// The camera is re-enabled only if an earlier hide stored it; clearing the field stops
			// a second show from touching it.
			if (show && disabledMainCamera != null)
			{
				disabledMainCamera.enabled = true;
				disabledMainCamera = null;
			}

            if (UIHud != null)
            {
                Frontend.ShouldHideUI(!show);
                UIHud.SetActive(show);
            }

            if (!show && Camera.main != null)
            {
                // Don't use CoreConsts.MAIN_BACKGROUND_CAMERA_TAG because disabling this object will reset it
                // and the skybox will stop rendering in the hangar
                disabledMainCamera = Camera.main;
                disabledMainCamera.enabled = false;
            }
		}
	}
	
	//--------------------------------------------------------------------------
	// Desc: Update commander box
	void UpdateCommander()
	{
		// Stays null when netUser is null, which leaves Commander.Active false.
		ProgressionManagerClient progressionManager = null;

        // if it's not null!
        if (netUser != null)
        {
            progressionManager = netUser.GetComponent<ProgressionManagerClient>();            
        }

		bool active = false;
		if (progressionManager != null)
		{
			Faction factionClient = Frontend.GetFactionClient();

			SetProperty("Commander.Name", Frontend.GetDisplayName());
			
			Game.Progression.LevellingData.LevellingCommanderProgressionInfo data = null;
			if (progressionManager.GetLevellingDataCommander(out data))
			{
				// The icon name is the level padded to three digits and the level text to two,
				// e.g. level 7 gives "007" and "07".
				SetProperty("Commander.Icon", data.CurrentLevel.ToString("D3"));
                SetProperty("Commander.IconColor", factionClient == Faction.AUTOBOT ? colorAutobot : colorDecepticon);
				SetProperty("Commander.CurrentLevel", data.CurrentLevel.ToString("D2"));
				// A NextLevelTotalXP of zero or less gives an empty next level, and the XP text
				// drops the target, e.g. "1500 XP" instead of "1500/2000 XP".
				SetProperty("Commander.NextLevel", (data.NextLevelTotalXP > 0) ? (data.CurrentLevel + 1).ToString("D2") : string.Empty);
				SetProperty("Commander.XPProgress", data.XPToNextLevelPerc);
				SetProperty("Commander.XPProgressTitle", "Current XP");
				SetProperty("Commander.XPProgressText", data.CurrentXP + ((data.NextLevelTotalXP > 0) ? "/" + data.NextLevelTotalXP : string.Empty) + " XP");

				// caution! :hardcode: These are datastore entries
				SetProperty("Commander.XPProgressBackground", "Red Bar");
				SetProperty("Commander.XPProgressForeground", "Red Bar");
				active = true;
			}
		}

		// Written on every call, so a failed levelling lookup hides a box that was shown earlier.
		SetProperty("Commander.Active", active);
	}

	//--------------------------------------------------------------------------
	// Desc: Event handlers	
	void TUUIEventHandler_TUUIEvent_OnClose(TUUIScene.TUUIEvent_OnClose ev)
	{
		// Close events for other scenes are ignored; only this hangar's close restores the HUD.
		if (ev.gameObject == this.gameObject)
		{
			EventDispatcher.instance.DispatchEvent(new TUUIEvent_HangarClosed(), true);
			
			ShowHud(true);
		}
	}
	
	//--------------------------------------------------------------------------
	// Desc: Whether or not we've entered the process of logging out
	void OnLoggingOut(Assets.Scripts.Game.Events.Systems.LogoutEvent ev)
	{
		loggingOut = true;
	}

    //--------------------------------------------------------------------------
    // Desc: Called when this game object is set to active, currently only done
    //       when the UI scene is opened
    void OnEnable()
    {
		//--- Audio
        AudioManager.PostEvent("DynamicMixer", Fabric.ActionType.SwitchPreset, new Fabric.SwitchPresetData { _targetPreset = "Mixer_Hangar" });
        // These audio events are posted each time the scene object becomes active.
        AudioManager.PostEvent("DSP/BitCrusher/DeathDeactivate", Fabric.ActionType.PlaySound, this.gameObject);
        AudioManager.PostEvent("DSP/FilterLowpass/Health75Up", Fabric.ActionType.PlaySound, this.gameObject);

		// The suspended track is kept so OnDisable can resume it, and loggingOut is reset so an
		// earlier logout doesn't block that.
		lastTrack = AudioManager.SuspendMusic();
		AudioManager.PlayMusic("Music_Hangar");
		loggingOut = false;
		
        if (TUUIRoot.instance == null)
        {
            // With no UI root (scene run directly), fixed sample values fill the counters.
            rmtcValue = 9875;
            refinedEnergonValue = 657894;
            rawEnergonValue = 345;
        }
        else
        {
            // Zeroed first so the counters read 0 when no wallet is available.
            rmtcValue = 0;
            refinedEnergonValue = 0;
            rawEnergonValue = 0;

            // If mtx or its account wallet is missing, the relics tooltip is replaced by the
            // update notice.
            if (mtx != null)
            {
                mtx.RefreshWallets();

                if (mtx.AccountWallet != null)
                {
                    rmtcValue = mtx.AccountWallet.GetBalance(MTXCurrency.RMTC);
                }
                else
                {
                    SetProperty("RelicsCounterTooltipBody", TextManager.Text(TextID.MTXStoreRelicsUpdate));
                }
            }
            else
            {
                SetProperty("RelicsCounterTooltipBody", TextManager.Text(TextID.MTXStoreRelicsUpdate));
            }
        }

        // The UI root is told the hangar is shown only when it exists, which the branch above
        // also tests for.
        if (TUUIRoot.instance != null)
        {
            TUUIRoot.instance.HangarShown();
        }
    }

	//--------------------------------------------------------------------------
	// Desc: Update	
	protected override void InternalUpdate()
	{
		if (TUUIRoot.instance != null)
		{
			NetworkUserClient localUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;

			// Negative values are clamped to 0 before the uint cast, which would otherwise wrap to
			// a huge number; e.g. -5 becomes 0.
			int rEnergon = HangarManagerClient.GetRefinedEnergon(localUser);
            refinedEnergonValue = (uint)(rEnergon >= 0 ? rEnergon : 0);

			int rawEnergon = HangarManagerClient.GetTotalRawEnergon(localUser);
            rawEnergonValue = (uint)(rawEnergon >= 0 ? rawEnergon : 0);

			// The relics tooltip is rewritten on every update, so it switches back once the
			// account wallet appears.
			if (mtx != null && mtx.AccountWallet != null)
			{
				SetProperty("RelicsCounterTooltipBody", TextManager.Text(TextID.UIHangarRelicsCounterTooltipDesc));

                rmtcValue = mtx.AccountWallet.GetBalance(MTXCurrency.RMTC);
            }
			else
			{
				SetProperty("RelicsCounterTooltipBody", TextManager.Text(TextID.MTXStoreRelicsUpdate));
			}
		}

        // The commander box refreshes even without a UI root.
        UpdateCommander();
    }
    
	//--------------------------------------------------------------------------
	// Desc: On wallet balance updated
	void OnMTXWalletUpdate(MTXWalletUpdateEvent ev)
	{
		// Only account wallet updates change RMTC; other wallet types are ignored while mtx
		// exists.
		if (mtx != null && ev.idType == MTXWalletIDType.ACCOUNT)
		{
            rmtcValue = mtx.AccountWallet.GetBalance(MTXCurrency.RMTC);
        }
		else if (mtx == null)
		{
			SetProperty("RelicsCounterTooltipBody", TextManager.Text(TextID.MTXStoreRelicsUpdate));
		}
	}

    //--------------------------------------------------------------------------
    // Helpers

    uint rmtcValue
    {
        // Each setter writes the value to the datastore as a string, even when it is unchanged.
        get
        {
            return m_nRMTCValue;
        }
        set
        {
            m_nRMTCValue = value;

            TUUIDataStore.instance.SetValue("Hangar.RMTCValue", m_nRMTCValue.ToString());
        }
    }

    uint refinedEnergonValue
    {
        get
        {
            return m_nRefinedEnergonValue;
        }
        set
        {
            m_nRefinedEnergonValue = value;

            TUUIDataStore.instance.SetValue("Hangar.RefinedEnergonValue", m_nRefinedEnergonValue.ToString());
        }
    }

    uint rawEnergonValue
    {
        get
        {
            return m_nRawEnergonValue;
        }
        set
        {
            m_nRawEnergonValue = value;
            
            TUUIDataStore.instance.SetValue("Hangar.RawEnergonValue", m_nRawEnergonValue.ToString());

            // Progress is the value over main plus trickle capacity, e.g. 345 / 1000 = 0.345; with
            // zero capacity, float division gives infinity or NaN.
            int capacity = HangarManagerClient.GetMainRawEnergonCapacity(netUser) + HangarManagerClient.GetTrickleRawEnergonCapacity(netUser);
            float progress = (float)value / capacity;
            TUUIDataStore.instance.SetValue("Hangar.RawEnergonProgress", progress);
        }
    }
	
	//--------------------------------------------------------------------------
	// Desc: Resume previous track and play map music
	void OnDisable()
	{
        // Music is handled only when an audio manager is registered; CloseHangar is called either
        // way.
        if (RegistrySingleton<AudioManager>.instance != null)
        {
            AudioManager.SuspendMusic();
            // While logging out, music stays suspended and the mixer is not switched back.
            if (!loggingOut)
            {
                AudioManager.PlayMusic(lastTrack);
                string mixer = GameModeAudio.GetAudioMixerPresetForCurrentGameMode();

                // A null or empty preset from the game mode falls back to "Mixer_Ingame".
                if (string.IsNullOrEmpty(mixer))
                    mixer = "Mixer_Ingame";
                AudioManager.PostEvent("DynamicMixer", Fabric.ActionType.SwitchPreset, new Fabric.SwitchPresetData { _targetPreset = mixer });
            }
        }

        Frontend.CloseHangar();
    }

    //--------------------------------------------------------------------------
    // Desc: inventory changed
    void OnInventoryChanged()
    {
		// Re-runs the tab badges so they reflect the changed inventory.
		SetTabsNewStatus();
    }
	
	//--------------------------------------------------------------------------
	// Desc: Add relics
	public void OnAddRelicsClicked()
	{
		// The relics shortcut works only once the tutorial state is Complete.
		NetworkUserClient localUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;

		// We only want to be able to do this if we've seen it before (completed tutorial)
		if (TutorialSequence.GetTutorialState(localUser) == TutorialSequence.TutorialState.Complete)
		{
			TUUIDataStore.instance.SetValue("Hangar.ShopRelicsTab", true);

			// Only set it to true if it's already false, otherwise
			// go to the tab manually
			if (storeToggle.value)
			{
				GameObject relicsTabObj = GameObject.Find("TabRelics");
				relicsTabObj.GetComponent<UIToggle>().value = true;
			}
			else
			{
				storeToggle.value = true;
			}
		}
	}
}
