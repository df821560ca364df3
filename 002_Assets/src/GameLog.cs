/*
 * Bit flags for gameplay log categories, combinable into a mask, with INPUT as the highest bit at
 * 2^30.
 */
using System;

[Serializable]
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum GameLog
{
	AUDIO = 1,
	VISUAL_EFFECT = 2,
	TRIGGERS = 4,
	PUBLIC__MISSIONS = 8,
	PLAYER_VEHICLE = 16,
	PLAYER = 32,
	NPC = 64,
	/// <summary>
	/// Shares the value 64 with NPC, so the two names refer to the same bit and enabling either
	/// enables both.
	/// </summary>
	NPC_SPAWN = 64,
	NPC_SYSTEM = 128,
	NPC_COMBAT = 256,
	NPC_MOVEMENT = 512,
	NPC_TARGET = 1024,
	MINING = 2048,
	MANAGERS = 4096,
	INTERFACES = 8192,
	GAME_MODE = 16384,
	GAME_COMPONENTS = 32768,
	DEBUG = 65536,
	ANIMATION_EVENTS = 131072,
	GAME = 262144,
	TUTORIAL = 524288,
	TIMELINE = 1048576,
	SURFACE_TYPE = 2097152,
	PROGRESSION = 4194304,
	ITEMS = 8388608,
	ENERGON__QUESTS = 16777216,
	CONFIGURATION = 33554432,
	CHARACTER = 67108864,
	CAMERA = 134217728,
	MODULES = 268435456,
	STATS = 536870912,
	INPUT = 1073741824,
}
