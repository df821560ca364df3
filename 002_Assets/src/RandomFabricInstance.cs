// SKELETON
public class RandomFabricInstance
{
}
