/*
 * Names NPC ability effects as constants with explicit values, so each member keeps its value
 * wherever it sits in the list. Values mostly rise by one but not always, and none is zero, so
 * default(NPCAbility_Effects) matches no member.
 */
namespace WelreLia
{
	public enum NPCAbility_Effects
	{
		NT003_EQ_boss1_special_aoe_trigger = 813694977,
		NT003_EQ_boss1_special_effect = 813694978,
		NT003_EQ_boss1_basic_melee = 813694979,
		NT003_basic_melee = 813694980,
		NT001_basic_melee = 813694981,
		NT002_basic_melee = 813694982,
		NT002_basic_ranged = 813694983,
		NT003_EQ_miniboss1_special_melee = 813694984,
		NT003_EQ_miniboss2_special_melee = 813694985,
		/// <summary>
		/// The values jump from 813694985 to 813694988, so no member takes 813694986 or 813694987.
		/// </summary>
		NT001_EQ_boss2_special_melee = 813694988,
		NT002_EQ_boss3_special_trigger = 813694989,
		NT002_EQ_boss3_special_effect = 813694990,
		NT003_EQ_miniboss2_special_trigger = 813694991,
		NT002_King_special_summon_effects = 813694992,
		NT001_EQ_grunt1_basic_melee = 813694993,
		NT001_EQ_grunt2_basic_melee = 813694994,
		NT001_EQ_grunt3_basic_melee = 813694995,
		NT002_EQ_screamer1_basic_melee = 813694996,
		NT002_EQ_screamer1_basic_ranged = 813694997,
		NT003_EQ_miniboss1_basic_melee = 813694998,
		NT003_EQ_miniboss2_basic_melee = 813694999,
		NT002_EQ_boss3_basic_melee = 813695000,
		NT001_EQ_boss2_basic_melee = 813695001,
		NT003_EQ_Hulk_basic_melee = 813695002,
		NT003_EQ_Hulk1_special_melee = 813695003,
		NT003_EQ_boss1_special_effect2 = 813695004,
		NT002_King_basic_melee = 813695005,
		Generic_basic_melee = 813695006,
		/// <summary>
		/// No member takes 813695007, the value between Generic_basic_melee and this one.
		/// </summary>
		Generic_basic_stomp = 813695008,
		NT003_Hulk1_special_locktrap = 813695009,
		NT003_Hulk1_special_locktrap_immobilise = 813695010
	}
}
