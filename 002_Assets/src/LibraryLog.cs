/*
 * Bit-flag log categories for libraries; each value is a power of two, so they combine into a
 * mask.
 */
using System;

[Serializable]
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum LibraryLog
{
	MISC = 1,
	FABRIC_EXTENSIONS = 2,
	EXTENSIONS = 4,
	BEHAVIOUR_TREE_SYSTEM = 8,
	ASTAR_EXTENSIONS = 16,
	HTTP_WEB_CLIENT = 32,
	ASYNC = 64,
	GEOIP = 128,
	SIGNAL_READER = 512,
	STEAM_MANAGER = 1024,
}
