/*
 * Turns a bot radio message into a Fabric audio event posted on the bot's GameObject. Messages are
 * dropped while the hangar tutorial is unfinished or the game mode ruleset is InnerBase. Otherwise
 * the message is mapped to an event name and appended to a fixed speech path.
 */
global using Radio = BotRadio;
global using BotSpeech = BotRadio;
using System.Collections.Generic;
using Logging;
using UnityEngine;

public class BotRadio
{
    public enum Message
    {
        Repair,
        Backup,
        Wait,
        Follow,
        Hello,
        Bye,
        Thanks,
        Sorry,
        Taunt,
        Battlecry,
        PointCaptured,
        DefendPoint,
        KillShort,
        DeathScreen,
        Spawn,
        Respawn,
        LongCombat,
        RepairMeUrgent,
        NeedBackup,
        EncounterTerrorcon,
        EncounterEnemyEquipment,
        EncounterEnemyBot,
        EncounterEnemyGroup
    };

    /// <summary>
    /// Both checks only log and return, so a dropped message is lost and never queued for later.
    /// </summary>
    public static void PlayMessage(BotRadio.Message message, GameObject botGameObject)
    {        
        if (!IsTutorialComplete())
        {
            Logger.Info(GameLog.AUDIO, "Dropping bot speech " + message + " as tutorial is in progress");
            return;
        }

        GameModeManagerClient gameModeManagerClient = GameModeManagerClient.Get();
        if (gameModeManagerClient != null && gameModeManagerClient.GameModeRuleset.rulesetId == WelreLia.GameModeRulesetId.InnerBase)
        {
            Logger.Info(GameLog.AUDIO, "Dropping bot speech " + message + " since player is inside the hangar");
            return;
        }

        Logger.Info(GameLog.AUDIO, "Playing Radio Message: " + message + " For Bot: " + botGameObject);  

        string audioEventName = AudioEventName(message);
        // The bracketed segments go into the event string exactly as written; only the final
        // segment varies with the message.
        AudioManager.PostEvent("Speech/BotRadio/[ActiveFaction]/[ActiveBot]/" + audioEventName, botGameObject);   
    }

    /// <summary>
    /// Messages missing from the table fall back to their enum name. RepairMeUrgent posts
    /// "RepairMeUrgent", and NeedBackup posts "NeedBackup", which is the same name that Backup maps
    /// to.
    /// </summary>
    private static string AudioEventName(Message message)
    {
        string audioEventName;
        if (!RadioMessageAudioEventNames.TryGetValue(message, out audioEventName))
        {
            audioEventName = message.ToString();
        }
        return audioEventName;
    }

    /// <summary>
    /// Covers 21 of the 23 messages, and several map to a different event name, for example
    /// KillShort to "KillStingShort" and DeathScreen to "KillStingLong".
    /// </summary>
    static Dictionary<Message, string> RadioMessageAudioEventNames = new Dictionary<Message, string>
    {
        {Message.Repair, "RepairMe"},
        {Message.Backup, "NeedBackup"},
        {Message.Wait, "WaitHere"},
        {Message.Follow, "FollowMe"},
        {Message.Hello, "Hello"},
        {Message.Bye, "Goodbye"},
        {Message.Thanks, "Thanks"},
        {Message.Sorry, "Sorry"},
        {Message.Taunt, "Taunt"},
        {Message.Battlecry, "BattleCry"},
        {Message.PointCaptured, "PointCaptured"},
        {Message.DefendPoint, "DefendPoint"},
        {Message.KillShort, "KillStingShort"},
        {Message.DeathScreen, "KillStingLong"},
        {Message.Spawn, "Spawn"},
        {Message.Respawn, "Respawn"},
        {Message.LongCombat, "StayFocused"},
        {Message.EncounterTerrorcon, "DestroyTerrorcons"},
        {Message.EncounterEnemyEquipment, "EnemyEquipment"},
        {Message.EncounterEnemyBot, "DestroyEnemyFaction"},
        {Message.EncounterEnemyGroup, "ManyEnemies"}
    };

    /// <summary>
    /// True only once the hangar tutorial progress is Complete; any earlier stage blocks bot
    /// speech.
    /// </summary>
    public static bool IsTutorialComplete()
    {
        return (HangarManagerClient.GetHangarTutorialProgress() == TutorialSequence.HangarProgress.Complete);
    }
}
