// SKELETON
public enum SysMsgType
{
}
