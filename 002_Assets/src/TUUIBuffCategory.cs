// SKELETON
public enum TUUIBuffCategory
{
}
