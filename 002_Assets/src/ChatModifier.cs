// SKELETON
public enum ChatModifier
{
}
