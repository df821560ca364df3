/*
 * Serializable record of a previously targeted object with its health and character controller
 * components; the constructor clears all three and SetTarget overwrites them together.
 */
using System;
using UnityEngine;

[Serializable]
public class PreviousTargetInfo
{
	public GameObject m_GameObject;

	public HealthComponent m_HealthComponent;

	public CharacterController m_CharacterController;

	public PreviousTargetInfo()
	{
		m_GameObject = null;
		m_HealthComponent = null;
		m_CharacterController = null;
	}

	public void SetTarget(GameObject gameObject, HealthComponent healthComponent, CharacterController characterController)
	{
		m_GameObject = gameObject;
		m_HealthComponent = healthComponent;
		m_CharacterController = characterController;
	}
}
