// SKELETON
public class GameAlertPublicMissionProgress
{
}
