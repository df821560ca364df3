// SKELETON
public class Collectible
{
}
