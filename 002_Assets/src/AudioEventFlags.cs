// SKELETON
public enum AudioEventFlags
{
}
