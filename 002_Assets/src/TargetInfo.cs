/*
 * Serializable snapshot of a target's screen position, world position and distance; its accessors
 * read through m_TargetableObject and return null when it is unset.
 */
using System;
using UnityEngine;

[Serializable]
public class TargetInfo
{
	public Vector2 ScreenPosition;

	public Vector3 WorldPosition;

	public TargetableObject m_TargetableObject;

	public float DistanceToTarget;

	public GameObject Object()
	{
		return (m_TargetableObject == null) ? null : m_TargetableObject.m_Object;
	}

	public TargetHandler TargetHandler()
	{
		return (m_TargetableObject == null) ? null : m_TargetableObject.m_TargetHandler;
	}

	public HighlightableObject Highlight()
	{
		return (m_TargetableObject == null) ? null : m_TargetableObject.m_Highlight;
	}
}
