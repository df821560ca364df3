// SKELETON
public class NetworkMatchmakingClient
{
}
