/*
 * Serializable set of five saw weapon animation clips, each tagged as asset group 0.
 */
using UnityEngine;

[System.Serializable]
public class SawWeaponAnimInfo
{
	[AssetGroup(0)]
	public AnimationData m_Start;
	[AssetGroup(0)]
	public AnimationData m_Grind;
	[AssetGroup(0)]
	public AnimationData m_Loop;
	[AssetGroup(0)]
	public AnimationData m_GrindLoopEnd;
	[AssetGroup(0)]
	public AnimationData m_EarlyOut;
}
