/*
 * Drives the client-side look and sound of a networked mining probe from state and RPCs received
 * over uLink. When the probe is network-instantiated, it reads the owner's view ID from the
 * initial data to find the player. Start then spawns a probe model chosen by the player's faction
 * and plays the spawn animation. Further RPCs set the mining site, show the HUD, start or stop the
 * beam effects and play despawn effects. The active and expiring flags arrive through the
 * serialize callback, and Update refreshes the HUD and effects only while the probe is active.
 */
using UnityEngine;
using uLink;
using System.Collections;
using Logging;

public class MiningProbe : uLink.MonoBehaviour
{
	public GameObject beamPrefab;
	public GameObject spawnVfxPrefab;
	public GameObject activeVfxOnProbePrefab;
	public GameObject activeVfxOnPlayerPrefab;
	public GameObject autobotProbePrefab;
	public GameObject decepticonProbePrefab;

	public bool Initialised { get; private set; }

	private Transform particleOrigin;

	private GameObject player;
	private GameObject beam;
	private GameObject activeVfxOnProbe;
	private GameObject activeVfxOnPlayer;
	private Animation animationComponent;
	private MiningProbeHUDComponent hudComponent;
	
	private PlayerParticleAnchor particleAnchor;

	// To communicate the state to the clients
	private bool isActive = false;
	/// <summary>
	/// Writes go through SetExpiring, so every true value read from the stream broadcasts OnExpire
	/// again on clients, not just the first change to true.
	/// </summary>
	private bool isExpiring { get { return _isExpiring; } set { SetExpiring( value ); } }
	
	private MiningSite miningSite;
	private float remainingTime;
	private bool _isExpiring = false;

	#region Unity ULink networking

	void uLink_OnNetworkInstantiate( uLink.NetworkMessageInfo info )
    {
        if(info != null &&  info.networkView != null && info.networkView.initialData != null)
        {
			// The first value in the initial data must be the owner's NetworkViewID. If no view is
			// found, player stays null unless SetPlayer assigns it before Start.
			uLink.NetworkViewID probeOwnerNetworkView = info.networkView.initialData.Read<uLink.NetworkViewID>();
			uLink.NetworkView foundNetworkView = uLink.NetworkView.Find(probeOwnerNetworkView);
			if(foundNetworkView != null)
			{
	            player = foundNetworkView.gameObject;
			}
			else
			{
				Logger.Warning(GameLog.MINING, "Cannot find owner of mining probe from viewID " + probeOwnerNetworkView.ToString());
			}
        }
		else
		{
			Logger.ErrorConcat(GameLog.MINING, "uLink_OnNetworkInstantiate failed on: ", gameObject);
		}
    }
	
	#endregion Unity ULink networking
	
	#region Unity stuff

	void Start()
	{
		_Start ();
	}
	
	void Update()
	{
		remainingTime -= Time.deltaTime;
		_Update ();
	}
	
	#endregion Unity stuff

	#region Mono custom stuff
	
	private void _Start()
	{
		particleOrigin = GameObjectExtensions.FindChildGameObjectByName(gameObject, "ProbeEffectsEmitter", true).transform;
		
		GameObject vfx = (GameObject)GameObject.Instantiate(spawnVfxPrefab, transform.position, Quaternion.identity);
		vfx.transform.parent = transform;

		GameObject prefabToUse;
		// This needs player to be set before Start runs. Any gameplay faction other than AUTOBOT
		// falls through to the decepticon prefab.
		switch (FactionUtils.GetGameplayFactionFromFaction(FactionProvider.GetFaction(player, true)))
		{
			case GameplayFactionId.AUTOBOT: prefabToUse = autobotProbePrefab; break;
			default              : prefabToUse = decepticonProbePrefab; break;
		}

		GameObject probe = (GameObject)GameObject.Instantiate(prefabToUse, transform.position, transform.rotation);
		probe.transform.parent = transform;

		animationComponent = probe.GetComponentInChildren<Animation>();

		// Sanity
		if( animationComponent )
		{
			animationComponent.Play("MiningProbeGenericSpawn01");
		}
		else
		{
			Logger.Error( GameLog.MINING, "no animation component" );
		}

		// The HUD stays hidden until a ShowHUD RPC enables it. ShowHUD also expects SetMiningSite
		// to have run first, because it reads miningSite without a check.
		hudComponent = GetComponentInChildren<MiningProbeHUDComponent>();
		hudComponent.enabled = false;
		
		AudioManager.PostEvent("Mining/Probe_Deploy", gameObject);

		Initialised = true;
	}
	
	private void _Update()
	{
		// In the code shown, isActive is only ever set from the serialized stream.
		if (isActive)
		{
			if( hudComponent && miningSite )
			{
				hudComponent.SetCurrent(miningSite.GetRemainingLifetime());
				hudComponent.SetMaximum(miningSite.lifetime);
			}
			
			UpdateProbeEffects();
		}
	}
	
	#endregion Mono custom stuff
	
	#region RPC stuff

