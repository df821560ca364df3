/*
 * Picks a sound event name by faction and posts it through AudioManager on the requesting object.
 * A faction-specific name is used when set, otherwise m_defaultSoundEffect, and an empty result
 * posts nothing; musicSource switches the spatial blend from 3D to 2D. The two-argument overload
 * first asks FactionProvider for the object's faction.
 */
using UnityEngine;
using System;

/// <summary>
/// LOCALIZEME: This class is not localized and will not function correctly if there are multiple factions.
/// </summary>
[Serializable]
public class FactionSounds
{
	public string m_autobotSoundEffect;
	public string m_decepticonSoundEffect;
	public string m_defaultSoundEffect;

	public void Play(Faction faction, GameObject requestingGameObject, bool musicSource=false)
	{
		// Any faction not handled by the cases below keeps this default.
		string useSoundEffect = m_defaultSoundEffect;

		switch (faction)
		{
		case Faction.AUTOBOT:
			useSoundEffect = string.IsNullOrEmpty(m_autobotSoundEffect) ? m_defaultSoundEffect : m_autobotSoundEffect;
			break;

		case Faction.DECEPTICON:
			useSoundEffect = string.IsNullOrEmpty(m_decepticonSoundEffect) ? m_defaultSoundEffect : m_decepticonSoundEffect;
			break;
		}

		var soundType = musicSource ? Fabric.SpatialBlendMode.SpatialBlend2D : Fabric.SpatialBlendMode.SpatialBlend3D;

		if (!string.IsNullOrEmpty(useSoundEffect))
		{ AudioManager.PostEvent(useSoundEffect, Fabric.ActionType.PlaySound, soundType, requestingGameObject); }
	}

	public void Play(GameObject requestingGameObject, bool musicSource=false)
	{
		Play(FactionProvider.GetFaction(requestingGameObject, true), requestingGameObject, musicSource);
	}
}
