// SKELETON
public class GameAlertKOTHLocationActive
{
}
