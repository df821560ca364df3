/*
 * Single-member enum whose only value, None, has an explicit fixed integer.
 */
using UnityEngine;

namespace WelreLia
{
	public enum PowerCoreLegendaryId : int
	{
		None = 812515329
	}
}
