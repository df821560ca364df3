using UnityEngine;

/// <summary>
/// This component relates to a spawn Location on the map that players can spawn at
/// </summary>
public class SpawnLocationComponent : MonoBehaviour 
{

}
