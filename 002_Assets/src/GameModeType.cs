/// <summary>The kind of game mode, as the end-of-match screen tells them apart.</summary>
public enum GameModeType
{
    PvP,
    PvE,
    Tutorial,
}
