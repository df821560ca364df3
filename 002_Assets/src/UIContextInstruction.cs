/*
 * Shows one tutorial instruction at a time: requesters set or clear the active message, and Update
 * acts only when it differs from the last one handled, setting the text and mouse icon and fading
 * in or out once per visibility change.
 */
using UnityEngine;

public class UIContextInstruction : MonoBehaviour
{
    private static UIContextInstruction instance;
    public static UIContextInstruction Instance { get { return instance; } }

    private void Awake()
    {
        // The most recently awakened instance becomes the shared one.
        instance = this;
    }

    private TutorialInstructionData lastMessage = null;
    private TutorialInstructionData activeMessage = null;
    private GameObject activeRequester = null;

    public TweenAlpha m_InstructionTweenIn;
    public TweenAlpha m_InstructionTweenOut;

    public GameObject m_mouseIcon;

    private bool isVisible = false;

    public void SetNewActiveInstruction(TutorialInstructionData instructionMessage, GameObject instructionRequester)
    {
        // A null message clears only when sent by the requester that set the current one, so one
        // requester cannot hide another's instruction.
        if (instructionMessage == null)
        {
            if (activeMessage != null)
            {
                if (instructionRequester == activeRequester)
                {
                    activeMessage = null;
                    activeRequester = null;
                }
                
            }
        }
        else
        {
            activeMessage = instructionMessage;
            activeRequester = instructionRequester;
        }
    }

	// Update is called once per frame
	void Update ()
    {
        // Casting to object forces a reference comparison, skipping any overloaded equality
        // operator.
        if ((object)activeMessage == (object)lastMessage)
        {
            return;
        }

        lastMessage = activeMessage;

        if (activeMessage == null)
        {
            if (isVisible)
            {
                isVisible = false;
                m_InstructionTweenOut.Play(true);
            }
            return;
        }

        TUUIDataStore.instance.SetValue<string>("tutorialInstructionText", activeMessage.GetText());

        if (activeMessage.graphicType == TutorialInstructionData.GraphicType.FireWeapon)
        {
            m_mouseIcon.SetActive(true);
        }
        else
        {
            m_mouseIcon.SetActive(false);
        }

        if (isVisible == false)
        {
            isVisible = true;
            m_InstructionTweenIn.Play(true);
        }
	}
}
