// SKELETON
public enum PlayerProgressFlag
{
}
