/*
 * Event carrying the GameObject of a deployed probe.
 */
using UnityEngine;

public class MiningProbeDeployedEvent : TUUIEvent
{
	public GameObject probe;
}
