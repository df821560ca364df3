/*
 * Bit flags for progression log categories, one bit per member, combinable into a mask.
 */
using System;

[Serializable]
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum ELogProgressionSystem
{
	Assets = 1,
	/// <summary>
	/// Implicitly 2, filling the bit between Assets and Levelling.
	/// </summary>
	BotStats,
	Levelling = 4,
	Session = 8,
	Cheats = 16,
	SaveData = 32,
	SyncData = 64,
	Components = 128,
	AssetLoading = 256,
	GameSetupSystem = 512,
	ProgressionViewer = 1024,
	XPSystem = 2048,
}
