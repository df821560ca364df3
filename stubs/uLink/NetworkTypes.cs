// Stand-in for the uLink networking library: the small value types of the network API
// (NetworkPlayer, NetworkViewID, NetworkMessageInfo, RPCMode, the connection enums, the
// statistics a connection reports) and NetworkUtility.
using System;

namespace uLink
{
    /// <summary>A peer of the connection: the server is 0, a client gets its number from the server.</summary>
    public struct NetworkPlayer : IEquatable<NetworkPlayer>
    {
        public static readonly NetworkPlayer server = new NetworkPlayer(0);
        public static readonly NetworkPlayer unassigned = new NetworkPlayer(-1);

        public readonly int id;

        public NetworkPlayer(int id) { this.id = id; }

        public bool isServer { get { return id == 0; } }

        /// <summary>True for this peer and for the server while this peer is connected to it.</summary>
        public bool isConnected
        {
            get { return Network.status == NetworkStatus.Connected && (id == 0 || id == Network.player.id); }
        }

        /// <summary>The server's address for the server while this peer connects or is connected to it (else null).</summary>
        public System.Net.IPEndPoint endpoint
        {
            get { return id == 0 ? Network.serverEndPoint : null; }
        }

        private static readonly System.Collections.Generic.Dictionary<int, object> s_localData = new System.Collections.Generic.Dictionary<int, object>();

        /// <summary>Any object this peer keeps for the player; it stays local and is never sent.</summary>
        public object localData
        {
            get { object data; return s_localData.TryGetValue(id, out data) ? data : null; }
            set { s_localData[id] = value; }
        }

        /// <summary>Round trip time in milliseconds; the stand-in does not measure it.</summary>
        public int averagePing { get { return 0; } }

        /// <summary>Only the server keeps connection statistics; the stand-in keeps none.</summary>
        public NetworkStatistics statistics { get { return null; } }

        public bool Equals(NetworkPlayer other) { return id == other.id; }
        public override bool Equals(object obj) { return obj is NetworkPlayer && Equals((NetworkPlayer)obj); }
        public override int GetHashCode() { return id; }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.id == b.id; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.id != b.id; }

        public override string ToString()
        {
            return id == 0 ? "Server" : id < 0 ? "Unassigned" : "Player(" + id + ")";
        }
    }

    public class NetworkStatistics
    {
        public double bytesSentPerSecond;
        public double bytesReceivedPerSecond;
        public long messagesResent;
        public long messagesUnsent;
        public long messagesStored;
        public long messagesWithheld;
        public long messageDuplicatesRejected;
        public long messageSequencesRejected;
    }

    /// <summary>The number that names a NetworkView on every peer, and the peer that owns it.</summary>
    public struct NetworkViewID : IEquatable<NetworkViewID>
    {
        public static readonly NetworkViewID unassigned = new NetworkViewID(0);

        public readonly int id;
        public readonly NetworkPlayer owner;

        public NetworkViewID(int id) : this(id, NetworkPlayer.server) { }

        public NetworkViewID(int id, NetworkPlayer owner)
        {
            this.id = id;
            this.owner = owner;
        }

        public bool Equals(NetworkViewID other) { return id == other.id; }
        public override bool Equals(object obj) { return obj is NetworkViewID && Equals((NetworkViewID)obj); }
        public override int GetHashCode() { return id; }
        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }

        public override string ToString()
        {
            return id == 0 ? "ViewID Unassigned" : "ViewID " + id + " (" + owner + ")";
        }
    }

    /// <summary>What an RPC or a network instantiation handler is told about the message.</summary>
    public class NetworkMessageInfo
    {
        public NetworkMessageInfo(NetworkPlayer sender, double timestamp, NetworkView networkView)
        {
            this.sender = sender;
            this.timestamp = timestamp;
            this.networkView = networkView;
        }

        internal NetworkPlayer sender { get; private set; }

        /// <summary>Network.time when the message was sent.</summary>
        public double timestamp { get; private set; }

        public NetworkView networkView { get; private set; }
    }

    public enum RPCMode
    {
        Server,
        Owner,
    }

    public enum NetworkConnectionError
    {
        NoError,
        ConnectionFailed,
        AlreadyConnectedToServer,
    }

    public enum NetworkDisconnection
    {
        Disconnected,
        LostConnection,
    }

    public enum NetworkStatus
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
    }

    public enum NetworkTimeMeasurementFunction
    {
        Stopwatch,
    }

    public enum NetworkGroup
    {
        unassigned = 0,
    }

    public static class NetworkUtility
    {
        public static string GetErrorString(NetworkConnectionError error)
        {
            switch (error)
            {
                case NetworkConnectionError.NoError: return "No error";
                case NetworkConnectionError.ConnectionFailed: return "Could not connect to the server";
                case NetworkConnectionError.AlreadyConnectedToServer: return "Already connected to a server";
            }
            return error.ToString();
        }
    }

    public enum NetworkLogFlags
    {
        Rpc,
    }

    public enum NetworkLogLevel
    {
        Off,
        Error,
        Debug,
    }

    /// <summary>The library's own log levels; the stand-in keeps the level and logs RPCs at Debug.</summary>
    public static class NetworkLog
    {
        private static NetworkLogLevel rpcLevel = NetworkLogLevel.Error;

        public static void SetLevel(NetworkLogFlags flags, NetworkLogLevel level)
        {
            if (flags == NetworkLogFlags.Rpc) { rpcLevel = level; }
        }

        internal static void Rpc(string message)
        {
            if (rpcLevel >= NetworkLogLevel.Debug) { UnityEngine.Debug.Log("uLink: " + message); }
        }
    }
}
