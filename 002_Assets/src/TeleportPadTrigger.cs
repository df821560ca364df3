/*
 * Source end of a teleport pad: a context trigger whose prompt names the destination and energon
 * cost, and whose Teleport RPC plays the faction's departure effect and sound at this pad.
 */
using UnityEngine;

public class TeleportPadTrigger : ContextTrigger
{	
	public TeleportPadDestination 	destination;
	public GameObject 				teleportVfxAutobot;
	public GameObject 				teleportVfxDecepticon;
	public string					teleportAudioEventAutobot;
	public string					teleportAudioEventDecepticon;
		
	[RPC]
	private void Teleport(Faction faction){		
		switch (faction){
			case Faction.AUTOBOT:
				VisualEffect.Play(teleportVfxAutobot, gameObject);
				AudioManager.PostEvent(teleportAudioEventAutobot, gameObject);
				break;
			case Faction.DECEPTICON:
				VisualEffect.Play(teleportVfxDecepticon, gameObject);
				AudioManager.PostEvent(teleportAudioEventDecepticon, gameObject);
				break;
		}
	}

	public override bool CanInteract(GameObject player, out LocalizedString displayText){	
		return base.CanInteract(player, out displayText);
	}

	protected override LocalizedString GetDisplayText(){	
		// Format arguments are, in order, the interact key name, the destination's display text
		// and EnergonRequired.
		return LocalizedString.New(TextID.UIGameTeleportWithCost, GetInteractKeyName(), destination.destinationText, EnergonRequired);
	}	

	public override void Start(){
		base.Start();
		// The true argument includes inactive children. Each LookAtAroundAxis is pointed at the
		// destination; with no destination the error is logged once per child.
		LookAtAroundAxis[] components = GetComponentsInChildren<LookAtAroundAxis>(true);
		foreach (LookAtAroundAxis lookAt in components){
			if ((bool)destination){
				lookAt.target = destination.transform;
			}else{
				Logging.Logger.Error<GameLog>(GameLog.TRIGGERS, "Teleport pad has no destination", this);
			}
		}
	}
}
