/*
 * Two music set choices, Default and Alternate1, with consecutive explicit integers.
 */
using UnityEngine;

namespace WelreLia
{
	public enum RandomMusicSet : int
	{
		Default = 824836097,
		Alternate1 = 824836098
	}
}
