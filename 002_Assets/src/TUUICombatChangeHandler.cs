/*
 * Refreshes three equipment slot icons whenever the local player's info changes. Start caches each
 * panel's TUUIEquipmentItem and subscribes BotSpawned to LocalPlayerInfoChangedRecievedEvent. The
 * handler logs and calls InitIcon on each slot, and OnDestroy unsubscribes.
 */
using Logging;
using UnityEngine;

public class TUUICombatChangeHandler : MonoBehaviour
{
	private void Start()
	{
		
		// Each of the three panels must carry a TUUIEquipmentItem, otherwise the cached reference
		// is null and BotSpawned fails on InitIcon.
		this.eq1Component = this.eq1PanelObject.GetComponent<TUUIEquipmentItem>();
		this.eq2Component = this.eq2PanelObject.GetComponent<TUUIEquipmentItem>();
		this.eq3Component = this.eq3PanelObject.GetComponent<TUUIEquipmentItem>();
		
		EventDispatcher.instance.AddEventListener<LocalPlayerInfoChangedRecievedEvent>(this, new EventDispatcher.EventDelegate<LocalPlayerInfoChangedRecievedEvent>(this.BotSpawned));
	}
	
	private void OnDestroy()
	{
		// Removing with a new delegate relies on the dispatcher matching delegates by target and
		// method.
		EventDispatcher.instance.RemoveEventListener<LocalPlayerInfoChangedRecievedEvent>(new EventDispatcher.EventDelegate<LocalPlayerInfoChangedRecievedEvent>(this.BotSpawned));
	}
	
	private void BotSpawned(LocalPlayerInfoChangedRecievedEvent a)
	{
		Logging.Logger.Info(UILog.HUD, new object[]
		{
			"BotSpawned"
		});
		this.eq1Component.InitIcon();
			this.eq2Component.InitIcon();
			this.eq3Component.InitIcon();
	}

	private void Update()
	{
	}

	public GameObject eq1PanelObject;

	public GameObject eq2PanelObject;

	public GameObject eq3PanelObject;

	public GameObject consumable2PanelObject;

	private PlayerInterface playerInterface;

	private TUUIEquipmentItem eq1Component;

	private TUUIEquipmentItem eq2Component;

	private TUUIEquipmentItem eq3Component;

	private string eq1Icon;

	private string eq2Icon;

	private string eq3Icon;
}
