// Stand-in for the uLink networking library: network instantiation's hooks. NetworkInstantiator
// lets the game make and take back the objects of a prefab name itself (its object pools);
// NetworkInstantiateArgs carries what a new object's views are set up with; and
// NetworkInstantiatorUtility does the usual steps for a creator.
using System.Collections.Generic;

namespace uLink
{
    public struct NetworkInstantiateArgs
    {
        internal readonly UnityEngine.Vector3 position;
        internal readonly UnityEngine.Quaternion rotation;
        internal readonly NetworkPlayer owner;
        private readonly object[] initialData;

        internal NetworkInstantiateArgs(UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, NetworkPlayer owner, object[] initialData)
        {
            this.position = position;
            this.rotation = rotation;
            this.owner = owner;
            this.initialData = initialData ?? new object[0];
        }

        /// <summary>Gives the view a new id owned by the args' owner and the initial data to read.</summary>
        public void SetupNetworkView(NetworkView view)
        {
            view.viewID = new NetworkViewID(Network.AllocateViewID(), owner);
            BitStream data = new BitStream(false);
            foreach (object value in initialData)
            {
                data.WriteObject(value.GetType(), value);
            }
            view.initialData = new BitStream(data.GetDataByteArray(), false);
        }
    }

    public static class NetworkInstantiator
    {
        public delegate NetworkView Creator(string prefabName, NetworkInstantiateArgs args, NetworkMessageInfo info);

        public delegate void Destroyer(NetworkView instance);

        private static readonly Dictionary<string, KeyValuePair<Creator, Destroyer>> hooks = new Dictionary<string, KeyValuePair<Creator, Destroyer>>();
        private static readonly Dictionary<NetworkView, string> made = new Dictionary<NetworkView, string>();

        public static void Add(string prefabName, Creator creator, Destroyer destroyer)
        {
            hooks[prefabName] = new KeyValuePair<Creator, Destroyer>(creator, destroyer);
        }

        public static void Remove(string prefabName)
        {
            hooks.Remove(prefabName);
        }

        internal static Creator FindCreator(string prefabName)
        {
            KeyValuePair<Creator, Destroyer> hook;
            return hooks.TryGetValue(prefabName, out hook) ? hook.Key : null;
        }

        internal static void Remember(NetworkView view, string prefabName)
        {
            made[view] = prefabName;
        }

        /// <summary>The destroyer for an object a creator made (it is then forgotten), or null.</summary>
        internal static Destroyer TakeDestroyer(NetworkView view)
        {
            string prefabName;
            if (!made.TryGetValue(view, out prefabName)) { return null; }
            made.Remove(view);
            KeyValuePair<Creator, Destroyer> hook;
            return hooks.TryGetValue(prefabName, out hook) ? hook.Value : null;
        }
    }

    public static class NetworkInstantiatorUtility
    {
        public static List<T> GetComponentsInChildren<T>(UnityEngine.Transform root) where T : UnityEngine.Component
        {
            return new List<T>(root.GetComponentsInChildren<T>(true));
        }

        /// <summary>A copy of the view's object at the args' place, its view set up from the args.</summary>
        public static NetworkView Instantiate(NetworkView prefabView, NetworkInstantiateArgs args)
        {
            NetworkView view = (NetworkView)UnityEngine.Object.Instantiate(prefabView, args.position, args.rotation);
            args.SetupNetworkView(view);
            return view;
        }

        /// <summary>Sends uLink_OnNetworkInstantiate to the scripts of the view's object.</summary>
        public static void BroadcastOnNetworkInstantiate(NetworkView view, NetworkMessageInfo info)
        {
            NetworkMessageInfo withView = new NetworkMessageInfo(info.sender, info.timestamp, view);
            foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
            {
                Network.SendTo(behaviour, "uLink_OnNetworkInstantiate", withView);
            }
        }
    }
}
