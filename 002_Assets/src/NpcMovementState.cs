/*
 * A component that stores only a turn rate, which stays serialized but is hidden from the
 * Inspector.
 */
using UnityEngine;

[AddComponentMenu("")]
public class NpcMovementState : MonoBehaviour
{
	[HideInInspector]
	public float turnRateDegreesPerSecondClockwise;
}
