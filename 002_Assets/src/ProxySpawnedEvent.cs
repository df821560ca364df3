using UnityEngine;

/// <summary>A player's bot spawned.</summary>
public class ProxySpawnedEvent : Cueb
{
    public GameObject proxyObject;
}
