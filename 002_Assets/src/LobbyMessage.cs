// SKELETON
public enum LobbyMessage
{
}
