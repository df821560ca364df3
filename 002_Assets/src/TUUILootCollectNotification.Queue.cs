/*
 * Queues loot notifications and advances them each frame. A new notification either merges into
 * the newest running entry or joins the end of the list. Each frame Update retires at most one
 * finished entry from the front and gives free labels, in list order, to entries that are waiting.
 * Entries that already hold a label count down, and their fade-out starts once 0.4 seconds or less
 * remain.
 */
using UnityEngine;

public partial class TUUILootCollectNotification
{
    public void AddNotificationToQueue(string text, int exp, bool mergeSameLabels)
    {
        // Only the newest entry is tried, so the same text arriving after a different notification
        // starts a new entry.
        if (mergeSameLabels && this.runningLabels.Count > 0 && this.runningLabels[this.runningLabels.Count-1].AddAdditional(text, exp, this.NotificationSecondaryDuration))
        {
            return;
        }

        var expS = new ExpNotificationStruct();
        expS.duration = this.NotificationDuration;
        expS.text = text;
        expS.exp = exp;

        this.runningLabels.Add(expS);
    }


    private void Update()
    {
        if (this.runningLabels.Count > 0)
        {
            var topLabel = this.runningLabels[0];

            // The front entry is retired once its time is up and its fade has finished. It is also
            // retired, fade finished or not, once its duration falls below -1, which returns its
            // label to the pool.
            if ((topLabel.duration < 0 && topLabel.HasFadedOut()) || (topLabel.duration < -1))
            {
                if (topLabel.labelAlpha != null)
                {
                    topLabel.labelAlpha.gameObject.SetActive(false);
                    this.freeLabels.Enqueue(topLabel.labelAlpha);
                }

                this.runningLabels.RemoveAt(0);
            }
        }
        else
        {
            // With nothing running, the next labels start again from the first line.
            this.lowestLabelLine = 0;
        }

        foreach (var i in this.runningLabels)
        {
            if (i.labelAlpha == null)
            {
                if (this.freeLabels.Count > 0)
                {
                    i.labelAlpha = this.freeLabels.Dequeue();
                    // Each new label starts one labelSpacing lower. With the default (0, -40, 0),
                    // the third label starts at y -80 and moves toward y -40 as it fades.
                    var pos = this.labelSpacing * this.lowestLabelLine;
                    this.lowestLabelLine++;

                    i.StartPlaying(pos, pos + this.labelFadeoutMove);
                }
            }
            else
            {
                // Only entries that hold a label count down, so an entry waiting for a free label
                // keeps its full duration.
                if (i.duration <= 0.4f)
                {
                    i.StartFadeOut();
                }

                i.duration -= Time.deltaTime;
            }
        }
    }
}
