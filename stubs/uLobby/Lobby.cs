// Stand-in for the uLobby library (the lobby client that goes with uLink). There is no lobby
// server to talk to here, so a connection attempt is refused: the listeners get
// uLobby_OnFailedToConnect in the next frame and the status stays Disconnected; RPCs to the lobby
// go nowhere while not connected. The client's default lobby is the game's MockLobbyService,
// which needs none of this.
using System.Collections.Generic;

namespace uLobby
{
    public enum LobbyConnectionStatus
    {
        Disconnected,
        Connecting,
        Connected,
    }

    public enum LobbyConnectionError
    {
        ConnectionFailed,
    }

    public enum LobbyPeer
    {
        lobby,
    }

    public class LobbyConfig
    {
        /// <summary>Seconds without an answer before a lobby request counts as lost.</summary>
        public float timeoutDelay = 10f;
    }

    /// <summary>An RSA public key as its XML text; kept as given, no key is made here.</summary>
    public class PublicKey
    {
        public PublicKey(string xml)
        {
            this.xml = xml;
        }

        public string xml { get; private set; }
    }

    public static class Lobby
    {
        private static readonly List<object> listeners = new List<object>();
        private static readonly LobbyConfig _config = new LobbyConfig();

        public static PublicKey publicKey { get; set; }

        public static LobbyConfig config { get { return _config; } }

        public static LobbyConnectionStatus connectionStatus { get; private set; }

        /// <summary>The object's uLobby_On... methods are called on lobby events.</summary>
        public static void AddListener(object listener)
        {
            if (!listeners.Contains(listener)) { listeners.Add(listener); }
        }

        public static void RemoveListener(object listener)
        {
            listeners.Remove(listener);
        }

        public static void ConnectAsClient(string host, int port)
        {
            connectionStatus = LobbyConnectionStatus.Connecting;
            uLink.Network.Post(delegate
            {
                connectionStatus = LobbyConnectionStatus.Disconnected;
                UnityEngine.Debug.LogWarning("uLobby: no lobby server at " + host + ":" + port);
                foreach (object listener in listeners.ToArray())
                {
                    Tell(listener, "uLobby_OnFailedToConnect", LobbyConnectionError.ConnectionFailed);
                }
            });
        }

        public static void Disconnect(int timeout)
        {
            connectionStatus = LobbyConnectionStatus.Disconnected;
        }

        public static void RPC(string rpcName, LobbyPeer target, params object[] args)
        {
        }

        private static void Tell(object listener, string message, object argument)
        {
            System.Reflection.MethodInfo method = listener.GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (method == null) { return; }
            try
            {
                method.Invoke(listener, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                UnityEngine.Debug.LogException(e.InnerException);
            }
        }
    }
}
