/*
 * Holds the local player's display name, which server RPCs replace and then announce through the
 * OnDisplayName message. SetDisplayName asks the server for a new name and keeps one callback. The
 * callback runs once, either on the server's reply or with SERVER_ERROR when the action timeout
 * passes first.
 */
using Logging;
using System;
using UnityEngine;

public class DisplayNameProviderClient : uLink.MonoBehaviour
{
	private Action<DisplayNameSettingResult, string[]> displayNameSettingCallback;
	private int displayNameRequestId;
	public PlayerDisplayName displayName { get; private set; }
	public void Awake()
	{
		displayName = new PlayerDisplayName("Placeholder");
	}
	[RPC]
	private void ReceiveDisplayName(string newDisplayName)
	{
		displayName.DisplayNamePlain = newDisplayName;
		// BroadcastMessage reaches this object and its children with this component as the
		// argument, and DontRequireReceiver lets the call succeed when nothing handles it.
		BroadcastMessage("OnDisplayName", this, SendMessageOptions.DontRequireReceiver);
	}
	public void SetDisplayName(string newName, Action<DisplayNameSettingResult, string[]> callback)
	{
		displayNameSettingCallback = callback;
		// Each call gets a new id, and the timeout delegate keeps its own copy, so the timer of an
		// earlier request does nothing after a newer request has been made.
		int requestId = ++displayNameRequestId;
		base.networkView.RPC("SetDisplayName", uLink.RPCMode.Server, newName);
		base.StartCoroutine(BetterCoroutines.Delayed(NetworkHelper.ActionTimeout(), delegate
		{
			if (displayNameSettingCallback != null && requestId == displayNameRequestId)
			{
				Logging.Logger.Warning(GameEngineLog.CLIENT, "SetDisplayName: Timed out waiting for server response");
				// The field is cleared before the callback runs, so a reply that arrives late
				// cannot call it a second time.
				Action<DisplayNameSettingResult, string[]> pending = displayNameSettingCallback;
				displayNameSettingCallback = null;
				pending(DisplayNameSettingResult.SERVER_ERROR, null);
			}
		}));
	}
	[RPC]
	private void DisplayNameSettingReply(DisplayNameSettingResult result, string[] values)
	{
		if (displayNameSettingCallback != null)
		{
			displayNameSettingCallback(result, values);
		}
		displayNameSettingCallback = null;
	}
}
