/// <summary>Flags of a player's progress state.</summary>
[System.Flags]
public enum PlayerProgressFlag
{
    None = 0,
}
