// SKELETON
public class UIGameModeHUD
{
}
