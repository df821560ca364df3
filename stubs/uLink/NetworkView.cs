// Stand-in for the uLink networking library: NetworkView (the component that names an object on
// the network and sends its RPCs), the uLink.MonoBehaviour base with its networkView, and the
// library's plain components (NetworkP2P, EnterLicenseKey, ServerAuthentication, InternalHelper,
// RegisterPrefabs), which do nothing here: no licence key is made or accepted.
using System.Collections.Generic;

namespace uLink
{
    public class NetworkView : UnityEngine.MonoBehaviour
    {
        /// <summary>The view id given in the scene (0: none); the view answers to it until another is set.</summary>
        public int _manualViewID;

        private NetworkViewID assignedViewID;
        private bool hasAssignedViewID;
        private BitStream _initialData = new BitStream(new byte[0], false);

        public NetworkViewID viewID
        {
            get
            {
                if (!hasAssignedViewID && _manualViewID != 0) { return new NetworkViewID(_manualViewID); }
                return assignedViewID;
            }
            set
            {
                Network.Unregister(this);
                assignedViewID = value;
                hasAssignedViewID = true;
                Network.Register(this);
            }
        }

        public NetworkPlayer owner { get { return viewID.owner; } }

        public bool isMine { get { return owner == Network.player; } }

        public bool isOwner { get { return isMine; } }

        /// <summary>The data given to Network.Instantiate, to read in uLink_OnNetworkInstantiate.</summary>
        public BitStream initialData
        {
            get { return _initialData; }
            set { _initialData = value ?? new BitStream(new byte[0], false); }
        }

        private void Awake()
        {
            Network.Register(this);
        }

        private void OnDestroy()
        {
            Network.Unregister(this);
        }

        public static NetworkView Get(UnityEngine.Component component)
        {
            return component == null ? null : component.GetComponent<NetworkView>();
        }

        public static NetworkView Get(UnityEngine.GameObject gameObject)
        {
            return gameObject == null ? null : gameObject.GetComponent<NetworkView>();
        }

        /// <summary>The live view with this id, or null.</summary>
        public static NetworkView Find(NetworkViewID viewID)
        {
            return Network.FindView(viewID.id);
        }

        public void RPC(string rpcName, RPCMode mode, params object[] args)
        {
            if (mode == RPCMode.Owner && isMine)
            {
                Network.Invoke(this, rpcName, args, Network.player);
                return;
            }
            Network.Send(this, rpcName, mode.ToString(), args);
        }

        public void RPC(string rpcName, NetworkPlayer target, params object[] args)
        {
            if (target == Network.player)
            {
                Network.Invoke(this, rpcName, args, Network.player);
                return;
            }
            Network.Send(this, rpcName, target.ToString(), args);
        }

        /// <summary>The same as RPC(rpcName, mode, args); the component names the sender's script.</summary>
        public void RPC(UnityEngine.Component sender, string rpcName, RPCMode mode, params object[] args)
        {
            RPC(rpcName, mode, args);
        }

        public void RPC<T>(string rpcName, RPCMode mode, T arg)
        {
            RPC(rpcName, mode, new object[] { arg });
        }

        public void RPC<T>(string rpcName, NetworkPlayer target, T arg)
        {
            RPC(rpcName, target, new object[] { arg });
        }

        /// <summary>The stand-in's connection is reliable, so this is RPC by another name.</summary>
        public void UnreliableRPC(string rpcName, NetworkPlayer target, params object[] args)
        {
            RPC(rpcName, target, args);
        }

        public void UnreliableRPC<T>(string rpcName, NetworkPlayer target, T arg)
        {
            RPC(rpcName, target, new object[] { arg });
        }

        /// <summary>Buffered RPCs are kept by the server; the server stand-in keeps none, so there is nothing to remove.</summary>
        public void RemoveRPCs()
        {
        }
    }

    /// <summary>A MonoBehaviour whose networkView is the uLink view on its GameObject.</summary>
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public new NetworkView networkView
        {
            get { return NetworkView.Get(this); }
        }
    }

    public class NetworkP2P : UnityEngine.MonoBehaviour
    {
    }

    public class EnterLicenseKey : UnityEngine.MonoBehaviour
    {
    }

    public class ServerAuthentication : UnityEngine.MonoBehaviour
    {
    }

    public class InternalHelper : UnityEngine.MonoBehaviour
    {
    }

    public class RegisterPrefabs : UnityEngine.MonoBehaviour
    {
    }

    /// <summary>An RPC the server had stored for this client, handed over before it runs.</summary>
    public class NetworkBufferedRPC
    {
        private readonly System.Action execute;
        private bool executed;

        internal NetworkBufferedRPC(System.Action execute)
        {
            this.execute = execute;
        }

        internal bool executeOnConnected = true;

        public void DontExecuteOnConnected()
        {
            executeOnConnected = false;
        }

        public void ExecuteNow()
        {
            if (executed) { return; }
            executed = true;
            execute();
        }
    }
}
