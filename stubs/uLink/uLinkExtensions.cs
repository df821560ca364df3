// Stand-in for the uLink networking library: its extension methods on the engine's GameObject and
// Component (in the global namespace, as the files call them without a using): the uLink
// components on the same GameObject.
public static class uLinkExtensions
{
    public static uLink.NetworkView uLinkNetworkView(this UnityEngine.GameObject gameObject)
    {
        return uLink.NetworkView.Get(gameObject);
    }

    public static uLink.NetworkView uLinkNetworkView(this UnityEngine.Component component)
    {
        return uLink.NetworkView.Get(component);
    }

    public static uLink.NetworkP2P uLinkNetworkP2P(this UnityEngine.GameObject gameObject)
    {
        return gameObject == null ? null : gameObject.GetComponent<uLink.NetworkP2P>();
    }

    public static uLink.NetworkP2P uLinkNetworkP2P(this UnityEngine.Component component)
    {
        return component == null ? null : component.GetComponent<uLink.NetworkP2P>();
    }
}
