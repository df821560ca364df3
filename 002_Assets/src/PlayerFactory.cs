// SKELETON
public class PlayerFactory
{
}
