/*
 * Shows secondary notifications. On enable it runs the base Start, then listens for
 * secondary-notification events. Each event's text, state, duration, faction and priority go to
 * the inherited queue, marked secondary, with the remaining six string arguments left empty.
 */
using Assets.Scripts.Game.Events.Notifications;
using UnityEngine;

public class TUUISecondaryNotification : TUUINotification
{
    public void OnEnable()
    {
        base.Start();
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <UISecondaryNotificationEvent> (InstantiateSecondaryNotification));
    }

    private void OnDisable()
    {
        EventDispatcher.instance.RemoveEventListener(new EventDispatcher.EventDelegate <UISecondaryNotificationEvent> (InstantiateSecondaryNotification));
    }

    private void InstantiateSecondaryNotification(UISecondaryNotificationEvent message)
    {
        AddNotificationToQueue(message.text, message.state, message.duration, message.faction, message.priority, TUUINotification.notificationType.secondary, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }
}
