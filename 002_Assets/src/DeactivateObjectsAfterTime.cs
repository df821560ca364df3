/*
 * Deactivates the listed objects once m_timeToWait seconds after this component is enabled. It
 * reactivates them all when the component is disabled, so each enable starts the countdown afresh.
 * A wait of zero or less never deactivates anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeactivateObjectsAfterTime : MonoBehaviour
{
    public List<GameObject> m_listToDeactivate = new List<GameObject>();
    public float m_timeToWait = 1f;
    private float m_timeLeft = -1f;

    public void OnEnable()
    {
        m_timeLeft = m_timeToWait;
    }

    public void OnDisable()
    {
        foreach (GameObject go in m_listToDeactivate)
        {
            go.SetActive(true);
        }

        // The value -1 marks "no countdown running", so Update does nothing until the next
        // OnEnable.
        m_timeLeft = -1f;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_timeLeft > 0f)
        {
            m_timeLeft -= Time.deltaTime;

            // Fires once on the frame the timer crosses below zero; after that the
            // greater-than-zero check stops further runs.
            if (m_timeLeft < 0f)
            {
                foreach (GameObject go in m_listToDeactivate)
                {
                    go.SetActive(false);
                }
            }
        }
    }
}
