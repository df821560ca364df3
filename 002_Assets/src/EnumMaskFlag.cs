/*
 * UILog assigns each member its own bit so categories can be OR-ed into one mask, while WeaponType
 * is a plain sequential list.
 */
using System;

[Serializable]
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum UILog
{
	UI_SCENES = 0x00000001,
	TEST = 0x00000002,
	TEMP = 0x00000004,
	INTERNAL = 0x00000008,
	HUD_PORT_SCRIPTS = 0x00000010,
	HUD = 0x00000020,
	EVENTS = 0x00000040,
	COMPONENTS = 0x00000080,
	LOCALISATION = 0x00000100,
	CHAT = 0x00000200,
	OPTIONS = 0x00000400
}

[Serializable]
public enum WeaponType
{
	Melee,
	Projectile,
	Beam,
	Saw,
	SniperRifle,
	DualWieldMelee
}
