/*
 * Sends the local user's map change, quickmatch, tutorial and base travel requests to the server
 * by RPC, and runs the client side of deploying. While deploying, input is switched off, the
 * screen fades to black and loading audio starts. StartDeploying and EndDeploying bracket that
 * state through the deploying flag, so repeated starts are ignored until EndDeploying clears it.
 * Debug console commands are registered on enable and removed on disable, and they go through the
 * same public methods.
 */
using System;
using System.Linq;
using WelreLia;
using UnityEngine;
using Fabric;

public class UserTransferClient : uLink.MonoBehaviour
{
    /// <summary>
    /// Fetched in OnEnable and used for the permission checks made before any matchmaking request
    /// goes out.
    /// </summary>
    private UserMatchmakingComponentClient matchmakingComponent;
    /// <summary>
    /// True from StartDeploying until EndDeploying. It stops a second StartDeploying from redoing
    /// the input, fade and audio changes.
    /// </summary>
    private bool                           deploying;
    /// <summary>
    /// Music name returned by AudioManager.SuspendMusic when loading audio was requested, otherwise
    /// null. It is played again and cleared once the loading scene is cleaned up.
    /// </summary>
    private string                         suspendedMusic;

    private void OnEnable() 
    {
        this.matchmakingComponent = this.GetComponent<UserMatchmakingComponentClient>();

        this.RegisterDebugCommands();
    }

    private void OnDisable()
    {
        this.UnregisterDebugCommands();
    }

    public void ChangeMap(string botName, bool privateServer, string[] gameModeNames, bool matchmake, bool isDirectQueue = false)
    {
        // An empty game mode list sends no request and starts no deploy.
        if (gameModeNames.Length == 0)
        {
            return;
        }

        if (matchmake)
        {
            // Test permissions with first game-mode in group.
            IGameMode gameMode = RegistrySingleton<GameModeProvider>.instance.GetGameMode(gameModeNames[0]);
            // Only the first game mode's permissions are checked, with an error message. A failed
            // check returns before the RPC is sent.
            if (!this.matchmakingComponent.VerifyPermissionsWithErrorMessage(gameMode, true))
            {
                return;
            }
        }

        // isDirectQueue only picks which server RPC name is called, and the arguments are the same
        // for both.
        this.networkView.RPC(isDirectQueue ? "ChangeMapRequestDirect" : "ChangeMapRequest", uLink.RPCMode.Server, botName, privateServer, gameModeNames, matchmake);
        if (matchmake)
        {
            // The mode is looked up again after sending. A competitive matchmade mode, or one the
            // provider returns as null, does not start deploying here. A non-competitive matchmade
            // mode or any direct map change does start it.
            IGameMode gm = RegistrySingleton<GameModeProvider>.instance.GetGameMode(gameModeNames[0]);
            if (gm != null && !gm.gameModeTemplateRuleset.matchmakingType.IsCompetitive())
            {
                StartDeploying();
            }
        }
        else
        {
            StartDeploying();
        }
    }

    public void Quickmatch(string botName, bool privateServer, GameModeRulesetId[] rulesets, MatchmakingSettings.GameModeSelectionSets gameModeSelection)
    {
        // This check passes no game mode. On failure no event is dispatched and no request is
        // sent.
        if (!this.matchmakingComponent.VerifyPermissionsWithErrorMessage(true))
        {
            return;
        }

        var dataSync = new QuickMatchRequestSent();
        // The QuickMatchRequestSent event goes out before the RPC. Quickmatch never calls
        // StartDeploying itself.
        EventDispatcher.instance.DispatchEvent(dataSync, true);
        
        // The selection set enum is sent to the server as a byte.
        this.networkView.RPC("QuickMatchRequest", uLink.RPCMode.Server, botName, privateServer, rulesets, (byte)gameModeSelection);
    }

    public void StartOrResumeTutorial()
    {
        this.networkView.RPC("StartOrResumeTutorial", uLink.RPCMode.Server);
        this.StartDeploying();
    }

    public void StartDeploying(bool playLoadingAudio = false)
    {
        if (this.deploying)
        {
            return;
        }

        this.deploying = true;

        Logging.Logger.Info(GameEngineLog.NETWORK_USER, "StartDeploying...");

        // Input is set to None while loading. EndDeploying restores InGame only when the context
        // reads NoContext.
        InputManager.SetContext(InputToAction.Context.None);
        IGameUI.FadeToBlack(true);
        this.PrepareAudioForLoadingScene(playLoadingAudio);
    }

    public void EndDeploying()
    {
        Logging.Logger.Info(GameEngineLog.NETWORK_USER, "EndDeploying...");

        // A context that was set to anything other than NoContext during loading is left as it is.
        if (InputManager.CurrentContext() == InputToAction.Context.NoContext)
        {
            InputManager.SetContext(InputToAction.Context.InGame);
        }

        this.CleanupAudioAfterLoadingScene();

        // The flag is cleared last, so the next StartDeploying goes through.
        this.deploying = false;
    }

    public void InnerOuterBaseTravel(string location)
    {
        this.networkView.RPC("InnerOuterBaseTravel", uLink.RPCMode.Server, location);
        this.StartDeploying();
    }

