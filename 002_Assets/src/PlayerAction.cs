/// <summary>Tutorial player actions that a trigger waits for.</summary>
[System.Flags]
public enum PlayerAction
{
    None = 0,
}
