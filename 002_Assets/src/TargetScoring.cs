/*
 * Serializable scoring settings, namely maximum angles, angle and distance scores, and whether a
 * target must lie in the reticule, all set by the constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class TargetScoring
{
	public Vector2 m_MaxAngles;

	public float m_AngleScore;

	public float m_DistanceScore;

	public bool m_MustBeInReticule;

	public TargetScoring(Vector2 maxAngles, float angleScore, float distanceScore, bool mustBeInReticule)
	{
		m_MaxAngles = maxAngles;
		m_AngleScore = angleScore;
		m_DistanceScore = distanceScore;
		m_MustBeInReticule = mustBeInReticule;
	}
}
