/*
 * Shows a public mission panel driven by three events. The toggle event shows or hides the enabler
 * object. The data event sets the icon selection, bar color and label text, and resets the slider.
 * The progress event moves the slider. The slider is only found when data arrives, so progress
 * events before the first data event are ignored.
 */
using Assets.Scripts.Game.Events.Systems;
using talneria;
using WelreLia;
using UnityEngine;

public class TUUIScorebarPublicMission : MonoBehaviour
{
	public GameObject enabler;

	private UISlider slider;

	private void SetPublicMissionData(UISetPublicMissionDataEvent gameAlert)
	{
		// Takes the first selector among children, inactive ones included, so the lookup works
		// while the panel is hidden. At least one must exist or indexing the empty array throws.
		TUUISelector selector = GetComponentsInChildren<TUUISelector>(true)[0];
		selector.SetSelection(gameAlert.iconIdx);

		slider = GetComponentsInChildren<UISlider>(true)[0];
		// A new mission starts with an empty bar until progress events arrive.
		slider.value = 0.0f;
		// The bar color goes on the sprite of the slider's foreground widget, which is the filled
		// part.
		UISprite sprite = slider.foregroundWidget.gameObject.GetComponent<UISprite>();
		sprite.color = gameAlert.barColour;

		UILabel label = GetComponentsInChildren<UILabel>(true)[0];
		label.text = TextManager.Text(gameAlert.textHUDId);
	}

	private void PublicMissionToggle(UIPublicMissionActiveEvent gameAlert)
	{
		enabler.SetActive(gameAlert.active);
	}

	private void SetPublicMissionProgress(UISetPublicMissionProgressEvent gameAlert)
	{
		// Unity null check; it skips progress sent before any data event has cached the slider.
		if (slider)
			slider.value = gameAlert.progress;
	}

	// Use this for initialization
	private void Start()
	{
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<UIPublicMissionActiveEvent>(PublicMissionToggle));
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<UISetPublicMissionDataEvent>(SetPublicMissionData));
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<UISetPublicMissionProgressEvent>(SetPublicMissionProgress));
	}
}
