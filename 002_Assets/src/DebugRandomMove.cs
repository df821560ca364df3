/*
 * Moves the object on a smooth loop around its start position: each axis follows the sine of its
 * own phase, which FixedUpdate advances by m_Speed degrees per second from a random start picked
 * in Start. X and z swing up to m_Range either side of the start, while y uses the absolute sine,
 * so it only rises, by 0 to m_Range.y.
 */
using System;

using UnityEngine;

public class DebugRandomMove : MonoBehaviour
{
	private Vector3 m_OriginalPosition;
	private Vector3 m_CurrentCycle = Vector3.zero;

    public Vector3 m_Range = new Vector3(20, 10, 20);
	public Vector3 m_Speed = new Vector3(20, 20,20);
	
	void Start()
	{
		m_OriginalPosition = transform.position;

		m_CurrentCycle.x = UnityEngine.Random.Range(0f, 360f);
		m_CurrentCycle.y = UnityEngine.Random.Range(0f, 360f);
		m_CurrentCycle.z = UnityEngine.Random.Range(0f, 360f);
	}
	
	void FixedUpdate()
	{
		Vector3 movement = Vector3.zero;

		m_CurrentCycle += m_Speed * Time.fixedDeltaTime;

		m_CurrentCycle.x = MathExtensions.WrapAngleDegreesSigned(m_CurrentCycle.x);
		m_CurrentCycle.y = MathExtensions.WrapAngleDegreesSigned(m_CurrentCycle.y);
		m_CurrentCycle.z = MathExtensions.WrapAngleDegreesSigned(m_CurrentCycle.z);

        movement.x = Mathf.Sin(m_CurrentCycle.x * Mathf.Deg2Rad) * m_Range.x;
		movement.y = Mathf.Abs(Mathf.Sin(m_CurrentCycle.y * Mathf.Deg2Rad)) * m_Range.y;
		movement.z = Mathf.Sin(m_CurrentCycle.z * Mathf.Deg2Rad) * m_Range.z;

		transform.position = m_OriginalPosition + movement;
	}
}
