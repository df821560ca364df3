/*
 * Represents the local player's network user. It tells the server once the client is ready,
 * reports the frame rate at intervals, relays server errors, and runs two request/reply exchanges
 * with timeouts. Readiness means every predicate in userReadyPrecicates holds: Awake adds the
 * server-ready flag and other components may add their own. Update polls them each frame until all
 * are true, then sends NetworkUserClientReady and registers this component in
 * NetworkUserSingleton.
 */
using System;
using System.Collections.Generic;
using Logging;
using uLink;
using UnityEngine;

public class NetworkUserClient : uLink.MonoBehaviour {
	private const double FPSUpdatePeriod = 5.0;

	private bool isServerReady;
	/// <summary>
	/// Public so that other components can add conditions, and all of them must return true. A
	/// predicate added after readiness is reached is never checked.
	/// </summary>
	public readonly List<Func<bool>> userReadyPrecicates = new List<Func<bool>>();
	private bool isReady;

	void Awake() {
		this.isReady = false;
		this.isServerReady = false;
		this.userReadyPrecicates.Add(() => this.isServerReady);
		NetworkLog.SetLevel(NetworkLogFlags.Rpc, NetworkLogLevel.Debug);
	}
		
	public void uLink_OnNetworkInstantiate(NetworkMessageInfo info) {
		Logger.Info(GameEngineLog.NETWORK_USER, "NetworkUserClient: Network user instantiated " + info.networkView.owner);
	}
	[RPC]
	void NetworkUserServerReady() {
		this.isServerReady = true;
	}

	void OnDisable() {
		Logger.Info(GameEngineLog.NETWORK_USER, "NetworkUserClient: Network user disabled");
		NetworkUserSingleton.ResetSingleton();
	}

	DateTime? NextFPSUpdate;

	/// <summary>
	/// Once isReady is true this block is skipped, so the ready RPC and the singleton registration
	/// happen once per component lifetime.
	/// </summary>
	void Update() {
		if (!this.isReady) {	

			this.isReady = true;
			// check the predicate list to see if the client is ready
			foreach (var predicate in this.userReadyPrecicates) {
				if (!predicate()) {
					this.isReady = false;
					break;
				}
			}
			if (this.isReady) {
				this.networkView.VRPC("NetworkUserClientReady");
				NetworkUserSingleton.instance.OwnerNetworkUser = this;
			}
		}

		// The first Update only schedules a report; after that, one goes out whenever five seconds
		// have passed. Example: a smoothDeltaTime of 0.02 sends (int)(1/0.02) = 50.
		if (NextFPSUpdate == null) {
			NextFPSUpdate = DateTime.UtcNow.AddSeconds(FPSUpdatePeriod);
		} else {
			if (NextFPSUpdate != null && DateTime.UtcNow >= NextFPSUpdate) {
				this.networkView.VRPC("FPSUpdateRPC", (int) (1.0f / Time.smoothDeltaTime));
				NextFPSUpdate = DateTime.UtcNow.AddSeconds(FPSUpdatePeriod);
			}
		}
	}

	// Server calls this is it encounters an error serving the client
	[RPC]
	private void ReportError(AppErrorCode reason, string errorMsg) {
		
		Logger.ErrorFormat(GameEngineLog.NETWORK_USER, "Server reported error {0}: {1}", reason, errorMsg);
		ClientApplication.instance.ReportError(reason, errorMsg);
	}

	private Action<AuthDataSettingResult> authDataSettingCallback;
	/// <summary>
	/// Stores the callback, sends the encrypted token and starts a timer. Whichever comes first,
	/// the reply or the timeout, clears the callback and invokes it, so it runs at most once; a
	/// timeout passes SERVER_ERROR.
	/// </summary>
	public void SetAuthData(string persona, string authToken, Action<AuthDataSettingResult> callback) {
		this.authDataSettingCallback = callback;
		
		this.networkView.VRPC("SetAuthData", persona, Encryption.Encrypt(authToken));
		
		this.StartCoroutine(CoroutineUtils.Delayed(
			NetworkHelper.ActionTimeout(),
			() => {
                if (this.authDataSettingCallback != null) {
                    Logger.Warning(GameEngineLog.CLIENT, "SetAuthData: Timed out waiting for server response");
                    // The field is cleared before the call so that a reply arriving later finds no
                    // callback.
                    var pending = this.authDataSettingCallback;
                    this.authDataSettingCallback = null;
                    pending(AuthDataSettingResult.SERVER_ERROR);
                }
			}));
	}

	[RPC]
	private void AuthDataSettingReply(AuthDataSettingResult reply) {
		// A reply with no pending callback, such as one after the timeout fired, is ignored.
		if (this.authDataSettingCallback != null) {
			this.authDataSettingCallback(reply);
		}
		this.authDataSettingCallback = null;
	}
	
	private Action<EmailValidationCheck> emailValidationCallback;
	/// <summary>
	/// Uses the same reply-or-timeout pattern as SetAuthData, passing SERVER_ERROR when the timer
	/// fires first.
	/// </summary>
	public void CheckEmailValidation(Action<EmailValidationCheck> callback){
		this.emailValidationCallback = callback;
		
		this.networkView.VRPC("CheckEmailValidation");
		
		this.StartCoroutine(CoroutineUtils.Delayed(
			NetworkHelper.ActionTimeout(),
			() => {
			    if (this.emailValidationCallback != null) {
			        Logger.Warning(GameEngineLog.CLIENT, "CheckEmailValidation: Timed out waiting for server response");
			        var pending = this.emailValidationCallback;
			        this.emailValidationCallback = null;
			        pending(EmailValidationCheck.SERVER_ERROR);
			    }
			}));
	}
	
	[RPC]
	private void EmailValidationCheckReply(EmailValidationCheck checkStatus) {
		if (this.emailValidationCallback != null) {
			this.emailValidationCallback(checkStatus);
		}
		this.emailValidationCallback = null;
	}
}
