// SKELETON
public class GameClient
{
}
