// SKELETON
public class ObjectiveProgress
{
}
