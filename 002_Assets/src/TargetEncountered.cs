/*
 * Holds when and by whom this object was encountered, and resets them to 0 and null whenever the
 * component is disabled.
 */
using UnityEngine;

public class TargetEncountered : MonoBehaviour
{
    public float m_EncounteredTime = 0f;
    public GameObject m_EncounteredBy = null;

    public void Reset()
    {
        m_EncounteredTime = 0f;
        m_EncounteredBy = null;
    }

    void OnDisable()
    {
        Reset();
    }
}
