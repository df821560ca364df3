/*
 * Drives a siren sound and two object sets from RaidDispatcher.RaidWarning and
 * RaidManager.AttackersInBase. It subscribes in Start, and unsubscribes and stops the sound in
 * OnDestroy. The sound plays while either signal is on and stops only when both are off. Warning
 * objects show while a warning is on and no attackers are inside, and active objects follow the
 * attackers-in-base flag.
 */
using Fabric;
using UnityEngine;

public class RaidSirenComponent : MonoBehaviour
{
    public GameObject[] m_raidWarningObjects;
    public GameObject[] m_raidActiveObjects;
    [AudioEventField("", false)]
    public string audioEvent;

    private bool m_raidWarning;
    private bool m_attackersInBase;

    void Start()
    {
        RaidDispatcher.RaidWarning += RaidWarning;
        RaidManager.AttackersInBase += AttackersInBase;
    }

    void OnDestroy()
    {
        RaidDispatcher.RaidWarning -= RaidWarning;
        RaidManager.AttackersInBase -= AttackersInBase;

        AudioManager.PostEvent(audioEvent, ActionType.StopSound, gameObject);
    }

    void RaidWarning(bool on)
    {
        m_raidWarning = on;
        if (on)
        {
            //sounds for events
            AudioManager.PostEvent(audioEvent, ActionType.PlaySound, gameObject);
        }
        else if (!on && !m_attackersInBase)
        {
            AudioManager.PostEvent(audioEvent, ActionType.StopSound, gameObject);
        }

        if (on && m_attackersInBase)
        {
            return;//prevent both messages
        }

        foreach (var go in m_raidWarningObjects)
        {
            go.SetActive(on);
        }
    }

    void AttackersInBase(bool enemiesInBase)
    {
        m_attackersInBase = enemiesInBase;
        if (enemiesInBase)
        {
            //sounds for events
            AudioManager.PostEvent(audioEvent, ActionType.PlaySound, gameObject);
        }
        else if (!enemiesInBase && !m_raidWarning)
        {
            AudioManager.PostEvent(audioEvent, ActionType.StopSound, gameObject);
        }

        // When attackers leave during an ongoing warning, the warning objects are shown again.
        if (!enemiesInBase && m_raidWarning)
        {
            foreach (var go in m_raidWarningObjects)
            {
                go.SetActive(true);
            }
        }

        // Attackers inside take precedence, so the warning objects hide while the active objects
        // show.
        if (enemiesInBase)
        {
            foreach (var go in m_raidWarningObjects)
            {
                go.SetActive(false);
            }
        }

        foreach (var go in m_raidActiveObjects)
        {
            go.SetActive(enemiesInBase);
        }

    }
	
}
