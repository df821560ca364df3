/*
 * Turns primary notification events into queued notifications, listening from Start until
 * OnDestroy. When an event names both a killer and a target, each side's display name, bot id and
 * localised bot name are looked up, and the entry is queued as a death notification. Otherwise
 * only the event's text and settings are queued, with every name field empty.
 */
using Assets.Scripts.Game.Events.Notifications;
using UnityEngine;

public class TUUIPrimaryNotification : TUUINotification
{
    public override void Start()
    {
        base.Start();
        EventDispatcher.instance.AddEventListener<UIPrimaryNotificationEvent>(this, InstantiatePrimaryNotification);
    }
    
    void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<UIPrimaryNotificationEvent>(InstantiatePrimaryNotification);
    }

    /// <summary>
    /// Prefers the bot UID from a PlayerControlProxy under the proxy state. Without a proxy state
    /// it falls back to the client state's current bot id. If neither yields a value, it returns an
    /// empty string.
    /// </summary>
    string GetBotRef(GameObject a)
    {
        var networkUserStateComponent = a.GetComponentInParents<NetworkUserProxyState>(true);

        var tempString = string.Empty;

        if (networkUserStateComponent)
        {
            PlayerControlProxy control = networkUserStateComponent.GetComponentInChildren<PlayerControlProxy>();

            if (control != null && control.GetBotData() != null)
            {
                tempString = control.GetBotData().BotUID.ToString();
            }
        }
        else
        {
            var attackerData = a.GetComponentInParents<NetworkUserClientState> (true);

            if (attackerData)
            {
                tempString = attackerData.Character.currentBotId.ToString();
            }
        }

        return tempString;
    }
    
    void InstantiatePrimaryNotification(UIPrimaryNotificationEvent notify)
    {
        if (notify.killer && notify.target)
        {
            GameObject temp1 = notify.killer;
            GameObject temp2 = notify.target;
            
            // Each side must have a DisplayNameProviderClient in its parents.
            string name1 = temp1.GetComponentInParents<DisplayNameProviderClient>(true).displayName.DisplayNamePlain;
            string botRef1 = GetBotRef (temp1);
            // For example, a bot ref of 12 loads the Resources asset at BotData/12Data.
            string resourceName1 = "BotData/" + botRef1 + "Data";
            // The asset may be missing; the localised name is then empty.
            BotData bot1 = (BotData)Resources.Load(resourceName1, typeof(BotData));
            string botName1 = bot1 != null ? TextManager.Text(bot1._localisedNameTextID) : string.Empty;

            string name2 = temp2.GetComponentInParents<DisplayNameProviderClient>(true).displayName.DisplayNamePlain;
            string botRef2 = GetBotRef (temp2);
            string resourceName2 = "BotData/" + botRef2 + "Data";
            BotData bot2 = (BotData)Resources.Load(resourceName2, typeof(BotData));
            string botName2 = bot2 != null ? TextManager.Text(bot2._localisedNameTextID) : string.Empty;
            
            AddNotificationToQueue(notify.text, notify.state, notify.duration, notify.faction, notify.priority,
            notificationType.primary_death, name1, botName1, botRef1, name2, botName2, botRef2);
        }
        
        else	AddNotificationToQueue(notify.text, notify.state, notify.duration, notify.faction, notify.priority,
        notificationType.primary, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }
}
