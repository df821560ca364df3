/*
 * Shows the steering instruction for m_displayTime seconds, then hides it and completes. Start
 * builds the instruction once as a script-closed popup that does not hide on its own; DoActions
 * clears any normal-priority instruction, shows this one and starts a timer coroutine that hides
 * it and calls SetComplete.
 */
using System.Collections;
using UnityEngine;

public class TutorialDrivingControlsPopupComponent : TutorialActionComponent
{
    private TutorialInstructionData instruction;

    public float m_displayTime = 5.0f;

    public override void Start()
    {
        base.Start();
        instruction = new TutorialInstructionData();
        instruction.graphicType = TutorialInstructionData.GraphicType.Driving;
        instruction.textId = TextID.TutorialCommandSteering;
        instruction.hideAutomatically = false;
        // Copied at Start; the timer reads m_displayTime again when it runs.
        instruction.readTimeOverride = m_displayTime;
        instruction.popupType = TutorialInstructionData.PopupType.ClosedByScript;
    }

    public override void DoActions(GameObject player, params object[] data)
    {
        // Clears any normal-priority instruction so this one is not queued behind it.
        UITutorialInstruction.Instance.HideInstruction(TutorialInstructionData.Priority.Normal, true);
        UITutorialInstruction.Instance.ShowInstruction(instruction);
        StartCoroutine(Coroutine_DisplayTime(player));
    }

    private IEnumerator Coroutine_DisplayTime(GameObject player)
    {
        yield return new WaitForSeconds(m_displayTime);
        UITutorialInstruction.Instance.HideInstruction(instruction);
        SetComplete(player);
    }
}
