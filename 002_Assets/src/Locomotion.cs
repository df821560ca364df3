/*
 * Moves a Unity object each time HandleMotion is called. The current velocity is eased toward the
 * destination velocity, with knockback and pull offsets added, and the gravity-driven Y velocity
 * is added on top. The result is then applied through a CharacterController, a Rigidbody or the
 * Transform, depending on the type picked in Awake or SetControllerType. The networked variants of
 * the CharacterController path also forward the velocity to NetPlayerClient. Collision callbacks
 * end knockback and pull effects, and a running average of position times how long the object sits
 * still on a slope.
 */
using UnityEngine;
using System.Linq;
using uLink;

public class Locomotion : UnityEngine.MonoBehaviour
{
	#region Controller types
	enum ControllerType
	{
		CharacterController,
		Rigidbody,
		Transform,
		NetCharacterController,
		NetRigidbody,
		NetTransform,
	}
	#endregion
	
	#region Private variables.
	NetPlayerClient m_NetClient;
	PlayerInterface m_PlayerInterface;
	PlayerControl m_PlayerControl;
	
	CharacterController m_CharacterController;
	ControllerType m_ControllerType;
	/// <summary>
	/// Seconds spent on a slope without moving; reset to zero on any frame that fails the slope
	/// test in ApplyMovement.
	/// </summary>
	float m_StationaryTimer = 0;
	
	PullEffect m_PullEffect = new PullEffect();
	KnockbackMotion m_KnockbackEffect = new KnockbackMotion();
	/// <summary>
	/// Passed to the pull effect; SetControllerType(CharacterController) replaces this default with
	/// 1.5 times the controller radius.
	/// </summary>
	float m_RadiusForPullEffect = 10;
	#endregion
	
	#region Public variables.
	#region Motion velocity.
	public float m_YVelocity = 0;
	public Vector3 m_DestinationVelocity = Vector3.zero;
	Vector3 m_CurrentVelocity;
	/// <summary>
	/// Picked each frame in HandleMotion from the motion or jump blend, so changing it directly
	/// lasts at most one frame.
	/// </summary>
	public float m_VelocityBlend = 0;
	public float m_MotionVelocityBlend = 0;
	public float m_JumpMotionVelocityBlend = 0;
	public bool m_ApplyVelocity = true;

	/// <summary>
	/// Running average of recent positions; it moves halfway toward the current position each
	/// frame.
	/// </summary>
	Vector3 m_SlopeStuckPosition = new Vector3();
	#endregion
	
	#region Jumping without character controller
	bool m_IsJumping;
	bool m_JustLanded;
	#endregion
	
	#region Rotation velocity.
	[HideInInspector]
	public Vector3 m_DestinationRotationVelocity = Vector3.zero;
	public float m_RotationVelocityBlend = 0;
	public bool m_ApplyRotationVelocity = true;
	Vector3 m_CurrentRotationVelocity = Vector3.zero;
	#endregion
	
	public bool m_ApplyGravity;
	#endregion
	
	#region Public functions
	public float StationaryTimer()
	{
		return m_StationaryTimer;
	}
	
	public void SetSlopeStuckPosition(Vector3 position)
	{
		m_SlopeStuckPosition = position;
	}

	public void SetCurrentYVelocity(float yVelocity)
	{
		m_YVelocity = yVelocity;
		m_CurrentVelocity.y = yVelocity;
	}
	
	public void SetIsJumping(bool isJumping)
	{
		m_IsJumping = isJumping;
		m_JustLanded = false;
	}
	
	public bool JustLanded()
	{
		return m_JustLanded;
	}
	#endregion Public functions

	#region Awake
	/// <summary>
	/// Starts with a Transform type, choosing the Net variant when a NetPlayerClient is attached;
	/// the SetControllerType overloads can change it later.
	/// </summary>
	void Awake()
	{
		m_CharacterController = null;
		m_VelocityBlend = m_MotionVelocityBlend;
		m_ApplyVelocity = true;
		m_CurrentVelocity = Vector3.zero;
		m_DestinationVelocity = Vector3.zero;
		m_ApplyGravity = true;
		m_NetClient = GetComponent<NetPlayerClient>();
		m_PlayerInterface = GetComponent<PlayerInterface>();
		m_PlayerControl = GetComponent<PlayerControl>();

		if (m_NetClient)
		{
			m_ControllerType = ControllerType.NetTransform;
		}
		else
		{
			m_ControllerType = ControllerType.Transform;
		}
	}
	#endregion

