/*
 * Collects client event flags as bits of one int and reports them to the server in one RPC
 * carrying the whole pending mask. PushFlag merges a flag and tries to send at once, and the
 * coroutine started in Start retries every 20 seconds so flags held back while unconnected still
 * go out.
 */
using System.Collections;
using UnityEngine;
using uLink;


public class ClientEventRecorder : RegistrySingleton<ClientEventRecorder>
{
	private int pendingFlags;
	private int sentFlags;
	private bool started;

	private readonly int expectedViewId = 994;

	private void Awake()
	{
		InstantiateSingleton();
	}

	private void Start()
	{
		StartCoroutine(SendRemainderFlags());
		started = true;
	}

	public void PushFlag(ClientEventFlag flag)
	{
		if (flag == ClientEventFlag.ClientState_LOADING_GAME_MODE)
		{
			sentFlags = 0;
		}
		int flagAsInt = (int)flag;
		//don't push flags that we have already sent, no need to spam the server
		if((flagAsInt & sentFlags) == flagAsInt)
		{
			return;
		}
		pendingFlags = pendingFlags | flagAsInt;
		TrySendMessage();
	}

	private IEnumerator SendRemainderFlags()
	{
		WaitForSeconds waitTime = new WaitForSeconds(20);
		while (true)
		{
			yield return waitTime;
			TrySendMessage();
		}
	}

	private void TrySendMessage()
	{
		if (started &&
			ClientEventRecorder.isInstantiated &&
			pendingFlags != 0 &&
			networkView != null &&
			networkView.owner.isConnected &&
			networkView._manualViewID == expectedViewId)
		{
			networkView.RPC<int>("RPCRecordClientEvent", uLink.NetworkPlayer.server, pendingFlags);
			// Remember what went out so PushFlag drops repeats until the game-mode loading flag
			// clears this mask.
			sentFlags |= pendingFlags;
			pendingFlags = 0;
		}
	}
}
