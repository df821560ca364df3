/*
 * Each time the object is enabled, shows the steering hint that matches the player's control
 * option; both hints stay hidden after creation and when disabled.
 */
using UnityEngine;

public class UITutorialDrivingControls : MonoBehaviour
{
    public GameObject m_mouseSteer;
    public GameObject m_keyboardSteer;

    private void Awake()
    {
        m_mouseSteer.SetActive(false);
        m_keyboardSteer.SetActive(false);
    }

    private void OnEnable()
    {
        GameObject popup = ChoosePopup();
        popup.SetActive(true);
    }

    private void OnDisable()
    {
        m_mouseSteer.SetActive(false);
        m_keyboardSteer.SetActive(false);
    }

    /// <summary>
    /// Mouse control picks the mouse hint; any other setting picks the keyboard hint.
    /// </summary>
    private GameObject ChoosePopup()
    {
        if (OptionsManager.GetIsVehicleControlMouse())
        {
            return m_mouseSteer;
        }
        else
        {
            return m_keyboardSteer;
        }
    }
}
