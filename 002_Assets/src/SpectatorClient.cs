using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Spectator that cycles the camera through players who have spawned into the map.
/// </summary>
public class SpectatorClient : UnityEngine.MonoBehaviour {
	private DebugCamera debugCamera;
    private int observedProxyID = 0;
	private SpectatorCamera spectatorCamera;
	private ThirdPersonCamera thirdPersonCamera;
	private readonly List<string> hudElementsToKeep = new List<string>() { "ProxyHUDManager" };

	private void Start() {
		InputManager.SetContext(InputToAction.InputContext.InGame);

		// Move the spectator into the spawn room
		var spawnPoint = UserHelpers.GetSpawnLocationSpectator();
		this.gameObject.transform.position = spawnPoint.position;
		this.gameObject.transform.rotation = spawnPoint.rotation;

		var player = Camera.main.gameObject;
		if (player) {
			this.spectatorCamera = player.GetComponent<SpectatorCamera>();
			this.debugCamera = player.GetComponent<DebugCamera>();
			this.thirdPersonCamera = player.GetComponent<ThirdPersonCamera>();
			if (this.thirdPersonCamera) {
				this.thirdPersonCamera.enabled = false;
			}
			UseSpectatorCamera(this.spectatorCamera);
		}
	}

	private bool SimplifyHUD() {
		// Returns false while the HUD does not exist yet, so Update keeps retrying until it does.
		var uiHud = FindObjectOfType(typeof(UIHud)) as UIHud;
		if (uiHud == null) {
			return false;
		}
	    for (int i = 0; i < uiHud.transform.childCount; ++i) {
	        var child = uiHud.transform.GetChild(i);
	        if (child == null) {
                continue;
	        }
	        if(!this.hudElementsToKeep.Contains(child.name)) {
	            child.gameObject.SetActive(false);
	        }
	    }
		return true;
	}

	private void UseSpectatorCamera(bool spectatorMode) {
		if (this.debugCamera != null) {
			this.debugCamera.spectatorMode = !spectatorMode;
			this.debugCamera.enabled = !spectatorMode;
		}
		if (this.spectatorCamera != null) {
			this.spectatorCamera.enabled = spectatorMode;
		}
		if (!Screen.lockCursor) {
			InputManager.LockCursor(this);
		}
	}

    private float quitTimer;
    private bool simplifiedHUD;
	void Update() {
	    if (!this.simplifiedHUD) {
	        this.simplifiedHUD = this.SimplifyHUD();
	    }
		// If the spectator camera is still attached to the NetPlayerProxy, rotate through all of the NetPlayerProxy's in the scene
		if (this.spectatorCamera != null && this.spectatorCamera.enabled) {

			// detach from player if spectator mode is toggled
			if (InputManager.CurrentContext() == InputToAction.InputContext.InGame) {
				if (Input.GetMouseButtonDown(0)) {
					// Left click moves forward and right click back; clearing the target makes the
					// next block pick the new player.
					this.observedProxyID++;
					this.spectatorCamera.target = null;
				}

				if (Input.GetMouseButtonDown(1)) {
					this.observedProxyID--;
					this.spectatorCamera.target = null;
				}
			}

			// if we are watching nothing, try to resolve the next player proxy we can watch
			if (this.spectatorCamera.target == null) {
				Debug.Log("Spectator target is now null");
				var proxies = FindObjectsOfType(typeof(NetPlayerProxy)).Cast<NetPlayerProxy>().ToList();

				// if we have no proxies to pick from then we are done
				if (proxies.Count == 0) {
					// With nothing to watch, control switches to the debug camera.
					this.observedProxyID = 0;
					InputManager.LockCursor(this.spectatorCamera);
					this.UseSpectatorCamera(false);
					return;
				}

				// only players that have spawned into the map can be watched
				proxies.RemoveAll(p => !p.HasPlayerSpawnedIntoMap());

				if (proxies.Count > 0) {
					// loop by remiander if target needs to go beyond bound of current targets
					this.observedProxyID = (((this.observedProxyID % proxies.Count) + proxies.Count) % proxies.Count);

					Debug.Log("Switch to player " + this.observedProxyID);

					// if we have for some reason reverted to gameplay context, ensure the cursor is removed from the viewport
					InputManager.SetContext(InputToAction.InputContext.InGame);

					// grab a proxy
					var proxy = proxies[this.observedProxyID];
					this.spectatorCamera.target = proxy.transform;

					// ensure spectartor cameara caches the player interface for zoom level
					var player = proxy.GetComponent<PlayerInterface>();
					if (player) {
						this.spectatorCamera.PlayerInterface = player;
					}

					// This dereferences player even when the PlayerInterface lookup above found
					// none.
					this.spectatorCamera.SetDefaultOffsets(player.GetBotData().m_RobotCameraOffset, player.GetBotData().m_RobotLookAtOffset);
					this.spectatorCamera.SetDestinationOffsetsToDefault();
				}
			}
		}

		// Toggle between spectator camera and debug camera
		if (Input.GetKeyDown(KeyCode.Home)) {
			this.UseSpectatorCamera(!this.spectatorCamera.enabled);
		}

		// Esc held for over a second disconnects from the server
		if (Input.GetKey(KeyCode.Escape)) {
			this.quitTimer += Time.deltaTime;
			// Holding Escape for more than one second disconnects; releasing resets the timer.
			if (this.quitTimer > 1.0f) {
				uLink.Network.Disconnect();
			}
		} else {
			this.quitTimer = 0.0f;
		}
	}
}
