// SKELETON
public class MissionMarkers
{
}
