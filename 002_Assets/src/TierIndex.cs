/// <summary>
/// The game-mode and character tiers by name, numbered as GameModeTier (Cvn) numbers them:
/// Deployment is the first tier and Pursuit the one after it.
/// </summary>
public enum TierIndex
{
	Deployment,
	Pursuit,
}
