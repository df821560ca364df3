/*
 * Lets a player switch on an inactive turret. The player's faction is recorded on this object's
 * FindTarget component before the turret is activated and the base interaction runs.
 */
using UnityEngine;

public class TurretTrigger : ContextTrigger
{
	public Turret m_turretComponent;
	
	public override void Start(){
		if (!m_turretComponent){
			Logging.Logger.Error<GameLog>(GameLog.TRIGGERS, "Missing Turret component that is required for this trigger");
		}
	}
	
	public override bool CanInteract(GameObject playerObj, out LocalizedString retText){
		// The turret's own state is the only gate; base trigger conditions are not consulted.
		if (m_turretComponent.IsActive()){
			retText = LocalizedString.New("Turret is already activated!");
			return false;
		}
		retText = null;
		return true;
	}

	public override void Interact(GameObject playerObj){
		if (!CanInteract(playerObj)){
			return;
		}
		FindTarget autoturretTargeting = GetComponent<FindTarget>();
		FactionProvider playerFaction = playerObj.GetComponent<FactionProvider>();
		if (autoturretTargeting && playerFaction){
			autoturretTargeting.lastUserFaction = playerFaction.GetFaction();
		}
		m_turretComponent.SetTurretActive(true);
		base.Interact(playerObj);
	}
}
