// SKELETON
public enum EModeTier
{
}
