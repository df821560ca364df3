// SKELETON
public enum ProgressStateFlags
{
}
