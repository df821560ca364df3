/*
 * Pushes the GroundVehicle found under this object's parent sideways, away from trigger colliders
 * tagged ObjectRepulsion, while it moves faster than requiredSpeed. The push happens on entering
 * the trigger and on each physics step spent inside it.
 */
using UnityEngine;

public class ObjectRepulsion : MonoBehaviour
{
	GroundVehicle m_gv;
	public float requiredSpeed = 5.0f;
	float forceValue = 15.0f;
	
	void Start()
	{
		m_gv = gameObject.transform.parent.gameObject.GetComponentInChildren<GroundVehicle>();
	}
	
	
	void Update()
	{
		
	}
		
	void OnTriggerEnter(Collider col)
	{
		if (m_gv)
		{
			if (m_gv.m_RigidBody.velocity.magnitude > requiredSpeed && string.Compare(col.gameObject.tag, "ObjectRepulsion") == 0)
			{
				Vector3 direction = col.gameObject.transform.position-m_gv.gameObject.transform.position;
				float dot = Vector3.Dot(m_gv.gameObject.transform.right, direction);
				// Objects on the right or straight ahead push the vehicle left with a force scaled
				// by speed over requiredSpeed, clamped to 1..5, so 20 over 5 gives -60. Objects on
				// the left push it right with a flat 15. Acceleration mode ignores mass.
				float newForce = -forceValue * Mathf.Clamp( m_gv.m_RigidBody.velocity.magnitude / requiredSpeed, 1, 5);
				
				if (dot < 0)
				{
					newForce = forceValue;
				}
				
				m_gv.m_RigidBody.AddForce(m_gv.gameObject.transform.right * newForce, ForceMode.Acceleration);
			}
		}
	}
		
	void OnTriggerStay(Collider col)
	{
		if (m_gv)
		{
			if (m_gv.m_RigidBody.velocity.magnitude > requiredSpeed && string.Compare(col.gameObject.tag, "ObjectRepulsion") == 0)
			{
				Vector3 direction = col.gameObject.transform.position-m_gv.gameObject.transform.position;
				float dot = Vector3.Dot(m_gv.gameObject.transform.right, direction);
				float newForce = -forceValue * Mathf.Clamp( m_gv.m_RigidBody.velocity.magnitude / requiredSpeed, 1, 5);
				
				if (dot < 0)
				{
					newForce = forceValue;
				}
				
				m_gv.m_RigidBody.AddForce(m_gv.gameObject.transform.right * newForce, ForceMode.Acceleration);
			}
		}
	}
}
