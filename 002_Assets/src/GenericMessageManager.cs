/*
 * Queues on-screen messages in static state so that one shows at a time. CreateMessage spawns a
 * disabled GenericMessage prefab and appends it to the queue, and NextMessage enables the oldest
 * one and takes it off the queue. When a shown message's time runs out, it calls MessageExpired,
 * which moves on to the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class GenericMessageManager : RegistrySingleton<GenericMessageManager> {

	static List<GenericMessage>messages = new List<GenericMessage>();
	static GenericMessage currentMessage = null;

	public static void CreateMessage(string text, float duration = 3) {
		GameObject obj = Instantiate(Resources.Load("GenericMessage")) as GameObject;
		GenericMessage genMsg = obj.GetComponent<GenericMessage>();
		genMsg.SetMessage(text, duration);
		messages.Add(genMsg);
		genMsg.enabled = false;

		if(currentMessage == null) { NextMessage(); }
	}

	public static void MessageExpired() {
		currentMessage = null;

		if(messages.Count > 0) { NextMessage(); }
		else { currentMessage = null; }
	}

	public static void NextMessage() {
		if(currentMessage) { Debug.LogError("Already showing a message"); return; }

		currentMessage = messages[0];
		currentMessage.enabled = true;

		messages.Remove(currentMessage);
	}
}
