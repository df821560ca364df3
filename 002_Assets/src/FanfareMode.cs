// SKELETON
public enum FanfareMode
{
}
