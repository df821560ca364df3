/*
 * Bit flags for editor log categories that can be selected together as a mask.
 */
using System;

[Serializable]
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum ELogEditorSystem
{
	AssetsGeneric = 1,
	/// <summary>
	/// Implicitly 2 after 1, so it keeps its own bit.
	/// </summary>
	AssetsLevelling,
	AssetsXP = 4,
	AssetsBotStats = 8,
	CustomPropertyDrawers = 16,
	CustomInspectors = 32,
	GenericInspector = 64,
	UidManager = 128,
}
