// SKELETON
public enum DisconnectReason
{
}
