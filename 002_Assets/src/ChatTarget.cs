// SKELETON
public enum ChatTarget
{
}
