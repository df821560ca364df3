/*
 * Event carrying the GameObject of a removed probe.
 */
using UnityEngine;

public class MiningProbeRemovedEvent : TUUIEvent
{
	public GameObject probe;
}
