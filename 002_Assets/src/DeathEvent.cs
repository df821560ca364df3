using UnityEngine;

/// <summary>Raised when a unit dies.</summary>
public class DeathEvent : Cueb
{
    public GameObject victim;
    public GameObject dealer;
}
