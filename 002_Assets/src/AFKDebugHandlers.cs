/*
 * Writes an info log line, stamped with the current UTC time, whenever the input manager's
 * away-from-keyboard detector reports the player leaving or returning; nothing is logged until
 * SetupHandlers subscribes both handlers.
 */
using UnityEngine;
using Logging;


public class AFKDebugHandlers
{
    public AFKDebugHandlers()
    {
    }
    public void SetupHandlers()
    {
        RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard().OnPlayerAwayFromKeyboardEvent += OnPlayerAwayFromKeyboard;
        RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard().OnPlayerBackEvent += OnPlayerBack;
    }
    private void OnPlayerAwayFromKeyboard()
    {
        Logger.Info(GameLog.INPUT, "Player Is AFK! " + DetectAwayFromKeyboard.Now);
    }
    private void OnPlayerBack()
    {
        Logger.Info(GameLog.INPUT, "Player was AFK but now is back! " + DetectAwayFromKeyboard.Now);
    }
}