	#region SetControllerType
	public void SetControllerType(CharacterController controller)
	{
		m_CharacterController = controller;
		m_RadiusForPullEffect = m_CharacterController.radius * 1.5f;
		
		if (m_NetClient)
		{
			m_ControllerType = ControllerType.NetCharacterController;
		}
		else
		{
			m_ControllerType = ControllerType.CharacterController;
		}
	}

	public void SetControllerType(Transform controller)
	{
		m_CharacterController = null;
		if (m_NetClient)
		{
			m_ControllerType = ControllerType.NetTransform;
		}
		else
		{
			m_ControllerType = ControllerType.Transform;
		}
	}

	public void SetControllerType(Rigidbody controller)
	{
		m_CharacterController = null;
		if (m_NetClient)
		{
			m_ControllerType = ControllerType.NetRigidbody;
		}
		else
		{
			m_ControllerType = ControllerType.Rigidbody;
		}
	}
	#endregion

	#region Main Motion
	/// <summary>
	/// Movement runs before gravity, so the Y velocity added this frame is not applied until the
	/// next call.
	/// </summary>
	public void HandleMotion()
	{
		if (m_IsJumping)
			m_VelocityBlend = m_JumpMotionVelocityBlend;
		else
			m_VelocityBlend = m_MotionVelocityBlend;
		ApplyMovement();
		if (m_ApplyGravity)
			ApplyGravity();
	}
	
	/// <summary>
	/// Landing is only detected for CharacterController types; Transform and Rigidbody types keep
	/// adding gravity to m_YVelocity.
	/// </summary>
	void ApplyGravity()
	{
		bool poo = true;
		m_YVelocity += m_PlayerInterface.GetBotData().Gravity * Time.deltaTime;
		
		if (m_ControllerType == ControllerType.CharacterController || m_ControllerType == ControllerType.NetCharacterController)
		{
			if (m_CharacterController.isGrounded && m_YVelocity <= 0)
			{
				// JustLanded becomes true only if the object was jumping when it touched down.
				m_JustLanded = m_IsJumping == poo;
				m_IsJumping = false;
				// A fixed downward speed while grounded keeps the controller pressed onto the
				// floor, so isGrounded stays true.
				m_YVelocity = -10;
			}
		}
	}
	
	public void SetCurrentVelocity(Vector3 velocity, float yVelocity)
	{
		m_CurrentVelocity = m_DestinationVelocity = velocity;
		m_YVelocity = yVelocity;
	}
	
	public Vector3 GetCurrentVelocity()
	{
		return m_CurrentVelocity;
	}

