/*
 * Serializable asset that holds an array of shield data entries.
 */
using UnityEngine;

[System.Serializable]
public class ShieldDataList : ScriptableObject
{
	public ShieldData[] m_Shields;
}
