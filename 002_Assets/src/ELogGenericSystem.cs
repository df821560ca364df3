using System;

[Serializable]
[EnumDisplay(Cnf.ShowHexAndToggle)]
public enum ELogGenericSystem
{
	/// <summary>
	/// UsefulUtils is implicitly 2.
	/// </summary>
	UidUtils = 1,
	UsefulUtils,
}
