/*
 * Publishes one battle map's display data into TUUIDataStore under keys that begin with
 * "GroundBridge." followed by the GameObject name, and shows or hides the map's assets when the
 * selected game mode changes. Awake resolves the configured game mode references, writes the map
 * name and a locked or open icon, and subscribes FilterLocation to Event_GameModeChanged. Start
 * then announces each resolved mode with Event_GameModeAdded. A click hides the tooltip and sets
 * showTooltip; the next Update groups the modes by template ruleset, writes one indexed set of
 * tooltip keys per group and shows the tooltip again. Without a local user in Awake, gameModes
 * stays null, so Start and Update do nothing and FilterLocation is never registered.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using PropertySystem;

public class TUUIBattleMapLocation : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Inspector list whose GameMode values Awake copies into gameModes, keeping the same order.
    /// </summary>
    public List<GameModeReference> gameModeReferences;
    /// <summary>
    /// Shown or hidden by FilterLocation to match the currently selected ruleset.
    /// </summary>
    public UnityEngine.GameObject assetsObject;
    public TextID mapName;
    /// <summary>
    /// Hidden by OnClick and shown again at the end of Update, once its data keys are written.
    /// </summary>
    public TUUITooltipSource tooltipComponent;
    /// <summary>
    /// Written unchanged as the Image value of every tooltip entry.
    /// </summary>
    public string mapImage;
    /// <summary>
    /// Stays null if Awake returns before finding a local user; Start and Update test for that.
    /// </summary>
    private List<IGameMode> gameModes;
    /// <summary>
    /// Set by OnClick so that the next Update rebuilds the tooltip data.
    /// </summary>
    private bool showTooltip = false;

    public List<IGameMode> GameModes
    {
        get { return gameModes; }
    }

    private void Awake()
    {
        // The name key is written before the local user check, so it is set even when everything
        // below is skipped.
        TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + ".Name", TextManager.Text(mapName));

        //do ownership stuff
        UnityEngine.GameObject localUser = IGameUI.GetLocalUser();
        if (localUser == null)
            return;

        NetworkUserClientState state = localUser.GetComponent<NetworkUserClientState>();
        // The tier here comes from the character; Update instead asks UserGameModeFilter for the
        // matchmaking tier.
        GameModeTier prestigeTier = state.Character.m_Tier;

        // Stays true unless GameModeProvider reports at least one mode within the player's tier as
        // available; true marks the location locked below.
        bool canUse = true;

        // A reference whose GameMode is null yields a null entry here; this loop, FilterLocation
        // and Update skip it, but Start announces the list as it is.
        gameModes = gameModeReferences.Select(a => a.GameMode).ToList();

        foreach (var mode in gameModes)
        {
            if (mode == null)
                continue;

            // Modes whose tier compares above the player's tier do not count toward opening the
            // location.
            if (mode.Tier > prestigeTier)
                continue;

            if (RegistrySingleton<GameModeProvider>.instance.IsGameModeAvailable(mode))
                canUse = false;
        }

        if (canUse)
        {
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + ".Icon", "Grounbridge_Icon_Locked");
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + ".Locked", true);
        }
        else
        {
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + ".Icon", "Grounbridge_Icon_Location");
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + ".Locked", false);
        }

        // Registered only after gameModes is set, so FilterLocation can iterate it without a null
        // check.
        EventDispatcher.instance.AddEventListener<Event_GameModeChanged>(this, new EventDispatcher.EventDelegate<Event_GameModeChanged>(FilterLocation));
    }

    /// <summary>
    /// Dispatches one Event_GameModeAdded per entry of gameModes, in list order.
    /// </summary>
    private void Start()
    {
        if (gameModes == null)
            return;

        foreach (var gm in gameModes)
        {
            Event_GameModeAdded added = new Event_GameModeAdded();
            added.mode = gm;
            EventDispatcher.instance.DispatchEvent(added, true);
        }
    }

    /// <summary>
    /// A null ruleset in the event shows the assets. Otherwise the assets are shown only if some
    /// non-null mode here uses that same template ruleset, and hidden if none does.
    /// </summary>
    private void FilterLocation(Event_GameModeChanged a)
    {
        if (a.ruleset == null)
        {
            assetsObject.SetActive(true);
            return;
        }

        bool flag = false;
        foreach (var gm in gameModes)
        {
            if (gm == null || gm.gameModeTemplateRuleset == null)
                continue;

            if (a.ruleset == gm.gameModeTemplateRuleset)
            {
                flag = true;
                break;
            }
        }
        assetsObject.SetActive(flag);
    }

    private void OnClick()
    {
        tooltipComponent.ExternalShowTooltip(false);
        showTooltip = true;
    }

	private void Update ()
	{
        // Work happens only on frames after a click.
        if (!showTooltip)
            return;

        // With no modes the flag is not cleared, so every later frame also returns here.
        if (gameModes == null || gameModes.Count < 1)
            return;

        // Cleared before the rebuild so the tooltip is filled once per click.
        showTooltip = false;

        var user = IGameUI.GetLocalUser();

        GameModeTier prestigeTier = user.GetComponent<UserGameModeFilter>().GetMatchmakingTierForPlayer();

        Faction faction = IGameUI.GetFactionClient(null);

        //find all unique rulesets in our array
        BattleMapRulesetData[] dataArray = new BattleMapRulesetData[0];
        // Builds one BattleMapRulesetData per distinct template ruleset, in first-seen order, and
        // grows the array by one for each new ruleset.
        foreach (var gm in gameModes)
        {
            if (gm == null || gm.gameModeTemplateRuleset == null)
                continue;

            var ruleset = gm.gameModeTemplateRuleset;

            bool needToCreateNewEntry = true;
            foreach (var data in dataArray)
            {
                // A ruleset that is already present is merged. useTier becomes true if any of its
                // modes compares at or below GameModeTier.Three, and locked stays true only while
                // every mode seen so far is above the player's tier. For example, if the first
                // mode of ruleset R is above the tier, it creates a locked entry; if the second is
                // not, locked becomes false here and no later mode can set it back.
                if (data.gameMode.gameModeTemplateRuleset == ruleset)
                {
                    if (gm.Tier <= GameModeTier.Three)
                        data.useTier = true;

                    if (data.locked)
                    {
                        data.locked = gm.Tier > prestigeTier;
                    }

                    needToCreateNewEntry = false;
                    break;
                }
            }

            // The first mode of a ruleset becomes that entry's representative; the icon, names,
            // player counts and queue time all come from it.
            if (needToCreateNewEntry)
            {
                var index = dataArray.Length;

                //add one
                Array.Resize(ref dataArray, index + 1);

                dataArray[index] = new BattleMapRulesetData();
                dataArray[index].gameMode = gm;
                dataArray[index].locked = gm.Tier > prestigeTier;
                dataArray[index].useTier = gm.Tier <= GameModeTier.Three;
            }
        }

        UserMatchmakingComponentClient matchmaking = user.GetComponent<UserMatchmakingComponentClient>();

        // GridSize gives the number of indexed entries that follow, numbered from 0.
        TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + ".GridSize", dataArray.Length);

        // Keys put the index directly after the object name with no separator, so entry 0 of an
        // object named Map uses keys such as GroundBridge.Map0.Icon.
        int i = 0;
        foreach (BattleMapRulesetData d in dataArray)
        {
            // Locked entries show the locked icon in place of the ruleset's own groundbridgeIcon.
            if (d.locked)
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Icon", "Grounbridge_Icon_Locked");
            else
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Icon", d.gameMode.gameModeTemplateRuleset.groundbridgeIcon);

            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Locked", d.locked);
            // The mode name is localized under the key GameMode followed by the ruleset name.
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".ModeName", LocalizationUtils.Localize("GameMode" + d.gameMode.gameModeTemplateRuleset.name));
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".MapName", TextManager.Text(mapName));
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".ModeDesc", TextManager.Text(d.gameMode.gameModeTemplateRuleset.modeDesc));
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Players", GetPlayersString(d.gameMode));
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".QueueTime", GetQueueTime(matchmaking, faction, d.gameMode));
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".TierMode", d.useTier);
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Image", mapImage);
            TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".GameMode", d.gameMode.gameModeTemplateRuleset.name);

            // Tier labels depend only on the player's matchmaking tier, so every entry gets the
            // same three labels. Any tier other than One, Two or Three falls through to the last
            // branch and shows all three as complete.
            if (prestigeTier == GameModeTier.One)
            {
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier1Name", "Tier 1 - In Progress");
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier2Name", "Tier 2 - Locked");
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier3Name", "Tier 3 - Locked");
            }
            else if (prestigeTier == GameModeTier.Two)
            {
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier1Name", "Tier 1 - Complete");
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier2Name", "Tier 2 - In Progress");
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier3Name", "Tier 3 - Locked");
            }
            else if (prestigeTier == GameModeTier.Three)
            {
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier1Name", "Tier 1 - Complete");
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier2Name", "Tier 2 - Complete");
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier3Name", "Tier 3 - In Progress");
            }
            else
            {
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier1Name", "Tier 1 - Complete");
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier2Name", "Tier 2 - Complete");
                TUUIDataStore.instance.SetValue("GroundBridge." + gameObject.name + i + ".Tier3Name", "Tier 3 - Complete");
            }
            
            i++;
        }

        // Shown only after the keys for every entry have been written.
        tooltipComponent.ExternalShowTooltip(true);
    }

    /// <summary>
    /// Returns the player counts for this gamemode
    /// </summary>
    private string GetPlayersString(IGameMode mode)
    {
        // Stays empty when the mode or its template ruleset is null.
        string players = string.Empty;

        if (mode != null && mode.gameModeTemplateRuleset != null)
        {
            int autoLimit = mode.autobotLimit;
            int deceptLimit = mode.decepticonLimit;

            // A zero limit on either side gives a single player limit using the larger value, so
            // limits 0 and 6 show 6. Otherwise both limits are shown as a versus pair, for example
            // 5 and 5.
            if (autoLimit == 0 || deceptLimit == 0)
                players = LocalizedString.New("UIGamePlayerLimit", UnityEngine.Mathf.Max(autoLimit, deceptLimit).ToString()).GetLocalizedText();
            else
                players = LocalizedString.New("UIGameVersus", autoLimit.ToString(), deceptLimit.ToString()).GetLocalizedText();
        }

        return players;
    }

    /// <summary>
    /// Returns the average queue time for the gamemode
    /// </summary>
    private string GetQueueTime(UserMatchmakingComponentClient matchmaking, Faction faction, IGameMode mode)
    {
        // Returns an empty string when the user has no matchmaking component.
        string averageQueue = string.Empty;

        if (matchmaking)
        {
            // The mode is identified by the hash code of its name and the faction by its integer
            // value; the result is read as seconds before formatting.
            int time = matchmaking.GetAverageWaitTimeForGameMode(mode.name.GetHashCode(), (int)faction);
            TimeSpan span = TimeSpan.FromSeconds(time);
            averageQueue = MatchmakingPanel.GetStringFormat(span);
        }

        return averageQueue;
    }

    /// <summary>
    /// One tooltip entry per distinct template ruleset, built fresh on each rebuild in Update.
    /// </summary>
    private class BattleMapRulesetData
    {
        public IGameMode gameMode;
        public bool locked;
        public bool useTier;
    }
}
