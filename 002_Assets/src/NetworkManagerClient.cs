// SKELETON
public class NetworkManagerClient
{
}
