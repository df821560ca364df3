/*
 * Holds a list of modules, each pairing a module id with enemy and own team sizes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BalanceSetting : ScriptableObject
{
	public List<BalanceModule> modules;
}

[System.Serializable]
public class BalanceModule
{
	[talneria.ItemUID]
	public int m_ModuleGuid;
	public int m_EnemyTeamSize;
	public int m_YourTeamSize;
}
