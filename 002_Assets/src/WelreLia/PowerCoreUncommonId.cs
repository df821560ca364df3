/*
 * Single-member enum whose only value, None, has an explicit fixed integer.
 */
using UnityEngine;

namespace WelreLia
{
	public enum PowerCoreUncommonId : int
	{
		None = 812253185
	}
}
