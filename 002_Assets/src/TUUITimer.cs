/*
 * Shows a minutes and seconds readout on two optional labels and refreshes it every half second
 * from a coroutine. Enabling the object rereads the start point and starts the coroutine;
 * disabling it stops the coroutine. The time shown is the raid time when timeRaid is set, elapsed
 * time counted up from the enable moment when timeAscending is set, and otherwise the time left
 * from the client facade.
 */
using UnityEngine;
using System;
using System.Collections;

public class TUUITimer : MonoBehaviour
{
    private UILabel timerMinutesLabelComponent;
    public bool timeAscending;
    public bool timeRaid;
    public GameObject timerMinutesLabel;
    public GameObject timerSecondsLabel;
    private UILabel timerSecondsLabelComponent;

    /// <summary>
    /// Time.time at the last enable; counting up measures from this moment.
    /// </summary>
    private float timeAtStart;
    /// <summary>
    /// Elapsed game time already reported when the timer was enabled, added to the local count so
    /// the readout continues from the game's start.
    /// </summary>
    private float timeElapsedAtStart;

    public TUUITimer()
    {
    }

    private string GetTimeMinutes(TimeSpan time)
    {
        // Hours are folded into minutes, so 1 h 5 min 7 s shows as "65" and "07"; past 99 minutes
        // the field grows to three digits.
        int minutes = time.Minutes + (time.Hours * 60);
        return string.Format("{0:D2}", minutes);
    }

    private string GetTimeSeconds(TimeSpan time)
    {
        return string.Format("{0:D2}", time.Seconds);
    }

    private void OnEnable()
    {
        this.ResetTimer();
    }

    private void OnDisable()
    {
        base.StopAllCoroutines();
    }

    private void ResetTimer()
    {
        if (timerMinutesLabel != null)
        {
            timerMinutesLabelComponent = timerMinutesLabel.GetComponent<UILabel>();
        }
        if (timerSecondsLabel != null)
        {
            timerSecondsLabelComponent = timerSecondsLabel.GetComponent<UILabel>();
        }
        this.timeAtStart = Time.time;
        this.timeElapsedAtStart = GameModeManagerClient.Get().StartTimeAdjustment;
        base.StartCoroutine(this.UpdateTimer());
    }

    private IEnumerator UpdateTimer()
    {
		// One wait object is reused for every half-second step of the loop.
		WaitForSeconds wait = new WaitForSeconds (0.5f);
		
        while (true)
        {
			TimeSpan timeRemaining;
			
			if(!timeRaid) {
				if (timeAscending)
				{
					timeRemaining = TimeSpan.FromSeconds(timeElapsedAtStart + (Time.time - this.timeAtStart));
				}
				else
				{
					timeRemaining = ClientFacade.GetTimeLeft();
				}
			} else {
				timeRemaining = ClientFacade.GetRaidTime();
			}
			
            if (timerMinutesLabelComponent != null)
            {
                timerMinutesLabelComponent.text = GetTimeMinutes(timeRemaining);
            }
            if (timerSecondsLabelComponent != null)
            {
                timerSecondsLabelComponent.text = GetTimeSeconds(timeRemaining);
            }
            yield return wait;
        }
    }
}
