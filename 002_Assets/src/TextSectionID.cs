/*
 * Declares text-section ids with explicit values that don't follow member order. For example,
 * KillLog is 20 between UIHangar 15 and UIGame 16. Some numbers are skipped: 1 to 3, 5, 19, 21,
 * 32, 33 and 36 to 42. A new member's value must be checked against every existing one.
 */
using System;

[Serializable]
public enum TextSectionID
{
	Default = 0,
	Augments = 6,
	Prototypes = 7,
	Scoreboard = 8,
	Inventory = 9,
	Probes = 10,
	Buffs = 11,
	HUDMessage = 12,
	Faction = 13,
	BotNames = 14,
	UIHangar = 15,
	KillLog = 20,
	UIGame = 16,
	GameModes = 17,
	Maps = 18,
	Weapons = 26,
	NPCs = 22,
	Toast = 24,
	ChatBox = 23,
	PowerCores = 25,
	Equipment = 27,
	Energon = 28,
	Options = 29,
	UILogin = 30,
	UIDeath = 31,
	TutorialAutobot = 34,
	Tutorial = 35,
	TipsBot = 74,
	BotClass = 45,
	GuestBotVote = 43,
	TutorialDecepticon = 44,
	/// <summary>
	/// BotBioAutobot is 4 while BotBioDecepticon is 47, so the pair isn't adjacent in value.
	/// </summary>
	BotBioAutobot = 4,
	BotBioDecepticon = 47,
	Passives = 46,
	EnergonShield = 48,
	Debug = 49,
	Distinction = 50,
	Medals = 51,
	Achievements = 52,
	PublicMissionAutobot = 53,
	PublicMissionDecepticon = 54,
	Placeholder = 55,
	TiersAutobot = 56,
	TiersDecepticon = 57,
	Matchmaking = 58,
	Report = 59,
	GameModesDecepticon = 60,
	GameModesAutobot = 61,
	TipsGeneral = 75,
	TutorialContext = 80,
	Friend = 62,
	TransformAction = 63,
	Group = 64,
	BotSpeech = 65,
	PMMotivationAutobot = 68,
	PMMotivationDecepticon = 69,
	Tiers = 66,
	ErrorCode = 67,
	ChatBoxCommand = 78,
	BotPlayStyle = 70,
	BattleMap = 71,
	AbilityHelp = 72,
	UIKnowledgeBase = 73,
	PassivesVehicle = 76,
	TipsTutorial = 77,
	MTX = 79,
	Tints = 81,
	Bundles = 82,
	UIStore = 83,
	UIChallenge = 84,
	UILoadingScreen = 85,
	ToastSurrender = 86,
}
