/// <summary>The game-mode HUD.</summary>
public static class UIGameModeHUD
{
    public enum GameplayScoreBarType
    {
        None,
    }
}
