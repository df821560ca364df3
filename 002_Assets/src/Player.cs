// SKELETON
public class Player
{
}
