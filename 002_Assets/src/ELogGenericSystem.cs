/*
 * Generic log categories; UsefulUtils follows UidUtils and so is 2.
 */
using System;

[Serializable]
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum ELogGenericSystem
{
	UidUtils = 1,
	UsefulUtils,
}
