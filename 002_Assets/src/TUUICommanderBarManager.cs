/*
 * Keeps the commander rank bar in the UI data store in step with the local user's commander
 * levelling progress. Start handles the owner network user at once, or waits for
 * NetworkUserSingleton.OnNetworkUserReady. That handler registers a property-change listener on
 * the character's commander progression info and caches the ProgressionManagerClient. The first
 * setup, every later change and every re-enable after setup call UpdateCommander. It spawns
 * floating XP delta labels, writes level, progress and faction values under Hangar.Commander keys,
 * then lets UpdateBoostedLevel rewrite the progress text with any boosted rank. OnDestroy drops
 * the event subscription and the listener.
 */
using UnityEngine;
using Game.Progression.LevellingData;



public class TUUICommanderBarManager : MonoBehaviour {

    public Color colorAutobot;
    public Color colorDecepticon;
    public GameObject addXpMarkPrefab, removeXpMarkPrefab;
    public GameObject assetsPanelObject;

    public GameObject boostedRankIcon;

    /// <summary>
    /// Listener returned by AddChangeHandler, kept so OnDestroy can hand it back to
    /// RemoveChangeHandler.
    /// </summary>
    private PropertySystem.PropertyChangeListener CommanderProgressionInfoHandler;
    private ProgressionManagerClient progressionManager;

    /// <summary>
    /// XP seen on the previous update, used to size the floating delta label. It starts at 0, so
    /// the first successful update shows the whole current XP as a gain.
    /// </summary>
    private float m_lastValue = 0.0f;

    /// <summary>
    /// Refreshes the bar on re-enable, but only once OnUserInstantiated has cached the progression
    /// manager and the owner user exists; otherwise UpdateCommander would log its not-initialized
    /// error.
    /// </summary>
    private void OnEnable()
    {

        //wait until we are finished initializing
        if (progressionManager == null)
        {
            return;
        }
        //if user isnt ready
        if (NetworkUserSingleton.instance.OwnerNetworkUser == null)
        {
            return;
        }

        UpdateCommander();

    }

    private void OnDisable()
    {

    }
	
	// Use this for initialization
	void Start () {

        // Without an owner user yet, setup waits for the ready event; otherwise it runs now with
        // the existing user.
        if (!NetworkUserSingleton.instance.OwnerNetworkUser)
        {
            NetworkUserSingleton.OnNetworkUserReady += OnUserInstantiated;
        }
        else
        {
            OnUserInstantiated(NetworkUserSingleton.instance.OwnerNetworkUser);
        }

	}

    void OnUserInstantiated(NetworkUserClient user)
    {
        CharacterData character = user.GetComponent<NetworkUserClientState>().Character;
        // Any change under this property path triggers a full UpdateCommander.
        CommanderProgressionInfoHandler = character.AddChangeHandler("CharacterProgressionInfo.CommanderProgressionInfo", CommanderProgressionInfoChanged);
        // Cached before UpdateCommander, which refuses to run while this is null.
        progressionManager = user.GetComponent<ProgressionManagerClient>();

        UpdateCommander();
    }


    void CommanderProgressionInfoChanged(object data, System.Text.StringBuilder path, object val, object key)
    {
        UpdateCommander();
    }

    void OnDestroy()
    {
        // Unsubscribing does nothing harmful when Start never subscribed.
        NetworkUserSingleton.OnNetworkUserReady -= OnUserInstantiated;

        NetworkUserClient localUser = RegistrySingleton<NetworkUserSingleton>.instance != null ? RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser : null;

        // The listener is only removed while an owner user still exists and a handler was
        // registered.
        if (localUser != null && CommanderProgressionInfoHandler.handler != null)
        {
            CharacterData character = localUser.GetComponent<NetworkUserClientState>().Character;
            character.RemoveChangeHandler(CommanderProgressionInfoHandler);
        }

    }

