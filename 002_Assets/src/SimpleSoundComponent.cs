/*
 * Plays FactionSounds lists on this object from Unity's enable and disable events; OnEnable runs
 * the looping and activation lists with b true, and OnDisable runs the looping list with b false,
 * then the deactivation list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleSoundComponent : MonoBehaviour
{
    public List<FactionSounds> m_onActivateOneShots = new List<FactionSounds>();
    public List<FactionSounds> m_onActivateLooping = new List<FactionSounds>();
    public List<FactionSounds> m_onDeactivateOneShots = new List<FactionSounds>();

    public void SetSoundsEnabled(List<FactionSounds> a, bool b = true)
    {
        foreach (var i in a)
        {
            // Play receives the negation of b, so SetSoundsEnabled(list, false) passes true.
            i.Play(this.gameObject, !b);
        }
    }

    public void OnEnable()
    {
        SetSoundsEnabled(m_onActivateLooping, true);
        SetSoundsEnabled(m_onActivateOneShots, true);
    }


    public void OnDisable()
    {
        SetSoundsEnabled(m_onActivateLooping, false);
        SetSoundsEnabled(m_onDeactivateOneShots, true);
    }
}
