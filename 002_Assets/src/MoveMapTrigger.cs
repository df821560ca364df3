/*
 * Context trigger that moves the player to the map or game mode held in m_gameMode. The prompt
 * text names the localized ruleset for competitive modes and the localized map otherwise. Interact
 * checks availability and matchmaking permissions before the base interaction runs.
 */
using System;
using ClientServices = IGameUI;

public class MoveMapTrigger : ContextTrigger
{
    protected override LocalizedString GetDisplayText()
    {
        if (this.m_gameMode == null)
        {
            global::Logging.Logger.Error(global::GameLog.TRIGGERS, new object[] { "No game mode supplied!", this });
            return null;
        }
        // For a ruleset named X the lookup key is "GameModeX" and the result is upper-cased; for a
        // non-competitive mode the key is "Map" plus the scene name.
        string str = this.IsCompetitiveMode() ? TextLookup.Localize("GameMode" + this.m_gameMode.gameModeTemplateRuleset.name).ToUpper() : TextLookup.Localize("Map" + this.m_gameMode.map.sceneName);
        return LocalizedString.New(TextID.UIGameMapTransition, new object[] { base.GetInteractKeyName(), str });
    }

    public bool IsCompetitiveMode()
    {
        // A null game mode counts as not competitive rather than throwing.
        return (this.m_gameMode != null) && MatchmakingTypeExtensions.IsCompetitive(this.m_gameMode.gameModeTemplateRuleset.matchmakingType);
    }

    public override void Interact(global::UnityEngine.GameObject activator)
    {
        // When the mod hook returns true, it takes over the interaction entirely and none of the
        // checks below run.
        if (TFUMod.Hooks.MoveMapInteract(this)) return;
        
        // A missing or unavailable mode only shows a low-priority notification for 3 units of
        // display time, and nothing moves.
        if ((this.m_gameMode == null) || !global::RegistrySingleton<global::GameModeProvider>.instance.IsGameModeAvailable(this.m_gameMode))
        {
            ClientServices.PrimaryNotification("Unable to access area at this time.", true, 3, global::Faction.UNKNOWN, null, null, null, global::TUUINotification.PriorityLevel.Low);
        }
        else if (activator.transform.root.GetComponent<global::UserMatchmakingComponentClient>().VerifyPermissionsWithErrorMessage(this.m_gameMode, true))
        {
            base.Interact(activator);
            // Non-competitive transitions begin deployment of the local user right away.
            if (!this.IsCompetitiveMode())
            {
                ClientServices.GetLocalUser().GetComponent<global::UserTransferClient>().StartDeploying(false);
            }
        }
    }

    public global::GameModeImpl m_gameMode;
}
