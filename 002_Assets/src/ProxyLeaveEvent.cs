using UnityEngine;

/// <summary>A player's network object left.</summary>
public class ProxyLeaveEvent : Cueb
{
    public GameObject proxyObject;
}
