/*
 * Holds the account and character data the server pushes by RPC, deserialised into the existing
 * objects. NetworkUserClient treats this user as ready only after the first character sync.
 */
using System;
using PropertySystem;
using uLink;
using UnityEngine;

[Serializable]
public class NetworkUserClientState : uLink.MonoBehaviour {
	[SerializeField]
	private AccountData account = new AccountData();
	[SerializeField]
	private CharacterData character = new CharacterData();

	public AccountData Account { get { return account; } }
	public CharacterData Character { get { return character; } }

	private bool initialized;

	void Start() {
		this.GetComponent<NetworkUserClient>().userReadyPrecicates.Add(() => this.initialized);
	}

	[RPC]
	public void SyncAccount(byte[] accountBytes) {
		// When the hook returns true it has handled the bytes itself, and the default
		// deserialisation is skipped.
		if (TFUMod.Hooks.SyncAccount(this, accountBytes)) {
			return;
		}
		
		var stream = new uLink.BitStream(accountBytes, false);
		PropertySerializer.Deserialize(stream, this.account);
	}

	[RPC]
	public void SyncCharacter(byte[] CharacterBytes) {
		var stream = new uLink.BitStream(CharacterBytes, false);
		PropertySerializer.Deserialize(stream, this.character);
		// This flag is what the readiness predicate added in Start reads.
		this.initialized = true;
	}
}
