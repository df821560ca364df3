/*
 * Plain data for one potential target, also reachable under the aliases UITargetInfo and
 * UiTargetInfo; the constructor starts every field at null, zero or false.
 */
global using UITargetInfo = TargetCandidate;
global using UiTargetInfo = TargetCandidate;
using UnityEngine;

public class TargetCandidate
{
	public GameObject m_Object;

	public float m_LockOnValue;

	public float m_Centre;

	public HealthComponent m_ParentHealthComponent;

	public bool m_IsPreviousTarget;

	public TargetCandidate()
	{
		m_Object = null;
		m_Centre = 0f;
		m_LockOnValue = 0f;
		m_ParentHealthComponent = null;
		m_IsPreviousTarget = false;
	}
}
