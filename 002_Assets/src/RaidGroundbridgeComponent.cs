/*
 * Empty marker component whose attributes make Unity add a DeactivateTrigger and an
 * ActivateTrigger alongside it.
 */
using UnityEngine;

[RequireComponent(typeof(DeactivateTrigger))]
[RequireComponent(typeof(ActivateTrigger))]
public class RaidGroundbridgeComponent : MonoBehaviour
{
}
