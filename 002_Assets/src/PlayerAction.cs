// SKELETON
public class PlayerAction
{
}
