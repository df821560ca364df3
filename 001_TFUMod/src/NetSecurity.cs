using System;
using System.Collections;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// The encrypted game connection (NetworkEncryption = true). The content server makes the RSA
    /// key pair in its own folder and keeps the private half there; at login the client fetches
    /// the public half and hands it to uLink, which encrypts the game server handshake with it.
    /// Until a key has come, the one built in (Hooks.MockLobbyAwake) is used. Nothing is fetched
    /// when the setting is off.
    /// </summary>
    public static class NetSecurity
    {
        public const string KeyPath = "/tfu/network_key.xml";

        public static bool On { get { return Config.GetBool("NetworkEncryption", false); } }

        public static IEnumerator FetchKey()
        {
            if (!On)
            {
                yield break;
            }
            string xml = null;
            IEnumerator req = AccountClient.GetText(KeyPath, 10f, delegate(string t) { xml = t; });
            while (req.MoveNext())
            {
                yield return req.Current;
            }
            // Only an RSA public key is taken: "<RSAKeyValue><Modulus>..</Modulus><Exponent>..</Exponent></RSAKeyValue>".
            if (xml == null || xml.IndexOf("<Modulus>", StringComparison.Ordinal) < 0 || xml.IndexOf("<Exponent>", StringComparison.Ordinal) < 0)
            {
                Log.Info("Network encryption: no key from the content server (" + KeyPath + ") - using the built-in one");
                yield break;
            }
            uLink.Network.publicKey = new uLink.PublicKey(xml.Trim());
            Log.Info("Network encryption: the game server's public key came from the content server");
        }
    }
}
