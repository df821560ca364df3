// More of TUUIRoot: the screen event that needs the selector HUD's types, apart so that the root
// does not wait for them.
public partial class TUUIRoot
{
    // The selector opened at once: it is the selector HUD's own message (AddSelectorHUDMessage), so the selector
    // HUD manager's listener receives it.
    public class TUUIEvent_OpenSelectorSceneBypassingQueue : Assets.Scripts.Game.Events.HUD.NPC.AddSelectorHUDMessage { }
}
