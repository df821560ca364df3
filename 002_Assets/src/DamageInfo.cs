using UnityEngine;

/// <summary>What died, and what killed it.</summary>
public class DamageInfo
{
    public GameObject victim;
    public GameObject dealer;
}
