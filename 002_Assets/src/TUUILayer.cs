/*
 * UI layer identifiers, with Invalid at -1 and the real layers numbered upward from BASE at 0.
 */
using System;

[Serializable]
public enum TUUILayer
{
	Invalid = -1,
	/// <summary>
	/// Values count up by one from here, so Popup0 is 14 and Loading is 32; inserting a member
	/// shifts every later value.
	/// </summary>
	BASE,
	HUD0,
	HUD1,
	HUD2,
	HUD3,
	Background,
	Menu0,
	Menu1,
	Menu2,
	Menu3,
	Menu4,
	Menu5,
	Unused1,
	Unused2,
	Popup0,
	Popup1,
	Popup2,
	Popup3,
	Popup4,
	PopupUnused,
	PopupTutorial,
	PopupGroundbridge,
	PopupTierProgress,
	OptionsMenu,
	Options,
	OptionsPopup,
	UISocialLeft,
	UISocialRight,
	UIDeathScreen,
	Tooltip,
	AFK,
	Deploying,
	Loading,
}
