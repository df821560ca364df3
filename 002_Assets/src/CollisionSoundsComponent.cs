/*
 * Plays each sound in the first list once on this object when a collision starts, and each sound
 * in the second list when it ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionSoundsComponent : MonoBehaviour
{
	/// <summary>
	/// Sounds play in list order, and an empty list plays nothing.
	/// </summary>
	public List<FactionSounds> m_onEnterOneShot = new List<FactionSounds>();
	public List<FactionSounds> m_onExitOneShot = new List<FactionSounds>();

    public void OnCollisionEnter()
    {
        foreach (FactionSounds sound in m_onEnterOneShot)
            sound.Play(gameObject, false);
    }

    public void OnCollisionExit()
    {
        foreach (FactionSounds sound in m_onExitOneShot)
            sound.Play(gameObject, false);
    }
}
