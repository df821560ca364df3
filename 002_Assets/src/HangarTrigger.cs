using UnityEngine;

/* 
 * Trigger for player ejection and entering the hangar.
 * 
 * Should be used on:
 * - Ingame Hangar entrance
 * - Hangar Exit Launchpads
 */

public class HangarTrigger : uLink.MonoBehaviour
{
	public PlayerSpawnPoint exitSpawnPoint;

	public void OnTriggerEnter( Collider other )
	{
		GameObject pPlayerObject = other.gameObject;
		
		if( !ReferenceExtensions.IsLocalPlayer( pPlayerObject ) )
		{
			return;
		}

		GameObject localPlayer = PlayerControlClient.localPlayer;

		// Entering while spawning, such as during a hangar transition, would reopen the hangar.
		if( localPlayer.GetComponent<PlayerControl>().IsSpawning() ) // Ignore if we're spawning, like if we're about to goto the hangar or return to the field
		{
			return;
		}
		
		IGameUI.OpenHangar();
	}
}
