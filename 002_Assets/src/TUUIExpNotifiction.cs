/*
 * Queues experience notifications, each with text, exp and a countdown. A repeat of the previous
 * text merges into the first entry. Update drops expired entries, pads the list to
 * NotificationLevels with a shared empty entry, sorts by time left, fades each level's label in or
 * out, counts down, and writes every label string to TUUIDataStore. ExpCounter sums all exp added
 * until the shown counter's top entry expires.
 */
using System.Collections.Generic;
using UnityEngine;

public class TUUIExpNotifiction : MonoBehaviour
{
    public TweenAlpha panelTween;
    public TweenPosition Level1_Position_In;
    public TweenPosition[] Label_OutPositions;
    public TweenAlpha[] Label_Alphas;
    public TweenAlpha ExpCounter_Alpha;

    public float NotificationDuration = 3f;
    public float NotificationSecondaryDuration = 3f;
    public int NotificationLevels = 3;

    private class ExpNotificationStruct
    {
        public string text;
        public int exp;
        public float duration;
    }

    private List<ExpNotificationStruct> ExpNotificationList = new List<ExpNotificationStruct>();
    /// <summary>
    /// One flag per display level, sized in Start, so Start must run before Update. A flag is true
    /// from a level's fade-in until its fade-out.
    /// </summary>
    private bool[] TweensPlaying;

    private ExpNotificationStruct PrevNotificaton = new ExpNotificationStruct();
    /// <summary>
    /// Shared empty entry used as padding and as the reset value. Because it is added by reference,
    /// it can fill several slots, and its countdown drops once per slot each frame.
    /// </summary>
    private ExpNotificationStruct ClearNotification = new ExpNotificationStruct();
    private int ExpCounter = 0;
    private bool AddativeNotification = false;
    private bool ExpCounterPlaying = false;

    void Start()
    {
        ClearNotification.text = string.Empty;
        ClearNotification.duration = 0;
        ClearNotification.exp = 0;

        TweensPlaying = new bool[NotificationLevels];
        panelTween.Play(true);
    }

    public void AddNotificationToQueue(string notificationText, int exp, bool overrideDuplicate = true)
    {
        ExpNotificationStruct item = new ExpNotificationStruct();

        item.duration = NotificationDuration;
        item.text = notificationText;
        item.exp = exp;

        if (item != null)
        {
            // Every call adds to the running total, merged or not.
            ExpCounter += item.exp;

            // With overrideDuplicate, matching text merges instead of adding a line. Two "Kill"
            // entries of 50 become one "Kill +100".
            if (overrideDuplicate && PrevNotificaton.text == item.text)
            {
                AddativeNotification = true;    
            }
            else
            {
                AddativeNotification = false;    
            }

            PrevNotificaton = item;
            
            // A new entry replays the level 1 slide-in and shows the counter.
            if (AddativeNotification == false)
            {
                ExpNotificationList.Add(item);
                Level1_Position_In.ResetToBeginning();
                Level1_Position_In.Play(true);
                ExpCounter_Alpha.Play(true);
                ExpCounterPlaying = true;
            }
            else
            {
                ExpNotificationList[0].text = item.text;
                ExpNotificationList[0].exp += item.exp;
                // A merged entry takes the secondary duration, so repeats keep it on screen.
                ExpNotificationList[0].duration = NotificationSecondaryDuration;
            }
        }
    }

    void Update()
    {
        for (int i = 0; i < ExpNotificationList.Count; i++)
        {
            // Entries whose countdown has passed zero are dropped before padding.
            if (ExpNotificationList[i].duration < 0)
            {
                ExpNotificationList.RemoveAt(i);
            }
        }

        // Pads up to NotificationLevels so each level index has an entry.
        for (int i = ExpNotificationList.Count; i < NotificationLevels; i++)
        {
            ExpNotificationList.Add(ClearNotification);
        }

        // When the top entry runs out while the counter shows, the total and previous text reset.
        // The next notification then starts a new total and cannot merge.
        if (ExpNotificationList[0].duration < 0 && ExpCounterPlaying == true)
        {
            ExpNotificationList.RemoveAt(0);
            ExpCounterPlaying = false;
            ExpCounter = 0;
            PrevNotificaton = ClearNotification;
        }

        // Longest time left first, so the newest entry lands on level 1.
        SortList();

        for (int i = 0; i < ExpNotificationList.Count; i++)
        {
            // Fades a level in once it has text, more than 0.4 s left and no merge pending.
            // AddativeNotification stays set after a merge until a notification with different
            // text arrives.
            if (ExpNotificationList[i].duration > 0.4f
                && ExpNotificationList[i].text != string.Empty
                && !AddativeNotification
                && i < NotificationLevels
                && TweensPlaying[i] == false)
            {
                Label_Alphas[i].ResetToBeginning();
                Label_Alphas[i].Play(true);
                TweensPlaying[i] = true;
            }
            else if (ExpNotificationList[i].duration <= 0.4f
                && ExpNotificationList[i].text != string.Empty
                && i < NotificationLevels
                && TweensPlaying[i] == true)
            {
                // With 0.4 s or less left the label fades out ahead of expiry, and level 1 also
                // hides the counter.
                Label_Alphas[i].Play(false);

                if (i == 0)
                {
                    ExpCounter_Alpha.Play(false);    
                }

                TweensPlaying[i] = false;
            }

            ExpNotificationList[i].duration -= Time.deltaTime;
        }

        UpdateDataStore();
    }

    private void SortList()
    {
        // Bubble sort by time left, descending, repeating passes until one makes no swap.
        bool swap = true;
        while (swap == true)
        {
            swap = false;
            for (int i = 0; i < ExpNotificationList.Count - 1; i++)
            {
                if (ExpNotificationList[i].duration < ExpNotificationList[i + 1].duration)
                {
                    ExpNotificationStruct temp = ExpNotificationList[i];
                    ExpNotificationList[i] = ExpNotificationList[i + 1];
                    ExpNotificationList[i + 1] = temp;
                    temp = null;
                    swap = true;
                }
            }
        }
    }

    void UpdateDataStore()
    {
        for (int i = 0; i < ExpNotificationList.Count; i++)
        {
            // Entries with exp show as "text +exp"; padding and zero-exp entries show only their
            // text.
            if (ExpNotificationList[i].exp > 0)
            {
                TUUIDataStore.instance.SetValue<string>("ExpNotification.Level" + (i+1) + "_Label", ExpNotificationList[i].text + " +" + ExpNotificationList[i].exp);
            }
            else
            {
                TUUIDataStore.instance.SetValue<string>("ExpNotification.Level" + (i+1) + "_Label", ExpNotificationList[i].text);
            }
        }

        // The counter label reads "[ +150]" for a total of 150 and is empty when the total is
        // zero.
        if (ExpCounter > 0)
        {
            TUUIDataStore.instance.SetValue<string>("ExpNotification.ExpCounter_Label", "[ +" + ExpCounter + "]");
        }
        else
        {
            TUUIDataStore.instance.SetValue<string>("ExpNotification.ExpCounter_Label", string.Empty);
        }
    }
}
