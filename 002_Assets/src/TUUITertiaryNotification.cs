/*
 * Listens for tertiary notification events and passes each event's text, state, duration, faction
 * and priority into the inherited notification queue, tagged as the tertiary type.
 */
using Assets.Scripts.Game.Events.Notifications;
using UnityEngine;

public class TUUITertiaryNotification : TUUINotification
{
    public TUUITertiaryNotification()
    {
    }

    public override void Start()
    {
        base.Start();
        // The listener is added after base.Start has run, and OnDestroy removes the same handler.
        EventDispatcher.instance.AddEventListener<UITertiaryNotificationEvent>(this, InstantiateTertiaryNotification);
    }

    private void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<UITertiaryNotificationEvent>(InstantiateTertiaryNotification);
    }

    private void InstantiateTertiaryNotification(UITertiaryNotificationEvent theEvent)
    {
        AddNotificationToQueue(theEvent.text, theEvent.state, theEvent.duration, theEvent.faction, theEvent.priority, notificationType.tertiary);
    }
}
