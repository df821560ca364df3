/*
 * Posts a Fabric audio event when a TUUIScene event of the chosen trigger targets this component's
 * own GameObject. It listens for show, hide and close events. The OnHide trigger answers both hide
 * and close, while the OnShow trigger answers only show. When no event name is set, a warning is
 * logged instead of playing anything.
 */
using Fabric;
using Logging;
using UnityEngine;

public class TUUISceneSound : MonoBehaviour
{
	public enum Trigger
	{
		OnShow,
		OnHide
	}

	public AudioClip audioClip;
	public Trigger trigger;
	public float volume = 1f;
	public float pitch = 1f;
	public string fabricAudioEvent;
	private void Awake()
	{
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnClose>(OnClose));
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnHide>(OnHide));
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnShow>(OnShow));
	}
	private void OnDestroy()
	{
		EventDispatcher.instance.RemoveEventListener(new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnClose>(OnClose));
		EventDispatcher.instance.RemoveEventListener(new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnHide>(OnHide));
		EventDispatcher.instance.RemoveEventListener(new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnShow>(OnShow));
	}
	private void OnShow(TUUIScene.TUUIEvent_OnShow a)
	{
		// The listener stays registered while the component is disabled, so enabled is checked on
		// each event.
		if (enabled && trigger == Trigger.OnShow && a.gameObject == base.gameObject)
		{
			if (!string.IsNullOrEmpty(fabricAudioEvent))
			{
				AudioManager.PostEvent(fabricAudioEvent, null, null);
			}
			else
			{
				Logging.Logger.Warning(UILog.INTERNAL, "TUUISceneSound fabricAudioEvent is null! gameObject=" + base.gameObject.name);
			}
		}
	}
	private void OnHide(TUUIScene.TUUIEvent_OnHide a)
	{
		if (enabled && trigger == Trigger.OnHide && a.gameObject == base.gameObject)
		{
			if (!string.IsNullOrEmpty(fabricAudioEvent))
			{
				AudioManager.PostEvent(fabricAudioEvent, null, null);
			}
			else
			{
				Logging.Logger.Warning(UILog.INTERNAL, "TUUISceneSound fabricAudioEvent is null! gameObject=" + base.gameObject.name);
			}
		}
	}
	private void OnClose(TUUIScene.TUUIEvent_OnClose a)
	{
		// Closing counts as hiding, so a sound triggered on OnHide also plays when the scene is
		// closed.
		if (enabled && trigger == Trigger.OnHide && a.gameObject == base.gameObject)
		{
			if (!string.IsNullOrEmpty(fabricAudioEvent))
			{
				AudioManager.PostEvent(fabricAudioEvent, null, null);
			}
			else
			{
				Logging.Logger.Warning(UILog.INTERNAL, "TUUISceneSound fabricAudioEvent is null! gameObject=" + base.gameObject.name);
			}
		}
	}
}