	void ApplyMovement()
	{
		Vector3 wobble = Vector3.zero;
		bool gravityEnabled = true;
		
		if (m_PullEffect.Active())
		{
			m_PlayerControl.SetMeleeTargeting(false);
			// The second argument is false only for the local CharacterController type.
			m_PullEffect.Update(transform.position, m_ControllerType != ControllerType.CharacterController, m_RadiusForPullEffect, out wobble, out gravityEnabled);
			// When the pull turns gravity off, downward Y speed is cleared, but upward speed is
			// kept.
			if (!gravityEnabled && m_YVelocity < 0)
			{
				m_YVelocity = 0;
			}
		}
		
		Vector3 knockBackVector = Vector3.zero;
		if (m_KnockbackEffect.Active())
		{
			m_PlayerControl.SetMeleeTargeting(false);
			knockBackVector = m_KnockbackEffect.Update(Time.deltaTime);
		}
		
		// While melee targeting with a non-trivial destination, the velocity snaps straight to it
		// with no blending and no knockback or wobble in X and Z.
		if (m_PlayerControl.IsMeleeTargeting() && m_DestinationVelocity.sqrMagnitude > 0.001f)
		{
			m_CurrentVelocity = m_DestinationVelocity;
		}
		else
		{
			m_CurrentVelocity = Vector3.Lerp(m_CurrentVelocity, m_DestinationVelocity + knockBackVector + wobble, MathExtensions.FrameCompensatedInterpRate(m_VelocityBlend, Time.deltaTime));	
		}
		
		// Y is overwritten rather than blended, so any Y in m_DestinationVelocity is ignored.
		m_CurrentVelocity.y = knockBackVector.y + wobble.y;
		if (gravityEnabled)
		{
			m_CurrentVelocity.y += m_YVelocity;
		}
		
		m_CurrentRotationVelocity = Vector3.Lerp(m_CurrentRotationVelocity, m_DestinationRotationVelocity, MathExtensions.FrameCompensatedInterpRate(m_RotationVelocityBlend, Time.deltaTime));
		
		switch(m_ControllerType)
		{
		case ControllerType.CharacterController:
		case ControllerType.NetCharacterController:
			if (m_ApplyRotationVelocity)
			{
				transform.rotation *= Quaternion.Euler(m_CurrentRotationVelocity);
			}
			
			if (m_ApplyVelocity && m_CharacterController.enabled)
			{
				Vector3 currentVelocity = m_CurrentVelocity;
				Vector3 startPosition = m_CharacterController.transform.position;
				
				// The horizontal and vertical moves are separate so the floor probe below can
				// adjust only the vertical part.
				m_CharacterController.Move(m_CurrentVelocity.WithY(0) * Time.deltaTime);

				if (m_CurrentVelocity.y < 0)
				{
					m_CharacterController.Move(Vector3.up * 0.25f); // Test for a floor ownder feet.
					// At deltaTime 0.02 this subtracts 12.5 from the Y velocity.
					currentVelocity.y -= 0.25f / Time.deltaTime; //Undo the effect of the test move, to avoid the character being rocketed upwards when they are above the ground but on a downwards velocity.
					RaycastHit hitInfo;
					
					// The ray starts at the raised position and reaches as far as this frame's
					// fall. On a hit, the vertical move is set to end 0.1 below the hit point, so
					// the controller collides with the floor. For example, with y 5.25 and a hit
					// at 5.0, the move is -0.35.
					if (PhysicsExtension.RaycastAllIgnoreFaction(new Ray(transform.position, Vector3.down), -currentVelocity.y * Time.deltaTime, m_PlayerInterface.m_Faction, out hitInfo, m_CharacterController.collider))
					{
						currentVelocity.y = (hitInfo.point.y - transform.position.y - 0.1f) / Time.deltaTime;
					}
				}

				m_CharacterController.Move(new Vector3(0,currentVelocity.y,0) * Time.deltaTime);
				Vector3 positionDelta = m_CharacterController.transform.position - startPosition;
				Vector3 intendedMove = currentVelocity * Time.deltaTime;

				// Moving up by less than a tenth of the intended rise (for example, under a
				// ceiling) halves the Y velocity.
				if (intendedMove.y > 0 && positionDelta.y < intendedMove.y * 0.1f)
					SetCurrentYVelocity(m_YVelocity * 0.5f);
			}
			if (m_ControllerType == ControllerType.NetCharacterController)
			{
				// Sends the blended velocity, not the floor-adjusted vertical value.
				m_NetClient.SetInput(m_CurrentVelocity);
			}
			break;
		case ControllerType.Rigidbody:
		case ControllerType.NetRigidbody:
			// Rigidbody types are only driven while a pull is active; otherwise physics moves them
			// and m_CurrentVelocity is not applied.
			if (m_PullEffect.Active())
			{
				if (gravityEnabled)
				{
					float velYPlayer = rigidbody.velocity.y;
					// With gravity on, the body's own fall speed is added to the wobble and capped
					// at -50. The blend rate 15 * deltaTime is 0.3 at 0.02 s.
					wobble.y += velYPlayer;
					wobble.y = Mathf.Max(wobble.y, -50);
					rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, wobble, 15 * Time.deltaTime);
					if (!rigidbody.useGravity)
						rigidbody.useGravity = true;
				}
				else
				{
					if (rigidbody.useGravity)
						rigidbody.useGravity = false;
					rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, wobble, 15 * Time.deltaTime);
				}
			}
			break;
		default:
			if (m_ApplyRotationVelocity)
			{
				transform.rotation *= Quaternion.Euler(m_CurrentRotationVelocity);
			}
			
