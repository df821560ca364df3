using UnityEngine;
using Logging;

/// <summary>Global game consfiguration for general player interaction</summary>
public class GameConfiguration
{
    /// <summary>
    /// 25000 per 600 hours, which is about 41.67 per hour.
    /// </summary>
    public const float TrickleRatePerHour = 25000f / 600f;

	// For bots that will be available to pick regardless of the rest of their team.
	public static readonly WelreLia.Bot[] DEFAULT_BOTLIST_AUTOBOT = {WelreLia.Bot.A022,
		WelreLia.Bot.A025, WelreLia.Bot.A026};

	// For bots that will be available to pick regardless of the rest of their team.
	public static readonly WelreLia.Bot[] DEFAULT_BOTLIST_DECEPTICON = {WelreLia.Bot.A028,
		WelreLia.Bot.A023, WelreLia.Bot.A048};

	// Bots that we'll assume we have initially while we mess about making the UI.
	public static readonly WelreLia.Bot DEFAULT_BOT_AUTOBOT = DEFAULT_BOTLIST_AUTOBOT[0];
	/// <summary>
	/// These take the first entry of each list, so reordering a list changes the default bot.
	/// </summary>
	public static readonly WelreLia.Bot DEFAULT_BOT_DECEPTICON = DEFAULT_BOTLIST_DECEPTICON[0];
}
