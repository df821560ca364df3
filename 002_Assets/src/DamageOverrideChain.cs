// SKELETON
public class DamageOverrideChain
{
}
