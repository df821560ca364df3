/*
 * Event carrying a bot spine Transform and a Terrain reference.
 */
using UnityEngine;

public class TrackBotOnHUDEvent : TUUIEvent
{
	public Transform botSpine;

	public Terrain terrain;
}
