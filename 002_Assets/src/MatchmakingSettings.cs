/*
 * Constants and enums used for matchmaking: group size, SKILLSCORE_MAX, COMM_LEVEL_CAP, the
 * joining-match countdown, the PvP rulesets, social score weights, game mode selection sets and
 * queuing attributes.
 */
using Logging;
using uLink;
using UnityEngine;

public class MatchmakingSettings {
	public const int GROUPSIZE = 4;

	public const float SKILLSCORE_MAX = 2f;

	public const float COMM_LEVEL_CAP = 50f;

	public const float JOININGMATCH_COUNTDOWN = 15f;

	public static readonly WelreLia.GameModeRulesetId[] PvPRulesets = new WelreLia.GameModeRulesetId[] { WelreLia.GameModeRulesetId.TDM, WelreLia.GameModeRulesetId.KOTH };

	public static readonly float[] SocialScoresByAttribute = new float[] { 0.02f, 0.05f, 0.11f, 0.23f, 0.1f, 0.3f, -10f };

	public class SocialScores {
		public const float DEFAULT = 0.01f;

		public const float FRIEND = 1f;

		public const float IGNORE = -1.25f;

		public const float COUNTRY = 1f;

		public const float CITY = 1.5f;
	}

	public enum GameModeSelectionSets {
		None,
		EnergonQuest,
		KOTH,
		TDM,
		CTF,
		AnyPvP
	}

	/// <summary>
	/// Each QueuingAttribute is a distinct power of two, so several can be combined in one int and
	/// tested with bitwise AND.
	/// </summary>
	[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	public enum QueuingAttribute {
		Founder_BRONZE = 1,
		Founder_SILVER = 2,
		Founder_GOLD = 4,
		Founder_PLATINUM = 8,
		SeasonPass = 16,
		VIP = 32,
		Dishonored = 64
	}

}
