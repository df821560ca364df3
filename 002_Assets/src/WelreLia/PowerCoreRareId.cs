/*
 * Single-member enum whose only value, None, has an explicit fixed integer.
 */
using UnityEngine;

namespace WelreLia
{
	public enum PowerCoreRareId : int
	{
		None = 812384257
	}
}
