/*
 * Handles the cancel slot of a selector panel. Hovering fades its text panel in and hides the
 * default label, and leaving reverses that. Pressing cancels the build trigger, or asks for the
 * radial menu to be removed, and then flags the parent panel for destruction.
 * TUUISelectorHUD.Start fills its public fields.
 */
using Assets.Scripts.Game.Events.HUD.NPC;
using uLobby;

using UnityEngine;

public class TUUISelectorHUDCancel : MonoBehaviour
{
    public GameObject parentGameObject;
    public DefenceBuildUITrigger buildUIComponent;
    public bool playerRadialMenu;

    public GameObject owningObject;

    public GameObject cancelTextPanelObject;
    public GameObject defaultLabelObject;

    private TweenAlpha textPanelTween;

    /// <summary>
    /// Guards OnHover so the fade and the hover sound run once per enter and once per leave.
    /// </summary>
    private bool isActive;

    private void Start()
    {
        textPanelTween = cancelTextPanelObject.GetComponent<TweenAlpha>();
    }

    private void Update()
    {

    }

    private void OnHover(bool state)
    {
        if (state == false)
        {
            if (isActive)
            {
                isActive = false;
                textPanelTween.Play(false);
                defaultLabelObject.SetActive(true);
            }
        }
        else if (state == true)
        {
            if (!isActive)
            {
                isActive = true;
                defaultLabelObject.SetActive(false);
                textPanelTween.Play(true);
                AudioManager.PostEvent("GUI/Build_Interface_Mouseover", Fabric.ActionType.PlaySound, gameObject);
            }
        }
    }

    private void OnPress(bool state)
    {
        // Only the press-down edge acts; a release is ignored.
        if (!state)
        {
            return;
        }

        // A build trigger takes precedence over the radial-menu flag. Unity's bool check on the
        // component is false for a missing or destroyed component.
        if (buildUIComponent)
        {
            buildUIComponent.Cancel();
        }
        else if (playerRadialMenu)
        {
            RemoveSelectorHUDMessage message = new RemoveSelectorHUDMessage();
            message.owningObject = gameObject;
            EventDispatcher.instance.DispatchEvent(message, true);
        }

        // destroy button panel
        parentGameObject.GetComponent<TUUISelectorHUD>().destroy = true;
    }
}
