/*
 * Lets a player siphon from this point through a timed interaction, refusing players who already
 * carry an item, and shows a beam and faction audio for each siphoning player. CanInteract checks
 * the player's ItemCarryComponent before deferring to the base trigger. Start forces
 * interact-over-time mode, and GetInteractDuration reports siphonDuration. The StartSiphonEffect
 * and StopSiphonEffect RPCs share beamVFXList, which pairs each player with the beam spawned for
 * them. A stop removes a beam only if a start for the same player's network view came first.
 */
using System.Collections.Generic;

using UnityEngine;

public class SiphonForObjectTrigger : ContextTrigger
{
	/// <summary>
	/// Event names for AudioManager. Start and end are each posted once; the loop is started by
	/// StartSiphonEffect and stopped by StopSiphonEffect.
	/// </summary>
	[System.Serializable]
	public class AudioSet
	{
		public string siphonStart;
		public string siphonLoop;
		public string siphonEnd;
	}
	
	public string spawnedObjectPrefab;
	/// <summary>
	/// Player-to-beam pairs. A player started twice without a stop gets two entries, and each stop
	/// removes only the first match.
	/// </summary>
	private List<KeyValuePair<GameObject, GameObject>> beamVFXList	= new List<KeyValuePair<GameObject, GameObject>>();
	public float   siphonDuration;
	public Transform beamOrigin;
	public GameObject spawnBeam;
	public List<LogicGate.Output> pickedUpOutputs;
	
	public AudioSet autobotAudioSet;
	public AudioSet decepticonAudioSet;

	public override bool CanInteract(GameObject player, out LocalizedString displayText){
		ItemCarryComponent carry = player.GetComponent<ItemCarryComponent>();
		// Without the carry component there is no way to check for a held item, so interaction is
		// refused with no prompt text.
		if (!carry){
			Logging.Logger.Error<GameLog>(GameLog.TRIGGERS, "Player has no item carry component", this);
			displayText = null;
			return false;
		}
		// A player already holding an item is refused, but the carrying-max text is still returned
		// for display.
		if (carry.IsCarryingAnItem()){
			displayText = LocalizedString.New(TextID.GenericHUDCarryingMaxEnergon);
			return false;
		}
		return base.CanInteract(player, out displayText);
	}

	public override void Start(){
		// The flag is corrected before base.Start runs, so the base setup sees interact-over-time
		// enabled.
		if (!m_isInteractOverTime){
			Logging.Logger.Warning<GameLog>(GameLog.TRIGGERS, "Siphons must be configured as isInteractOverTime = true. Defaulting.");
			m_isInteractOverTime = true;
		}
		base.Start();
	}

	[RPC]
	private void StartSiphonEffect(uLink.NetworkViewID playerViewID){
		if (beamOrigin){
			// The beam aims at the player's spine base bone, or at the root transform when no
			// PlayerControl is found.
			GameObject player = uLink.NetworkView.Find(playerViewID).gameObject;
			Transform targetJoint = GetParticleTargetJoint(player);
			if (targetJoint){
				if (spawnBeam){
					// The beam spawns at the origin with no rotation. Its WaveBeam,
					// LookAtAndStretch and ParticleTravel children are all given the same joint as
					// their target.
					GameObject beam = (GameObject)Object.Instantiate(spawnBeam, beamOrigin.position, Quaternion.identity);
					WaveBeam waveBeam = beam.GetComponentInChildren<WaveBeam>();
					waveBeam.target = targetJoint;
					LookAtAndStretch stretch = beam.GetComponentInChildren<LookAtAndStretch>();
					stretch.target = targetJoint;
					ParticleTravel particleTravel = beam.GetComponentInChildren<ParticleTravel>();
					particleTravel.target = targetJoint;
					// Keyed by player so that StopSiphonEffect can find and destroy this beam.
					KeyValuePair<GameObject, GameObject> beamEntry = new KeyValuePair<GameObject, GameObject>(player, beam);
					beamVFXList.Add(beamEntry);
				}else{
					Logging.Logger.Error<GameLog>(GameLog.TRIGGERS, "No spawnBeam property supplied - please set one in the editor", this);
				}
			}else{
				Logging.Logger.Error<GameLog>(GameLog.TRIGGERS, "Was unable to get a target joint on this player", player);
			}
		}else{
			Logging.Logger.Error<GameLog>(GameLog.TRIGGERS, "Siphon point has no beam origin to work from", this);
		}
		// Audio is chosen by this siphon point's faction, not the player's. Both posts run even
		// when no beam was made, so sound plays alongside the logged errors.
		AudioManager.PostEvent(GetAudioSet(FactionProvider.GetFaction(gameObject, true)).siphonStart, gameObject);
		AudioManager.PostEvent(GetAudioSet(FactionProvider.GetFaction(gameObject, true)).siphonLoop, Fabric.ActionType.PlaySound, gameObject);
	}

	[RPC]
	private void StopSiphonEffect(uLink.NetworkViewID playerViewID){
		if (beamOrigin){
			uLink.NetworkView playerView = uLink.NetworkView.Find(playerViewID);
			// A view that can no longer be found gives a null player. Unity's equality treats
			// destroyed objects as null, so a null player still matches an entry whose stored
			// player has since been destroyed.
			GameObject player = playerView != null ? playerView.gameObject : null;
			KeyValuePair<GameObject, GameObject> beamEntry = beamVFXList.Find((KeyValuePair<GameObject, GameObject> entry) => entry.Key == player);
			// Find returns the default pair, with both parts null, when nothing matches, so
			// comparing against default detects a miss.
			if (!beamEntry.Equals(default(KeyValuePair<GameObject, GameObject>))){
				Object.Destroy(beamEntry.Value);
				beamVFXList.Remove(beamEntry);
			}
		}else{
			Logging.Logger.Error<GameLog>(GameLog.TRIGGERS, "Siphon point has no beam origin to work from", this);
		}
		AudioManager.PostEvent(GetAudioSet(FactionProvider.GetFaction(gameObject, true)).siphonEnd, gameObject);
		AudioManager.PostEvent(GetAudioSet(FactionProvider.GetFaction(gameObject, true)).siphonLoop, Fabric.ActionType.StopSound, gameObject);
	}

	/// <summary>
	/// Logs, then falls back to the player's root transform when no PlayerControl exists under the
	/// player, so a transform is returned either way.
	/// </summary>
	public Transform GetParticleTargetJoint(GameObject player){	
		PlayerControl playerControl = player.GetComponentInChildren<PlayerControl>();
		if (playerControl){
			return playerControl.SpineBaseBone();
		}
		Logging.Logger.Error<GameLog>(GameLog.TRIGGERS, "Mining spawner cannot get data from player control", this);
		return player.transform;
	}

	public override float GetInteractDuration(){
		return siphonDuration;
	}

	/// <summary>
	/// Maps the two supported factions to their inspector-set audio; any other faction is logged
	/// and yields null.
	/// </summary>
	private AudioSet GetAudioSet(Faction faction){
		switch (faction){
			case Faction.AUTOBOT:
				return autobotAudioSet;
			case Faction.DECEPTICON:
				return decepticonAudioSet;
			default:
				Logging.Logger.Error<GameLog>(GameLog.TRIGGERS, "Not a supported faction : " + faction, this);
				return null;
		}
	}
}
