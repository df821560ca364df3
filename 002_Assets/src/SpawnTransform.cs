// SKELETON
public class SpawnTransform
{
}
