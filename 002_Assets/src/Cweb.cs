global using MiningProbeRemovedEvent = Cweb;
using UnityEngine;

/// <summary>
/// Event carrying a probe object, kept as a type separate from the other probe event.
/// </summary>
public class Cweb : TUUIEvent
{
	public GameObject probe;
}
