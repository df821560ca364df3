// SKELETON
public enum LobbyConnectionStatus
{
}
