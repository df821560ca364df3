/*
 * Debug log categories; LoggerExtCheats takes the next value after 1, which is 2.
 */
using System;

[Serializable]
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum ELogDebugSystem
{
	DebugAutoCategory = 1,
	LoggerExtCheats,
}
