/// <summary>
/// The game-mode and character tiers by name, numbered as GameModeTier (GameModeTier) numbers them:
/// Deployment is the first tier and Pursuit the one after it.
/// </summary>
public enum TierIndex
{
	Deployment,
	Pursuit,
}
