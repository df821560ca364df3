// SKELETON
public enum EnergonValue
{
}
