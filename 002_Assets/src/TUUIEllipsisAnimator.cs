/*
 * Animates trailing dots on a label in a bounce: none, one, two, three, two, one, none, and so on.
 * Every half second it compares the label text without trailing dots to the stored base text and
 * restarts at no dots when it differs. HandleAnim then steps once per AnimSpeedPerPeriod seconds
 * and writes the base text with the current number of dots.
 */
using UnityEngine;

public class TUUIEllipsisAnimator : MonoBehaviour
{
    public UILabel Label;
    public float AnimSpeedPerPeriod;
    
    private enum state
    {
        NONE,
        ONE,
        TWO,
        THREE
    }

    private state m_CurrentState;
    private float m_AnimTime;
    private bool m_ReverseAnim;
    private float m_LastUpdateTime;
    private string m_LabelText = string.Empty;

    private void Update()
    {
        // 500 / 1000f is a 0.5 second interval between text checks.
        if((m_LastUpdateTime + 500 / 1000f) <= Time.time)
        {
            //check if label text has changed
            string newLabelText = Label.text.TrimEnd('.');
            if(m_LabelText != newLabelText)
            {
                m_LabelText = newLabelText;
                m_CurrentState = state.NONE;
            }

            m_LastUpdateTime = Time.time;
        }

        HandleAnim();
    }

    private void HandleAnim()
    {
        // Blank base text stops the timer from advancing.
        if (!StringExtensions.IsNullOrWhiteSpace(m_LabelText))
        {
            m_AnimTime += Time.deltaTime;
        }

        if (m_AnimTime >= AnimSpeedPerPeriod)
        {
            // Direction flips at each end, giving the bounce order.
            if(m_CurrentState == state.THREE)
            {
                m_ReverseAnim = true;
            }
            else if(m_CurrentState == state.NONE)
            {
                m_ReverseAnim = false;
            }

            if(m_ReverseAnim == false)
            {
                m_CurrentState += 1;
            }
            else
            {
                m_CurrentState -= 1;
            }
                
            m_AnimTime = 0f;

            switch (m_CurrentState)
            {
                case state.NONE:
                    UpdateLabelText(m_LabelText);
                    break;
                case state.ONE:
                    UpdateLabelText(m_LabelText + ".");
                    break;
                case state.TWO:
                    UpdateLabelText(m_LabelText + "..");
                    break;
                case state.THREE:
                    UpdateLabelText(m_LabelText + "...");
                    break;
                default:
                    break;
            }
        }
    }

    private void UpdateLabelText(string newText)
    {
        Label.text = newText;
    }
}
