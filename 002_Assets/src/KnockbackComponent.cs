/*
 * KnockbackComponent holds editor-set knockback settings and draws their direction.
 * KnockbackMotion is a plain velocity integrator: StartKnockback sets a velocity, and each Update
 * call reduces it linearly along its starting direction and returns it until it runs out.
 */
using UnityEngine;
using Fabric;

public class KnockbackComponent : MonoBehaviour
{
	[SerializeField] public bool m_useDirectionVector = false;
	[SerializeField] public bool m_triggerOnEnable = false;
	[SerializeField] public float m_knockbackAmount = 400f;
	[SerializeField] public float m_knockbackAngle = 10f;
	[SerializeField] public Vector3 m_knockbackDirection = new Vector3(0, 0, 1);

    void OnDrawGizmosSelected()
    {
        if (m_useDirectionVector)
        {
            // The arrow is 10 units long, along the normalized direction turned from local into
            // world space.
            DebugDraw.DrawArrow(transform.position, transform.position + transform.TransformDirection(m_knockbackDirection.normalized) * 10.0f, Color.blue,  16.0f, 1.0f, 0.5f);
        }
    }
}

public class KnockbackMotion
{
	public bool Active()
	{
		if (m_AdditionalVelocity != Vector3.zero)
		{
			return true;
		}
		return false;
	}
	
	public void StartKnockback(Vector3 direction, float amount, float gravity, float drag, GameObject owner)
	{
		m_Gravity = gravity;
		m_Drag = drag;
		
		// Speed is gravity times amount/500. For example, amount 500 with gravity 9.81 gives 9.81
		// times the length of direction. m_Direction keeps the unit vector used for the decay.
		m_AdditionalVelocity = direction * ((m_Gravity * (amount / 500)));
		m_Direction = m_AdditionalVelocity.normalized;
	}
	
	public void StopKnockback()
	{
		m_AdditionalVelocity = Vector3.zero;
	}
	
	public Vector3 Update(float amount)
	{
		Vector3 velocity = Vector3.zero;
		if (Active())
		{                        
			// Knock back start force
			float LastMagnitude = m_AdditionalVelocity.magnitude;
			// Slow it down
			float difference = m_Gravity * m_Drag * amount;
			velocity = m_AdditionalVelocity - m_Direction * difference;
			m_AdditionalVelocity = velocity;

			// For example, gravity 9.81, drag 2 and amount 0.016 remove 0.314 per call, so a start
			// speed of 9.81 stops on about the 32nd call.
			if (difference > LastMagnitude)
			{
				StopKnockback();
			}
		}

		return velocity ;
	}

	private Vector3		m_AdditionalVelocity = Vector3.zero;
	private Vector3		m_Direction = Vector3.zero;
	private float		m_Gravity = 9.81f;
	private float		m_Drag = 2.00f;
}
