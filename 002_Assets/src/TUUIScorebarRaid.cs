/*
 * Shows attacker raid progress as a "current/target" label with a matching slider. The target is
 * read once in Start, objective events update the count, and boss start and stop events show or
 * hide the panel.
 */
using talneria;
using WelreLia;
using UnityEngine;

public class TUUIScorebarRaid : MonoBehaviour
{
	public GameObject panelAssetsObject;
	public UILabel labelProgress;
	public UISlider sliderProgress;

	/// <summary>
	/// Read once in Start; later objective updates divide by this cached value.
	/// </summary>
	private int targetObjective;

	private void Start()
	{
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<GameAlertUpdateObjective>(UpdateObjective));
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<GameAlertStartBossObjective>(StartObjective));
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<GameAlertStopBossObjective>(StopObjective));

		targetObjective = IGameUI.GetAttackerRaidObjectiveTarget();
		// Seeds the display before any event arrives, so a target of 12 shows "0/12" with an empty
		// bar.
		UpdateObjective(0);
	}

	private void UpdateObjective(GameAlertUpdateObjective gameAlert)
	{
		UpdateObjective(gameAlert.trackingObjective);
	}

	private void UpdateObjective(int objective)
	{
		labelProgress.text = objective.ToString() + "/" + targetObjective;

		// Guards against dividing by zero. For example, 3 of 12 gives 0.25, while a target of 0
		// keeps the bar empty but still prints "3/0".
		if (targetObjective > 0)
		{
			sliderProgress.value = objective / (float)targetObjective;
		}
		else
		{
			sliderProgress.value = 0.0f;
		}
	}

	private void StartObjective(GameAlertStartBossObjective gameAlert)
	{
		panelAssetsObject.SetActive(true);
	}

	private void StopObjective(GameAlertStopBossObjective gameAlert)
	{
		panelAssetsObject.SetActive(false);
	}

	// Update is called once per frame
	private void Update()
	{
	}
}
