// SKELETON
public class ClientGameManager
{
}