			if (m_ApplyVelocity)
			{
				// Transform types move directly, and the NetTransform type sends nothing to the
				// network client here.
				transform.position += m_CurrentVelocity * Time.deltaTime;
			}
			break;
		}
		
		// If the object stays still, its distance to the average halves every frame, so it soon
		// drops under 0.01 and the timer counts.
		m_SlopeStuckPosition = (m_SlopeStuckPosition + transform.position) * 0.5f;
		if (m_PlayerControl.IsOnSlope() && (transform.position - m_SlopeStuckPosition).magnitude < 0.01f)
		{
			m_StationaryTimer += Time.deltaTime;
		}
		else
		{
			m_StationaryTimer = 0;
		}
	}
	#endregion
	
	#region NetworkCalls
	/// <summary>
	/// The pivot is focus offset from the object's own position, shifted along its right axis by
	/// distance; this version rotates about the object's local up axis.
	/// </summary>
	public void RotateAround(Vector3 focus, float distance, float amount)
	{
		transform.RotateAround(focus + transform.position + transform.right * distance, transform.up, amount);
	}
	
	public void RotateAroundBike(Vector3 focus,float distance, float amount)
	{
		// Same as RotateAround, but rotates about world up.
		transform.RotateAround(focus + transform.position + transform.right * distance, Vector3.up, amount);
	}
	
	public void PullToPosition(Vector3 destination, float radius, float pullStrength)
	{
		m_PullEffect.PullToPosition(destination, radius, pullStrength, transform.position);
	}

	public void PullToViewID(uLink.NetworkViewID viewId, float radius, float pullStrength)
	{
		m_PullEffect.PullToViewID(viewId, radius, pullStrength, transform.position);
	}

	/// <summary>
	/// Resetting the pull also restores rigidbody gravity and zeroes every velocity, so no pull
	/// momentum carries over.
	/// </summary>
	public void StopPullEffect()
	{
		if (m_PullEffect.Active())
			m_PullEffect.Initialise();
		if (rigidbody != null)
		{
			rigidbody.useGravity = true;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			m_CurrentVelocity = Vector3.zero;
		}
	}
	
	public bool PullEffectActive()
	{
		return m_PullEffect.Active();
	}
	
	public void Knockback(Vector3 direction, float strength, float duration, float height)
	{
		m_KnockbackEffect.StartKnockback(direction, strength, duration, height, gameObject);
	}
	
	public bool KnockbackActive()
	{
		return m_KnockbackEffect.Active();
	}
	#endregion
	#region Collision Handling.
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		// Any CharacterController hit while airborne ends the knockback.
		if (!m_CharacterController.isGrounded && KnockbackActive())
		{
			m_KnockbackEffect.StopKnockback();
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		ScaleVelocityWhenHit(collision);
		
		if (KnockbackActive())
		{
			m_KnockbackEffect.StopKnockback();
		}
		
		if (m_PullEffect.Active())
		{
			bool cancelFromGround = true;
			bool comingDown = false;
			
			if (m_PullEffect.Active())
				comingDown = m_PullEffect.GetComingDown();
			
			float lowestCollisionPoint = float.MaxValue;
			// A contact more than 0.1 above the pivot counts as a side or overhead hit rather than
			// ground.
			foreach (ContactPoint contact in collision.contacts)
			{
				if (lowestCollisionPoint > contact.point.y)
					lowestCollisionPoint = contact.point.y;
				
				if (contact.point.y > transform.position.y + 0.1f)
				{
					cancelFromGround = false;
				}
			}
			
			// The stop is requested through the client control component instead of being stopped
			// locally here.
			if (!cancelFromGround || comingDown)
			{
				((PlayerControlClient)m_PlayerControl).SendStopPullEffect();
			}
		}
	}
	
	void OnCollisionStay(Collision collision)
	{
		ScaleVelocityWhenHit(collision);
	}
	
	void ScaleVelocityWhenHit(Collision collision)
	{
		// Because both OnCollisionEnter and OnCollisionStay call this, speed keeps shrinking on
		// each physics step of contact: 10 becomes 8, then 6.4.
		float reduceSpeedBy = 0.8f; //Reduce actual velocity by this much when hitting an NPC.
		if (m_ControllerType == ControllerType.NetRigidbody && collision.gameObject.CompareTag("NPC"))
		{
			rigidbody.velocity = rigidbody.velocity * reduceSpeedBy;
		}
	}
	#endregion
}
