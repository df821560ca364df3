/*
 * Shows the away-from-keyboard countdown, a server-shutdown warning and a return-to-hangar
 * confirmation, all driven by events registered in Start. At most two AFK notifications are held:
 * the current one, whose countdown Update publishes to TUUIDataStore each frame, and a saved one
 * whose clock keeps advancing in the background so it can take over with its true remaining time.
 * When the countdown rounds to zero the panel switches to a kicking label. A later kick event sets
 * a flag that Update turns into a hangar confirmation once the hangar instance is open. The
 * shutdown warning runs on its own timer and hides the AFK panel while it is shown over one.
 */
using Assets.Scripts.Game.Events.Notifications;
using UnityEngine;

public class UIAwayFromKeyboard : MonoBehaviour
{
    public GameObject AwayNotificationObj;
    public GameObject HangarConfirmationObj;
    public GameObject ServerShutdownWarningObj;
    /// <summary>
    /// How long the shutdown warning stays up, in seconds. This is also the minimum remaining AFK
    /// time a current notification must have for the warning to be shown over it.
    /// </summary>
    public float ServerShutdownDisplaySeconds;

    private bool m_ClientKicked = false;
    /// <summary>
    /// Kick type of the notification that was current when the kick arrived; it chooses the
    /// confirmation description.
    /// </summary>
    private Kick.KickType m_KickedDueTo;

    /// <summary>
    /// Second-in-line notification. Its currentTime advances in Update, so if it is promoted later
    /// it resumes from its real remaining time.
    /// </summary>
    private UIAFKNotificationEvent m_SavedNotification;
    private UIAFKNotificationEvent m_CurrentNotification;

    void Start()
    {
        AwayNotificationObj.SetActive(false);
        HangarConfirmationObj.SetActive(false);

        EventDispatcher.instance.AddEventListener<UIAFKNotificationEvent>(this, AwayFromKeyboard);
        EventDispatcher.instance.AddEventListener<UIAFKReturnToKeyboardEvent>(this, ReturnToKeyboard);
        EventDispatcher.instance.AddEventListener<UIAFKHangarConfirmationEvent>(this, HangarConfirmation);
        EventDispatcher.instance.AddEventListener<UIAFKKickingClientToHangarEvent>(this, KickingClient);
        EventDispatcher.instance.AddEventListener<UIAFKServerShutdownWarningEvent>(this, ServerShutdownWarning);
    }

    private bool m_ShutdownServerWarningActive = false;
    private float m_ShutdownServerOpenTime = 0f;
    /// <summary>
    /// Set once the kicking label is shown, so the switch happens once per countdown; cleared when
    /// the player returns to the keyboard.
    /// </summary>
    private bool m_Kicking = false;

