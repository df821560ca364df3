/*
 * Queues award banner events and shows them one at a time through data bindings and a tween on the
 * panel. Incoming events are appended to a list. When none is active, Update waits out any delay,
 * activates the first entry, fills the text, streak and icon bindings, and plays a sound. The
 * active entry's duration is counted down each frame; once it drops below zero, the panel tweens
 * out, the entry is removed and notificationDelay seconds must pass before the next banner.
 */
using Assets.Scripts.Game.Events.Notifications;
using System.Collections.Generic;
using UnityEngine;

public class TUUIChampAwardNotification : MonoBehaviour
{
    public TweenAlpha AssetTween;

    public float notificationDelay;
    /// <summary>
    /// Seconds left before the next queued banner may appear; set to notificationDelay when a
    /// banner ends.
    /// </summary>
    private float NotificationBlockTime;

    private List<ChampAwardNotification> ChamAwardNotificationList = new List<ChampAwardNotification>();

    /// <summary>
    /// Pairs an event with whether it is on screen. Only the first entry is ever activated, and
    /// only when none is active, so at most one is active at a time.
    /// </summary>
    private class ChampAwardNotification
    {
        public UIAwardBannerEvent m_event;
        public bool m_active;

        public ChampAwardNotification(UIAwardBannerEvent e, bool active)
        {
            m_event = e;
            m_active = active;
        }
    }

    void Start()
    {
        NotificationBlockTime = 0;
        DataBindingManager.instance.SetValue<string>("ChampAwardNotification.MainText", string.Empty);
        DataBindingManager.instance.SetValue<string>("ChampAwardNotification.StreakNumber", string.Empty);
        DataBindingManager.instance.SetValue<string>("ChampAwardNotification.Icon", string.Empty);

        EventDispatcher.instance.AddEventListener<UIAwardBannerEvent>(this, AddNotificationToQueue);
    }

    void AddNotificationToQueue(UIAwardBannerEvent e)
    {
        ChamAwardNotificationList.Add(new ChampAwardNotification(e, false));
    }

    bool CheckIfNotificationActive()
    {
        for (int i = 0; i < ChamAwardNotificationList.Count; i++)
        {
            if (ChamAwardNotificationList[i].m_active)
            {
                return true;
            }
        }
        return false;
    }

    void RemoveFineshedNotifications(int i)
    {
        // Update subtracts frame time from the duration, so a banner with duration 3 hides on the
        // first frame after just over 3 seconds.
        if (ChamAwardNotificationList[i].m_event.duration < 0)
        {
            SetDataShowPanel(false);
            ChamAwardNotificationList.RemoveAt(i);
            NotificationBlockTime = notificationDelay;
        }
    }

    void SetDataShowPanel(bool status)
    {
        AssetTween.Play(status);
    }

    void Update()
    {
        if (CheckIfNotificationActive())
        {
            for (int i = 0; i < ChamAwardNotificationList.Count; i++)
            {
                if (ChamAwardNotificationList[i].m_active)
                {
                    ChamAwardNotificationList[i].m_event.duration -= Time.deltaTime;
                    RemoveFineshedNotifications(i);
                }
            }
        }
        else
        {
            // For example, with notificationDelay 1.5 the next banner appears about 1.5 s after
            // the previous one hides.
            if (NotificationBlockTime > 0f)
            {
                NotificationBlockTime -= Time.deltaTime;
                return;
            }
            if (ChamAwardNotificationList.Count > 0)
            {
                ChamAwardNotificationList[0].m_active = true;
                if (StringHelper.IsNullOrWhiteSpace(ChamAwardNotificationList[0].m_event.streakNum))
                {
                    DataBindingManager.instance.SetValue<bool>("ChampAwardNotification.StreakActive", false);
                }
                else
                {
                    DataBindingManager.instance.SetValue<bool>("ChampAwardNotification.StreakActive", true);
                }
                // Formatting with an empty argument fills a {0} placeholder in the main text with
                // nothing.
                DataBindingManager.instance.SetValue<string>("ChampAwardNotification.MainText", string.Format(ChamAwardNotificationList[0].m_event.mainText, string.Empty));
                DataBindingManager.instance.SetValue<string>("ChampAwardNotification.StreakNumber", ChamAwardNotificationList[0].m_event.streakNum);
                DataBindingManager.instance.SetValue<string>("ChampAwardNotification.Icon", ChamAwardNotificationList[0].m_event.iconName);
                SetDataShowPanel(true);
                AudioManager.PostEvent("GUI/Achievement/Notification", Fabric.ActionType.PlaySound, null);
            }
        }
    }
}
