global using MiningProbeDeployedEvent = Cveb;
using UnityEngine;

/// <summary>
/// Event carrying a probe object. Listeners receive it by exact type.
/// </summary>
public class Cveb : TUUIEvent
{
	public GameObject probe;
}
