/*
 * Plays a delivery effect when the OnDeliver RPC arrives. Every listed VFX object is switched on
 * and an audio event is posted, then a coroutine switches the objects off again after
 * deliverVFXDuration seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using uLink;
using Fabric;
using WelreLia;

public class ItemDeliverComponent : uLink.MonoBehaviour {

	public string acceptedItem;
	[ObjectiveDefinitionProperty]
    public int objective;
	public List<LogicGate.Output> deliverOutputs;
	public GameObject[] deliverVFXObjects;
	public float WaitBeforeFlyAway = 2.0f;
	public float deliverVFXDuration;
	public DropShipSpawnComponent dropShipSpawn;
	public string deliverAudioEvent;

	[RPC]
	void OnDeliver() {
		// With no VFX objects configured nothing runs here, including the audio event.
		if (deliverVFXObjects.Length > 0) {
			foreach (GameObject deliverVFXObject in deliverVFXObjects) {
				deliverVFXObject.SetActive (true);
			}
			StartCoroutine (DeliverVFX ());
			AudioManager.PostEvent (deliverAudioEvent, gameObject, null);
		}
	}
	
	IEnumerator DeliverVFX() {
		yield return new WaitForSeconds (deliverVFXDuration);
		foreach (GameObject deliverVFXObject in deliverVFXObjects) {
			deliverVFXObject.SetActive (false);
		}
	}
}
