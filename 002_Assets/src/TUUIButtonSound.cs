/*
 * Plays one configured audio event when a UI widget reports hover, press or click, and the trigger
 * field picks which of those messages counts. Each handler first checks that the component is
 * enabled and that the message matches the trigger. It then posts the event name through
 * AudioManager, or logs a warning naming the game object when the name is null or empty.
 */
using System;
using Logging;
using UnityEngine;

public class TUUIButtonSound : MonoBehaviour
{
	private void OnHover(bool isOver)
	{
		// OnMouseOver plays on entering and OnMouseOut on leaving; hover never checks the touch
		// ID.
		if (base.enabled && ((isOver && this.trigger == TUUIButtonSound.Trigger.OnMouseOver) || (!isOver && this.trigger == TUUIButtonSound.Trigger.OnMouseOut)))
		{
			if (!string.IsNullOrEmpty(this.fabricAudioEvent))
			{
				AudioManager.PostEvent(this.fabricAudioEvent, null, null);
			}
			else
			{
				Logging.Logger.Warning(UILog.INTERNAL, new object[1]
				{
					"TUUIButtonSound fabricAudioEvent is null! gameObject=" + base.gameObject.name
				});
			}
		}
	}

	private void OnPress(bool pressed)
	{
		// Press and release play only for touch IDs -1 and 0, so other touches stay silent.
		if (base.enabled && ((pressed && this.trigger == TUUIButtonSound.Trigger.OnPress) || (!pressed && this.trigger == TUUIButtonSound.Trigger.OnRelease)) && (UICamera.currentTouchID == -1 || UICamera.currentTouchID == 0))
		{
			if (!string.IsNullOrEmpty(this.fabricAudioEvent))
			{
				AudioManager.PostEvent(this.fabricAudioEvent, null, null);
			}
			else
			{
				Logging.Logger.Warning(UILog.INTERNAL, new object[1]
				{
					"TUUIButtonSound fabricAudioEvent is null! gameObject=" + base.gameObject.name
				});
			}
		}
	}

	private void OnClick()
	{
		// Click also accepts touch ID -100, which press and release reject.
		if (base.enabled && this.trigger == TUUIButtonSound.Trigger.OnClick && (UICamera.currentTouchID == -1 || UICamera.currentTouchID == 0 || UICamera.currentTouchID == -100))
		{
			if (!string.IsNullOrEmpty(this.fabricAudioEvent))
			{
				AudioManager.PostEvent(this.fabricAudioEvent, null, null);
			}
			else
			{
				Logging.Logger.Warning(UILog.INTERNAL, new object[1]
				{
					"TUUIButtonSound fabricAudioEvent is null! gameObject=" + base.gameObject.name
				});
			}
		}
	}

	public string fabricAudioEvent;

	public TUUIButtonSound.Trigger trigger;

	public float volume = 1f;

	public float pitch = 1f;

	[Serializable]
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease
	}
}
