// SKELETON
public enum FactionEnum
{
}
