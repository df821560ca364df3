// SKELETON
public class GameAlertClearSpecificWaypoint
{
}
