// SKELETON
public class TUEventMissionEnded
{
}
