/*
 * Runs one slot of a selector panel: it shows the slot's tooltip on hover and carries out the
 * slot's action on press. TUUISelectorHUD.SetupIcon fills the public fields. Start caches the
 * labels and chooses whether the centre grouping label or the build label carries the afford text.
 * Update refreshes that text every frame. OnHover and OnPress read the owner's raw energon at the
 * moment they run to decide the colours and whether a press goes through.
 */
using Assets.Scripts.Game.Events.HUD.NPC;
using uLink;
using uLobby;

using UnityEngine;

public class TUUISelectorHUDOnHover : UnityEngine.MonoBehaviour
{
    public GameObject textPanelObject;
    public GameObject buildLabelObject;
    public GameObject GroupingLabelObject;
    public GameObject nameLabelObject;
    public GameObject costLabelObject;
    public GameObject energonIconObject;
    public GameObject defaultLabelObject;
    public TextID canAffordTextID;
    public TextID cantAffordTextID;
    public string canAffordText;
    public string cantAffordText;

    public Color defaultColor;
    public Color canAffordColor;
    public Color cantAffordColor;
    public Color PlayerMessageOutlineColour;
    public Color PlayerErrorMessageOutlineColour;

    private TweenAlpha textPanelTween;
    private UILabel buildLabelComponent;
    private UILabel nameLabelComponent;
    private UILabel costLabelComponent;
    private UILabel centerLabelComponent;

    /// <summary>
    /// Chosen once in Start from useCenterText; the other label is blanked whenever the tooltip
    /// opens.
    /// </summary>
    private UILabel activeBuildLabel;
    private UILabel inactiveBuildLabel;

    private bool isActive;

    /// <summary>
    /// Resolved on every Update: the literal text when one is given, otherwise the TextID lookup.
    /// </summary>
    private string canAffordUsingText;
    private string cantAffordUsingText;

    [HideInInspector]
    public GameObject parentGameObject;
    [HideInInspector]
    public DefenceBuildUITrigger buildUIComponent;
    [HideInInspector]
    public string buildName;
    [HideInInspector]
    public TUUIPlayerRadialMenu playerRadialMenu;
    [HideInInspector]
    public GameObject invitePlayer;
    [HideInInspector]
    public ButtonAction buttonAction;
    public GameObject owningObject;
    public int cost;
    public TextID displayNameID;
    public bool disabled;
    public bool useCenterText;

    private void Start()
    {
        textPanelTween = textPanelObject.GetComponent<TweenAlpha>();
        buildLabelComponent = buildLabelObject.GetComponent<UILabel>();
        nameLabelComponent = nameLabelObject.GetComponent<UILabel>();
        costLabelComponent = costLabelObject.GetComponent<UILabel>();
        centerLabelComponent = GroupingLabelObject.GetComponent<UILabel>();

        // useCenterText must already be set when Start runs, because the label choice is never
        // revisited.
        if (useCenterText)
        {
            activeBuildLabel = centerLabelComponent;
            inactiveBuildLabel = buildLabelComponent;
        }
        else
        {
            activeBuildLabel = buildLabelComponent;
            inactiveBuildLabel = centerLabelComponent;
        }

        SetTextColour();
    }

    private void Update()
    {
        if (StringUtils.IsNullOrWhiteSpace(canAffordText))
        {
            canAffordUsingText = TextManager.Text(canAffordTextID);
        }
        else
        {
            canAffordUsingText = canAffordText;
        }

        if (StringUtils.IsNullOrWhiteSpace(cantAffordText))
        {
            cantAffordUsingText = TextManager.Text(cantAffordTextID);
        }
        else
        {
            cantAffordUsingText = cantAffordText;
        }
    }

    /// <summary>
    /// There are three outcomes. An affordable build slot uses canAffordColor. An affordable
    /// non-build slot keeps defaultColor, with the error outline when disabled and the normal
    /// outline otherwise. Anything unaffordable uses cantAffordColor whatever its action. A cost
    /// equal to the energon counts as affordable.
    /// </summary>
    private void SetTextColour()
    {
        NetworkUserClient net = RegistrySingleton <NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (cost <= HangarManagerClient.GetTotalRawEnergon(net))
        {
            if (buttonAction == ButtonAction.build)
            {
                activeBuildLabel.color = canAffordColor;
                costLabelComponent.color = canAffordColor;
            }
            else
            {
                if (disabled)
                {
                    activeBuildLabel.color = defaultColor;
                    activeBuildLabel.effectColor = PlayerErrorMessageOutlineColour;
                    costLabelComponent.color = defaultColor;
                    costLabelComponent.effectColor = PlayerErrorMessageOutlineColour;
                }
                else
                {
                    activeBuildLabel.color = defaultColor;
                    activeBuildLabel.effectColor = PlayerMessageOutlineColour;
                    costLabelComponent.color = defaultColor;
                    costLabelComponent.effectColor = PlayerMessageOutlineColour;
                }
            }
        }
        else
        {
            activeBuildLabel.color = cantAffordColor;
            costLabelComponent.color = cantAffordColor;
        }
    }

