/// <summary>The damage override carried with a set of module effects (usually none).</summary>
public class DamageOverrideChain
{
}
