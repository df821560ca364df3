// SKELETON
public enum XmppError
{
}
