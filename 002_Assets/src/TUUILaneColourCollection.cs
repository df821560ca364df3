// SKELETON
public class TUUILaneColourCollection
{
}
