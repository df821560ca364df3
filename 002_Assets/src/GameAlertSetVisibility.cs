// SKELETON
public class GameAlertSetVisibility
{
}
