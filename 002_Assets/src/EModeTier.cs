/// <summary>Tier thresholds that game modes and characters are compared against.</summary>
public static class EModeTier
{
	/// <summary>From this tier on, bot stats get their tier benefits.</summary>
	public const GameModeTier TierTwoMinimum = GameModeTier.Two;
}
