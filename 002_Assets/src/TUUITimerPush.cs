/*
 * Drives a minutes and seconds readout in Update from the client facade's timer value, but only
 * while the enabler object is active in the hierarchy. UISetTimerActiveEvent turns the enabler on
 * or off, so events both show the timer and start or stop its refreshing.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;
using System;

public class TUUITimerPush : MonoBehaviour
{
	public GameObject timerMinutesLabel;
	public GameObject timerSecondsLabel;
	public GameObject enabler;
	private UILabel timerMinutesLabelComponent;
	private UILabel timerSecondsLabelComponent;
	
	private string GetTimeMinutes(TimeSpan time)
	{
		// Only the minutes component is shown, so hours are dropped: 1 h 05 min shows as "05".
		return string.Format("{0:D2}", time.Minutes);
	}
	
	private string GetTimeSeconds(TimeSpan time)
	{
		return string.Format("{0:D2}", time.Seconds);
	}
	
	private void TimerToggle(UISetTimerActiveEvent newTimerEvent)
	{
		enabler.SetActive(newTimerEvent.active);
	}
	
	private void Start()
	{
		// Both label objects are needed here; Update writes to their components without null
		// checks.
		timerMinutesLabelComponent = timerMinutesLabel.GetComponent<UILabel>();
		timerSecondsLabelComponent = timerSecondsLabel.GetComponent<UILabel>();
		EventDispatcher.instance.AddEventListener<UISetTimerActiveEvent>(this, TimerToggle);
	}
	
	private void Update()
	{
		if (enabler.activeInHierarchy)
		{
			TimeSpan timeRemaining = ClientFacade.GetTimerTimeRemaining();
			timerMinutesLabelComponent.text = GetTimeMinutes(timeRemaining);
			timerSecondsLabelComponent.text = GetTimeSeconds(timeRemaining);
		}
	}
}
