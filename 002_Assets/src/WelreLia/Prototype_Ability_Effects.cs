/*
 * Eleven prototype ability effect names, each with an explicit int rising by one from 822345729.
 */
using UnityEngine;

namespace WelreLia
{
	public enum Prototype_Ability_Effects : int
	{
		/// <summary>
		/// Values follow declaration order rather than prefix, so A044, A006 and A004 entries
		/// interleave in numeric order.
		/// </summary>
		A044_W2_Sniper_Electronova_Special = 822345729,
		A006_W2_Beam_Motionspore_Special = 822345730,
		A006_W2_Beam_Motionspore_Primary = 822345731,
		A044_W2_Sniper_Electronova_Primary = 822345732,
		A006_W2_Beam_Motionspore_Dmg = 822345733,
		A004_W1_Bulletburn_Electrical_Primary = 822345734,
		A004_W1_Bulletburn_Electrical_Special = 822345735,
		A044_E3_ICRDrain = 822345736,
		A004_W2_Bladefall_Electrical_Primary = 822345737,
		A004_W2_Bladefall_Electrical_Special = 822345738,
		A034_W1_BlasterRifle_Misschance = 822345739
	}
}
