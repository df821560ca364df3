// SKELETON
public enum EGameplayFaction
{
}
