global using ChatTarget = SysMsgType;
global using ChatChannel = SysMsgType;
/// <summary>Which players a local system line in the chat is meant for.</summary>
public enum SysMsgType
{
    All,
}