    void Update()
    {
        if (m_CurrentNotification != null)
        {
            if (m_CurrentNotification.currentTime < m_CurrentNotification.timeTillKick)
            {
                m_CurrentNotification.currentTime += Time.deltaTime;

                // Fraction of time left, running from 1 at the start to 0 at the kick. For
                // example, timeTillKick 30 and currentTime 12 give (1/30)*18 = 0.6.
                float timeValue = (1 / m_CurrentNotification.timeTillKick) * (m_CurrentNotification.timeTillKick - m_CurrentNotification.currentTime);

                // Remaining seconds are rounded for display, so 17.6 seconds left shows "18".
                TUUIDataStore.instance.SetValue<string>("UIAwayFromKeyboard.AwayNotification.TimerString", Mathf.Round(m_CurrentNotification.timeTillKick - m_CurrentNotification.currentTime).ToString());
                TUUIDataStore.instance.SetValue<float>("UIAwayFromKeyboard.AwayNotification.TimerFloat", timeValue);
            }

            // Because of rounding, the kicking label appears once less than half a second remains
            // (0.4 rounds to 0). This check keeps running after the timer stops advancing, so
            // m_Kicking stops the labels being rewritten every frame.
            if (Mathf.Round(m_CurrentNotification.timeTillKick - m_CurrentNotification.currentTime) == 0 && !m_Kicking)
            {
                if(m_CurrentNotification.type == Kick.KickType.LOGOUT)
                {
                    TUUIDataStore.instance.SetValue<string>("UIAwayFromKeyboard.AwayNotification.KickingLabel", TextManager.Text(TextID.UIGameAFKLogingOut));
                }
                else
                {
                    TUUIDataStore.instance.SetValue<string>("UIAwayFromKeyboard.AwayNotification.KickingLabel", TextManager.Text(TextID.UIGameKicking));
                }

                TUUIDataStore.instance.SetValue<bool>("UIAwayFromKeyboard.AwayNotification.KickingActive", true);
                TUUIDataStore.instance.SetValue<bool>("UIAwayFromKeyboard.AwayNotification.TimerActive", false);
                m_Kicking = true;
            }
        }

        // The saved notification keeps its own clock; once its time runs out it is dropped, not
        // promoted.
        if (m_SavedNotification != null)
        {
            if (m_SavedNotification.currentTime < m_SavedNotification.timeTillKick)
            {
                m_SavedNotification.currentTime += Time.deltaTime;
            }
            else
            {
                m_SavedNotification = null;
            }
        }

        if (m_ShutdownServerWarningActive)
        {
            m_ShutdownServerOpenTime += Time.deltaTime;
            // When the warning expires, the AFK panel it may have hidden is shown again if a
            // countdown is still current.
            if (m_ShutdownServerOpenTime > ServerShutdownDisplaySeconds)
            {
                m_ShutdownServerWarningActive = false;
                m_ShutdownServerOpenTime = 0;
                ServerShutdownWarningObj.SetActive(false);

                if (m_CurrentNotification != null)
                {
                    AwayNotificationObj.SetActive(true);
                }
            }
        }

        // The confirmation waits until the hangar instance is open, so this flag can stay set
        // across many frames.
        if (m_ClientKicked)
        {
            if(IGameUI.IsHangarInstanceOpen())
            {
                if (AwayNotificationObj.activeSelf)
                {
                    AwayNotificationObj.SetActive(false);
                }
                if (m_KickedDueTo == Kick.KickType.SERVER_SHUTDOWN)
                {
                    InitHangarConfirmation(TextManager.Text(TextID.UIGameKickedLabel), TextManager.Text(TextID.UIGameKickedShutdownDesc));
                }
                else
                {
                    InitHangarConfirmation(TextManager.Text(TextID.UIGameKickedLabel), TextManager.Text(TextID.UIGameKickedDesc));
                }
                m_ClientKicked = false;
            }
        }
    }

    private void AwayFromKeyboard(UIAFKNotificationEvent notification)
    {
        // The notification with less time left becomes current. If the current one has 20 s left
        // and a new one has 10 s, the new one is shown and the old one saved; a new one with 25 s
        // is saved instead. Either way, any previously saved notification is overwritten.
        if(m_CurrentNotification == null)
        {
            InitAwayNotification(notification.title, notification.details, notification.timeTillKick, notification.type);
            m_CurrentNotification = notification;
        }
        else if(m_CurrentNotification.timeTillKick - m_CurrentNotification.currentTime > notification.timeTillKick)
        {
            m_SavedNotification = m_CurrentNotification;
            InitAwayNotification(notification.title, notification.details, notification.timeTillKick, notification.type);
            m_CurrentNotification = notification;
        }
        else
        {
            m_SavedNotification = notification;
        }
    }

    private void HangarConfirmation(UIAFKHangarConfirmationEvent notification)
    {
        InitHangarConfirmation(notification.title, notification.details);
    }

    private void ReturnToKeyboard(UIAFKReturnToKeyboardEvent notification)
    {
        // Returning to the keyboard clears AFK notifications in both slots but leaves
        // server-shutdown ones, which keep counting down.
        if (m_CurrentNotification != null && m_CurrentNotification.type != Kick.KickType.SERVER_SHUTDOWN)
        {
            m_CurrentNotification = null;
            AwayNotificationObj.SetActive(false);
            m_Kicking = false;
        }

        if(m_SavedNotification != null && m_SavedNotification.type != Kick.KickType.SERVER_SHUTDOWN)
        {
            m_SavedNotification = null;
            if (m_CurrentNotification == null)
            {
                AwayNotificationObj.SetActive(false);
                m_Kicking = false;
            }
        }
        
        // A surviving shutdown notification in the saved slot is promoted here. The panel starts
        // from its full timeTillKick, and Update corrects the timer on the next frame from the
        // carried-over currentTime.
        if(m_CurrentNotification == null && m_SavedNotification != null)
        {
            m_CurrentNotification = m_SavedNotification;
            m_SavedNotification = null;
            InitAwayNotification(m_CurrentNotification.title, m_CurrentNotification.details, m_CurrentNotification.timeTillKick, m_CurrentNotification.type);
        }
    }

