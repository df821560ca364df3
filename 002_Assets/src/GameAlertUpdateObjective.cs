// SKELETON
public class GameAlertUpdateObjective
{
}
