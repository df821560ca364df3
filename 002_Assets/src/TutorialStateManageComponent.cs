/*
 * Keeps the local player in the form and weapon state that the active tutorial step requires. Each
 * frame, Update checks the form and then the weapon, and shows a ClosedByScript popup that hides
 * the objective until the player complies; it then hides the popup and restores the objective.
 * PlayerStartedItem stops every manager under the sequence before starting itself, so only the
 * newest one enforces its state. Leaving the area pauses the checks and points the locator at
 * waypointTarget until the player re-enters.
 */
using Logging;
using UnityEngine;

public class TutorialStateManageComponent : TutorialActionComponent
{
    /// <summary>
    /// Weapon slot n maps to bit 1 &lt;&lt; n, so slot 0 is Weapon1 and slot 3 is VehicleWeapon;
    /// flags can be combined to accept several slots.
    /// </summary>
    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum WeaponField
    {
        Weapon1            = 0x1,
        Weapon2            = 0x2,
        Weapon3            = 0x4,
        VehicleWeapon      = 0x8,
    }

    public enum Form
    {
        Any = -1,
        Robot = 0,
        Vehicle = 1,
    }

    public enum IcrLevel
    {
        Level0 = 0,
        Level1 = 1,
        Level2 = 2,
    }

    const float giftIcrDelay = 2.0f;

    /// <summary>
    /// Zero accepts any weapon.
    /// </summary>
    public WeaponField requiredWeapons;

    public Form requiredForm;

    public IcrLevel minIcr = IcrLevel.Level0;

    public MentorDialogueData giftIcrDialogue;

    public TutorialInstructionData incorrectWeaponPopup;

    public TutorialInstructionData incorrectFormPopup;

    public TutorialInstructionData returnToAreaPopup;

    public PlayerTriggerVolume requiredArea;

    public GameObject waypointTarget;

    /// <summary>
    /// The locator target that was current when the player left the area; it is restored on
    /// re-entry.
    /// </summary>
    GameObject oldWaypointTarget;

    PlayerControlClient playerControlClient;

    bool managing;
    /// <summary>
    /// False while the player is outside the area, which pauses the form and weapon checks.
    /// </summary>
    bool playerInArea;

    /// <summary>
    /// Each displaying* property asks the UI whether that popup is shown, so popup state is read
    /// from the UI rather than tracked here.
    /// </summary>
    bool displayingFormPrompt
    {
        get
        {
            return UITutorialInstruction.Instance.HasInstruction(incorrectFormPopup);
        }
    }

    bool displayingWeaponPrompt
    {
        get
        {
            return UITutorialInstruction.Instance.HasInstruction(incorrectWeaponPopup);
        }
    }

    bool displayingWaypointPrompt
    {
        get
        {
            return UITutorialInstruction.Instance.HasInstruction(returnToAreaPopup);
        }
    }

    /// <summary>
    /// Mono callback
    /// </summary>
    public override void Start()
    {
        base.Start();

        // Forces each popup to its expected priority and to ClosedByScript, with a warning when
        // the configured value differs. This matters because this component closes the popups
        // itself through RestoreOriginalInstruction.
        if (incorrectFormPopup.priority != TutorialInstructionData.Priority.StateManageInstruction_Form)
        {
            Logger.Warning(GameLog.TUTORIAL, "incorrectFormPopup priority was not set to 'StateManageInstruction_Form', defaulting");
            incorrectFormPopup.priority = TutorialInstructionData.Priority.StateManageInstruction_Form;
        }

        if (incorrectWeaponPopup.priority != TutorialInstructionData.Priority.StateManageInstruction_Weapon)
        {
            Logger.Warning(GameLog.TUTORIAL, "incorrectWeaponPopup priority was not set to 'StateManageInstruction_Weapon', defaulting");
            incorrectWeaponPopup.priority = TutorialInstructionData.Priority.StateManageInstruction_Weapon;
        }

        if (returnToAreaPopup.priority != TutorialInstructionData.Priority.StateManageInstruction_Area)
        {
            Logger.Warning(GameLog.TUTORIAL, "returnToAreaPopup priority was not set to 'StateManageInstruction', defaulting");
            returnToAreaPopup.priority = TutorialInstructionData.Priority.StateManageInstruction_Area;
        }

        if (incorrectFormPopup.popupType != TutorialInstructionData.PopupType.ClosedByScript)
        {
            Logger.Warning(GameLog.TUTORIAL, "incorrectFormPopup type was not set to 'ClosedByScript', defaulting");
            incorrectFormPopup.popupType = TutorialInstructionData.PopupType.ClosedByScript;
        }

        if (incorrectWeaponPopup.popupType != TutorialInstructionData.PopupType.ClosedByScript)
        {
            Logger.Warning(GameLog.TUTORIAL, "incorrectWeaponPopup type was not set to 'ClosedByScript', defaulting");
            incorrectWeaponPopup.popupType = TutorialInstructionData.PopupType.ClosedByScript;
        }

        if (returnToAreaPopup.popupType != TutorialInstructionData.PopupType.ClosedByScript)
        {
            Logger.Warning(GameLog.TUTORIAL, "returnToAreaPopup type was not set to 'ClosedByScript', defaulting");
            returnToAreaPopup.popupType = TutorialInstructionData.PopupType.ClosedByScript;
        }
    }