    private void KickingClient(UIAFKKickingClientToHangarEvent notification)
    {
        if (m_CurrentNotification != null)
        {
            // The kick reason is recorded before both slots are cleared; Update reads it once the
            // hangar opens.
            m_KickedDueTo = m_CurrentNotification.type;
            m_CurrentNotification = null;
        }
        if (m_SavedNotification != null)
        {
            m_SavedNotification = null;
        }

        m_ClientKicked = true;
    }

    private void ServerShutdownWarning(UIAFKServerShutdownWarningEvent notification)
    {
        // With no current countdown the warning always shows. With one, it shows only if more than
        // ServerShutdownDisplaySeconds remain (a 10 s display over 25 s left); otherwise the event
        // is dropped.
        if(m_CurrentNotification == null)
        {
            InitServerShutdownWarning(notification.title, notification.details);
            m_ShutdownServerWarningActive = true;
        }
        else if (m_CurrentNotification.timeTillKick - m_CurrentNotification.currentTime > ServerShutdownDisplaySeconds)
        {
            AwayNotificationObj.SetActive(false);
            InitServerShutdownWarning(notification.title, notification.details);
            m_ShutdownServerWarningActive = true;
        }
    }

    private void InitAwayNotification(string title, string details, float timeTillKick, Kick.KickType type)
    {
        TUUIDataStore.instance.SetValue<string>("UIAwayFromKeyboard.AwayNotification.Title", title);
        TUUIDataStore.instance.SetValue<string>("UIAwayFromKeyboard.AwayNotification.Details", details);

        // This is set each frame on update
        TUUIDataStore.instance.SetValue<string>("UIAwayFromKeyboard.AwayNotification.TimerString", Mathf.FloorToInt(timeTillKick).ToString());
        TUUIDataStore.instance.SetValue<float>("UIAwayFromKeyboard.AwayNotification.TimerFloat", timeTillKick);

        TUUIDataStore.instance.SetValue<bool>("UIAwayFromKeyboard.AwayNotification.KickingActive", false);
        TUUIDataStore.instance.SetValue<bool>("UIAwayFromKeyboard.AwayNotification.TimerActive", true);

        // Opening a countdown always closes any hangar confirmation.
        HangarConfirmationObj.SetActive(false);
        // Shutdown notifications are placed 300 units up with the dimmer off; all other types are
        // centred with the dimmer on.
        if (type == Kick.KickType.SERVER_SHUTDOWN)
        {
            AwayNotificationObj.transform.localPosition = new Vector3(0, 300, 0);
            TUUIDataStore.instance.SetValue<bool>("UIAwayFromKeyboard.AwayNotification.DimmerActive", false);
        }
        else
        {
            AwayNotificationObj.transform.localPosition = Vector3.zero;
            TUUIDataStore.instance.SetValue<bool>("UIAwayFromKeyboard.AwayNotification.DimmerActive", true);
        }
        AwayNotificationObj.SetActive(true);
    }

    private void InitServerShutdownWarning(string title, string details)
    {
        TUUIDataStore.instance.SetValue<string>("UIAwayFromKeyboard.ServerShutdownWarning.Title", title);
        TUUIDataStore.instance.SetValue<string>("UIAwayFromKeyboard.ServerShutdownWarning.Details", details);
        ServerShutdownWarningObj.SetActive(true);
    }

    private void InitHangarConfirmation(string title, string details)
    {
        TUUIDataStore.instance.SetValue<string>("UIAwayFromKeyboard.HangarConfirmation.Title", title);
        TUUIDataStore.instance.SetValue<string>("UIAwayFromKeyboard.HangarConfirmation.Details", details);
        HangarConfirmationObj.SetActive(true);
    }

    private void HangarConfirmClick()
    {
        // After confirming, a current countdown is redisplayed; otherwise a saved one is promoted
        // and shown. With neither, only the confirmation closes.
        if (m_CurrentNotification != null)
        {
            InitAwayNotification(m_CurrentNotification.title, m_CurrentNotification.details, m_CurrentNotification.timeTillKick, m_CurrentNotification.type);
            HangarConfirmationObj.SetActive(false);
        }
        else if (m_SavedNotification != null)
        {
            m_CurrentNotification = m_SavedNotification;
            m_SavedNotification = null;
            InitAwayNotification(m_CurrentNotification.title, m_CurrentNotification.details, m_CurrentNotification.timeTillKick, m_CurrentNotification.type);
        }


        HangarConfirmationObj.SetActive(false);
    }

}
