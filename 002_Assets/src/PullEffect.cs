/*
 * Computes a per-step displacement that pulls an object toward either a fixed point or a networked
 * object found by its view ID. PullToPosition or PullToViewID arm the pull with a positive speed.
 * Update is then called with the mover's current position. It fills dist and returns true once the
 * pull is inactive or finished, resetting through Initialise. While the horizontal gap is large,
 * the mover climbs along a direction tilted up by an angle that shrinks as it nears. In the last
 * stretch it heads straight in and m_ComingDown is set.
 */
using System.Runtime.CompilerServices;
using Logging;
using UnityEngine;

public class PullEffect
{
	public Vector3 m_InitialPosition;

	public Vector3 m_DestinationPosition;

	public Vector3 m_CurrentDirection;

	public uLink.NetworkViewID m_viewID = uLink.NetworkViewID.unassigned;

	public float m_Speed;

	public float m_Angle;

	private bool m_ComingDown;

	public void Initialise()
	{
		this.Unregister();
		this.m_InitialPosition = Vector3.zero;
		this.m_DestinationPosition = Vector3.zero;
		this.m_CurrentDirection = Vector3.zero;
		this.m_viewID = uLink.NetworkViewID.unassigned;
		this.m_Speed = 0f;
		this.m_Angle = 30f;
		this.m_ComingDown = false;
	}

	private void Unregister()
	{
	}

	private void OnDestroy()
	{
		this.Unregister();
	}

	public bool Active()
	{
		// 1.401298E-45 is the smallest positive float, so any positive speed counts as active and
		// the 0 set by Initialise doesn't.
		return this.m_Speed > 1.401298E-45f;
	}

	public bool PullToPosition(Vector3 position, float speed, float angle, Vector3 initialPosition)
	{
		if (speed <= 0f)
		{
			Logging.Logger.Error(GameLog.GAME_COMPONENTS, new object[]
			{
				"PullToPosition speed invalid: " + speed
			});
			return false;
		}
		this.m_InitialPosition = initialPosition;
		this.m_DestinationPosition = position;
		this.m_Speed = speed;
		this.m_Angle = angle;
		// Clearing the view ID makes Update aim at this fixed point instead of tracking an object.
		this.m_viewID = uLink.NetworkViewID.unassigned;
		return true;
	}

	public bool PullToViewID(uLink.NetworkViewID viewID, float speed, float angle, Vector3 initialPosition)
	{
		if (speed <= 0f)
		{
			Logging.Logger.Error(GameLog.GAME_COMPONENTS, new object[]
			{
				"PullToViewID speed invalid: " + speed
			});
			return false;
		}
		uLink.NetworkView networkView = uLink.NetworkView.Find(viewID);
		// A view ID that can't be found leaves the state unchanged and returns false.
		if (networkView != null)
		{
			this.m_InitialPosition = initialPosition;
			this.m_DestinationPosition = networkView.gameObject.transform.position;
			this.m_Speed = speed;
			this.m_Angle = angle;
			this.m_viewID = viewID;
			return true;
		}
		return false;
	}

	public bool Update(Vector3 currentPosition, bool needsHeightChange, float distanceFromObject, out Vector3 dist, out bool movingForwards)
	{
		movingForwards = true;
		if (this.Active())
		{
			Vector3 destinationPosition = this.m_DestinationPosition;
			if (this.m_viewID != uLink.NetworkViewID.unassigned)
			{
				uLink.NetworkView networkView = uLink.NetworkView.Find(this.m_viewID);
				if (networkView != null)
				{
					destinationPosition = networkView.gameObject.transform.position;
				}
				else
				{
					// A tracked object that has disappeared ends the pull with zero displacement.
					dist = Vector3.zero;
					this.Initialise();
					return true;
				}
			}
			Vector3 vector = destinationPosition - currentPosition;
			// The goal and the offset are both pulled back toward the mover by twice
			// distanceFromObject. With distanceFromObject 1, a mover coming from afar finishes
			// once it is less than 3 units from the target.
			destinationPosition -= vector.normalized * (distanceFromObject * 2f);
			vector -= vector.normalized * (distanceFromObject * 2f);
			float num = vector.sqrMagnitude;
			if (num < distanceFromObject * distanceFromObject)
			{
				dist = Vector3.zero;
				this.Initialise();
				return true;
			}
			vector.y = 0f;
			num = vector.sqrMagnitude;
			Vector3 vector2 = destinationPosition - this.m_InitialPosition;
			vector2.y = 0f;
			float sqrMagnitude = vector2.sqrMagnitude;
			// num2 is 20% of the squared horizontal start-to-goal length, which is about 45% of
			// the plain distance; from 10 units away, the climb lasts until the gap drops below
			// about 4.47.
			float num2 = sqrMagnitude * 0.2f;
			if (num > num2)
			{
				movingForwards = false;
				float d = sqrMagnitude - num2;
				// f is the climb angle in degrees. It equals m_Angle when the squared gap equals
				// the starting one and falls linearly to 0 at the switch point.
				float f = this.m_Angle / d * (num - num2);
				Vector3 vector3 = destinationPosition;
				vector3.y = 0f;
				Vector3 vector4 = currentPosition;
				vector4.y = 0f;
				Vector3 normalized = (vector3 - vector4).normalized;
				// The tangent is scaled by |x| and |z| of the unit horizontal direction; for
				// example 30 degrees along pure x adds about 0.577 to y before renormalising.
				float num3 = Mathf.Tan(0.017453292f * f);
				normalized.y += num3 * Mathf.Abs(normalized.x);
				normalized.y += num3 * Mathf.Abs(normalized.z);
				this.m_CurrentDirection = normalized.normalized;
				dist = this.m_CurrentDirection * this.m_Speed;
			}
			else
			{
				// Once set, m_ComingDown stays true until Initialise clears it.
				this.m_ComingDown = true;
				Vector3 vector5 = destinationPosition;
				Vector3 vector6 = currentPosition;
				// Without needsHeightChange the final approach is flat and dist.y is 0; with it,
				// vertical speed is a quarter of the horizontal speed.
				if (!needsHeightChange)
				{
					vector5.y = 0f;
					vector6.y = 0f;
				}
				this.m_CurrentDirection = (vector5 - vector6).normalized;
				if (needsHeightChange)
				{
					dist.x = this.m_CurrentDirection.x * this.m_Speed;
					dist.y = this.m_CurrentDirection.y * (this.m_Speed * 0.25f);
					dist.z = this.m_CurrentDirection.z * this.m_Speed;
				}
				else
				{
					dist = this.m_CurrentDirection * this.m_Speed;
				}
			}
			// false means the pull is still running and dist holds this step's displacement.
			return false;
		}
		// An inactive pull reports zero displacement and true, the same as a finished one.
		dist = Vector2.zero;
		return true;
	}

	public void StopPullEffect()
	{
		this.Initialise();
	}

	public bool GetComingDown()
	{
		return this.m_ComingDown;
	}
}
