/*
 * Subscribes to HideShowGroupPanelEvent from Start until OnDestroy. It passes each event's value
 * to the popup controller's OpenClosePanel for panel index 1, and ignores events when no
 * controller is assigned.
 */
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class TUUIGroupPanelActivator : MonoBehaviour {

	public TUUIPopupWindowsController WinController;

	void Start () {
        EventDispatcher.instance.AddEventListener<HideShowGroupPanelEvent>(this, HideShowPanel);
	}

    void HideShowPanel(HideShowGroupPanelEvent Event)
    {
        if (WinController)
        {
            WinController.OpenClosePanel(1, Event.value);
        }
    }


    void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<HideShowGroupPanelEvent>(HideShowPanel);
    }
}