    /// <summary>
    /// Mono callback
    /// </summary>
    void Update()
    {
        // Nothing runs until the local player and its PlayerControlClient exist; the client is
        // looked up once and then cached.
        if (NetPlayerClient.LocalPlayer == null)
        {
            return;
        }
        if (playerControlClient == null)
        {
            playerControlClient = NetPlayerClient.LocalPlayer.GetComponent<PlayerControlClient>();
            if (playerControlClient == null)
            {
                return;
            }
        }

        if (!managing) return;

        if (!this.playerInArea) return;

        // Form Check
        if (!IsCorrectForm())
        {
            if (!displayingFormPrompt)
            {
                ShowInstruction(incorrectFormPopup);
            }
            // While the form is wrong, only the form popup is shown and the weapon check is
            // skipped.
            return;
        }
        else if (displayingFormPrompt)
        {
            // Returning here after clearing the form popup delays the weapon check until the next
            // frame.
            RestoreOriginalInstruction(incorrectFormPopup);
            return;
        }

        // The weapon check is skipped during a transformation, so any weapon popup stays as it is.
        if (!playerControlClient.IsTransforming())
        {
            // Weapon Check
            if (!HasCorrectWeapon())
            {
                if (!displayingWeaponPrompt)
                {
                    ShowInstruction(incorrectWeaponPopup);
                }
                return;
            }
            else if (displayingWeaponPrompt)
            {
                RestoreOriginalInstruction(incorrectWeaponPopup);
            }
        }
    }

    bool IsCorrectForm()
    {
        if (requiredForm == Form.Any) return true;

        bool isBot = IGameUI.IsRobot();

        if (requiredForm == Form.Robot)
        {
            return isBot;
        }
        else
        {
            return !isBot;
        }
    }

    bool HasCorrectWeapon()
    {
        if (requiredWeapons == 0) return true;

        // Tests the slot index in playerControlClient.LastBotWeaponUsed against requiredWeapons.
        int currentWeapon = playerControlClient.LastBotWeaponUsed;

        return HasCorrectWeapon(currentWeapon);
    }

    public override void PlayerStartedItem(GameObject a, params object[] data)
    {
        base.PlayerStartedItem(a);

        // Stops every state manager under the sequence, including this one, so popups from the
        // previous step are cleared before this one starts managing.
        foreach (TutorialStateManageComponent tsmc in tutorialSequence.GetComponentsInChildren<TutorialStateManageComponent>())
        {
            tsmc.StopManagingState(a);
        }

        StartManagingState();
    }

    void StartManagingState()
    {
        playerInArea = true;
        managing = true;
    }

    public void StopManagingState(GameObject a)
    {
        managing = false;

        if (displayingFormPrompt)
        {
            RestoreOriginalInstruction(incorrectFormPopup);
        }

        if (displayingWeaponPrompt)
        {
            RestoreOriginalInstruction(incorrectWeaponPopup);
        }

        if (displayingWaypointPrompt)
        {
            RestoreOriginalInstruction(returnToAreaPopup);
        }
    }

    void RestoreOriginalInstruction(TutorialInstructionData pData)
    {
        UITutorialInstruction.Instance.HideInstruction(pData);
        RestoreObjective();
    }

    public void DidGiftIcr(GameObject obj)
    {
        UITutorialMentorPanels.Instance.AddDialogue(giftIcrDialogue, 0, null);
    }

    public void PlayerEnteredArea(GameObject a)
    {
        playerInArea = true;
        if (displayingWaypointPrompt)
        {
            RestoreOriginalInstruction(returnToAreaPopup);
        }

        // Restores the locator saved on leaving; if no target was saved, all locators are removed.
        if (this.oldWaypointTarget)
        {
            tutorialSequence.AddLocator(this.oldWaypointTarget);
        }
        else
        {
            // no new target so remove all locators
            tutorialSequence.RemoveAllLocators();
        }
    }

    public void PlayerLeftArea(GameObject a)
    {
        playerInArea = false;
        // The current target is saved only when the return popup is not already shown, so a
        // repeated call does not overwrite it with waypointTarget.
        if (!displayingWaypointPrompt)
        {
            ShowInstruction(returnToAreaPopup);
            this.oldWaypointTarget = tutorialSequence.CurrentWaypointTarget();
        }
        tutorialSequence.AddLocator(waypointTarget);
    }

    void ShowInstruction(TutorialInstructionData pData)
    {
        // The popup appears only while the local user's tutorial state is InProgress, but the
        // objective is hidden in every case.
        if (TutorialSequence.GetTutorialState(IGameUI.GetLocalUser().GetComponent<NetworkUserClient>()) == TutorialSequence.TutorialState.InProgress)
        {
            UITutorialInstruction.Instance.ShowInstruction(pData);
        }
        HideObjective();
    }

    void HideObjective()
    {
        UITutorialObjective.Instance.HideObjective();
    }

    void RestoreObjective()
    {
        UITutorialObjective.Instance.RestoreObjective();
    }

    bool HasCorrectWeapon(int weapon)
    {
        // Example: requiredWeapons Weapon1|Weapon3 (0x5) accepts slot 0 (bit 0x1) and slot 2 (bit
        // 0x4) and rejects slot 1 (bit 0x2).
        return requiredWeapons == 0 || ((requiredWeapons & (WeaponField)(1 << weapon)) == (WeaponField)(1 << weapon));
    }

}
