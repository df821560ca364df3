/*
 * Keeps a running relic total for a reward toast. OnInit resets the total to zero before adding
 * its reward, and each update adds the new reward and shows the total with a plus sign. From the
 * second update on, the previous total is copied into the old label and its tweens are replayed.
 * If the heading changed, the previous title is copied the same way. Refresh also posts an audio
 * event.
 */
using Assets.Scripts.Game.Events.Systems;
using System;
using Fabric;
using UnityEngine;

public class TUUIToastPopupRelicReward : TUUIToastPopUpBase
{
    public UILabel title;
    public UILabel titleOld;
    public UILabel rewardMessage;
    public UILabel rewardMessageOld;
	public EventTrigger audioTrigger;
    private int relicsTally;

    public override void OnInit(TUEventToastPopUp data)
    {
        relicsTally = 0;
        ToastPopUpRelicRewardData myData = (ToastPopUpRelicRewardData)data;
        UpdateRewardMessage(myData);
    }

    public override void ContentRefresh(TUEventToastPopUp data)
    {
        ToastPopUpRelicRewardData myData = (ToastPopUpRelicRewardData)data;
        UpdateRewardMessage(myData);
		audioTrigger.PostEvent();
    }

    private void UpdateRewardMessage(ToastPopUpRelicRewardData data)
    {
        if (data != null)
        {
            // Example: after rewards of 3 and then 2, the old label shows +3 and the main label
            // shows +5.
            bool hasOldData = relicsTally > 0;
            if (hasOldData && rewardMessageOld != null)
            {
                rewardMessageOld.text = "+" + relicsTally.ToString();
                rewardMessageOld.enabled = true;
                this.PlayAllTweens(rewardMessageOld.gameObject);
            }

            relicsTally += data.relicReward;
            rewardMessage.text = "+" + relicsTally.ToString();
            this.PlayAllTweens(rewardMessage.gameObject);
            
            string newHeading = TextManager.Text(data.heading);
            if (hasOldData && !newHeading.Equals(title.text))
            {
                titleOld.text = title.text;
                this.PlayAllTweens(titleOld.gameObject);
            }
            title.text = newHeading;
            this.PlayAllTweens(title.gameObject);
        }
    }

    private void PlayAllTweens(GameObject gameObject)
    {
        UITweener[] tweens = gameObject.GetComponents<UITweener>();
        if (tweens != null)
        {
            foreach (UITweener tween in tweens)
            {
                // Resetting before Play restarts tweens that are running or already finished.
                tween.ResetToBeginning();
                tween.Play(true);
            }
        }
    }
}