    void UpdateCommander()
    {
        bool userHasCommanderData = false;
        NetworkUserClient localUser = NetworkUserSingleton.instance.OwnerNetworkUser;

        if (localUser == null || progressionManager == null)
        {
            Logging.Logger.Error(GameLog.PROGRESSION, "TUUICommanderBarManager is not properly initialized!");
            return;
        }


        LevellingProgress localUserLevellingProgress = null;
        
        Faction faction = IGameUI.GetFactionClient(null);

        UIDataStore.instance.SetValue<string>("Hangar.Commander.Name", IGameUI.GetDisplayName());

        if (progressionManager.GetLevellingDataCommander(out localUserLevellingProgress))
        {
            // A changed XP total spawns a label under assetsPanelObject. Going from 150 to 200
            // reads "+50" on the add prefab; dropping to 120 reads "-30" on the remove prefab.
            if (localUserLevellingProgress.CurrentXP != m_lastValue)
            {
                float delta = localUserLevellingProgress.CurrentXP - m_lastValue;
                if (delta > 0)
                {                   

                    GameObject newGo = NGUITools.AddChild(assetsPanelObject, addXpMarkPrefab);
                    UILabel lbl = newGo.GetComponent<UILabel>();
                    TweenPosition twn = newGo.GetComponent<TweenPosition>();
                    lbl.text = "+" + delta;
                    lbl.width = 44;
                    lbl.height = 44;
                    // The tween's event receiver is the new label object itself.
                    twn.eventReceiver = newGo;
                }
                else
                {
                    GameObject newGo = NGUITools.AddChild(assetsPanelObject, removeXpMarkPrefab);
                    UILabel lbl = newGo.GetComponent<UILabel>();
                    TweenPosition twn = newGo.GetComponent<TweenPosition>();
                    lbl.text = delta.ToString();
                    lbl.width = 44;
                    lbl.height = 44;
                    twn.eventReceiver = newGo;
                }
            }

            float xpRatio;

            // Progress is measured inside the current level. A level starting at 1000 with the
            // next at 1500 and current XP 1200 gives 200 / 500 = 0.4, clamped to 0..1; when the
            // next total isn't above the current one the bar shows full.
            if (localUserLevellingProgress.NextLevelTotalXP > localUserLevellingProgress.CurrentLevelTotalXP)
            {

                int xpInLevel = localUserLevellingProgress.CurrentXP - localUserLevellingProgress.CurrentLevelTotalXP;
                int xpClimbLevel = localUserLevellingProgress.NextLevelTotalXP - localUserLevellingProgress.CurrentLevelTotalXP;
                xpRatio = (float)(xpInLevel) / (float)(xpClimbLevel);
                xpRatio = Mathf.Clamp01(xpRatio);
                
            }
            else
            {
                xpRatio = 1f;
            }

            // Levels are zero-padded, e.g. level 7 becomes "007" for the icon and "07" for the
            // level labels.
            UIDataStore.instance.SetValue<string>("Hangar.Commander.Icon", localUserLevellingProgress.CurrentLevel.ToString("D3"));
            // Autobot gets its own colour; every other faction gets the Decepticon colour.
            UIDataStore.instance.SetValue<UnityEngine.Color>("Hangar.Commander.IconColor", (faction == Faction.AUTOBOT) ? colorAutobot : colorDecepticon);

            // Set cur/next levels.
            if (localUserLevellingProgress.CurrentLevelTotalXP >= localUserLevellingProgress.CurrentXP)
            {
                // When current XP hasn't passed the level's starting total, the next-level label
                // is cleared; otherwise it shows level + 1.
                UIDataStore.instance.SetValue<string>("Hangar.Commander.CurrentLevel", localUserLevellingProgress.CurrentLevel.ToString("D2"));
                UIDataStore.instance.SetValue<string>("Hangar.Commander.NextLevel", string.Empty);
            }
            else
            {
                UIDataStore.instance.SetValue<string>("Hangar.Commander.CurrentLevel", localUserLevellingProgress.CurrentLevel.ToString("D2"));
                UIDataStore.instance.SetValue<string>("Hangar.Commander.NextLevel", (localUserLevellingProgress.CurrentLevel + 1).ToString("D2"));
            }


                UIDataStore.instance.SetValue<float>("CommanderBar.Commander.XPProgress", xpRatio);
                // Produces text like "1200/1500 " plus the XP label; the "/next" part is dropped
                // when NextLevelTotalXP is not positive. UpdateBoostedLevel writes this key again
                // right after.
                UIDataStore.instance.SetValue<string>("Hangar.Commander.XPProgressText", localUserLevellingProgress.CurrentXP
                                                                              + (localUserLevellingProgress.NextLevelTotalXP > 0 ? 
                                                                                    "/" + localUserLevellingProgress.NextLevelTotalXP.ToString() : 
                                                                                    string.Empty)
                                                                              + " " + TextManager.Text(TextID.UIGameXPLabel));

                // Bar background and foreground sprite names are picked by faction the same way as
                // the colour.
                UIDataStore.instance.SetValue<string>("Hangar.Commander.XPProgressBackground", (faction == Faction.AUTOBOT) ? "Red Bar2" : "Purple  Bar2");
                UIDataStore.instance.SetValue<string>("Hangar.Commander.XPProgressForeground", (faction == Faction.AUTOBOT) ? "Red Bar Bright2" : "Purple  Bar Bright2");

            userHasCommanderData = true;

            m_lastValue = localUserLevellingProgress.CurrentXP;
        }

        // Runs even when no levelling data was found; it then tries to fetch the data itself.
        UpdateBoostedLevel(localUserLevellingProgress);

        // True only when the levelling lookup above succeeded.
        UIDataStore.instance.SetValue<bool>("Hangar.Commander.Active", userHasCommanderData);
        
    }

