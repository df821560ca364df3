global using UUIEvent_TrackBotOnHUD = Cyeb;
using UnityEngine;

/// <summary>
/// Event carrying a bot spine transform and a terrain reference.
/// </summary>
public class Cyeb : TUUIEvent
{
	public Transform botSpine;

	public Terrain terrain;
}
