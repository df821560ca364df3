/*
 * Holds the account and character data for another user's proxy object. The data is filled in when
 * the server calls SyncAccount or SyncCharacter with serialized bytes. Other proxy components,
 * such as the permission and grouping proxies, read Character from here in their own Start.
 * GetProxyLevel reads the commander level out of the character's progression info.
 */
using System;
using PropertySystem;
using UnityEngine;
using WelreLia;

[Serializable]
internal class NetworkUserProxyState : uLink.MonoBehaviour
{
    [SerializeField]
    private AccountData account = new AccountData();
    [SerializeField]
    private CharacterData character = new CharacterData();

    public AccountData Account
    {
        get
        {
            return this.account;
        }
    }

    public CharacterData Character
    {
        get
        {
            return this.character;
        }
    }

    [UnityEngine.RPC]
    public void SyncAccount(byte[] serializedData)
    {
        // The account field is never reassigned, so the object handed out by Account before a sync
        // is the same object this call deserializes into.
        uLink.BitStream stream = new uLink.BitStream(serializedData, false);
        PropertySerializer.Deserialize(stream, this.Account);
    }

    [UnityEngine.RPC]
    public void SyncCharacter(byte[] serializedData)
    {
        // As with SyncAccount, data is written into the existing CharacterData object and not into
        // a new one.
        uLink.BitStream stream = new uLink.BitStream(serializedData, false);
        PropertySerializer.Deserialize(stream, this.Character);
    }

    /// <summary>
    /// Gets the user's Character's level.
    /// </summary>
    public int GetProxyLevel()
    {
        // A missing link at either level of the progression info logs an error and returns level 0
        // instead of throwing.
        if (this.Character.CharacterProgressionInfo == null)
        {
            Logging.Logger.Error(ELogProgressionSystem.ProgressionViewer, "The character progression info in the character data is invalid.");
            return 0;
        }

        if (this.Character.CharacterProgressionInfo.CommanderProgressionInfo == null)
        {
            Logging.Logger.Error(ELogProgressionSystem.ProgressionViewer, "The commander progression info in the character data is invalid.");
            return 0;
        }

        return this.Character.CharacterProgressionInfo.CommanderProgressionInfo.CurrentLevel;
    }
}
