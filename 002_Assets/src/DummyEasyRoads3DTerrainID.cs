/*
 * Menu-hidden component whose only state is one hidden serialized string.
 */
using UnityEngine;

[AddComponentMenu("")]
internal class DummyEasyRoads3DTerrainID : MonoBehaviour {
    [SerializeField, HideInInspector] string terrainid;
}
