global using PlayerProgressFlag = ProgressStateFlags;
/// <summary>What a player's progress state turns on.</summary>
[System.Flags]
public enum ProgressStateFlags
{
    None = 0,
    UseMouseLook = 1,
    UseMouseSteer = 2,
}
