/*
 * Stores pairs of weapon prefabs with their level-of-detail transition heights, collected in a
 * ScriptableObject asset.
 */
using UnityEngine;

[System.Serializable]
public class WeaponPrefabs
{
	public float[] m_Weapon1LodTransitionHeights = new float[] { 0.3f, 0.05f, 0.0f };
	public float[] m_Weapon2LodTransitionHeights = new float[] { 0.3f, 0.05f, 0.0f };

	public GameObject m_Weapon1;
	public GameObject m_Weapon2;

	public GameObject this[int index]
	{
		// Only index 0 selects m_Weapon1. Any other index, negatives included, reads or writes
		// m_Weapon2.
		get { return index == 0 ? m_Weapon1 : m_Weapon2; }
		set
		{
			if (index == 0)
				m_Weapon1 = value;
			else
				m_Weapon2 = value;
		}
	}
}

[System.Serializable]
public class WeaponPrefabData : ScriptableObject
{
	public WeaponPrefabs[] m_WeaponPrefabs = new WeaponPrefabs[4]; // link each tagset
}
