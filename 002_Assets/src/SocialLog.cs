/*
 * Social log category flags; the only member, CHALLENGE, has the value 1.
 */
using System;

[Serializable]
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum SocialLog
{
	CHALLENGE = 1,
}