	[RPC]
	void ShowHUD()
	{
		if( !hudComponent.enabled )
		{
			hudComponent.enabled = true;
		}

		hudComponent.SetCurrent(miningSite.GetRemainingLifetime());
		hudComponent.SetMaximum(miningSite.lifetime);
	}

	[RPC]
	IEnumerator ActivateProbeEffects()
	{
		particleAnchor = player.GetComponent<PlayerParticleAnchor>();
		// The coroutine polls once per frame because this RPC can arrive before _Start has found
		// particleOrigin or before the player's anchor is ready.
		while (!Initialised || !particleAnchor.Initialised)
			yield return null;

		beam = (GameObject)GameObject.Instantiate(beamPrefab, particleOrigin.position, Quaternion.identity);
		beam.transform.parent = particleOrigin;

		Vector3 anchorPosition = particleAnchor.GetPosition();

		// Each beam component gets the same anchor, so each one can track the player's anchor
		// point on its own.
		beam.GetComponentInChildren<WaveBeam>().SetAnchor(particleAnchor);
		beam.GetComponentInChildren<LookAtAndStretch>().SetAnchor(particleAnchor);
		beam.GetComponentInChildren<ParticleTravel>().SetAnchor(particleAnchor);

		activeVfxOnProbe = (GameObject)GameObject.Instantiate(activeVfxOnProbePrefab, transform.position, transform.rotation);
		activeVfxOnProbe.transform.parent = transform;
		
		// The player-side effect is parented to the player, but UpdateProbeEffects also snaps it
		// to the anchor position every active frame.
		activeVfxOnPlayer = (GameObject)GameObject.Instantiate(activeVfxOnPlayerPrefab, anchorPosition, Quaternion.identity);
		activeVfxOnPlayer.transform.parent = player.transform;

		// Sanity
		if( animationComponent )
		{
			animationComponent.Play("MiningProbeGenericIdle01");
		}
		else
		{
			Logger.Error( GameLog.MINING, "no animation component" );
		}

		AudioManager.PostEvent("Mining/Extraction_Start", gameObject);
		AudioManager.PostEvent("Mining/Beam_start", gameObject);
		// Both loops keep playing until DeactivateProbeEffects posts StopSound under these same
		// event names, so the names must match in both places.
		AudioManager.PostEvent("Mining/Extraction_Loop", Fabric.ActionType.PlaySound, gameObject);
		AudioManager.PostEvent("Mining/Beam_Loop", Fabric.ActionType.PlaySound, gameObject);
	}

	private void UpdateProbeEffects()
	{
		if (activeVfxOnPlayer)
		{
			activeVfxOnPlayer.transform.position = particleAnchor.GetPosition();
		}
	}

	[RPC]
	void DeactivateProbeEffects()
	{
		// The fields are not cleared after Destroy, but destroyed objects test false in Unity.
		// That makes UpdateProbeEffects stop moving the player effect.
		Destroy (beam);
		Destroy (activeVfxOnProbe);
		Destroy (activeVfxOnPlayer);

		AudioManager.PostEvent("Mining/Beam_End", gameObject);
		AudioManager.PostEvent("Mining/Extraction_Loop", Fabric.ActionType.StopSound, gameObject);
		AudioManager.PostEvent("Mining/Beam_Loop", Fabric.ActionType.StopSound, gameObject);
	}

	[RPC]
	void DespawnEffects()
	{
		// Despawn reuses the spawn effect prefab and parents it to the probe, so it moves and is
		// removed together with the probe.
		GameObject vfx = (GameObject)GameObject.Instantiate(spawnVfxPrefab, transform.position, Quaternion.identity);
		vfx.transform.parent = transform;

		// Sanity
		if( animationComponent )
		{
			animationComponent.Play("MiningProbeGenericDespawn01");
		}
		else
		{
			Logger.Error( GameLog.MINING, "no animation component" );
		}

		AudioManager.PostEvent("Mining/Mining_Probe_Despawn", gameObject);
	}
	
	[RPC]
	void SetMiningSite(uLink.NetworkViewID mine)
	{
		// This assumes the view ID resolves to an object that has a MiningSite. An unknown ID
		// would dereference null here.
		miningSite = uLink.NetworkView.Find (mine).gameObject.GetComponent<MiningSite> ();
	}
	
	#endregion RPC stuff

	#region Setters

	public void SetPlayer(GameObject player)
	{
		this.player = player;
	}

	private void SetExpiring (bool expiring)
	{
		_isExpiring = expiring;

		if (expiring && uLink.Network.isClient)
			BroadcastMessage ("OnExpire");
	}

	#endregion Setters
	
	#region Uniquekit networking
	
	/* Note: This function is for uLink */
	void uLink_OnSerializeNetworkView(uLink.BitStream stream, uLink.NetworkMessageInfo info)
	{
		// The write order, isActive then isExpiring, must match the read order below, or the two
		// flags swap.
		if (stream.isWriting)
		{
			stream.Write(isActive);
			stream.Write(isExpiring);
		}
		else
		{
			isActive = stream.Read<bool>();
			isExpiring = stream.Read<bool>();
		}
	}

	#endregion
	
	public MiningSite GetMiningSite() {
		return miningSite;
	}
}
