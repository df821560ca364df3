/*
 * Shows a one-off HUD notification each time the component is enabled. It uses the configured
 * primary, secondary or tertiary level and fills key bindings into the localized message.
 */
using UnityEngine;
using Fabric;
using Logging;

public class NotificationObjectiveComponent : MonoBehaviour {
	public TextID notificationMessage;
	public NotificationLevel notificationLevel;
	public bool checkClientFaction = false;
	public Faction faction;

	public string soundevent;

	public int duration = 3;
	public enum NotificationLevel {
		Primary,
		Secondary,
		Tertiary
	}
	
	public InputToAction.BindingKeySlot[] keyIndexes;
	public InputToAction.ActionIndex[] actionIndexes;
	
	private string notificationText;

	void OnEnable () {
		bool canShow = true;
		
		// With checkClientFaction set, only clients whose faction equals faction see the
		// notification; the text is still built either way.
		if (checkClientFaction && IGameUI.GetFactionClient(null) != faction) {
			canShow = false;
		}
		
		notificationText = LocalizedString.GetKeybindingsDynamicText(notificationMessage, actionIndexes, keyIndexes);
		
		if (canShow) {
			// Every level posts with Faction.UNKNOWN and low priority, whatever the faction field
			// holds.
			switch (notificationLevel) {
			case NotificationLevel.Primary:
                IGameUI.PrimaryNotification(notificationText, true, duration, Faction.UNKNOWN, soundevent, null, null, TUUINotification.PriorityLevel.Low);
				break;
			case NotificationLevel.Secondary:
                IGameUI.SecondaryNotification(notificationText, true, duration, Faction.UNKNOWN, soundevent, TUUINotification.PriorityLevel.Low);
				break;
			case NotificationLevel.Tertiary:
                IGameUI.TertiaryNotification(notificationText, true, duration, Faction.UNKNOWN, soundevent, TUUINotification.PriorityLevel.Low);
				break;
			}
		}
	}
}
