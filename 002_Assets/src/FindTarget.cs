/*
 * Holds targeting settings and a helper that chooses a point to aim at on a target. The point is
 * the centre of an enabled CharacterController, otherwise the centre of the first BoxCollider
 * found in the target's hierarchy, otherwise 0.2 units above its pivot.
 */
using UnityEngine;

public class FindTarget : MonoBehaviour
{
	public GameObject m_startPoint;
	public float radius = 20f;
	public float timeBetweenUpdates = 1f;
	public float detectionAngle = 110f;
	public bool playersOnly = true;
	public Faction lastUserFaction = Faction.UNKNOWN;

	public static Vector3 GetTargetCentre(GameObject target)
	{
		CharacterController component = target.GetComponent<CharacterController>();
		// This is the fallback used when neither collider is usable.
		Vector3 position = target.transform.position + new Vector3(0f, 0.2f, 0f);
		if (component && component.enabled)
		{
			position = target.transform.position + component.center;
		}
		else
		{
			BoxCollider componentInChildren = target.GetComponentInChildren<BoxCollider>();
			if (componentInChildren)
			{
				position = target.transform.position + componentInChildren.center;
			}
		}
		return position;
	}
}
