/*
 * Unlocks the cursor when enabled. A click relocks it, closes the death and confirmation scenes,
 * then opens the hangar.
 */
using UnityEngine;

public class TUUIGoToHangar : MonoBehaviour {

    void OnEnable()
    {
        InputManager.UnlockCursor(gameObject);  
    }

    void OnClick()
    {
        InputManager.LockCursor(gameObject);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIDeathScreen", false), true);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPOSConfirmation", false), true);
        IGameUI.OpenHangar();
    }
}
