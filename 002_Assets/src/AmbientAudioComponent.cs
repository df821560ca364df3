/*
 * Posts a play event on enable and the matching stop event on disable, and picks the event name by
 * the object's faction when it has a FactionComponent.
 */
using UnityEngine;

public class AmbientAudioComponent : MonoBehaviour
{
	public string audioEventDefault;

	public string audioEventDecepticon;

	public string audioEventAutobot;

	private void OnEnable()
	{
		string audioEvent = this.GetAudioEvent();
		if (null != audioEvent)
		{
			AudioManager.PostEvent(audioEvent, Fabric.ActionType.PlaySound, base.gameObject);
		}
	}

	private void OnDisable()
	{
		string audioEvent = this.GetAudioEvent();
		if (null != audioEvent)
		{
			AudioManager.PostEvent(audioEvent, Fabric.ActionType.StopSound, base.gameObject);
		}
	}

	/// <summary>
	/// Autobot and Decepticon each use their own event, and any other faction uses the default. An
	/// empty faction event falls back to the default; an empty default logs an error and returns
	/// null, so nothing is posted. Without a FactionComponent the default is returned unchecked.
	/// </summary>
	private string GetAudioEvent()
	{
		string text = this.audioEventDefault;
		FactionComponent component = base.GetComponent<FactionComponent>();
		if (component)
		{
			Faction faction = (Faction)component.faction;
			if (faction != Faction.AUTOBOT)
			{
				if (faction != Faction.DECEPTICON)
				{
					text = this.audioEventDefault;
				}
				else
				{
					text = this.audioEventDecepticon;
				}
			}
			else
			{
				text = this.audioEventAutobot;
			}
			if (text == string.Empty)
			{
				text = this.audioEventDefault;
			}
			if (text == string.Empty)
			{
				Logging.Logger.Error(GameLog.GAME_COMPONENTS, new object[]
				{
					"No appropriate audio event supplied",
					this
				});
				return null;
			}
		}
		return text;
	}
}
