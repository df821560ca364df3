/*
 * Tooltip for a ground bridge map location where the player picks a tier and starts matchmaking.
 * When a new initiator appears, UpdatePosition reads the player's matchmaking tier, preselects a
 * tier through RefreshTooltip, positions the tooltip and shows its assets. Selecting a tier writes
 * condition text, tier icons and selected flags under "GroundBridge.<object name>" and records
 * selectedTier. OnWarpClicked finds the location's game mode that matches the selected tier and
 * the blackboard GameMode name. It then dispatches the map details and a change-map request, and
 * closes the selection and the UIGroundBridge scene.
 */
using System.Linq;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class TUUITooltipWidget_Groundbridge : TUUITooltipWidget
{
    /// <summary>
    /// Set only in UpdatePosition. Setup runs once per new initiator, and OnWarpClicked reads its
    /// battle map location from this object.
    /// </summary>
    private GameObject lastInitiator;
    /// <summary>
    /// Highest tier the player may use. It sets which tier icons start unlocked and blocks the tier
    /// 2 and tier 3 selectors.
    /// </summary>
    private GameModeTier playerTier;
    /// <summary>
    /// Written only by the OnTierNSelected methods, and read by OnWarpClicked to choose which game
    /// modes to search.
    /// </summary>
    private GameModeTier selectedTier;
    public GameObject assetsObject;

    private readonly string tier1Condition = "Condition:\nWeapons only. No S-Tech or Equipment are available. Low reward.";

    private readonly string tier2Condition = "Condition:\nWeapons and S-Tech may be used. Equipment are disabled. Medium reward.";

    private readonly string tier3Condition = "Condition:\nAll abilities available. Full rewards.";

    private void Start()
    {
        RefreshTooltip();
    }

    /// <summary>
    /// Preselects a tier from the player's tier: One goes to tier 1 and Two to tier 2. Any other
    /// value goes to OnTier3Selected, which changes nothing unless playerTier is at least Three.
    /// </summary>
    void RefreshTooltip()
    {
        var player = IGameUI.GetLocalUser();
        playerTier = player.GetComponent<UserGameModeFilter>().GetMatchmakingTierForPlayer();

        if (playerTier == GameModeTier.One)
            OnTier1Selected();
        else if (playerTier == GameModeTier.Two)
            OnTier2Selected();
        else
            OnTier3Selected();
    }

    protected override void UpdatePosition()
    {
        // Refresh runs before Reposition, and lastInitiator is recorded only afterwards. The block
        // therefore runs once for each new initiator and not every frame.
        if (m_Initiator != null && m_Initiator != lastInitiator)
        {
            RefreshTooltip();
            Reposition();
            lastInitiator = m_Initiator;
            assetsObject.SetActive(true);
        }
    }

    public override void Reposition()
    {
        if (!m_Initiator)
            return;

        // Places the tooltip 20 to the right of the initiator and 225 below it, then clamps y so
        // it does not go under -(Screen.height/2 - 50). On a 1080 screen that floor is -490, so an
        // initiator at y -300 gives -525, which is raised to -490.
        Vector3 newPos = m_Initiator.transform.localPosition;
        newPos.x += 20.0f;

        float buffer = -((Screen.height / 2) - 50);
        newPos.y -= 225.0f;
        newPos.y = newPos.y > buffer ? newPos.y : buffer;
        transform.localPosition = newPos;
    }

    private void OnCloseClicked()
    {
        assetsObject.SetActive(false);
        // Clears the selection category before telling listeners the scene select is closing.
        BlackboardClient.instance.CleanCategory("GroundBridge.Selection");
        EventDispatcher.instance.DispatchEvent(new TUUIEvent_CloseSceneSelect(), true);
    }

    private void OnWarpClicked()
    {
        // Without an initiator there is no battle map location to search for game modes.
        if (!lastInitiator)
        {
            Debug.LogError("lastInitiator is null, can't proceed to matchmake player");
            return;
        }

        var player = IGameUI.GetLocalUser();
        var localFaction = IGameUI.GetFactionClient(null);
        var networkUserClientState = player.GetComponent<NetworkUserClientState>();
        var currentMechId = networkUserClientState.Character.currentBotId.ToString();

        GameModeTier tier = GameModeTier.Invalid;
        MatchmakingType matchmakingType = MatchmakingType.NONE;
        var battleMapLocation = lastInitiator.GetComponent<TUUIBattleMapLocation>();
        string gameModeName = string.Empty;

        // Compared against each ruleset's name below to pick the mode.
        string gameMode = BlackboardClient.instance.GetValue<string>("GroundBridge." + gameObject.name + ".GameMode");
        // Tiers below Three match on selectedTier with no faction filter. The top tier instead
        // matches GameModeTier.Complete and keeps only modes that are not faction specific, allow
        // Faction.UNKNOWN, or allow the local faction.
        if (selectedTier < GameModeTier.Three)
        {
            //Don't check player faction here, we don't want to limit lower tier playtesting to one faction. 
            foreach (var bridge in battleMapLocation.GameModes)
            {
                if (bridge == null || bridge.gameModeTemplateRuleset == null)
                    continue;

                // There is no break, so when several entries match, the last one in GameModes is
                // used.
                if (bridge.Tier == selectedTier && bridge.gameModeTemplateRuleset.name == gameMode && RegistrySingleton<GameModeProvider>.instance.IsGameModeAvailable(bridge))
                {
                    gameModeName = bridge.name;
                    tier = bridge.Tier;
                    matchmakingType = bridge.gameModeTemplateRuleset.matchmakingType;
                }
            }
        }
        else
        {
            foreach (var bridge in battleMapLocation.GameModes)
            {
                if (bridge == null || bridge.gameModeTemplateRuleset == null)
                    continue;

                if (!bridge.isFactionSpecific || bridge.allowedFaction == Faction.UNKNOWN || bridge.allowedFaction == localFaction)
                {
                    if (bridge.Tier == GameModeTier.Complete && bridge.gameModeTemplateRuleset.name == gameMode && RegistrySingleton<GameModeProvider>.instance.IsGameModeAvailable(bridge))
                    {
                        gameModeName = bridge.name;
                        tier = bridge.Tier;
                        matchmakingType = bridge.gameModeTemplateRuleset.matchmakingType;
                    }
                }
            }
        }

        // When no mode matched, nothing is dispatched and the scene stays open.
        if (gameModeName.IsNullOrWhiteSpace())
        {
            Debug.LogError("Found no valid game mode");
            return;
        }

        //Inject the map data and the join notification
        string map = BlackboardClient.instance.GetValue<string>("GroundBridge." + gameObject.name + ".MapName");
        string mode = BlackboardClient.instance.GetValue<string>("GroundBridge." + gameObject.name + ".ModeName");
        string icon = BlackboardClient.instance.GetValue<string>("GroundBridge." + gameObject.name + ".Icon");

        // The map and mode details are sent only if all three values are non-blank. The change-map
        // request below is sent either way.
        if (!map.IsNullOrWhiteSpace() && !mode.IsNullOrWhiteSpace() && !icon.IsNullOrWhiteSpace())
        {
            // onlyShowOwnFactionProgress is true for any matchmaking type that is not PvP.
            var prep = new UIMatchmakingSetGameMapModeEvent()
            {
                map = map,
                mode = mode,
                icon = icon,
                tier = tier,
                onlyShowOwnFactionProgress = !matchmakingType.IsPvP()
            };
            EventDispatcher.instance.DispatchEvent(prep, true);
        }

        Assets.Scripts.Game.Events.Systems.ChangeMapRequest event_MatchmakingRequest = new Assets.Scripts.Game.Events.Systems.ChangeMapRequest();
        event_MatchmakingRequest.BotBuildName = currentMechId;
        event_MatchmakingRequest.GameModeName = gameModeName;
        event_MatchmakingRequest.UseMatchmaking = true;
        EventDispatcher.instance.DispatchEvent(event_MatchmakingRequest, true);

        // Hides the tooltip and clears the selection before the UIGroundBridge scene close is
        // dispatched.
        OnCloseClicked();

        TUUIRoot.TUUIEvent_CloseScene event_closeScene = new TUUIRoot.TUUIEvent_CloseScene("UIGroundBridge", true);
        EventDispatcher.instance.DispatchEvent(event_closeScene, true);
    }

    /// <summary>
    /// Works in three passes. First, the icons are set from playerTier, with tiers above it locked.
    /// Second, the selected flags are set from the tier argument; a tier other than One, Two or
    /// Three leaves them untouched. Third, a tier whose first game mode at this location is
    /// unavailable is locked and deselected, overriding the first two passes.
    /// </summary>
    void SetTierIcon(GameModeTier tier)
    {
        string thisObject = "GroundBridge." + gameObject.name;

        // For example, with playerTier Two, tiers 1 and 2 show RadioOff and tier 3 shows Locked.
        if (playerTier == GameModeTier.One)
        {
            BlackboardClient.instance.SetValue<string>(thisObject + ".Tier1Icon", "Grounbridge_Icon_RadioOff");
            BlackboardClient.instance.SetValue<string>(thisObject + ".Tier2Icon", "Grounbridge_Icon_Locked");
            BlackboardClient.instance.SetValue<string>(thisObject + ".Tier3Icon", "Grounbridge_Icon_Locked");
        }
        else if (playerTier == GameModeTier.Two)
        {
            BlackboardClient.instance.SetValue<string>(thisObject + ".Tier1Icon", "Grounbridge_Icon_RadioOff");
            BlackboardClient.instance.SetValue<string>(thisObject + ".Tier2Icon", "Grounbridge_Icon_RadioOff");
            BlackboardClient.instance.SetValue<string>(thisObject + ".Tier3Icon", "Grounbridge_Icon_Locked");
        }
        else
        {
            BlackboardClient.instance.SetValue<string>(thisObject + ".Tier1Icon", "Grounbridge_Icon_RadioOff");
            BlackboardClient.instance.SetValue<string>(thisObject + ".Tier2Icon", "Grounbridge_Icon_RadioOff");
            BlackboardClient.instance.SetValue<string>(thisObject + ".Tier3Icon", "Grounbridge_Icon_RadioOff");
        }

        if (tier == GameModeTier.One)
        {
            BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier1Selected", true);
            BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier2Selected", false);
            BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier3Selected", false);
        }
        else if (tier == GameModeTier.Two)
        {
            BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier1Selected", false);
            BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier2Selected", true);
            BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier3Selected", false);
        }
        else if (tier == GameModeTier.Three)
        {
            BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier1Selected", false);
            BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier2Selected", false);
            BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier3Selected", true);
        }

        // This pass runs last, so an unavailable mode locks even the tier just marked selected.
        if (m_Initiator != null)
        {
            var battleMapLocation = m_Initiator.GetComponent<TUUIBattleMapLocation>();
            if (battleMapLocation != null)
            {
                IGameMode gameMode = null;

                // Only the first mode of each tier at this location is checked. Tier 3 is checked
                // against GameModeTier.Complete.
                gameMode = battleMapLocation.GameModes.FirstOrDefault(mode => mode != null && mode.Tier == GameModeTier.One);
                if (gameMode != null && !RegistrySingleton<GameModeProvider>.instance.IsGameModeAvailable(gameMode))
                {
                    BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier1Selected", false);
                    BlackboardClient.instance.SetValue<string>(thisObject + ".Tier1Icon", "Grounbridge_Icon_Locked");
                }

                gameMode = battleMapLocation.GameModes.FirstOrDefault(mode => mode != null && mode.Tier == GameModeTier.Two);
                if (gameMode != null && !RegistrySingleton<GameModeProvider>.instance.IsGameModeAvailable(gameMode))
                {
                    BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier2Selected", false);
                    BlackboardClient.instance.SetValue<string>(thisObject + ".Tier2Icon", "Grounbridge_Icon_Locked");
                }

                gameMode = battleMapLocation.GameModes.FirstOrDefault(mode => mode != null && mode.Tier == GameModeTier.Complete);
                if (gameMode != null && !RegistrySingleton<GameModeProvider>.instance.IsGameModeAvailable(gameMode))
                {
                    BlackboardClient.instance.SetValue<bool>(thisObject + ".Tier3Selected", false);
                    BlackboardClient.instance.SetValue<string>(thisObject + ".Tier3Icon", "Grounbridge_Icon_Locked");
                }
            }
        }
    }

    /// <summary>
    /// Tier 1 has no playerTier check, so it can always be selected.
    /// </summary>
    private void OnTier1Selected()
    {
        string thisObject = "GroundBridge." + gameObject.name;
        BlackboardClient.instance.SetValue<string>(thisObject + ".Condition", tier1Condition);

        // SetTierIcon reads its argument, not selectedTier, so this call can run before the field
        // is updated.
        SetTierIcon(GameModeTier.One);
        selectedTier = GameModeTier.One;
    }

    private void OnTier2Selected()
    {
        // Returns without any change when the player's tier is below Two. OnTier3Selected does the
        // same for tiers below Three.
        if (playerTier < GameModeTier.Two)
            return;

        BlackboardClient.instance.SetValue<string>("GroundBridge." + gameObject.name + ".Condition", tier2Condition);
        SetTierIcon(GameModeTier.Two);
        selectedTier = GameModeTier.Two;
    }

    private void OnTier3Selected()
    {
        if (playerTier < GameModeTier.Three)
            return;

        BlackboardClient.instance.SetValue<string>("GroundBridge." + gameObject.name + ".Condition", tier3Condition);
        SetTierIcon(GameModeTier.Three);
        selectedTier = GameModeTier.Three;
    }
}
