/*
 * Bit flags that select game engine log categories; each member owns one bit, so several can be
 * combined into one int mask.
 */
using System;

[Serializable]
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum GameEngineLog
{
	GAME_ENGINE = 1,
	WEB_SERVER = 2,
	SOCKET_POLICY = 4,
	BI_LOGGING = 8,
	AUTHENTICATION = 16,
	PROPERTY_SYSTEM = 32,
	NETWORK_USER = 64,
	MTX = 128,
	MTX_STATUS = 256,
	CLIENT = 512,
	SKILL_SCORE_SYSTEM = 1024,
	DEBUG = 2048,
	UTIL = 4096,
	NETWORK_OBJECT = 8192,
	CHAT = 16384,
	BUNDLING = 32768,
	SERVER = 65536,
	GAME_STATE_SYSTEM = 131072,
	FACTION_WAR = 262144,
	INSTANCE_P2P = 524288,
	PREFAB_ASSET_STREAMING = 1048576,
	RABBITMQ = 2097152,
	DISPLAY_NAMES = 4194304,
	CIRCLES = 8388608,
	RESERVATIONS = 0x1000000,
	PRESENCE = 0x2000000,
	GROUPING = 0x4000000,
	OFFENCE_REPORTING = 0x8000000,
	MATCHMAKING_EVENT_MESSAGES = 0x10000000,
	INSTANCE = 0x20000000,
	MATCHMAKING_LOGIC = 0x40000000,
	/// <summary>
	/// int.MinValue is 0x80000000, the sign bit, so SESSION is the 32nd flag and any mask that
	/// contains it is negative.
	/// </summary>
	SESSION = int.MinValue,
}
