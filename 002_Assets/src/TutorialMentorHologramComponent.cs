/*
 * Plays a hologram message. With m_waitForFinish set, the finish callback completes the component
 * for the local player; otherwise it completes at once for the given object.
 */
using UnityEngine;

public class TutorialMentorHologramComponent : TutorialActionComponent
{
	public MentorHologramController m_hologramController;
	public MentorHologram.Message m_message;
    public bool m_waitForFinish;

    public override void DoActions(GameObject a, params object[] data)
    {
        if (m_waitForFinish)
        {
            m_hologramController.PlayMessage(m_message, OnMessageComplete);
        }
        else
        {
            m_hologramController.PlayMessage(m_message);
            SetComplete(a);
        }
    }


    private void OnMessageComplete()
	{
        SetComplete(PlayerControlClient.localPlayer);
    }
}
