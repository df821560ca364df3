/*
 * Serializable spawn and despawn delays along with a list of mesh names.
 */
using UnityEngine;

[System.Serializable]
public class WeaponVisibilityInfo
{
	public float	m_SpawnDelay;
	public float	m_DespawnDelay;
	public string[]	m_Meshes;
}