    private void UpdateBoostedLevel(LevellingProgress localLevelingProgress)
    {

        // With no progress passed in, it looks up the owner user's ProgressionManagerClient again
        // and asks it for commander data.
        if (localLevelingProgress == null)
        {
            NetworkUserClient localUser = NetworkUserSingleton.instance.OwnerNetworkUser;

            if (localUser != null)
            {

                ProgressionManagerClient progressionManager = localUser.GetComponent<ProgressionManagerClient>();

                if (progressionManager != null && !progressionManager.GetLevellingDataCommander(out localLevelingProgress))
                {
                    localLevelingProgress = null;
                }

            }
        }

        //if no local levelling progress is found // commander is likely not created yet (brand new character?)
        if (localLevelingProgress == null)
        {
            return;
        }

        int boostedLevel = localLevelingProgress.boostedLevel;
        // A boost counts only when it is above the real current level, e.g. boosted 20 at level 15
        // shows the icon and "[20]".
        bool boostedLevelActive = boostedLevel > localLevelingProgress.CurrentLevel;

        if (boostedRankIcon != null)
        {
            boostedRankIcon.SetActive(boostedLevelActive);
        }
        // Rebuilds the same progress text as UpdateCommander so the boosted line can be appended
        // to it.
        string xpProgress = localLevelingProgress.CurrentXP
               + (localLevelingProgress.NextLevelTotalXP > 0 ?
                   "/" + localLevelingProgress.NextLevelTotalXP.ToString() :
                   string.Empty)
               + " " + TextManager.Text(TextID.UIGameXPLabel);

        // The boosted label and tooltip keys are only written while a boost is active.
        if (boostedLevelActive)
        {
            
            UIDataStore.instance.SetValue<string>("Hangar.Commander.BoostedLabel", "["+boostedLevel+"]");
            UIDataStore.instance.SetValue<string>("Hangar.Commander.BoostedTooltip", "Boosted to level " + boostedLevel);

            xpProgress += "\nBoosted to level " + boostedLevel;
        }
        UIDataStore.instance.SetValue<string>("Hangar.Commander.XPProgressText", xpProgress);

        Logging.Logger.InfoConcat(GameLog.PROGRESSION, new object[] { " boostedRank:", boostedLevel, "  :", localLevelingProgress.boostedLevel });
    }
}
