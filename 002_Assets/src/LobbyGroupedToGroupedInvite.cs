// SKELETON
public class LobbyGroupedToGroupedInvite
{
}
