/*
 * Works out the point on a player where attached particles should sit. Start caches the character
 * controller, the first ground vehicle (or, failing that, the first ground vehicle proxy) found
 * among children including inactive ones, and that vehicle's box collider. GetPosition then picks
 * the point from whichever of these is active.
 */
using Logging;
using UnityEngine;

//Not to be confused with ParticleAnchor
/// <summary>
/// Forces a particle system to be attached to the player by putting it under a PlayerParticleAnchor game object
/// </summary>
public class PlayerParticleAnchor : MonoBehaviour
{
	private CharacterController m_CharacterController;
	private GameObject m_VehicleObject;
	private BoxCollider m_VehicleBoxCollider;

	/// <summary>
	/// Set only once a vehicle object is found, even if the controller or box collider is missing.
	/// </summary>
	public bool Initialised { get; private set; }

	// Use this for initialization
	private void Start()
	{
		m_CharacterController = GetComponent<CharacterController>();
		if(!m_CharacterController)
		{
			Logger.Error(GameLog.GAME_COMPONENTS, "Failed to find character controller");
		}

		GroundVehicle[] gvcomponents = GetComponentsInChildren<GroundVehicle>(true);
		if(gvcomponents.Length > 0)
		{
			m_VehicleObject = gvcomponents[0].gameObject;
		}

		else
		{
			GroundVehicleProxy[] gvpcomponents = GetComponentsInChildren<GroundVehicleProxy>(true);
			if(gvpcomponents.Length > 0)
			{
				m_VehicleObject = gvpcomponents[0].gameObject;
			}
		}

		if(m_VehicleObject == null)
		{
			Logger.Error(GameLog.GAME_COMPONENTS, "Player object hierarchy has no objects with a ground vehicle component", this);
			return;
		}

		m_VehicleBoxCollider = m_VehicleObject.GetComponentInChildren<BoxCollider>(true);
		if(!m_VehicleBoxCollider)
		{
			Logger.Error(GameLog.GAME_COMPONENTS, "Failed to find vehicle box collider", this);
		}

		Initialised = true;
	}

	public Vector3 GetPosition()
	{
		// An enabled controller takes priority: with center (0,1,0) and height 2, the point is the
		// position plus (0,1.5,0).
		if(m_CharacterController && m_CharacterController.enabled)
		{
			return transform.position + m_CharacterController.center + new Vector3(0, m_CharacterController.height * 0.25f, 0);
		}
		else if(m_VehicleObject && m_VehicleObject.activeSelf && m_VehicleBoxCollider && m_VehicleBoxCollider.enabled)
		{
			return transform.position + m_VehicleBoxCollider.center;
		}

		// Falls back to the object's origin when neither the controller nor the vehicle collider
		// is usable.
		return transform.position;
	}
}
