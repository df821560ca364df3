/*
 * Sets up a pool of label tweens on start and defines the record that drives one notification
 * label. Start gives every alpha and out-position tween a 0.4 second duration and queues all the
 * alpha tweens as free labels. Each ExpNotificationStruct borrows one free label, fades it in at
 * its line and shows its text and accumulated exp. When its time runs low it plays the movement
 * and reverses the fade. Merging adds exp to a record that has not started fading.
 */
using UnityEngine;

public partial class TUUILootCollectNotification
{
    private void Start()
    {
        foreach (var i in this.Label_Alphas)
        {
            i.duration = 0.4f;
            this.freeLabels.Enqueue(i);
        }

        foreach (var i in this.Label_OutPositions)
        {
            i.duration = 0.4f;
        }

        Destroy(this.Level1_Position_In);
        this.Level1_Position_In = null;
    }

    /// <summary>
    /// Holds a notification's text, accumulated exp and remaining seconds. labelAlpha stays null
    /// until Update hands it a free label. fadingOut latches to true when the fade-out begins and
    /// is cleared again only by StartPlaying.
    /// </summary>
    private class ExpNotificationStruct
    {
        public string text;

        public int exp;

        public float duration;

        public TweenAlpha labelAlpha;

        private bool fadingOut;

        /// <summary>
        /// Resets the alpha tween and plays it forward. It then points the label's TweenPosition
        /// from position to fadedOutPosition and resets it without playing, so the movement waits
        /// for StartFadeOut.
        /// </summary>
        public void StartPlaying(
            Vector3 position,
            Vector3 fadedOutPosition)
        {
            if (this.labelAlpha == null)
            {
                return;
            }

            this.fadingOut = false;

            this.labelAlpha.gameObject.SetActive(true);
            this.labelAlpha.Reset();
            this.labelAlpha.Play(true);

            var tweenPosition = this.labelAlpha.GetComponent<TweenPosition>();
            if (tweenPosition != null)
            {
                tweenPosition.from = position;
                tweenPosition.to = fadedOutPosition;
                tweenPosition.Reset();
            }

            this.UpdateLabelText();
        }

        /// <summary>
        /// Plays the position tween forward and the alpha tween in reverse, only once, because
        /// later calls see fadingOut and return.
        /// </summary>
        public void StartFadeOut()
        {
            if (this.labelAlpha == null
                || this.fadingOut)
            {
                return;
            }

            this.fadingOut = true;
            var tweenPosition = this.labelAlpha.GetComponent<TweenPosition>();
            if (tweenPosition != null)
            {
                tweenPosition.Reset();
                tweenPosition.Play(true);
            }

            this.labelAlpha.Play(false);
        }

        /// <summary>
        /// Counts a disabled alpha tween as finished only after fade-out has begun, so a label
        /// still fading in is never taken as done.
        /// </summary>
        public bool HasFadedOut()
        {
            return this.fadingOut == true
                   && this.labelAlpha.enabled == false;
        }

        /// <summary>
        /// With matching text and no fade started, adds the exp, replaces the remaining duration
        /// and refreshes the label, then returns true. In any other case it returns false so the
        /// caller queues a new record.
        /// </summary>
        public bool AddAdditional(
            string text,
            int exp,
            float newDuration)
        {
            if (this.fadingOut
                || this.text != text)
            {
                return false;
            }

            this.exp += exp;
            this.duration = newDuration;
            this.UpdateLabelText();

            return true;
        }

        private void UpdateLabelText()
        {
            if (this.labelAlpha == null)
            {
                return;
            }

            var newLabel = string.Empty;
            // Exp above zero is appended, so "Ore" with 15 shows "Ore +15", while with 0 it shows
            // only "Ore".
            if (this.exp > 0)
            {
                newLabel = this.text + " +" + this.exp;
            }
            else
            {
                newLabel = this.text;
            }

            this.labelAlpha.GetComponent<UILabel>().text = newLabel;
        }
    }
}
