using UnityEngine;

/// <summary>Passed to a health component's death listeners: what died, and what killed it.</summary>
public class DeathInfo
{
    public readonly GameObject victim;
    public readonly GameObject dealer;

    public DeathInfo(GameObject victim, GameObject dealer)
    {
        this.victim = victim;
        this.dealer = dealer;
    }
}
