/*
 * Plays the faction's teleport effect and sound at the arrival point when the Teleport RPC
 * arrives. destinationText supplies the name that the source pad's prompt shows.
 */
using UnityEngine;

public class TeleportPadDestination : uLink.MonoBehaviour
{
	public string 				destinationText;
	public GameObject 			teleportVfxAutobot;
	public string				teleportAudioEventAutobot;
	public string				teleportAudioEventDecepticon;
	
	[RPC]
	private void Teleport(Faction faction){
		switch (faction){
			case Faction.AUTOBOT:
				VisualEffect.Play(teleportVfxAutobot, gameObject);
				AudioManager.PostEvent(teleportAudioEventAutobot, gameObject);
				break;
			case Faction.DECEPTICON:
				VisualEffect.Play(teleportVfxAutobot, gameObject);
				AudioManager.PostEvent(teleportAudioEventDecepticon, gameObject);
				break;
		}
	}
}
