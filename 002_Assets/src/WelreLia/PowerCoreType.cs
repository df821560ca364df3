/*
 * Five tiers, None then Common to Legendary, numbered consecutively by one.
 */
using UnityEngine;

namespace WelreLia
{
	public enum PowerCoreType : int
	{
		None = 811335681,
		Common = 811335682,
		Uncommon = 811335683,
		Rare = 811335684,
		Legendary = 811335685
	}
}
