// SKELETON
public class LobbyMatchmakingStartChallenge
{
}