    private void OnHover(bool state)
    {
        if (state == false)
        {
            // isActive makes the fade, the text update and the sound run once per hover enter and
            // once per leave.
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
                SetTextColour();
                defaultLabelObject.SetActive(false);

                // Only slots with a cost show the cost label and the energon icon. For example,
                // cost 75 with 50 energon shows the can't-afford text in cantAffordColor, while
                // cost 0 always shows the can-afford text.
                if (cost > 0)
                {
                    costLabelObject.SetActive(true);
                    energonIconObject.SetActive(true);
                    NetworkUserClient net = RegistrySingleton <NetworkUserSingleton>.instance.OwnerNetworkUser;

                    if (cost <= HangarManagerClient.GetTotalRawEnergon(net))
                    {
                        activeBuildLabel.text = canAffordUsingText;
                        inactiveBuildLabel.text = string.Empty;
                        activeBuildLabel.color = canAffordColor;
                        costLabelComponent.color = canAffordColor;
                    }
                    else
                    {
                        activeBuildLabel.text = cantAffordUsingText;
                        inactiveBuildLabel.text = string.Empty;
                        activeBuildLabel.color = cantAffordColor;
                        costLabelComponent.color = cantAffordColor;
                    }

                }
                else
                {
                    activeBuildLabel.text = canAffordUsingText;
                    inactiveBuildLabel.text = string.Empty;
                    costLabelObject.SetActive(false);
                    energonIconObject.SetActive(false);
                }

                nameLabelComponent.text = TextManager.Text(displayNameID);
                // The cost text is set even when the cost label is hidden.
                costLabelComponent.text = cost.ToString();

                textPanelTween.Play(true);
                AudioManager.PostEvent("GUI/Build_Interface_Mouseover", Fabric.ActionType.PlaySound, gameObject);
            }
        }
    }

    /// <summary>
    /// Acts only on press-down and never for disabled slots. The energon check is repeated here
    /// because the amount may have changed since the hover.
    /// </summary>
    private void OnPress(bool state)
    {
        if (!state)
        {
            return;
        }

        if (disabled)
        {
            return;
        }

        if (cost > 0)
        {
            NetworkUserClient net = RegistrySingleton <NetworkUserSingleton>.instance.OwnerNetworkUser;
            if (cost > HangarManagerClient.GetTotalRawEnergon(net))
            {
                // An unaffordable press plays the negative click and does nothing else.
                AudioManager.PostEvent("GUI/Build_Interface_Click_Negative", Fabric.ActionType.PlaySound, gameObject);
                return;
            }
        }

        // Built up front but dispatched only by the radial-menu actions; the build action hides
        // the build UI directly instead.
        RemoveSelectorHUDMessage message = new RemoveSelectorHUDMessage();
        message.owningObject = gameObject;

        switch(buttonAction)
        {
        case ButtonAction.build:
            buildUIComponent.Build(buildName);
            buildUIComponent.HideUI();
            break;
        case ButtonAction.grouping:
            playerRadialMenu.InviteToGroup();
            EventDispatcher.instance.DispatchEvent(message, true);
            break;
        case ButtonAction.friendInvite:
            playerRadialMenu.InviteFriend();
            EventDispatcher.instance.DispatchEvent(message, true);
            break;
        case ButtonAction.privateMessage:
            playerRadialMenu.PrivateMessage();
            EventDispatcher.instance.DispatchEvent(message, true);
            break;
        case ButtonAction.report:
            playerRadialMenu.ReportPlayer();
            EventDispatcher.instance.DispatchEvent(message, true);
            break;
        case ButtonAction.ignore:
            playerRadialMenu.IgnorePlayer();
            EventDispatcher.instance.DispatchEvent(message, true);
            break;
        }

        // The positive click plays for every press that gets this far, including an action the
        // switch does not list.
        AudioManager.PostEvent("GUI/Build_Interface_Click_Positive", Fabric.ActionType.PlaySound, gameObject);
    }
}
