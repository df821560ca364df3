// SKELETON
public enum ChatChannel
{
}
