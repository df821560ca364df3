/*
 * Animates a partial-relic progress slider in response to PartialRelicRewardToast events and hides
 * it on HidePartialRelicRewardEvent. Each earned full relic fills the bar to the top, plays the
 * icon tween, drains the bar back to zero and announces one relic. The announcement is either a
 * public mission message or a toast, depending on the mission state. The tween's finish callbacks,
 * named by string, chain these steps until no full relics remain and the bar rests at the event's
 * end value.
 */
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class TUUIPartialRelicBar : MonoBehaviour
{
	public GameObject enabler;

	public UISlider slider;

	public UISprite relicIcon;

	public TUUIPublicMission m_PublicMissionComponent;

	public float fillDuration = 0.5f;

	public float drainDelay = 0.25f;

	public float drainDuration = 0.25f;

	private UITweener relicIconAnimator;

	private TUUITweenFloatParam sliderAnimator;

	/// <summary>
	/// Full relics still to be animated; decremented at each top-out.
	/// </summary>
	private int fullRelicsToReward;

	private float endPartialRelicValue;

	private TextID toastHeading;

	private void Start()
	{
		EventDispatcher.instance.AddEventListener<PartialRelicRewardToast>(this, new EventDispatcher.EventDelegate<PartialRelicRewardToast>(SetRelicReward));
		EventDispatcher.instance.AddEventListener<HidePartialRelicRewardEvent>(this, new EventDispatcher.EventDelegate<HidePartialRelicRewardEvent>(HideRelicReward));
		sliderAnimator = slider.GetComponent<TUUITweenFloatParam>();
		sliderAnimator.enabled = false;
		relicIconAnimator = relicIcon.GetComponent<UITweener>();
	}

	private void SetRelicReward(PartialRelicRewardToast data)
	{
		enabler.SetActive(true);
		endPartialRelicValue = data.endPartialRelics;
		toastHeading = data.toastHeading;
		// The whole-relic count is the difference rounded up, e.g. a reward of 3.5 with an end
		// value of 0.5 adds 3.
		if (data.relicReward >= endPartialRelicValue)
		{
			fullRelicsToReward += Mathf.CeilToInt(data.relicReward - endPartialRelicValue);
			// Four or more are announced in one event with the full count and then cleared, so the
			// slider skips the per-relic fills.
			if (fullRelicsToReward >= 4)
			{
				if (m_PublicMissionComponent.ReturnCurrentState() == TUUIPublicMission.PublicMissionState.IN_PROGRESS)
				{
					PublicMissionRelicRewardMessage rewardEvent = new PublicMissionRelicRewardMessage();
					rewardEvent.duration = m_PublicMissionComponent.RelicRewardDuration;
					rewardEvent.heading = data.toastHeading;
					rewardEvent.relicReward = fullRelicsToReward;
					EventDispatcher.instance.DispatchEvent(rewardEvent, true);
				}
				else
				{
					ToastPopUpRelicRewardData toastEvent = new ToastPopUpRelicRewardData();
					toastEvent.heading = data.toastHeading;
					toastEvent.relicReward = fullRelicsToReward;
					toastEvent.toastType = TUUIToastPopUp.ToastType.RelicReward;
					toastEvent.singleInstance = true;
					EventDispatcher.instance.DispatchEvent(toastEvent, true);
				}
				fullRelicsToReward = 0;
			}
			else if (fullRelicsToReward > 0 && m_PublicMissionComponent.ReturnCurrentState() != TUUIPublicMission.PublicMissionState.IN_PROGRESS)
			{
				// With fewer than four outside a public mission, a toast with a reward of 0 is
				// sent; each relic is then announced as its fill completes.
				ToastPopUpRelicRewardData toastEvent2 = new ToastPopUpRelicRewardData();
				toastEvent2.heading = data.toastHeading;
				toastEvent2.relicReward = 0;
				toastEvent2.toastType = TUUIToastPopUp.ToastType.RelicReward;
				toastEvent2.singleInstance = true;
				EventDispatcher.instance.DispatchEvent(toastEvent2, true);
			}
		}
		// If a fill is already running, only the stored targets change, and the chain reads them
		// when the current tween finishes.
		if (!sliderAnimator.enabled)
		{
			StartSliderMoving();
		}
	}

	private void HideRelicReward(HidePartialRelicRewardEvent data)
	{
		enabler.SetActive(false);
	}

	private void StartSliderMoving()
	{
		sliderAnimator.from = slider.value;
		if (fullRelicsToReward >= 1)
		{
			sliderAnimator.to = 1f;
			sliderAnimator.eventReceiver = base.gameObject;
			// These strings name the callback methods below; renaming either method breaks the
			// chain.
			sliderAnimator.callWhenFinished = "OnSliderReachedTop";
		}
		else
		{
			sliderAnimator.to = endPartialRelicValue;
			sliderAnimator.eventReceiver = base.gameObject;
			sliderAnimator.callWhenFinished = "OnSliderReachedEndValue";
		}
		PlaySliderAnimator(fillDuration);
	}

	private void OnSliderReachedTop()
	{
		fullRelicsToReward--;
		if (fullRelicsToReward <= 0)
		{
			fullRelicsToReward = 0;
		}
		relicIconAnimator.Play(true);
		relicIconAnimator.ResetToBeginning();
		sliderAnimator.from = 1f;
		sliderAnimator.to = 0f;
		// The drain uses its own delay and fixed duration instead of the distance-scaled duration
		// from PlaySliderAnimator.
		sliderAnimator.delay = drainDelay;
		sliderAnimator.duration = drainDuration;
		sliderAnimator.eventReceiver = base.gameObject;
		sliderAnimator.callWhenFinished = "OnSliderReachedEndValue";
		sliderAnimator.Play(true);
		sliderAnimator.ResetToBeginning();
		if (m_PublicMissionComponent.ReturnCurrentState() == TUUIPublicMission.PublicMissionState.IN_PROGRESS)
		{
			PublicMissionRelicRewardMessage rewardEvent = new PublicMissionRelicRewardMessage();
			rewardEvent.duration = m_PublicMissionComponent.RelicRewardDuration;
			rewardEvent.heading = toastHeading;
			rewardEvent.relicReward = 1;
			EventDispatcher.instance.DispatchEvent(rewardEvent, true);
		}
		else
		{
			ToastPopUpRelicRewardData toastEvent = new ToastPopUpRelicRewardData();
			toastEvent.heading = toastHeading;
			toastEvent.relicReward = 1;
			toastEvent.toastType = TUUIToastPopUp.ToastType.RelicReward;
			toastEvent.singleInstance = true;
			EventDispatcher.instance.DispatchEvent(toastEvent, true);
		}
	}

	private void PlaySliderAnimator(float speed)
	{
		sliderAnimator.enabled = true;
		// Duration scales with the distance travelled, with a floor of a tenth of speed: speed 0.5
		// over 0.6 gives 0.3s, and over 0.05 gives 0.05s.
		float num = Mathf.Abs(sliderAnimator.to - sliderAnimator.from);
		if (num > 0.1f)
		{
			sliderAnimator.duration = speed * num;
		}
		else
		{
			sliderAnimator.duration = speed * 0.1f;
		}
		sliderAnimator.ResetToBeginning();
		sliderAnimator.Play(true);
	}

	private void OnSliderReachedEndValue()
	{
		// The tween is turned off only once no full relics remain and the slider sits exactly at
		// the end value; otherwise another fill starts.
		if (fullRelicsToReward == 0 && slider.value == endPartialRelicValue)
		{
			sliderAnimator.enabled = false;
		}
		else
		{
			StartSliderMoving();
		}
	}
}
