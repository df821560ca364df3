/*
 * Keeps a priority-ordered list of critical status notifications and publishes the top
 * NotifcationLevels entries to the UI data store as labels, timers and colours. Entries arrive as
 * UICriticalNotificationEvent, from the event dispatcher or from CheckCriticalHealth.
 * AddRemoveNotificationFromQueue adds, toggles or removes them and pads the list with a shared
 * blank entry. Update checks health, sorts highest priority first, counts down timed entries and
 * removes expired ones, then writes each visible level. notificationStatus mirrors added texts; a
 * text found in both lists counts as active.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Game.Events.Notifications;

public class TUUICriticalNotifications : MonoBehaviour {

    /// <summary>
    /// Number of display slots. The list is padded to at least this many entries, and levelAlphas
    /// and both colour arrays need at least this many elements.
    /// </summary>
    public int NotifcationLevels;

    /// <summary>
    /// Higher numbers win. Equal values, such as equipmentDisabled and knockdown at 4, do not
    /// displace each other, and criticalHealth at 1 is exempt from displacement.
    /// </summary>
    public enum notificationPriority
    {
        stunned = 7,
        disorientated = 6,
        equipmentDisabled = 4,
        knockdown = 4,
        weaponDisabled = 2,
        immobilized = 2,
        criticalHealth = 1
    }

    public Color[] Level_FromColours = new Color[2];
    public Color[] Level_ToColours = new Color[2];
    public TweenAlpha[] levelAlphas = new TweenAlpha[2];

    private List<CriticalNotificationList> notificationList = new List<CriticalNotificationList>();
    /// <summary>
    /// One shared blank entry with priority 0 and duration -1, added as filler as many times as
    /// needed; the display loop fades out slots with empty text.
    /// </summary>
    private CriticalNotificationList ClearNotification = new CriticalNotificationList();
    /// <summary>
    /// Reused event objects for expiry removals and the critical-health alert.
    /// </summary>
    private UICriticalNotificationEvent removeNotification = new UICriticalNotificationEvent();
    private UICriticalNotificationEvent notification = new UICriticalNotificationEvent();

    List<string> notificationStatus = new List<string>();

    private HealthComponent healthComponent;
    private bool healthCritical = false;

    // Use this for initialization
    void Start()
    {
        EventDispatcher.instance.AddEventListener<UICriticalNotificationEvent>(this, AddRemoveNotificationFromQueue);
        ClearNotification.text = "";
        ClearNotification.priority = 0;
        ClearNotification.duration = -1f;
        ClearNotification.changed = true;

        UIDataStore.instance.SetValue<bool>("UICriticalNotifications.Level1_TweenEnabled", true);
        UIDataStore.instance.SetValue<bool>("UICriticalNotifications.Level2_TweenEnabled", true);

        for (int i = 0; i < NotifcationLevels; i++)
        {
            notificationList.Add(ClearNotification);
        }
    }

    void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<UICriticalNotificationEvent>(AddRemoveNotificationFromQueue);
    }

    /// <summary>
    /// Returns the notificationList index of the entry whose text matches one recorded in
    /// notificationStatus. It returns -1 when the text isn't recorded or no list entry has it.
    /// </summary>
    private int ReturnStatusListIndex(string text)
    {
        int foundIndex = -1;

        for (int i = 0; i < notificationStatus.Count; i++)
        {
            if (notificationStatus[i] == text)
            {
                foundIndex = i;
            }
        }

        for (int i = 0; i < notificationList.Count; i++)
        {


            if (foundIndex >= 0 && notificationList[i].text == notificationStatus[foundIndex])
            {
                return i;
            }
        }


        return -1;
    }

    private void RemoveStatusState(string text)
    {
        for (int i = 0; i < notificationStatus.Count; i++)
        {
            if (notificationStatus[i] == text)
            {
                notificationStatus.RemoveAt(i);
            }
        }


    }

    /// <summary>
    /// Index of the first matching text in notificationStatus, or -1.
    /// </summary>
    private int ReturnStatusState(string text)
    {
        for (int i = 0; i < notificationStatus.Count; i++)
        {
            if (notificationStatus[i] == text)
            {
                return i;
            }
        }
        return -1;
    }

    public void AddRemoveNotificationFromQueue(UICriticalNotificationEvent note)
    {

        //create critical notification from notification
        CriticalNotificationList notificationListItem = new CriticalNotificationList();
        notificationListItem.text = note.text;
        int intPriority = (int)note.priority;
        notificationListItem.priority = intPriority;

        notificationListItem.duration = note.duration;
        // A positive duration makes the entry timed; zero or negative keeps it until removed.
        if (note.duration > 0f)
        {
            notificationListItem.UseDuration = true;
        }
        else
        {
            notificationListItem.UseDuration = false;
        }

        int foundStatus = ReturnStatusListIndex(notificationListItem.text);
        int foundStatusState = ReturnStatusState(notificationListItem.text);
        bool playSound = false;

        //remove request
        if (note.removeNotification)
        {

            //if found - remove it from the list
            if (foundStatus >= 0)
            {
                // An explicit remove drops the entry from whichever lists hold it and appends one
                // blank filler in its place.
                notificationList.RemoveAt(foundStatus);
            }
            if (foundStatusState >= 0)
            {
                notificationStatus.RemoveAt(foundStatusState);
            }


            //keep the list padded with an empty notification
            notificationList.Add(ClearNotification);
            return;
        }
        else
        {

            //remove notification from status because we removed it from the list
            if (foundStatusState >= 0 && foundStatus < 0)
            {
                // Recorded in notificationStatus but no longer in the list: only the status record
                // is dropped and nothing is added.
                notificationStatus.RemoveAt(foundStatusState);
                return;

            }
            //we found it active and in the status list
            else if (foundStatus >= 0 && foundStatusState >= 0)
            {
                // An already active entry is removed by a repeated non-remove event, so sending
                // the same event twice toggles it off.
                notificationList.RemoveAt(foundStatus);
                notificationStatus.RemoveAt(foundStatusState);
            }
            //we didnt find it
            else
            {
                //we didnt find it so remove all lower priority notifications
                for (int i = notificationList.Count - 1; i >= 0; i--)
                {
                    //new notification wins - remove lower priority
                    if (notificationListItem.priority > notificationList[i].priority && notificationList[i].priority != 1 && notificationListItem.priority != 1)
                    {
                        // Walks backwards so RemoveAt skips nothing. A new stunned (7) drops
                        // immobilized (2) entries and blank fillers (0), but criticalHealth (1)
                        // entries neither get removed nor cause removals.
                        notificationList.RemoveAt(i);
                    }
                }

                notificationListItem.changed = true;
                // Appended unsorted; changed makes Update sort before display. The list may now
                // exceed NotifcationLevels, and only the top slots are shown.
                notificationList.Add(notificationListItem);
                notificationStatus.Add(notificationListItem.text);
                playSound = true;
            }
        }

        //fill list until we are full
        for (int i = notificationList.Count; i < NotifcationLevels; i++)
        {
            // Refills slots emptied above; adding filler also triggers the sound.
            notificationList.Add(ClearNotification);
            playSound = true;
        }

        if (playSound)
        {
            AudioManager.PostEvent("GUI/Combat/Functionality_Impaired", Fabric.ActionType.PlaySound, this.gameObject);
        }
    }

    /// <summary>
    /// Bubble sort by descending priority, repeated until a pass makes no swap; ties keep their
    /// order.
    /// </summary>
    private void SortList()
    {
        bool swapped = true;
        while (swapped)
        {
            swapped = false;

            for (int j = 0; j < notificationList.Count - 1; j++)
            {

                if (notificationList[j].priority < notificationList[j + 1].priority)
                {
                    CriticalNotificationList swapnotificationListItem = notificationList[j];
                    notificationList[j] = notificationList[j + 1];
                    notificationList[j + 1] = swapnotificationListItem;
                    swapped = true;
                }

            }
        }
    }

    private void CheckCriticalHealth()
    {
        // The same event object raises and clears the alert. With its remove flag unset, the
        // second send hits the already-active branch and removes it.
        notification.text = TextManager.Text(TextID.UIGameCriticalAlert);
        notification.priority = notificationPriority.criticalHealth;
        notification.duration = -1f;

        //try to get the healthcomponent if not found
        if (healthComponent == null)
        {
            healthComponent = IGameUI.GetHealthComponent();
        }

        if (healthComponent != null)
        {
            // healthCritical remembers what was last sent, so the alert is queued once on entering
            // critical health and once on leaving it.
            if (healthComponent.IsCriticalHealth() && healthCritical == false)
            {
                AddRemoveNotificationFromQueue(notification);
                healthCritical = true;
            }

            if (!healthComponent.IsCriticalHealth() && healthCritical == true)
            {
                AddRemoveNotificationFromQueue(notification);
                healthCritical = false;
            }
        }

    }

    void Update()
    {
        CheckCriticalHealth();

        if (notificationList.Count > 0)
        {
            bool resort = false;

            for (int j = 0; j < notificationList.Count; j++)
            {
                // Sorted at most once per frame, at the first changed entry met.
                if (notificationList[j].changed && resort == false)
                {
                    SortList();
                    resort = true;
                }

                if (notificationList[j].duration > 0f)
                {
                    // Only positive durations count down; fillers at -1 are untouched.
                    notificationList[j].duration -= Time.deltaTime;
                }

                // An expired timed entry is sent back by text, and either branch of
                // AddRemoveNotificationFromQueue then drops it from both lists.
                if (notificationList[j].duration <= 0f && notificationList[j].UseDuration)
                {
                    removeNotification.text = notificationList[j].text;
                    removeNotification.priority = notificationPriority.criticalHealth;
                    removeNotification.duration = -1f;
                    AddRemoveNotificationFromQueue(removeNotification);
                }
            }



            int notificationCount;
            // Writes the first NotifcationLevels entries, or fewer if the list is shorter.
            if (notificationList.Count > NotifcationLevels)
            {
                notificationCount = NotifcationLevels;
            }
            else
            {
                notificationCount = notificationList.Count;
            }

            for (int i = 0; i < notificationCount; i++)
            {
                // Timed entries show remaining seconds to one decimal, e.g. 2.46 becomes
                // round(24.6) / 10 = 2.5, shown as "2.5".
                if (notificationList[i].duration >= 0f)
                {
                    levelAlphas[i].Play(true);
                    UIDataStore.instance.SetValue<string>("UICriticalNotifications.Level" + (i + 1) + "_Label", notificationList[i].text);
                    UIDataStore.instance.SetValue<string>("UICriticalNotifications.Level" + (i + 1) + "_Timer", (Mathf.Round(notificationList[i].duration * 10f) / 10f).ToString("0.0"));
                }
                else
                {

                    // Untimed slots fade out only when blank and get an empty timer text.
                    if (notificationList[i].text == string.Empty)
                    {
                        levelAlphas[i].Play(false);
                    }
                    else
                    {
                        levelAlphas[i].Play(true);
                    }
                    UIDataStore.instance.SetValue<string>("UICriticalNotifications.Level" + (i + 1) + "_Label", notificationList[i].text);
                    UIDataStore.instance.SetValue<string>("UICriticalNotifications.Level" + (i + 1) + "_Timer", string.Empty);
                }
                
                // Keys count from 1, so slot 0 writes Level1_FromColour.
                UIDataStore.instance.SetValue<Color>("UICriticalNotifications.Level" + (i + 1) + "_FromColour", Level_FromColours[i]);
                UIDataStore.instance.SetValue<Color>("UICriticalNotifications.Level" + (i + 1) + "_ToColour", Level_ToColours[i]);
                
            }




        }
    }

    /// <summary>
    /// Mutable entry record; the shared filler instance may sit in the list several times.
    /// </summary>
    private class CriticalNotificationList
    {
        public string text;
        public int priority;
        public float duration;
        public bool UseDuration;
        public bool changed = false;

    }

}
