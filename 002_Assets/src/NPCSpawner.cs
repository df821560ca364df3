using UnityEngine;

/// <summary>Spawns NPCs for the tutorial triggers.</summary>
public class NPCSpawner : MonoBehaviour
{
}
