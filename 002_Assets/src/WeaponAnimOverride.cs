/*
 * Serializable choice of override animation for a weapon while idle, running forwards and running
 * backwards; each choice defaults to None.
 */
using UnityEngine;

[System.Serializable]
public class WeaponAnimOverride
{
	[System.Serializable]
	public enum AnimList
	{
		/// <summary>
		/// None is the first value, so it is also the enum's default.
		/// </summary>
		None,
		Idle_Override1,
		Idle_Override2,
		Idle_Override3,
		RunForwards_Override1,
		RunForwards_Override2,
		RunForwards_Override3,
		RunBackwards_Override1,
		RunBackwards_Override2,
		RunBackwards_Override3
	}

	public AnimList m_Idle = AnimList.None;
	public AnimList m_RunForwards = AnimList.None;
	public AnimList m_RunBackwards = AnimList.None;
}
