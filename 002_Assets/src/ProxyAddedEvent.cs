using UnityEngine;

/// <summary>A player's network object was added.</summary>
public class ProxyAddedEvent : Cueb
{
    public GameObject proxyObject;
}
