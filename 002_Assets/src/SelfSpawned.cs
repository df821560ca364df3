// SKELETON
public class SelfSpawned
{
}
