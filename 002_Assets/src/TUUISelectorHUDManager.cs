/*
 * Creates and removes selector panels in response to add and remove messages. DefenceSelection is
 * the per-slot data a panel is built from, and it is also reachable under the
 * TUUISelectorSelection alias. Adding instantiates the prefab as a child, hands it the owner,
 * selections and title, and switches input to free-mouse mode with the cursor unlocked. Removing
 * flags every child panel for destruction, pops that context and locks the cursor. Update closes
 * the panels when input leaves free-mouse mode for anything other than chat.
 */
global using TUUISelectorSelection = DefenceSelection;
using Assets.Scripts.Game.Events.HUD.NPC;
using uLobby;

using UnityEngine;

public class DefenceSelection
{
    public int cost;
    public TextID name;
    public string icon;

    public DefenceBuildUITrigger buildUITrigger;
    public string buildName;
    public TextID canAffordTextID;
    public TextID cantAffordTextID;
    public string canAffordText;
    public string cantAffordText;

    public TUUIPlayerRadialMenu playerRadialMenu;
    public GameObject invitePlayer;
    public bool disabled;
    public bool useCenterText;
    public ButtonAction buttonAction;
    public TUUISelectorHUD.ButtonPosition buttonPosition;
}

public class TUUISelectorHUDManager : MonoBehaviour
{
    public GameObject selectorHUDPrefab;

    private bool activeSelectorHud;

    private void Start()
    {
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <AddSelectorHUDMessage> (AddSelectorHUDInstance));
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <RemoveSelectorHUDMessage> (RemoveSelectorHUDInstance));
        activeSelectorHud = false;
    }

    private void AddSelectorHUDInstance(AddSelectorHUDMessage message)
    {
        // Only one selector hud per player
        TUUISelectorHUD[] existingHUDComponents = GetComponentsInChildren<TUUISelectorHUD>();

        foreach (TUUISelectorHUD existingHUD in existingHUDComponents)
        {
            // An owner that already has a panel among this object's children gets no second one,
            // and the input context is left untouched.
            if (existingHUD.owningObject == message.owningObject)
            {
                return;
            }
        }

        GameObject selectorHUDPanel = NGUITools.AddChild(gameObject, selectorHUDPrefab);

        // The new panel's Start runs later, so the owner and selections set here are in place when
        // it builds its slots.
        TUUISelectorHUD selectorHUDComponent = selectorHUDPanel.GetComponent<TUUISelectorHUD>();
        selectorHUDComponent.owningObject = message.owningObject;
        selectorHUDComponent.selections = message.selections;
        selectorHUDComponent.SetTitleText(message.titleText);

        selectorHUDPanel.transform.localPosition = message.position;
        selectorHUDPanel.transform.localScale = message.scale;

        InputManager.PushContext(InputToAction.InputContext.FreeMouseMode);
        InputManager.UnlockCursor(gameObject);
        activeSelectorHud = true;
    }

    private void RemoveSelectorHUDInstance(RemoveSelectorHUDMessage message)
    {
        // The message's owner is not used: every child panel is flagged, and each destroys itself
        // in its own Update.
        TUUISelectorHUD[] selectorHUDComponents = gameObject.GetComponentsInChildren<TUUISelectorHUD>();

        foreach (TUUISelectorHUD selectorHUD in selectorHUDComponents)
        {
            selectorHUD.destroy = true;
        }

        InputManager.PopContext(InputToAction.InputContext.FreeMouseMode);
        InputManager.LockCursor(gameObject);
        activeSelectorHud = false;
    }

    private void Update()
    {
        // Any input context other than chat that replaces free-mouse mode closes the panel.
        if (activeSelectorHud && InputManager.CurrentContext() != InputToAction.InputContext.FreeMouseMode && InputManager.CurrentContext() != InputToAction.InputContext.Chat)
        {
            RemoveSelectorHUDInstance(new RemoveSelectorHUDMessage());
            activeSelectorHud = false;
        }
    }
}
