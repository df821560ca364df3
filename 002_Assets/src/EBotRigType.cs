// SKELETON
public enum EBotRigType
{
}
