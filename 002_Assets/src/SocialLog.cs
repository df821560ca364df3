using System;

[Serializable]
[EnumDisplay(Cnf.ShowHexAndToggle)]
public enum SocialLog
{
	/// <summary>
	/// Only bit 1 is defined.
	/// </summary>
	CHALLENGE = 1,
}