    private void PrepareAudioForLoadingScene(bool playLoadingAudio = false)
    {
        // With no AudioManager instance there is no mixer switch and no loading music, and
        // suspendedMusic keeps its earlier value.
        if (RegistrySingleton<AudioManager>.instance)
        {
            SwitchPresetData data = new SwitchPresetData();
            data._targetPreset = "Mixer_Loading";
            AudioManager.PostEvent("DynamicMixer", Fabric.ActionType.SwitchPreset, data);

            // Music is suspended only when playLoadingAudio is true. Otherwise the field is reset
            // to null so nothing is resumed later, and the loading music below plays in both
            // cases.
            suspendedMusic = playLoadingAudio ? AudioManager.SuspendMusic() : null;
            AudioManager.PlayMusic("Music_Loading", null);
        }
    }

    private void CleanupAudioAfterLoadingScene()
    {
        // When the current game mode does not auto-close its loading screen, all of this is
        // skipped: the mixer stays on the loading preset and suspendedMusic is kept.
        if (ClientApplication.instance.CurrentGameMode.AutoCloseLoadingScreen)
        {
            // Change the mixer preset if it's specified
            string mixerPreset = GameModeAudio.GetAudioMixerPresetForCurrentGameMode();
            // Falls back to Mixer_Ingame when the game mode names no preset.
            if (string.IsNullOrEmpty(mixerPreset))
            {
                mixerPreset = "Mixer_Ingame";
            }

            SwitchPresetData data = new SwitchPresetData();
            data._targetPreset = mixerPreset;
            AudioManager.PostEvent("DynamicMixer", Fabric.ActionType.SwitchPreset, data);

            if (!string.IsNullOrEmpty(this.suspendedMusic))
            {
                AudioManager.PlayMusic(this.suspendedMusic, null);
                this.suspendedMusic = null;
            }
        }
    }

    private void RegisterDebugCommands()
    {
        DebugCommands.Register(DbgCmd.matchmaking_queue, false, "matchmaking_queue [map name]",
            (arg, player) =>
            {
                // The first argument is the game mode name. The command queues only if the
                // provider reports that mode available, always with matchmaking on and no private
                // server.
                string gameModeName = DebugCommands.GetArg(arg, 0);
                string botName = HangarManagerClient.GetSafeBotNameForDeployment();
                if (RegistrySingleton<GameModeProvider>.instance.IsGameModeAvailable(gameModeName))
                {
                    this.ChangeMap(botName, false, new[] { gameModeName }, true);
                    return "Queuing for gameMode " + gameModeName;
                }
                else
                {
                    return "Unable to queue for gamemode " + gameModeName + " as it is unavailable or does not exist.";
                }
            });

        DebugCommands.Register(DbgCmd.matchmaking_multi_queue, false, "matchmaking_multi_queue [ruleset name]",
            (arg, player) =>
            {
                // Keeps the modes of the ruleset that are not faction-specific or whose allowed
                // faction is the local player's, and queues for all their names. If none match,
                // ChangeMap returns without doing anything, yet the message still reports queuing.
                GameModeRulesetId ruleset = DebugCommands.GetArg(arg, 0).ToEnum<GameModeRulesetId>();
                Faction faction = IGameUI.GetFactionClient();
                var gm = RegistrySingleton<GameModeProvider>.instance.GetGameModesWithRuleSet(ruleset).Where(m => !m.isFactionSpecific || m.allowedFaction == faction).Select(f => f.name).ToArray();
                string botName = HangarManagerClient.GetSafeBotNameForDeployment();
                this.ChangeMap(botName, false, gm, true);
                return "Queuing for ruleset " + ruleset;
            });

        DebugCommands.Register(DbgCmd.quickmatch, false, "quickmatch [ruleset name]",
            (arg, player) =>
            {
                string rulesetStr = DebugCommands.GetArg(arg, 0);
                // Compares the argument with every ruleset id, ignoring case. With no match it
                // lists the valid names instead of sending a request.
                var rulesetIds = RegistrySingleton<GameModeProvider>.instance.GetGameModeRulesetIds().Where(n => rulesetStr.ToLower().Equals(n.ToString().ToLower())).ToArray();
                if (!rulesetIds.Any())
                {
                    return "No ruleset found. Possible options (non case-sensitive): " + string.Join(", ", RegistrySingleton<GameModeProvider>.instance.GetGameModeRulesetIds().Select(e => e.ToString()).ToArray());    
                }

                string botName = HangarManagerClient.GetSafeBotNameForDeployment();
                this.Quickmatch(botName, false, rulesetIds, MatchmakingSettings.GameModeSelectionSets.None);
                return "Quickmatch for " + string.Join(", ", rulesetIds.Select(f => f.ToString()).ToArray());
            });
    }

    private void UnregisterDebugCommands()
    {
        // Removes the same three commands that OnEnable registered.
        DebugCommands.Unregister(DbgCmd.matchmaking_queue);
        DebugCommands.Unregister(DbgCmd.matchmaking_multi_queue);
        DebugCommands.Unregister(DbgCmd.quickmatch);
    }
}
